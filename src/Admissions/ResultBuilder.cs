using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Navigation;

namespace Admissions
{
    /// <summary>
    /// Finds the courses a learner can apply for. A course qualifies when its level is within the
    /// chosen cutoff, its institution is of a chosen kind (any kind when none is chosen), the UTME
    /// subjects (with English Language, which every course requires) meet its four-subject
    /// selection, and the O'level subjects passed at credit meet its other selection. The result
    /// is keyed by institution category, then institution kind, then institution, each list ranked
    /// as ProgramCatalog.SortCourses ranks courses.
    /// </summary>
    class ResultBuilder
    {
        /// <summary> Grades up to this index of ChoiceOptions.Grades are credit passes </summary>
        const int LastCreditGrade = 5;

        private SelectionState state;

        public ResultBuilder(SelectionState state)
        {
            this.state = state;
        }

        public Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>> Build()
        {
            var utmeSubjects = new List<string>(state.GetSubjects()) { StringTable.wbd() };
            var credits = state.GetResults()
                .Where(pair => { int grade = Array.IndexOf(ChoiceOptions.Grades, pair.Value); return grade >= 0 && grade <= LastCreditGrade; })
                .Select(pair => pair.Key)
                .ToList();

            var result = new Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>>();
            for (int i = 0; i < ProgramCatalog.CategoryValues.Length; i++)
            {
                var byKind = new Dictionary<string, Dictionary<string, List<Course>>>();
                foreach (var department in AppServices.GetInstitution(ProgramCatalog.CategoryValues[i]).Departments)
                {
                    if (state.DepartmentKinds.Count > 0 && !state.DepartmentKinds.Contains(department.Kind)) continue;

                    var courses = department.Courses.Where(course => Qualifies(course, utmeSubjects, credits)).ToList();
                    if (courses.Count == 0) continue;

                    ProgramCatalog.SortCourses(courses);
                    if (!byKind.ContainsKey(department.Kind))
                    {
                        byKind[department.Kind] = new Dictionary<string, List<Course>>();
                    }
                    byKind[department.Kind][department.Name] = courses;
                }
                if (byKind.Count > 0)
                {
                    result[ProgramCatalog.CategoryNames[i]] = byKind;
                }
            }
            return result;
        }

        private bool Qualifies(Course course, List<string> utmeSubjects, List<string> credits)
        {
            if (course.Level > state.GetCutoff()) return false;
            if (course.ProjectAssessment != null && !Meets(course.ProjectAssessment, utmeSubjects)) return false;
            if (course.ExamAssessment != null && !Meets(course.ExamAssessment, credits)) return false;
            return true;
        }

        /// <summary>
        /// Every fixed subject must be taken, and each combination must have at least its pick
        /// count taken. A subject also counts as taken when a subject paired with it is.
        /// </summary>
        public static bool Meets(SubjectSelection selection, List<string> taken)
        {
            var pairs = selection.GetPairingLookup();
            Func<string, bool> isTaken = subject => taken.Contains(subject) || (pairs.ContainsKey(subject) && pairs[subject].Any(taken.Contains));

            if (!selection.Subjects.All(isTaken)) return false;
            foreach (var combination in selection.Combinations)
            {
                if (combination.Subjects().Count(isTaken) < combination.PickCount()) return false;
            }
            return true;
        }
    }
}
