/*
 * Turns a JSON array of string-to-string objects into FormItem instances and can flatten those
 * items into a map from name to value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Admissions
{
    class ItemParser
    {
        private List<FormItem> items;

        public ItemParser(string json) {
            items = new List<FormItem>();
            // Any failure here, including input that is not an array, is swallowed and leaves the
            // list empty, so callers check HasItems rather than catch an exception.
            try {
                List<Dictionary<string, string>> rows = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);

                foreach (Dictionary<string, string> row in rows) {
                    items.Add(new FormItem(row));
                }
            } catch (Exception) {
            }
        }

        public List<FormItem> GetItems() {
            return items;
        }

        public bool HasItems() {
            return items.Count > 0;
        }

        public Dictionary<string, string> ToValueMap() {
            var values = new Dictionary<string, string>();
            foreach (FormItem x in items) {
                if (!x.HasName()) {
                    continue;
                }

                // Items that share a name overwrite each other, so the last one in the array wins.
                values[x.GetName()] = x.GetValue();
            }
            return values;
        }
    }
}
