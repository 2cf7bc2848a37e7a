/*
 * Loads one course from an XML element of the catalog, keeps its data in public fields, and
 * renders it back out as XML, as plain text and as formatted documents built from StringTable
 * format strings. The owning Department is passed to the constructor, and most renderers read its
 * name, code, kind and options from it, so a Course needs a non-null Department. Capacity drives
 * two separate classifications. GetSizeLabel and GetSizeBand share one set of thresholds, and
 * GetWeight and BuildWeightDetails share another. Level indexes the admission tables in
 * BuildDetailedBlock and is the first key in ProgramCatalog.SortCourses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Admissions;
using App.Controls;

namespace App.Navigation
{
    class Course
    {
        /// <summary>
        /// Course identifier. Lookups in Department and ProgramCatalog compare it
        /// case-insensitively, and ToString returns it.
        /// </summary>
        public string                               Code = StringTable.GetString3();
        public int                                  Capacity;
        /// <summary>
        /// The four class-size fields are loaded together only when the A attribute is present;
        /// otherwise all four stay 0.
        /// </summary>
        public int                                  ClassSizeA;
        public int                                  ClassSizeB;
        public int                                  ClassSizeC;
        public int                                  ClassSizeD;
        /// <summary>
        /// BaseWeight, Sessions, Electives, Practicals, the other weights and Level are loaded as
        /// one group gated on a single attribute, and all stay 0 when that attribute is absent.
        /// </summary>
        public int                                  BaseWeight;
        public int                                  Sessions;
        public int                                  Electives;
        public int                                  Practicals;
        /// <summary>
        /// GetWeight and BuildWeightDetails choose one of BaseWeight, MidWeight, HighWeight or
        /// PeakWeight from Capacity.
        /// </summary>
        public int                                  HighWeight;
        public int                                  MidWeight;
        public int                                  PeakWeight;
        /// <summary>
        /// Level is 1-based for the admission tables, and 0 means the weight group was not loaded.
        /// </summary>
        public int                                  Level;
        /// <summary>
        /// Set by the constructor from the subject-selection children: a selection with
        /// RequiredCount 4 goes here and any other goes to ExamAssessment. Either may stay null.
        /// </summary>
        public SubjectSelection                     ProjectAssessment;
        public SubjectSelection                     ExamAssessment;
        public Department                           Department;
        /// <summary>
        /// Title holds the raw title text so that ToXml writes it back without the prefix that
        /// QualifiedTitle adds. Serialising QualifiedTitle instead would prepend the prefix again
        /// on every reload.
        /// </summary>
        private string                              Title = StringTable.GetString3();
        public string                               QualifiedTitle = StringTable.GetString3();
        public string                               Objectives = StringTable.GetString3();
        public string                               Prerequisites = StringTable.GetString3();
        public string                               Rationale = StringTable.GetString3();
        public string                               Topics = StringTable.GetString3();
        public string                               Note = StringTable.GetString3();
        /// <summary>
        /// Stays an empty list when the keywords element is absent, and ToXml then omits that
        /// element.
        /// </summary>
        public List<string>                         Keywords = new List<string>();
        /// <summary>
        /// Reads attributes first and then child elements. Attribute(...).Value and
        /// Element(...).Value throw NullReferenceException when the node is missing, and
        /// Convert.ToInt32 throws FormatException on non-numeric text, so one malformed course
        /// element aborts its department's construction.
        /// </summary>
        public Course(System.Xml.Linq.XElement element, Department department)
        {
            Department = department;
            // Code and Capacity are read unconditionally, so every course element must carry both
            // attributes.
            Code = element.Attribute(StringTable.GetNameKey()).Value;
            Capacity = Convert.ToInt32(element.Attribute(StringTable.GetCapacityKey()).Value);
            // Only the A attribute is tested. Once it is present, B, C and D are required too, or
            // the Value access throws.
            if (element.Attribute(StringTable.GetClassSizeAKey()) != null)
            {
                ClassSizeA = Convert.ToInt32(element.Attribute(StringTable.GetClassSizeAKey()).Value);
                ClassSizeB = Convert.ToInt32(element.Attribute(StringTable.GetClassSizeBKey()).Value);
                ClassSizeC = Convert.ToInt32(element.Attribute(StringTable.GetClassSizeCKey()).Value);
                ClassSizeD = Convert.ToInt32(element.Attribute(StringTable.GetClassSizeDKey()).Value);
            }
            // This one attribute gates the whole weight group, and its value becomes BaseWeight.
            // Once it is present, every attribute read in this block is required.
            if (element.Attribute(StringTable.GetString264()) != null)
            {
                BaseWeight = Convert.ToInt32(element.Attribute(StringTable.GetString264()).Value);
                Sessions = Convert.ToInt32(element.Attribute(StringTable.GetSessionsKey()).Value);
                Electives = Convert.ToInt32(element.Attribute(StringTable.GetElectivesKey()).Value);
                Practicals = Convert.ToInt32(element.Attribute(StringTable.GetPracticalsKey()).Value);
                MidWeight = Convert.ToInt32(element.Attribute(StringTable.GetMidWeightKey()).Value);
                HighWeight = Convert.ToInt32(element.Attribute(StringTable.GetHighWeightKey()).Value);
                PeakWeight = Convert.ToInt32(element.Attribute(StringTable.GetPeakWeightKey()).Value);
                Level = Convert.ToInt32(element.Attribute(StringTable.GetLevelKey()).Value);
            }
            // Note is optional and trimmed; when it is absent the field keeps its initializer.
            if (element.Attribute(StringTable.GetNoteKey()) != null)
            {
                Note = element.Attribute(StringTable.GetNoteKey()).Value.Trim();
            }
            // When several selections fall into the same slot, the later element overwrites the
            // earlier one.
            foreach (var selectionElement in element.Elements(StringTable.GetSubjectSelectionTag()))
            {
                var selection = new SubjectSelection(selectionElement);
                // Example: a selection with RequiredCount 4 becomes ProjectAssessment, while one
                // with 3 or 5 becomes ExamAssessment.
                if (selection.RequiredCount == 4)
                {
                    ProjectAssessment = selection;
                }
                else
                {
                    ExamAssessment = selection;
                }
            }
            // Any() only checks that the element exists, and Element then reads the first one. The
            // trimmed text is split on ',' with no per-item trimming, so "a, b" yields "a" and "
            // b".
            if (element.Elements(StringTable.GetKeywordsTag()).Any())
            {
                Keywords = element.Element(StringTable.GetKeywordsTag()).Value.Trim().Split(',').ToList();
            }
            // These five child elements are required, and a missing one throws.
            Rationale = element.Element(StringTable.GetRationaleTag()).Value.Trim();
            Objectives = element.Element(StringTable.GetObjectivesTag()).Value.Trim();
            Title = element.Element(StringTable.GetTitleTag()).Value.Trim();
            // QualifiedTitle is computed once here from the title prefix and the trimmed title.
            // The renderers display it, while ToXml writes Title.
            QualifiedTitle = StringTable.GetTitlePrefix() + element.Element(StringTable.GetTitleTag()).Value.Trim();
            Topics = element.Element(StringTable.GetTopicsTag()).Value.Trim();
            Prerequisites = element.Element(StringTable.GetPrerequisitesTag()).Value.Trim();
        }
        /// <summary>
        /// Serialises every numeric field, including groups that were absent on input and were
        /// therefore written as zeros. Element text is escaped, including the joined keyword list.
        /// </summary>
        public string ToXml()
        {
            // Every numeric attribute and Note are always written. A reloaded course therefore
            // finds the optional groups present and reads their zeros instead of skipping them.
            var attributes                          = new Dictionary<string, object>();
            attributes[StringTable.GetNameKey()]              = Code;
            attributes[StringTable.GetCapacityKey()]          = Capacity;
            attributes[StringTable.GetClassSizeAKey()]        = ClassSizeA;
            attributes[StringTable.GetClassSizeBKey()]        = ClassSizeB;
            attributes[StringTable.GetClassSizeCKey()]        = ClassSizeC;
            attributes[StringTable.GetClassSizeDKey()]        = ClassSizeD;
            attributes[StringTable.GetString264()]            = BaseWeight;
            attributes[StringTable.GetSessionsKey()]          = Sessions;
            attributes[StringTable.GetElectivesKey()]         = Electives;
            attributes[StringTable.GetPracticalsKey()]        = Practicals;
            attributes[StringTable.GetMidWeightKey()]         = MidWeight;
            attributes[StringTable.GetHighWeightKey()]        = HighWeight;
            attributes[StringTable.GetPeakWeightKey()]        = PeakWeight;
            attributes[StringTable.GetLevelKey()]             = Level;
            attributes[StringTable.GetNoteKey()]              = Note;
            var body                                = StringTable.GetString3();
            // Each assessment is written only when it was set; an unset one is omitted rather than
            // written empty.
            if (ProjectAssessment != null)
            {
                body                               += ProjectAssessment.BuildReport(StringTable.GetProjectAssessmentTag());
            }
            if (ExamAssessment != null)
            {
                body                               += ExamAssessment.BuildReport(StringTable.GetExamAssessmentTag());
            }
            if (Keywords.Count > 0)
            {
                // Keywords are joined with a StringTable separator, but the constructor splits on
                // ','. The list survives a round trip only if that separator splits back the same
                // way.
                body                               += ReportCatalog.FormatTag(StringTable.GetKeywordsTag(), ReportCatalog.EscapeSpecial(string.Join(StringTable.GetString68(), Keywords)), null);
            }
            // The five required children are always written, matching the constructor, which
            // throws when any of them is missing.
            body                                   += ReportCatalog.FormatTag(StringTable.GetRationaleTag(), ReportCatalog.EscapeSpecial(Rationale), null);
            body                                   += ReportCatalog.FormatTag(StringTable.GetObjectivesTag(), ReportCatalog.EscapeSpecial(Objectives), null);
            body                                   += ReportCatalog.FormatTag(StringTable.GetTitleTag(), ReportCatalog.EscapeSpecial(Title), null);
            body                                   += ReportCatalog.FormatTag(StringTable.GetTopicsTag(), ReportCatalog.EscapeSpecial(Topics), null);
            body                                   += ReportCatalog.FormatTag(StringTable.GetPrerequisitesTag(), ReportCatalog.EscapeSpecial(Prerequisites), null);
            // The body is passed as built; only the element texts above went through
            // EscapeSpecial.
            return ReportCatalog.FormatTag(StringTable.GetCourseTag(), body, attributes);
        }
        public bool HasContent()
        {
            // True when any displayed text field or the department's options is non-empty.
            // Department must be set.
            return QualifiedTitle.Length > 0 || Objectives.Length > 0 || Rationale.Length > 0 || Prerequisites.Length > 0 || Topics.Length > 0 || Department.Options.Length > 0;
        }
        public override string ToString()
        {
            return Code;
        }
        public string FormatHeading()
        {
            // Heading text: the code in the heading format, then a separator, then the department
            // name.
            return string.Format(StringTable.GetHeadingFormat(), Code) + StringTable.GetHeadingSeparator() + Department.Name;
        }
        /// <summary>
        /// Plain-text description. When includeDepartment is true, it adds the department name
        /// after the heading and a department details block at the end.
        /// </summary>
        public string Describe(bool includeDepartment = true)
        {
            var text                                = string.Format(StringTable.GetHeadingFormat(), Code);
            if (includeDepartment)
            {
                text                               += StringTable.GetDepartmentLabel() + Department.Name;
            }
            text                                   += StringTable.GetLineBreak();
            // Title, objectives and rationale are appended with their labels even when empty.
            // Prerequisites and topics are appended only when non-empty, after a line break and
            // without a label.
            text                                    = text + StringTable.GetTitleLabel() + QualifiedTitle;
            text                                    = text + StringTable.GetObjectivesLabel() + Objectives;
            if (Prerequisites.Length > 0)
            {
                text                                = text + StringTable.GetLineBreak() + Prerequisites;
            }
            text                                    = text + StringTable.GetRationaleLabel() + Rationale;
            if (Topics.Length > 0)
            {
                text                                = text + StringTable.GetLineBreak() + Topics;
            }
            // Options come from the department, so every course in one department shows the same
            // options.
            if (Department.Options.Length > 0)
            {
                text = text + StringTable.GetOptionsLabel() + Department.Options;
            }
            if (includeDepartment)
            {
                text                               += StringTable.GetDepartmentDetailsHeader();
                text                                = text + StringTable.GetFieldSeparator() + Department.Code;
                text                                = text + StringTable.GetFieldSeparator() + Department.Kind;
                // Each optional department field is appended with its label only when non-empty.
                if (Department.Prefix.Length > 0)
                {
                    text                            = text + StringTable.GetPrefixLabel() + Department.Prefix;
                }
                if (Department.Suffix.Length > 0)
                {
                    text                            = text + StringTable.GetSuffixLabel() + Department.Suffix;
                }
                if (Department.Slug.Length > 0)
                {
                    text                            = text + StringTable.GetSlugLabel() + Department.Slug;
                }
                if (Department.Abbreviation.Length > 0)
                {
                    text                            = text + StringTable.GetAbbreviationLabel() + Department.Abbreviation;
                }
            }
            return text;
        }
        /// <summary>
        /// Builds the full formatted document. Topics and prerequisites become lists, each
        /// non-trivial field gets its own section, and a resources section holds links and images
        /// derived from the department's fields. The header and the chosen sections are wrapped in
        /// the document format.
        /// </summary>
        public string BuildSpecification()
        {
            var kind                                = Department.Kind;
            var slug                                = Department.Slug;
            var abbreviation                        = Department.Abbreviation;
            var prefix                              = Department.Prefix;
            var suffix                              = Department.Suffix;
            // Upper-cased department code, used by the prerequisites and topics sections.
            var code                                = Department.Code.ToUpper();
            var rationale                           = Rationale;
            var objectives                          = Objectives;
            var topics                              = Topics;
            var prerequisites                       = Prerequisites;
            var dataFolder                          = AppState.DataFolderPath;
            var listStyle                           = StringTable.GetListStyle();
            // Topics are split on the StringTable separator with empty entries dropped; unlike
            // prerequisites, whitespace-only lines are kept as list items.
            var topicLines                          = topics.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
            var topicList                           = StringTable.GetString3();
            foreach (var topic in topicLines)
            {
                topicList                          += string.Format(StringTable.GetListItemFormat(), topic);
            }
            // The accumulated items are wrapped in the list format together with the list style.
            topicList                               = string.Format(StringTable.GetListFormat(), topicList, listStyle);
            var prerequisiteLines                   = prerequisites.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
            var prerequisiteList                    = StringTable.GetString3();
            foreach (var line in prerequisiteLines)
            { 
                // Whitespace-only lines are skipped so they do not produce empty list items.
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                prerequisiteList                   += string.Format(StringTable.GetListItemFormat(), line);
            }
            prerequisiteList                        = string.Format(StringTable.GetListFormat(), prerequisiteList, listStyle);
            var imageStyle                          = StringTable.GetImageStyle();
            var linkStyle                           = StringTable.GetLinkStyle();
            var sectionStyle                        = StringTable.GetSectionStyle();
            var header                              = string.Format(StringTable.GetHeaderFormat(), Code, Department.Name) + StringTable.GetHeaderSuffix();
            var codeLink                            = string.Format(StringTable.GetCodeLinkFormat(), linkStyle, Department.Code);
            // Each image path combines the data folder, the image folder and a per-field image
            // name. All five images are formatted even when they are not appended.
            var kindImage                           = string.Format(StringTable.GetKindImageFormat(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.GetImageFolder(), StringTable.GetKindImageName() }), imageStyle, kind, linkStyle);
            var prefixImage                         = string.Format(StringTable.GetPrefixImageFormat(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.GetImageFolder(), StringTable.GetPrefixImageName() }), imageStyle, prefix, linkStyle);
            var slugImage                           = string.Format(StringTable.GetSlugImageFormat(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.GetImageFolder(), StringTable.GetSlugImageName() }), imageStyle, slug, linkStyle);
            var abbreviationImage                   = string.Format(StringTable.GetAbbreviationImageFormat(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.GetImageFolder(), StringTable.GetAbbreviationImageName() }), imageStyle, abbreviation, linkStyle);
            var suffixImage                         = string.Format(StringTable.GetSlugImageFormat(), StringHelpers.CombinePaths(new string[] { dataFolder, StringTable.GetImageFolder(), StringTable.GetSuffixImageName() }), imageStyle, suffix, linkStyle);
            var resources                           = StringTable.GetString3();
            // The code link is always included. Each image is included only when its department
            // field is longer than one character, so a single-character value counts as absent.
            resources                              += codeLink;
            if (kind.Length > 1)
            {
                resources                          += kindImage;
            }
            if (prefix.Length > 1)
            {
                resources = resources + prefixImage;
            }
            if (slug.Length > 1)
            {
                resources                          += slugImage;
            }
            if (suffix.Length > 1)
            {
                resources = resources + suffixImage;
            }
            if (abbreviation.Length > 1)
            {
                resources                          += abbreviationImage;
            }
            // All sections are formatted up front, and the checks below decide which are appended,
            // in a fixed order: title, objectives, prerequisites, rationale, topics, options,
            // resources.
            var resourcesSection                    = string.Format(StringTable.GetResourcesSectionFormat(), sectionStyle, resources);
            var titleSection                        = string.Format(StringTable.GetTitleSectionFormat(), sectionStyle, QualifiedTitle);
            var objectivesSection                   = string.Format(StringTable.GetObjectivesSectionFormat(), sectionStyle, objectives);
            var prerequisitesSection                = string.Format(StringTable.GetPrerequisitesSectionFormat(), sectionStyle, code, prerequisiteList);
            var rationaleSection                    = string.Format(StringTable.GetRationaleSectionFormat(), sectionStyle, rationale);
            var topicsSection                       = string.Format(StringTable.GetTopicsSectionFormat(), sectionStyle, code, topicList);
            var optionsSection                      = string.Format(StringTable.GetOptionsSectionFormat(), sectionStyle, Department.Options);
            var content                             = header;
            // The length > 1 tests treat a one-character field as empty. Example: Topics of "x"
            // gives no topics section, while "xy" gives one.
            if (QualifiedTitle.Length > 1)
            {
                content                            += titleSection;
            }
            if (objectives.Length > 1)
            {
                content                            += objectivesSection;
            }
            if (prerequisites.Length > 1)
            {
                content                            += prerequisitesSection;
            }
            if (rationale.Length > 1)
            {
                content                            += rationaleSection;
            }
            if (topics.Length > 1)
            {
                content                            += topicsSection;
            }
            if (Department.Options.Length > 1)
            {
                content = content + optionsSection;
            }
            if (resources.Length > 1)
            {
                content                            += resourcesSection;
            }
            return string.Format(StringTable.GetDocumentFormat(), content);
        }
        /// <summary>
        /// Shorter variant of BuildSpecification with only the header, title, objectives and
        /// prerequisites sections. Prerequisites are listed the same way, skipping whitespace-only
        /// lines.
        /// </summary>
        public string BuildSummary()
        {
            var code                                = Department.Code.ToUpper();
            var objectives                          = Objectives;
            var prerequisites                       = Prerequisites;
            var listStyle                           = StringTable.GetListStyle();
            var prerequisiteLines                   = prerequisites.Split(new string[] { StringTable.GetString155() }, StringSplitOptions.RemoveEmptyEntries);
            var prerequisiteList                    = StringTable.GetString3();
            foreach (var line in prerequisiteLines)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                prerequisiteList                   += string.Format(StringTable.GetListItemFormat(), line);
            }
            prerequisiteList                        = string.Format(StringTable.GetListFormat(), prerequisiteList, listStyle);
            var sectionStyle                        = StringTable.GetSectionStyle();
            var header                              = string.Format(StringTable.GetHeaderFormat(), Code, Department.Name) + StringTable.GetHeaderSuffix();
            // Nothing is appended to resources here, so whether the resources section appears
            // depends only on its initial value.
            var resources                           = StringTable.GetString3();
            var resourcesSection                    = string.Format(StringTable.GetResourcesSectionFormat(), sectionStyle, resources);
            var titleSection                        = string.Format(StringTable.GetTitleSectionFormat(), sectionStyle, QualifiedTitle);
            var objectivesSection                   = string.Format(StringTable.GetObjectivesSectionFormat(), sectionStyle, objectives);
            var prerequisitesSection                = string.Format(StringTable.GetPrerequisitesSectionFormat(), sectionStyle, code, prerequisiteList);
            var content                             = header;
            if (QualifiedTitle.Length > 1)
            {
                content                            += titleSection;
            }
            if (objectives.Length > 1)
            {
                content                            += objectivesSection;
            }
            if (prerequisites.Length > 1)
            {
                content                            += prerequisitesSection;
            }
            if (resources.Length > 1)
            {
                content                            += resourcesSection;
            }
            return string.Format(StringTable.GetDocumentFormat(), content);
        }
        /// <summary>
        /// Maps Capacity to a size label using the thresholds 50, 100, 500, 1000, 2000 and 5000, of
        /// which only 5000 is inclusive. Example: 5000 gets the huge label and 5001 the massive
        /// one.
        /// </summary>
        public string GetSizeLabel()
        {
            var label = StringTable.GetString3();
            // Zero is tested first and gets its own label, while a negative capacity falls into
            // the tiny label.
            if (Capacity == 0)
            {
                label = StringTable.GetSizeNone();
            }
            else if (Capacity < 50)
            {
                label = StringTable.GetSizeTiny();
            }
            else if (Capacity < 100)
            {
                label = StringTable.GetSizeSmall();
            }
            else if (Capacity < 500)
            {
                label = StringTable.GetSizeMedium();
            }
            else if (Capacity < 1000)
            {
                label = StringTable.GetSizeLarge();
            }
            else if (Capacity < 2000)
            {
                label = StringTable.GetSizeVeryLarge();
            }
            else if (Capacity <= 5000)
            {
                label = StringTable.GetSizeHuge();
            }
            else
            {
                label = StringTable.GetSizeMassive();
            }
            return StringTable.GetSizePrefix() + label;
        }
        /// <summary>
        /// Level indexes the admission tables from 1. A course loaded without the weight group has
        /// Level 0 and gets an empty range and cutoff, as FormatRangeCaption gives for it; a level
        /// beyond the table length throws IndexOutOfRangeException.
        /// </summary>
        public string BuildDetailedBlock()
        {
            var sectionStyle                        = StringTable.GetSectionStyle();
            var rangeFormat                         = StringTable.GetRangeFormat();
            var weightStyle                         = StringTable.GetWeightStyle();
            var header                              = string.Format(StringTable.GetHeaderFormat(), Code, Department.Name) + StringTable.GetHeaderSuffix();
            var level                               = Level;
            // Level 0 skips the table lookup and uses the StringTable default for both the cutoff
            // and the range label. Example: Level 2 reads CutoffOptions[1] and RangeLabels[1].
            var cutoff                              = level == 0 ? StringTable.GetString3() : AdmissionTexts.CutoffOptions[level - 1];
            var rangeLabel                          = level == 0 ? StringTable.GetString3() : AdmissionTexts.RangeLabels[level - 1];
            var range                               = string.Format(rangeFormat, rangeLabel);
            var caption                             = AdmissionTexts.FormatRangeCaption(level, Code, Department.Name);
            var rangeSection                        = string.Format(StringTable.GetRangeSectionFormat(), sectionStyle, range, cutoff, caption);
            var weightDetails                       = BuildWeightDetails();
            // The three keys read here must match the keys BuildWeightDetails writes, or the
            // dictionary indexer throws KeyNotFoundException.
            var weightSection                       = string.Format(StringTable.GetWeightSectionFormat(), sectionStyle, weightDetails[StringTable.GetString131()], weightStyle, weightDetails[StringTable.GetWeightKey()], weightDetails[StringTable.GetDescriptionKey()]);
            var content                             = header + rangeSection + weightSection;
            return string.Format(StringTable.GetDocumentFormat(), content);
        }
        /// <summary>
        /// Uses the same thresholds as GetSizeLabel but returns bands 1 to 7; the initial 0 is
        /// always overwritten, so capacity 0 gets band 1. Example: 750 gives band 4.
        /// </summary>
        public int GetSizeBand()
        {
            var band                                = 0;
            if (Capacity < 50)
            {
                band = 1;
            }
            else if (Capacity < 100)
            {
                band = 2;
            }
            else if (Capacity < 500)
            {
                band = 3;
            }
            else if (Capacity < 1000)
            {
                band = 4;
            }
            else if (Capacity < 2000)
            {
                band = 5;
            }
            else if (Capacity <= 5000)
            {
                band = 6;
            }
            else
            {
                band = 7;
            }
            return band;
        }
        public bool HasSessions()
        {
            return Sessions > 0;
        }
        /// <summary>
        /// Requires sessions and a capacity above one, so a course with capacity 1 returns false
        /// here even though HasSessions returns true.
        /// </summary>
        public bool HasSessionsForGroup()
        {
            return Sessions > 0 && Capacity > 1;
        }
        /// <summary>
        /// Chooses the band label and weight with the same thresholds as GetWeight. The two must
        /// change together so the detailed block shows the weight used for sorting. Each weight
        /// text is formatted from the chosen weight and Sessions.
        /// </summary>
        private Dictionary<string, string> BuildWeightDetails()
        {
            var details                             = new Dictionary<string, string>();
            var bandLabel                           = StringTable.GetString3();
            var weightText                          = StringTable.GetString3();
            var description                         = AdmissionTexts.FormatDescription(Code, Department.Name);
            // The comparisons are strict: 101 and above is peak, 51 to 100 is high, 21 to 50 is
            // mid, and 20 or less, including 0, is base.
            if (Capacity > 100)
            {
                bandLabel                           = StringTable.GetPeakBandLabel();
                weightText                          = string.Format(StringTable.GetWeightFormat(), PeakWeight, Sessions);
            }
            else if (Capacity > 50)
            {
                bandLabel                           = StringTable.GetHighBandLabel();
                weightText                          = string.Format(StringTable.GetWeightFormat(), HighWeight, Sessions);
            }
            else if (Capacity > 20)
            {
                bandLabel                           = StringTable.GetMidBandLabel();
                weightText                          = string.Format(StringTable.GetWeightFormat(), MidWeight, Sessions);
            }
            else
            {
                bandLabel                           = StringTable.GetBaseBandLabel();
                weightText                          = string.Format(StringTable.GetWeightFormat(), BaseWeight, Sessions);
            }
            details[StringTable.GetString131()]             = bandLabel;
            details[StringTable.GetWeightKey()]             = weightText;
            details[StringTable.GetDescriptionKey()]        = description;
            return details;
        }
        /// <summary>
        /// Weight for the capacity band, used by SortCourses as the second key. Example: capacity
        /// 100 returns HighWeight and 101 returns PeakWeight. These thresholds differ from those of
        /// GetSizeBand.
        /// </summary>
        public int GetWeight()
        {
            if (Capacity > 100)
            {
                return PeakWeight;
            }
            if (Capacity > 50)
            {
                return HighWeight;
            }
            if (Capacity > 20)
            {
                return MidWeight;
            }
            return BaseWeight;
        }
    }
}
