/*
 * Loads an SVG map from the asset path that ContentIndex gives for a name and, for any name other
 * than three special ones, collects the item names of the matching StudyGroup. RenderBitmap writes
 * the caption either onto the root element or onto the elements named after those items. It then
 * writes dictionary values onto named descendants, matched exactly or by edit distance, and
 * rasterizes either the whole document or only the item elements. Size and caption are set through
 * the accessors before rendering, and ReplaceAliases rewrites flags through a fixed replacement
 * table.
 */
using Welnora.SVGraphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using App;
using App.Controls;
using App.Navigation;
using SkiaSharp;

namespace Dialogs
{
    class ImageRenderer
    {
        private SvgDocument mmap;
        private string mMain = StringTable.GetString3(), summary = StringTable.tiz();
        /// <summary>
        /// The default 800 by 500 output size is used by RenderBitmap unless SetWidth or SetHeight
        /// change it.
        /// </summary>
        private int w = 800, h = 500;
        List<string> tems = new List<string>();

        public ImageRenderer(string mn)
        {
            mMain = mn;

            // Open MMap
            string data;
            // The index is built from the current AppState values; File.ReadAllText throws if the
            // asset file is missing, and nothing here catches it.
            ContentIndex bk = new ContentIndex(AppState.ExamRevision, AppState.ExamVersion);
            data = File.ReadAllText(bk.GetItemPath(mn));

            mmap = new SvgDocument(data);
            mmap.GetRootElement().UpdateTree();
            // For the three special names tems stays empty, so RenderBitmap puts the caption on
            // the root and renders the whole document; any other name selects elements by its
            // StudyGroup's item names.
            if(!mn.Equals(StringTable.tiv(), StringComparison.OrdinalIgnoreCase) && !mn.Equals(StringTable.tiw(), StringComparison.OrdinalIgnoreCase) && !mn.Equals(StringTable.tiu(), StringComparison.OrdinalIgnoreCase))
            {
                StudyGroup f = bk.GetItemByName(mn);
                tems.AddRange(f.GetItemNames());
            }
        }

        public string GetCaption() => summary;
        public void SetCaption(string value) => summary = value;
        public int GetWidth() => w;
        public void SetWidth(int w) => this.w = w;
        public int GetHeight() => h;
        public void SetHeight(int h) => this.h = h;

        // Extract rendered image with list which has facts to put in
        public System.Drawing.Bitmap RenderBitmap(Dictionary<string, string> dict)
        {
            // Each call writes into the one loaded document, so values from earlier calls stay on
            // elements that this call does not overwrite.
            List<SvgElement> facts = new List<SvgElement>();
            if (tems.Count == 0)
            {
                mmap.GetRootElement().SetProperty(StringTable.tja(), summary, true);
            }
            else
            {
                facts = mmap.GetRootElement().FindByNames(tems);
                this.setFactsQuestion(facts, summary);
            }

            // Set Content to its wrapper
            foreach (SvgElement item in MatchMapElements(dict, mmap.GetRootElement()))
            {
                // Lookup uses the lower-cased, trimmed element name, as MatchMapElements matched
                // it; dict keys must be lower case to match.
                string nameI = dict[item.Properties.Name.ToLower().Trim()];
                item.SetProperty(StringTable.tja(), nameI);
            }

            Bitmap bmap;
            // The same tems test as above picks the output: either the whole document at w by h,
            // or only the item elements on a transparent background with an identity transform.
            if (tems.Count == 0)
            {
                bmap = AiChat.BitmapConverter.ToBitmap(mmap.RenderBitmap(w, h, SVGContentAlignment.MiddleCenter));
            }
            else
            {
                bmap = AiChat.BitmapConverter.ToBitmap(SvgDocument.RenderElementsToBitmap(facts, w, h, SVGContentAlignment.MiddleCenter, SKMatrix.Identity, SKColors.Transparent));
            }
            return bmap;
        }

        void setFactsQuestion(List<SvgElement> facts, string qn)
        {
            foreach (SvgElement item in facts)
            {
                item.SetProperty(StringTable.tja(), qn);
            }
        }

        /// <summary>
        /// Returns the descendants to fill, one per dict key: the element whose lower-cased,
        /// trimmed name equals the key, or else the closest name by edit distance if that distance
        /// is under half the key length.
        /// </summary>
        private List<SvgElement> MatchMapElements(Dictionary<string, string> dict, SvgElement mr)
        {
            // So, dict has content in all its keys. we just put it to facts rendered....
            List<string> showup = dict.Keys.ToList();
            List<string> kl = new List<string>();
            List<SvgElement> rendered_facts = mr.GetAllDescendants();

            Dictionary<string, SvgElement> rd = new Dictionary<string, SvgElement>();
            foreach (SvgElement item in rendered_facts)
            {
                if (item.HasName())
                {
                    string tem = item.Properties.Name.ToLower().Trim();
                    kl.Add(tem);
                    // When names repeat, rd keeps the last element with that name, and Distinct
                    // leaves each name once in kl.
                    rd[tem] = item;
                }
            }
            kl = kl.Distinct().ToList<string>();

            List<SvgElement> toBeImplemented = new List<SvgElement>();
            // showup is a copy of the keys, so adding matched names to dict inside this loop does
            // not disturb the iteration.
            foreach (string item in showup)
            {
                if (kl.Contains(item))
                {
                    toBeImplemented.Add(rd[item]);
                }
                else
                {
                    // Starting at the key length means only names closer than that are kept, and
                    // the strict less-than keeps the first of equally close names. For a
                    // 7-character key, a best distance of 2 passes 2 < 7 / 2 = 3, while 3 is
                    // rejected; a 1-character key never matches fuzzily, since 1 / 2 is 0.
                    int mDist = item.Length;
                    string hit = StringTable.GetString3();
                    foreach (string rt in kl)
                    {
                        int cDist = TextTools.ComputeEditDistance(item, rt);
                        if (cDist < mDist)
                        {
                            mDist = cDist;
                            hit = rt;
                        }
                    }
                    if (mDist < item.Length / 2)
                    {
                        toBeImplemented.Add(rd[hit]);
                        // The value is copied under the matched name because RenderBitmap looks
                        // dict up by element name; the original key also stays in dict.
                        dict[hit] = dict[item];
                    }
                }
            }

            return toBeImplemented;
        }

        /// <summary>
        /// A new dictionary is built on each call, and several keys map to the same replacement.
        /// </summary>
        public static Dictionary<string, string> GetDefaultReplacements() => new Dictionary<string, string>()
        {
            [StringTable.tjb()] = StringTable.tjc(),
            [StringTable.tjd()] = StringTable.tjc(),
            [StringTable.tje()] = StringTable.tjf(),
            [StringTable.tjg()] = StringTable.tjf(),
            [StringTable.tjh()] = StringTable.tjf(),
            [StringTable.tji()] = StringTable.tjj()
        };

        /// <summary>
        /// Changes the passed array in place and returns that same array. Keys match exactly and
        /// case-sensitively, and each flag is replaced at most once, with no chaining.
        /// </summary>
        public static string[] ReplaceAliases(string[] flags)
        {
            Dictionary<string, string> df = GetDefaultReplacements();
            int l = flags.Length;
            for (int i = 0; i < l; i++)
            {
                string flag = flags[i];
                if (df.ContainsKey(flag))
                {
                    flags[i] = df[flag];
                }
            }
            return flags;
        }
    }
}
