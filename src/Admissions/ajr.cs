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
    /// number must be taken. It is written to XML by nsc and to text by nsa, and read back from
    /// either by a constructor.
    /// </summary>
    class ajr {
      private int count;
      private List<string> subjects = new List<string>();
      private ajr() {
      }
      /// <summary>
      /// The pick count is the same attribute that holds a selection's required count; the
      /// subjects are comma separated, as in SubjectSelection.
      /// </summary>
      public ajr(XElement element) {
        count = Convert.ToInt32(element.Attribute(StringTable.wbl()).Value);
        subjects = element.Value.Trim().Split(',').ToList();
      }
      /// <summary>
      /// Reads the text made by nsa, under the keys SubjectSelection.ToJson uses for the count and
      /// the subjects.
      /// </summary>
      public ajr(string text) {
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
        count = Convert.ToInt32(values[StringTable.wbn()]);
        subjects = ListConverter.ToTypedList<string>(values[StringTable.wbo()]);
      }
      public int nry() => count;
      public List<string> nrz() => subjects;
      public string nsa() {
        Dictionary<string, object> values = new Dictionary<string, object>();
        values[StringTable.wbn()] = count;
        values[StringTable.wbo()] = subjects;
        return JsonConvert.SerializeObject(values);
      }
      public ajr nsb() {
        var copy = new ajr();
        copy.count = count;
        copy.subjects = new List<string>(subjects);
        return copy;
      }
      /// <summary>
      /// The combination as the XML element the XElement constructor reads.
      /// </summary>
      public string nsc() {
        return ReportCatalog.FormatTag(StringTable.GetString273(), string.Join(StringTable.GetString68(), subjects), new Dictionary<string, object>() { { StringTable.wbl(), count } });
      }
    }
  }
