/*
 * Holds one department read from the catalog XML, with its descriptive attributes, its options and
 * the courses nested in it, and writes them back as XML. Each nested course element becomes a
 * Course constructed with this department as its back-reference, which is how courses reach the
 * department's name, code and options. Course lookups compare codes case-insensitively and return
 * the first hit in document order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace App.Navigation
{
    class Department
    {
        public string                               Name = StringTable.GetString3();
        public List<Course>                         Courses;
        public string                               Code = StringTable.GetString3();
        public string                               Slug = StringTable.GetString3();
        public string                               Abbreviation = StringTable.GetString3();
        public string                               Prefix = StringTable.GetString3();
        public string                               Suffix = StringTable.GetString3();
        public string                               Kind = StringTable.GetString3();
        /// <summary>
        /// Options keeps the raw trimmed text. OptionList is its split form, and ToXml does not
        /// write it back.
        /// </summary>
        public string                               Options = StringTable.GetString3();

        public List<string>                         OptionList = new List<string>();

        /// <summary>
        /// Every attribute read here is required; a missing one makes Attribute return null, and
        /// the Value access throws.
        /// </summary>
        public Department(System.Xml.Linq.XElement element)
        {
            Name = element.Attribute(StringTable.GetNameKey()).Value;
            Kind = element.Attribute(StringTable.GetKindKey()).Value;
            Slug = element.Attribute(StringTable.GetSlugKey()).Value;
            Abbreviation = element.Attribute(StringTable.GetAbbreviationKey()).Value;
            Prefix = element.Attribute(StringTable.GetPrefixKey()).Value;
            Suffix = element.Attribute(StringTable.GetSuffixKey()).Value;
            // Code is stored upper-cased, so ToXml writes it back upper-cased and case-insensitive
            // comparisons elsewhere lowercase it again.
            Code = element.Attribute(StringTable.GetCodeKey()).Value.ToUpper();
            Options = element.Attribute(StringTable.GetOptionsKey()).Value.Trim();
            // An empty options string keeps the empty OptionList from the initializer instead of
            // splitting into a single empty entry.
            if (!string.IsNullOrEmpty(Options))
            {
                OptionList = OptionSeparator.Split(Options).ToList();
            }
            Courses = new List<Course>();
            foreach (var courseElement in element.Elements(StringTable.GetCourseTag()))
            {
                // Each course receives this department as its back-reference, and courses keep
                // document order.
                Courses.Add(new Course(courseElement, this));
            }
        }
        public string ToXml()
        {
            var attributes                          = new Dictionary<string, object>();
            attributes[StringTable.GetNameKey()]              = Name;
            attributes[StringTable.GetKindKey()]              = Kind;
            attributes[StringTable.GetSlugKey()]              = Slug;
            attributes[StringTable.GetAbbreviationKey()]      = Abbreviation;
            attributes[StringTable.GetPrefixKey()]            = Prefix;
            attributes[StringTable.GetSuffixKey()]            = Suffix;
            attributes[StringTable.GetCodeKey()]              = Code;
            attributes[StringTable.GetOptionsKey()]           = Options;
            var body                                = StringTable.GetString3();
            foreach (var course in Courses)
            {
                body                               += course.ToXml();
            }
            return ReportCatalog.FormatTag(StringTable.GetDepartmentTag(), body, attributes);
        }
        public bool IsKindOne()
        {
            return Kind.Equals(StringTable.GetKindOneName());
        }
        public bool IsKindTwo()
        {
            return Kind.Equals(StringTable.GetKindTwoName());
        }
        public bool IsKindThree()
        {
            return Kind.Equals(StringTable.GetKindThreeName());
        }
        /// <summary>
        /// Compares case-insensitively by lowercasing both sides; a null code throws.
        /// </summary>
        public bool HasCourse(string code)
        {
            code = code.ToLower();
            foreach (var course in Courses)
            {
                if (course.Code.ToLower().Equals(code))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same match as HasCourse and returns the first matching course, or null when
        /// none matches.
        /// </summary>
        public Course FindCourse(string code)
        {
            code = code.ToLower();
            foreach (var course in Courses)
            {
                if (course.Code.ToLower().Equals(code))
                {
                    return course;
                }
            }
            return null;
        }
        public List<string> GetCourseCodes()
        {
            var codes                               = new List<string>();
            foreach (var course in Courses)
            {
                codes.Add(course.Code);
            }
            return codes;
        }
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Static fields are initialized before the first constructor runs, so OptionSeparator is
        /// ready when the constructor splits options.
        /// </summary>
        public static string[]                      Kinds                               = new string[] { StringTable.GetKindOneName(), StringTable.GetKindTwoName(), StringTable.GetKindThreeName() };
        public static Regex                         OptionSeparator                     = new Regex(StringTable.GetOptionSeparatorPattern());
    }
}
