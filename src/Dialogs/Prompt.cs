/*
 * Runs a quiz over the areas of an ImageMap. The constructor picks a mode from the search term,
 * groups areas into answer sets keyed by area name, attribute value, tag or map group, and
 * shuffles those keys. AdvancePrompt takes the next key, sets CurrentItems and fills the question
 * template, loading a picture in file mode, and reshuffles after the last key. The selection
 * methods then collect clicked areas into SelectedItems, capped at the size of CurrentItems, and
 * IsCorrect compares the two.
 */
using App;
using App.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dialogs
{
    class Prompt
    {
        private const string LocatePrompt = "Click the region on the map where [name] is located";
        private const string AttributePrompt = "Select the [item_name] whose [attribute_name] is [attribute_value]";
        private const string DescriptionPrompt = "Select the [item_name] which [attribute_value]";
        private const string CountPrompt = "Select [count] [item_plural_name] [attribute_value]";

        public bool IsStandardMode() { return !tem_search && !this_mode && !guess_flags; }
        public bool IsFileMode() { return icon; }

        // Properties
        public string Text = StringTable.GetString3();
        private Dictionary<string, List<MapArea>> queried_facts = new Dictionary<string, List<MapArea>>();
        private List<string> temCh = new List<string>();
        public List<MapArea> CurrentItems = new List<MapArea>();
        public List<MapArea> SelectedItems = new List<MapArea>();
        public System.Drawing.Image Picture;
        private ImageMap f_normal;
        private string search_tem = StringTable.GetString3();
        private bool tem_search;
        private bool this_mode;
        private bool guess_flags;
        private bool icon;
        private string condition = StringTable.GetString3();
        private string summary = StringTable.GetString3();

        /// <summary>
        /// The three mode tests are independent, so several can hold at once. BuildQuestions checks
        /// this_mode first, then standard mode, then guess_flags, and falls back to AreasByGroup,
        /// which is the tem_search case.
        /// </summary>
        public Prompt(ImageMap fc, string t, string s)
        {
            summary = s;
            search_tem = t;
            this_mode = t.ToLower().Equals(fc.Category.ToLower());
            guess_flags = t.ToLower().Equals(StringTable.tjk());
            tem_search = t.ToLower().Contains(StringTable.tjl());
            f_normal = fc;
            if(IsStandardMode())
            {
                // icon is set only in standard mode, and only when the attribute named by the
                // lower-cased term is typed FILE.
                if (fc.AttrTypes.ContainsKey(t.ToLower()) )
                {
                    if (fc.AttrTypes[t.ToLower()].Equals(ImageMap.AttrType.FILE.ToString()) )
                        icon = true;
                }
            }
            // Constructing calls AdvancePrompt once so a first question is ready; if the map has
            // no areas, temCh is empty and temCh[0] throws.
            BuildQuestions();
            AdvancePrompt();
        }

        // Initial Question messages...
        void BuildQuestions()
        {
            queried_facts = new Dictionary<string, List<MapArea>>();
            if (this_mode)
            {
                foreach (MapArea df in f_normal.Areas)
                {
                    List<MapArea> lst = new List<MapArea>();
                    lst.Add(df);
                    queried_facts[df.Name] = lst;
                    temCh.Add(df.Name);
                }
                condition = StringTable.tjm();
            }
            else if (IsStandardMode())
            {
                foreach (MapArea df in f_normal.Areas)
                {
                    List<MapArea> lst = new List<MapArea>();
                    lst.Add(df);
                    string d = df.GetAttribute(search_tem);
                    // Areas sharing an attribute value are grouped, and the value is asked once.
                    if (queried_facts.ContainsKey(d))
                        queried_facts[d].Add(df);
                    else
                    {
                        queried_facts[d] = lst;
                        temCh.Add(d);
                    }
                }
                condition = StringTable.tjn();
            }
            else if (guess_flags)
            {
                foreach (MapArea df in f_normal.Areas)
                {
                    List<MapArea> lst = new List<MapArea>();
                    lst.Add(df);
                    foreach (string im in df.Tags)
                    {
                        // Areas sharing a tag are grouped, and the tag is asked once.
                        if (queried_facts.ContainsKey(im))
                            queried_facts[im].Add(df);
                        else
                        {
                            // A copy is stored so that each tag gets its own list; sharing lst
                            // would make every tag of this area grow the same list.
                            queried_facts[im] = new List<MapArea>(lst);
                            temCh.Add(im);
                        }
                    }
                }
                condition = StringTable.tjo();
            }
            else
            {
                queried_facts = f_normal.AreasByGroup();
                temCh = queried_facts.Keys.ToList<String>();
                condition = StringTable.tjp();
            }
            // The keys are shuffled here and again after each full pass in AdvancePrompt.
            temCh = EnumerableExtensions.Shuffle(temCh, 0).ToList();
        }

        int instance = 0;

        public void AdvancePrompt()
        {
            string the_quest = temCh[instance];
            CurrentItems = queried_facts[the_quest];

            SelectedItems.Clear();
            // Placeholders are replaced in turn. The third replacement uses Description when the
            // map is searched and only one area answers, otherwise Category. The question
            // placeholder is filled below, depending on the mode.
            Text = condition.Replace(StringTable.tjq(), CurrentItems[0].Name.ToUpper())
                .Replace(StringTable.tjr(), f_normal.Description.ToUpper())
                .Replace(StringTable.tjs(), tem_search && CurrentItems.Count == 1 ? f_normal.Description.ToUpper() : f_normal.Category.ToUpper())
                .Replace(StringTable.tjt(), CurrentItems.Count.ToString())
                .Replace(StringTable.tju(), search_tem.ToUpper());

            if (this.IsFileMode())
            {
                Text = Text.Replace(StringTable.tjv(), StringTable.GetString49());
                // In file mode the key is lower-cased, two substrings in it are replaced, and the
                // result is joined under summary to give the picture path.
                string he = StringHelpers.CombinePaths(new string[] { summary, the_quest.ToLower().Replace(StringTable.GetString49(), StringTable.tgs()).Replace(StringTable.GetString29(), StringTable.tgs()) });
                Picture = ImageExtensions.LoadImageFromFile(he);
            }
            else
                Text = Text.Replace(StringTable.tjv(), (guess_flags || tem_search) ? the_quest : the_quest.ToUpper());

            // instance points at the next key and wraps to 0 after the last one, so with 3 keys
            // the calls use 0, 1, 2 and then reshuffle; each key is asked once per pass.
            instance += 1;
            if (instance >= temCh.Count)
            {
                instance = 0;
                temCh = EnumerableExtensions.Shuffle(temCh, 0).ToList();
            }
        }

        /// <summary>
        /// Adds the area unless it is already selected or the selection is already as large as the
        /// current answer; whether it is right is left to IsCorrect.
        /// </summary>
        public void GetTargetNames(MapArea df)
        {
            if (SelectedItems.Count == CurrentItems.Count || IsSelected(df))
                return;
            SelectedItems.Add(df);
        }

        public void DeselectItem(MapArea df)
        {
            if (SelectedItems.Contains(df))
                SelectedItems.Remove(df);
        }

        public bool IsSelected(MapArea df)
        {
            return SelectedItems.Contains(df);
        }

        public bool AllSelected() => SelectedItems.Count == CurrentItems.Count;

        /// <summary>
        /// Given the distinct, capped selections that GetTargetNames builds, a full selection whose
        /// members all appear in CurrentItems counts as correct.
        /// </summary>
        public bool IsCorrect()
        {
            if (!AllSelected())
                return false;
            foreach (MapArea w in SelectedItems)
            {
                if (!CurrentItems.Contains(w))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without altering the selection.
        /// </summary>
        public List<MapArea> GetSelectedItems()
        {
            List<MapArea> pt = new List<MapArea>();
            foreach (MapArea w in SelectedItems)
                pt.Add(w);
            return pt;
        }

        public string JoinCurrentNames(string s = ", ")
        {
            string al = StringTable.GetString3();
            foreach (MapArea w in CurrentItems)
                al += (al.Length == 0 ? StringTable.GetString3() : s) + w.Name;
            return al;
        }

        public string JoinSelectedNames(string s = ", ")
        {
            string al = StringTable.GetString3();
            foreach (MapArea w in SelectedItems)
                al += (al.Length == 0 ? StringTable.GetString3() : s) + w.Name;
            return al;
        }

        /// <summary>
        /// Combines the map title and the search term, so the key differs for each pairing of map
        /// and term.
        /// </summary>
        public string GetKey() => f_normal.Title + StringTable.swl() + search_tem;
    }
}
