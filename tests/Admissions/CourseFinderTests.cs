using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Admissions;
using App;
using App.Navigation;
using Dialogs;
using Xunit;

namespace Tests.Admissions
{
    public class CourseFinderTests
    {
        private static XElement Selection(int count, string fixedSubjects, int pick = 0, string choices = null)
        {
            var element = new XElement(StringTable.GetSubjectSelectionTag(),
                new XAttribute(StringTable.wbl(), count),
                new XElement(StringTable.wbr(), fixedSubjects));
            if (choices != null)
            {
                element.Add(new XElement(StringTable.GetString273(), new XAttribute(StringTable.wbl(), pick), choices));
            }
            return element;
        }

        private static XElement Course(string code, int level, int capacity, params XElement[] selections)
        {
            return new XElement(StringTable.GetCourseTag(),
                new XAttribute(StringTable.GetNameKey(), code),
                new XAttribute(StringTable.GetCapacityKey(), capacity),
                new XAttribute(StringTable.GetString264(), 10),
                new XAttribute(StringTable.GetSessionsKey(), 1),
                new XAttribute(StringTable.GetElectivesKey(), 0),
                new XAttribute(StringTable.GetPracticalsKey(), 0),
                new XAttribute(StringTable.GetMidWeightKey(), 20),
                new XAttribute(StringTable.GetHighWeightKey(), 30),
                new XAttribute(StringTable.GetPeakWeightKey(), 40),
                new XAttribute(StringTable.GetLevelKey(), level),
                selections,
                new XElement(StringTable.GetRationaleTag(), "r"),
                new XElement(StringTable.GetObjectivesTag(), "o"),
                new XElement(StringTable.GetTitleTag(), code),
                new XElement(StringTable.GetTopicsTag(), "t"),
                new XElement(StringTable.GetPrerequisitesTag(), "p"));
        }

        private static XElement Institution(string name, string kind, params XElement[] courses)
        {
            return new XElement(StringTable.GetDepartmentTag(),
                new XAttribute(StringTable.GetNameKey(), name),
                new XAttribute(StringTable.GetKindKey(), kind),
                new XAttribute(StringTable.GetSlugKey(), "slug"),
                new XAttribute(StringTable.GetAbbreviationKey(), "abbr"),
                new XAttribute(StringTable.GetPrefixKey(), ""),
                new XAttribute(StringTable.GetSuffixKey(), ""),
                new XAttribute(StringTable.GetCodeKey(), name),
                new XAttribute(StringTable.GetOptionsKey(), ""),
                courses);
        }

        private static void WriteCatalog(string fileName, params XElement[] institutions)
        {
            Directory.CreateDirectory(AppState.ResourceDirectory);
            string xml = new XElement("xml", institutions).ToString();
            File.WriteAllBytes(Path.Combine(AppState.ResourceDirectory, fileName), Convert.FromBase64String(Hasher.Encrypt(xml, StringTable.GetString3())));
        }

        [Fact]
        public void Course_finder_ranks_the_courses_a_score_and_subjects_qualify_for()
        {
            string english = StringTable.wbd(); // required of every course, taken by everyone
            string[] files = { AppState.SettingsFileName, AppState.ConfigFileName, AppState.DatabaseFileName, AppState.LogFileName };
            try
            {
                WriteCatalog(AppState.SettingsFileName, Institution("Uni A", "Federal",
                    Course("Nursing", 2, 60, Selection(4, english + ",Chemistry", 2, "Physics,Biology,Mathematics")),
                    Course("Pharmacy", 3, 30, Selection(4, english + ",Chemistry", 2, "Physics,Biology,Mathematics")),
                    Course("Medicine", 3, 100, Selection(4, english + ",Physics", 2, "Chemistry,Biology,Mathematics")),
                    Course("Law", 4, 100, Selection(4, english, 3, "Physics,Chemistry,Mathematics")),
                    Course("Economics", 2, 100, Selection(4, english + ",Economics", 2, "Physics,Chemistry,Mathematics")),
                    Course("Geology", 1, 100, Selection(4, english + ",Physics", 2, "Chemistry,Mathematics,Biology"), Selection(5, "Biology"))));
                WriteCatalog(AppState.ConfigFileName, Institution("Poly B", "State",
                    Course("Nursing", 1, 60, Selection(4, english + ",Chemistry", 2, "Physics,Biology,Mathematics"))));
                WriteCatalog(AppState.DatabaseFileName);
                WriteCatalog(AppState.LogFileName);
                AppServices.ClearInstitutions();

                var state = new SelectionState();
                state.SetResults(new Dictionary<string, string> { { english, "A1" }, { "Mathematics", "B2" }, { "Physics", "C4" }, { "Chemistry", "C6" }, { "Biology", "F9" } });
                state.SetSubjects(new List<string> { "Mathematics", "Physics", "Chemistry" });
                state.SetCutoff(3);
                state.DepartmentKinds = new List<string> { "Federal" };
                Assert.True(state.IsValid());

                var result = new ResultBuilder(state).Build();

                // Law is above the cutoff, Economics needs a subject not taken, Geology needs a credit in
                // Biology, and the State polytechnic is not of a chosen kind. The rest are ranked by
                // level, then by weight.
                Assert.Equal(new List<string> { ProgramCatalog.CategoryNames[0] }, result.Keys.ToList());
                List<Course> courses = result[ProgramCatalog.CategoryNames[0]]["Federal"]["Uni A"];
                Assert.Equal(new List<string> { "Medicine", "Pharmacy", "Nursing" }, courses.Select(course => course.Code).ToList());
            }
            finally
            {
                foreach (string file in files) File.Delete(Path.Combine(AppState.ResourceDirectory, file));
                AppServices.ClearInstitutions();
            }
        }
    }
}
