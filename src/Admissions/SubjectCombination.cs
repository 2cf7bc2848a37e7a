  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;
  using App;
  using App.Navigation;
  using Dialogs;

  namespace Admissions {
    /// <summary>
    /// One alternative combination of a SubjectSelection: a list of subjects of which a given
    /// number must be taken. It is written to XML by ToXml and to text by ToJson, and read back from
    /// either by a constructor.
    /// </summary>
    class SubjectCombination {
      private int count;
      private List<string> subjects = new List<string>();
      private SubjectCombination() {
      }
      /// <summary>
      /// The pick count is the same attribute that holds a selection's required count; the
      /// subjects are comma separated, as in SubjectSelection.
      /// </summary>
      public SubjectCombination(XElement element) {
        count = Convert.ToInt32(element.Attribute(StringTable.wbl()).Value);
        subjects = element.Value.Trim().Split(',').ToList();
      }
      /// <summary>
      /// Reads the text made by ToJson, under the keys SubjectSelection.ToJson uses for the count and
      /// the subjects.
      /// </summary>
      public SubjectCombination(string text) {
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
        count = Convert.ToInt32(values[StringTable.wbn()]);
        subjects = ListConverter.ToTypedList<string>(values[StringTable.wbo()]);
      }
      public int PickCount() => count;
      public List<string> Subjects() => subjects;
      public string ToJson() {
        Dictionary<string, object> values = new Dictionary<string, object>();
        values[StringTable.wbn()] = count;
        values[StringTable.wbo()] = subjects;
        return JsonConvert.SerializeObject(values);
      }
      public SubjectCombination Clone() {
        var copy = new SubjectCombination();
        copy.count = count;
        copy.subjects = new List<string>(subjects);
        return copy;
      }
      /// <summary>
      /// The combination as the XML element the XElement constructor reads.
      /// </summary>
      public string ToXml() {
        return ReportCatalog.FormatTag(StringTable.GetString273(), string.Join(StringTable.GetString68(), subjects), new Dictionary<string, object>() { { StringTable.wbl(), count } });
      }
    }
  }
