  /*
   * Reads a JSON map of category names to subject lists, sorts each list, and keeps one sorted
   * list of all subjects. Invalid or null JSON gives an empty catalog. The category methods return
   * the stored list itself, or a new empty list when the category is missing.
   */
  using Newtonsoft.Json;
  using System.Collections.Generic;
  using App;

  namespace Admissions {
    class SubjectCatalog {
      public const string CategoryScience = "Science";
      public const string CategoryArts = "Arts";
      public const string CategoryCommercial = "Commercial";
      public const string EnglishLanguage = "English Language";
      private Dictionary<string, List<string>> subjectsByCategory;
      private List<string> allSubjects;
      public SubjectCatalog(string json) {
        subjectsByCategory = new Dictionary<string, List<string>>();
        try {
          subjectsByCategory = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(json) ?? new Dictionary<string, List<string>>();
        } catch {
        }
        allSubjects = new List<string>();
        // A subject listed under two categories appears twice in allSubjects.
        foreach(string category in subjectsByCategory.Keys) {
          subjectsByCategory[category].Sort();
          allSubjects.AddRange(subjectsByCategory[category]);
        }
        allSubjects.Sort();
      }
      public List<string> GetAllSubjects() => allSubjects;
      public List<string> ScienceSubjects() {
        if(!subjectsByCategory.ContainsKey(StringTable.wcd())) return new List<string>();
        return subjectsByCategory[StringTable.wcd()];
      }
      public List<string> ArtsSubjects() {
        if(!subjectsByCategory.ContainsKey(StringTable.wce())) return new List<string>();
        return subjectsByCategory[StringTable.wce()];
      }
      public List<string> CommercialSubjects() {
        if(!subjectsByCategory.ContainsKey(StringTable.wcf())) return new List<string>();
        return subjectsByCategory[StringTable.wcf()];
      }
      /// <summary>
      /// Works on a copy so allSubjects is unchanged; List.Remove drops only the first occurrence.
      /// </summary>
      public List<string> GetSubjectsWithoutNone() {
        List<string> subjects = new List<string>(allSubjects);
        subjects.Remove(StringTable.wbd());
        return subjects;
      }
    }
  }
