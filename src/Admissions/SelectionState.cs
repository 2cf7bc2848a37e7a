using System.Collections.Generic;
using App;

namespace Admissions
{
    /// <summary>
    /// What the learner entered in the course finder. The O'level results and the UTME subjects
    /// are needed to search; the other lists narrow the search only when they hold something.
    /// </summary>
    class SelectionState
    {
        private Dictionary<string, string> results = new Dictionary<string, string>();
        private List<string> subjects = new List<string>();
        private List<string> faculties = new List<string>();
        private List<string> locations = new List<string>();
        private string homeLocation = StringTable.GetString3();
        private int cutoff;

        public List<string> DepartmentKinds = new List<string>();

        public Dictionary<string, string> GetResults() { return results; }
        public void SetResults(Dictionary<string, string> value) { results = value; }

        public List<string> GetSubjects() { return subjects; }
        public void SetSubjects(List<string> value) { subjects = value; }

        public List<string> GetFaculties() { return faculties; }
        public void SetFaculties(List<string> value) { faculties = value; }

        public List<string> GetLocations() { return locations; }
        public void SetLocations(List<string> value) { locations = value; }

        public string GetHomeLocation() { return homeLocation; }
        public void SetHomeLocation(string value) { homeLocation = value; }

        /// <summary> 1-based index into AdmissionTexts.CutoffOptions </summary>
        public int GetCutoff() { return cutoff; }
        public void SetCutoff(int value) { cutoff = value; }

        /// <summary>
        /// The message for the first missing input, or the empty value when the search can run.
        /// </summary>
        public string ValidationMessage()
        {
            if (results.Count == 0) return StringTable.ResultsHeading();
            if (subjects.Count == 0) return StringTable.NoSubjectsText();
            return StringTable.GetString3();
        }

        public bool IsValid()
        {
            return string.IsNullOrEmpty(ValidationMessage());
        }
    }
}
