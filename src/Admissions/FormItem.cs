/*
 * Holds one field of a form description, built from a string dictionary whose keys come from
 * StringTable. Missing keys leave the default strings, and the option list is read from one entry
 * as a JSON array of strings.
 */
using App;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Admissions {
    class FormItem {

        /// <summary>
        /// These are the type values itemType is compared against elsewhere; the constructor copies
        /// the type text as given without checking it against them.
        /// </summary>
        public const string
            LabelType = "label",
            TextType = "text",
            SelectType = "select",
            CheckType = "check";

        private string
            name = StringTable.GetString3(),
            itemType = StringTable.GetString3(),
            label = StringTable.GetString3(),
            value = StringTable.GetString3();
        public string GetName() {
            return name;
        }
        public string GetItemType() {
            return itemType;
        }
        public string GetLabel() {
            return label;
        }
        public string GetValue() {
            return value;
        }

        private List<string> options;
        /// <summary>
        /// Every key is optional, so a row with none of them still yields an item with default
        /// strings and an empty option list.
        /// </summary>
        public FormItem(Dictionary<string, string> row) {
            if (row.ContainsKey(StringTable.stx())) {
                name = row[StringTable.stx()];
            }

            if (row.ContainsKey(StringTable.ulp())) {
                itemType = row[StringTable.ulp()];
            }

            if (row.ContainsKey(StringTable.uiw())) {
                label = row[StringTable.uiw()];
            }

            if (row.ContainsKey(StringTable.umi())) {
                value = row[StringTable.umi()];
            }

            options = new List<string>();
            if (row.ContainsKey(StringTable.stq())) {
                // If the entry is not a valid JSON string array, the exception is ignored and the
                // empty list assigned above stays.
                try {
                    options = JsonConvert.DeserializeObject<List<string>>(row[StringTable.stq()]);
                } catch(Exception) {
                }
            }
        }

        public void SetValue(string newValue) {
            value = newValue;
        }

        /// <summary>
        /// Null and empty both count as no value; ItemParser uses the matching HasName check to
        /// skip unnamed items.
        /// </summary>
        public bool HasValue() {
            return value != null && value.Length > 0;
        }

        public List<string> GetOptions() {
            return options;
        }

        public bool HasName() {
            return name != null && name.Length > 0;
        }
    }
}
