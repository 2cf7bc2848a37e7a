/*
 * Builds a study set from a dictionary of strings, several of whose values are JSON documents:
 * ordered item ids, item records, metadata, and lists of ids per category. Each item record
 * becomes a MapItem, numbered from 1 in list order, and lookups by id rely on Items and OrderedIds
 * sharing positions. Category queries resolve ids through those positions, and BuildChoices makes
 * the list of question labels from the metadata keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Controls;
using Newtonsoft.Json;
using System.IO;

namespace Dialogs
{
    class StudyGroup
    {
        public enum AttrType { TEXT, FILE }

        public const string StudyModeLabel = "Study Mode";
        public const string GroupOfLabel = "Group of";
        public const string FactsLabel = "Facts";

        public string Prefix = StringTable.GetString3(), Heading = StringTable.GetString3(), Footer = StringTable.GetString3(), BasePath = StringTable.GetString3(), FullPath = StringTable.GetString3(), FileName = StringTable.GetString3();
        public List<String> OrderedIds = new List<String>();
        public Dictionary<string, string> Metadata = new Dictionary<string, string>();
        public Dictionary<string, List<string>> Categories = new Dictionary<string, List<string>>();
        public List<MapItem> Items = new List<MapItem>();

        // Constructor
        public StudyGroup(String p, Dictionary<string, String> data)
        {
            
            // Each field is read with the indexer, so a missing key throws KeyNotFoundException.
            // ContentIndex.LoadItem passes an empty dictionary when decryption fails, and that
            // throws here.
            BasePath = p;
            FileName = data[StringTable.tic()];
            FullPath = Path.Combine(p, FileName);
            Prefix = data[StringTable.tid()];
            Heading = data[StringTable.tie()];
            Footer = data[StringTable.tif()];

            this.makeAnwers(); // Not making anything currently

            OrderedIds = JsonConvert.DeserializeObject<List<string>>(data[StringTable.tig()]);
            List<string> tmp = JsonConvert.DeserializeObject<List<string>>(data[StringTable.stq()]);

            Metadata = new Dictionary<string, string>();
            Metadata = JsonConvert.DeserializeObject<Dictionary<string, string>>(data[StringTable.tih()]);
            Categories = new Dictionary<string, List<string>>();
            Categories = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(data[StringTable.tii()]);
            

            int c = 0;
            foreach(string t in tmp)
            {
                c++;
                // Each list element is itself a JSON object string and is parsed separately; c is
                // already 1 for the first item.
                MapItem fd = new MapItem(JsonConvert.DeserializeObject<Dictionary<string, string>>(t), this);
                fd.SetOrder(c);
                Items.Add(fd);
            }
        }

        // Function to make this.answers
        void makeAnwers()
        {

        }

        // Return the list of item names
        public List<string> GetItemNames()
        {
            List<String> ids = Items.Select(x => x.Name).ToList<string>();
            return ids;
        }

        // Return the fact with the ID x
        public MapItem FindItemById(string x)
        {
            // The id's position in OrderedIds picks the item, which holds only while Items stays
            // in the same order.
            if (OrderedIds.Contains(x))
            {
                return Items[OrderedIds.IndexOf(x)];
            }
            return null;
        }

        // Return the fact whose name is x
        public MapItem FindItemByName(string x)
        {
            // Returns the first item whose name matches, ignoring case, or null if none does.
            return Items.FirstOrDefault(f => String.Equals(f.Name, x, StringComparison.OrdinalIgnoreCase));
        }

        // Return list of facts that fit in the group
        public List<MapItem> GetItemsInCategory(string x)
        {
            List<MapItem> groupedFacts = new List<MapItem>();

            if (!Categories.ContainsKey(x))
                return groupedFacts;

            List<string> factIDs = Categories[x];
            // Ids that are not in OrderedIds become null entries, so the result can contain nulls.
            groupedFacts.AddRange(factIDs.Select(this.FindItemById));
            
            return groupedFacts;
        }

        // Retrieve a list of group name that fact f belongs to
        public List<string> GetCategoriesOf(MapItem f) => Categories.Keys.Where(k => Categories[k].Contains(f.Key)).ToList<string>();

        // Retrieve the facts of each group by group name
        public Dictionary<string, List<MapItem>> GetItemsByCategory()
        {
            Dictionary<string, List<MapItem>> categories = new Dictionary<string, List<MapItem>>();
            foreach (string key in Categories.Keys)
            {
                // As in GetItemsInCategory, unknown ids appear as null entries in each list.
                List<MapItem> aList = Categories[key].Select(this.FindItemById).ToList();
                categories[key] = aList;
            }
            return categories;
        }

        // Retrieve the set of possible answers
        public List<string> GetChoices(bool updatable)
        {
            return BuildChoices(updatable, StringTable.GetString3());
        }

        /// <summary>
        /// Runs qtnC + 4 slots, each prefixed with annotater. Slot 0 is a fixed choice kept only
        /// when updatable, slot 1 is fixed, slots 2 to qtnC + 1 are the title-cased metadata keys,
        /// and the last two are fixed. With 3 keys and updatable false, i runs from 0 to 6, skips
        /// 0, and yields 6 choices.
        /// </summary>
        public List<string> BuildChoices(bool updatable, string annotater)
        {
            List<string> questionChoices = new List<string>();
            List<string> keys = Metadata.Keys.ToList<string>();

            int qtnC = keys.Count;

            for (int i = 0; i < qtnC + 4; i++)
            {
                string choice = StringTable.GetString3();
                if (i == 0)
                {
                    if (!updatable) continue;
                    choice = StringTable.tio();
                }
                else if (i == 1)
                {
                    choice = StringTable.tip();
                }
                else if (i <= qtnC + 1)
                {
                    choice = StringHelpers.ToTitleCase(keys[i - 2]);
                }
                else if (i == qtnC + 2)
                {
                    choice = StringTable.tiq();
                }
                else
                {
                    choice = StringTable.tir();
                }
                questionChoices.Add(annotater + choice);
            }
            return questionChoices;
        }

        public bool HasValidPrefix()
        {
            // True when Prefix ends with a fixed suffix, ignoring case, and has at most 8
            // characters, since an integer length below 8.4 is at most 8.
            return (Prefix.EndsWith(StringTable.tis(), StringComparison.OrdinalIgnoreCase) && Prefix.Length < 8.4);
        }
    }
}
