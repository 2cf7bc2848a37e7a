using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Admissions;
using App;
using App.Navigation;
using Xunit;

namespace Tests.Admissions
{
    public class CourseFinderTests
    {
        [Fact]
        public void Course_finder_ranks_the_shipped_courses_a_score_and_subjects_qualify_for()
        {
            string english = StringTable.wbd(); // required of every course, taken by everyone
            string catalogs = AppState.ResourceDirectory;
            AppState.ResourceDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppState.DataFolderName, StringTable.GetString2909());
            AppServices.ClearInstitutions();
            try
            {
                var state = new SelectionState();
                state.SetResults(new Dictionary<string, string> { { english, "A1" }, { "Mathematics", "B2" }, { "Physics", "C4" }, { "Chemistry", "C6" }, { "Biology", "F9" } });
                state.SetSubjects(new List<string> { "Mathematics", "Physics", "Chemistry" });
                state.SetCutoff(3);
                state.DepartmentKinds = new List<string> { StringTable.GetKindOneName() };
                Assert.True(state.IsValid());

                var result = new ResultBuilder(state).Build();

                // Law is above the cutoff, Economics needs a subject not taken, Geology needs a credit
                // in Biology, and the polytechnic is not of the chosen kind. The rest are ranked by
                // level, then by weight.
                Assert.Equal(new List<string> { ProgramCatalog.CategoryNames[0] }, result.Keys.ToList());
                List<Course> courses = result[ProgramCatalog.CategoryNames[0]][StringTable.GetKindOneName()]["University A"];
                Assert.Equal(new List<string> { "Medicine", "Pharmacy", "Nursing" }, courses.Select(course => course.Code).ToList());
            }
            finally
            {
                AppState.ResourceDirectory = catalogs;
                AppServices.ClearInstitutions();
            }
        }
    }
}
