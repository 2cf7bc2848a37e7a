  /*
   * Describes a subject requirement: fixed Subjects, combinations that each pick some subjects
   * from a group, and pairings, adding up to RequiredCount. It loads from JSON or from an XML
   * element, saves back to JSON, renders report text, and checks the counts. IsValidCombination
   * and BuildMismatchMessage apply the same checks in the same order; the second names which check
   * failed.
   */
  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;
  using App;
  using Dialogs;

  namespace Admissions {
    class SubjectSelection {
      private const string EnglishLanguageName = "English Language";
      private string language = StringTable.GetString3();
      private List<string> subjects = new List<string>();
      private List<SubjectCombination> combinations = new List<SubjectCombination>();
      private List<List<string>> pairings = new List<List<string>>();
      private int requiredCount;
      public int RequiredCount { get => requiredCount; set => requiredCount = value; }
      public string Language { get => language; set => language = value; }
      public List<string> Subjects { get => subjects; set => subjects = value; }
      public List<SubjectCombination> Combinations { get => combinations; set => combinations = value; }
      public List<List<string>> Pairings { get => pairings; set => pairings = value; }
      /// <summary>
      /// Builds an empty requirement for a given count, as Clone uses.
      /// </summary>
      public SubjectSelection(int count, string selectedLanguage = "") {
        RequiredCount = count;
        Language = selectedLanguage;
      }
      /// <summary>
      /// Reads the keys ToJson writes; each combination arrives as its own JSON string. Language is
      /// not stored in the JSON and must be supplied.
      /// </summary>
      public SubjectSelection(string json, string selectedLanguage) {
        Language = selectedLanguage;
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        RequiredCount = Convert.ToInt32(values[StringTable.wbn()]);
        Subjects = ListConverter.ToTypedList<string>(values[StringTable.wbo()]);
        var combinationTexts = ListConverter.ToTypedList<string>(values[StringTable.wbp()]);
        Combinations = new List<SubjectCombination>();
        foreach(var text in combinationTexts) Combinations.Add(new SubjectCombination(text));
        Pairings = ListConverter.ToTypedList<List<string>>(values[StringTable.wbq()]);
      }
      /// <summary>
      /// Subjects and each pairing come from comma-separated element text; Language keeps its field
      /// default.
      /// </summary>
      public SubjectSelection(XElement element) {
        RequiredCount = Convert.ToInt32(element.Attribute(StringTable.wbl()).Value);
        Subjects = element.Element(StringTable.wbr()).Value.Trim().Split(',').ToList();
        foreach(XElement child in element.Elements(StringTable.GetString273())) Combinations.Add(new SubjectCombination(child));
        foreach(XElement child in element.Elements(StringTable.wbs())) Pairings.Add(child.Value.Trim().Split(',').ToList());
      }
      public string ToJson() {
        Dictionary<string, object> values = new Dictionary<string, object>();
        values[StringTable.wbn()] = RequiredCount;
        values[StringTable.wbo()] = Subjects;
        List<string> combinationTexts = new List<string>();
        foreach(var combination in Combinations) combinationTexts.Add(combination.ToJson());
        values[StringTable.wbp()] = combinationTexts;
        values[StringTable.wbq()] = Pairings;
        return JsonConvert.SerializeObject(values);
      }
      /// <summary>
      /// Copies every list and clones each combination, so changes to the copy do not reach the
      /// original.
      /// </summary>
      public SubjectSelection Clone() {
        var copy = new SubjectSelection(RequiredCount, Language);
        copy.Subjects.AddRange(Subjects);
        foreach(var combination in Combinations) copy.Combinations.Add(combination.Clone());
        foreach(var pairing in Pairings) copy.Pairings.Add(new List<string>(pairing));
        return copy;
      }
      /// <summary>
      /// Requires Subjects to contain StringTable.wbd(), no subject shared between Subjects and any
      /// combination or between combinations, and each combination to offer more than one subject
      /// with a nonzero pick. Example: three fixed subjects, plus combinations picking 1 and 2,
      /// give a total of 6, which is valid only when RequiredCount is 6.
      /// </summary>
      public bool IsValidCombination() {
        if(!Subjects.Contains(StringTable.wbd())) return false;
        int total = Subjects.Count;
        List<string> used = new List<string>(Subjects);
        foreach(var combination in Combinations) {
          if(used.Intersect(combination.Subjects()).Count() > 0) return false;
          used.AddRange(combination.Subjects());
          total += combination.PickCount();
          if(combination.Subjects().Count <= 1 || combination.PickCount() == 0) return false;
        }
        return total == RequiredCount;
      }
      /// <summary>
      /// Returns StringTable.GetString3() when every check passes; otherwise a message naming the
      /// first failure, with combinations numbered from 1.
      /// </summary>
      public string BuildMismatchMessage(string name) {
        if(!Subjects.Contains(StringTable.wbd())) return name + StringTable.wbt();
        int total = Subjects.Count;
        int position = 0;
        List<string> used = new List<string>(Subjects);
        foreach(var combination in Combinations) {
          position++;
          if(used.Intersect(combination.Subjects()).Count() > 0) return string.Format(StringTable.wbu(), name, position);
          used.AddRange(combination.Subjects());
          total += combination.PickCount();
          if(combination.Subjects().Count <= 1 || combination.PickCount() == 0) return string.Format(StringTable.wbv(), name, position);
        }
        if(total != RequiredCount) return string.Format(StringTable.wbw(), name, RequiredCount);
        return StringTable.GetString3();
      }
      /// <summary>
      /// Joins fixed subjects and each pairing with StringTable.GetString68(), appends each
      /// combination's ToXml output, then wraps everything with the count under the same wbl
      /// attribute name the XML constructor reads.
      /// </summary>
      public string BuildReport(string name) {
        string report = StringTable.wbx() + String.Join(StringTable.GetString68(), Subjects) + StringTable.wby();
        foreach(var combination in Combinations) {
          report += combination.ToXml();
        }
        foreach(var pairing in Pairings) {
          report += StringTable.wbz() + String.Join(StringTable.GetString68(), pairing) + StringTable.wca();
        }
        report = string.Format(StringTable.wcb(), StringTable.wcc(), StringTable.wbl(), RequiredCount, StringTable.szd(), name, report, StringTable.wcc());
        return report;
      }
      /// <summary>
      /// Each subject maps to the very list of its pairing; a subject in several pairings keeps the
      /// last one. Example: [[A,B],[C,D]] maps A and B to [A,B].
      /// </summary>
      public Dictionary<string, List<string>> GetPairingLookup() {
        Dictionary<string, List<string>> lookup = new Dictionary<string, List<string>>();
        foreach(var pairing in Pairings) foreach(var subject in pairing) lookup[subject] = pairing;
        return lookup;
      }
    }
  }
