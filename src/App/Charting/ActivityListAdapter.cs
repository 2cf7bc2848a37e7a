/*
 * Builds fixed-size cards for a virtual list showing the catalog channels whose IDs appear in a
 * given list, and reports card clicks as a channel ID through CourseClicked. Load keeps the
 * matching entries in catalog order and maps each kept ID to its children. It then passes that map
 * to ProgressService with SetActivityData as the callback. The callback replaces the progress map
 * and calls RefreshFlowPanel. CreateItem reads both the entry list and the progress map, so an
 * entry without progress data gets a card with only its index label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Controls2;
using GameCore;
using Localization;
using Resources2;
using Widgets;

namespace App.Charting
{
    internal class ActivityListAdapter : VirtualListSource
    {
        /// <summary>
        /// Filled by Load in catalog order; GetCount and CreateItem index into it by position.
        /// </summary>
        private List<ActivityEntry> SearchedCourses = new List<ActivityEntry>();
        /// <summary>
        /// Keyed by entry ID and replaced as a whole by SetActivityData, never merged; it starts
        /// empty.
        /// </summary>
        private Dictionary<string, ProgressInfo> searchedActivites = new Dictionary<string, ProgressInfo>();
        private readonly CourseData SourceData;

        /// <summary>
        /// Called with the ID of a clicked card; if nothing is assigned, clicks are ignored because
        /// OnCourseClicked uses a null-conditional call.
        /// </summary>
        public Action<string> CourseClicked;

        public ActivityListAdapter(CourseData courseData)
        {
            SourceData = courseData;
        }

        public void Load(string id, List<string> idList)
        {
            // Only the entry list is cleared here; the progress map keeps its old contents until
            // the callback replaces it.
            SearchedCourses.Clear();
            var channelNameMap = new Dictionary<string, List<ResourceItem>>();

            foreach (ActivityEntry lecture in SourceData.Catalog.Channels)
            {
                // Matching ignores case, so "abc" in idList keeps an entry whose ID is "ABC".
                if (!idList.Contains(lecture.GetID(), StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }

                SearchedCourses.Add(lecture);
                // The indexer overwrites, so if two catalog entries share an ID both are listed
                // but the map keeps the children of the later one.
                channelNameMap[lecture.GetID()] = lecture.Childs;
            }

            ProgressService.GetUserCourseActivity(id, channelNameMap, SetActivityData);
        }
        public override int GetCount()
        {
            return SearchedCourses.Count;
        }
        public override Control CreateItem(int index)
        {
            CardPanel flowPanel = new CardPanel
            {
                Width = 290,
                Height = 160
            };
            flowPanel.AddVtSpace(10);
            flowPanel.AddHrSpace(0);
            flowPanel.AddVtSpace(Palette.ColorCardBack);

            // Positions are shown 1-based: index 0 shows the prefix followed by "1".
            TextLabel labelIndex = ControlFactory.GetLabel(string.Concat(Strings.IndexPrefix(), (index + 1).ToString()), null);

            labelIndex.Left = 10;
            labelIndex.Top = 10;

            flowPanel.Controls.Add(labelIndex);

            ActivityEntry lecture = SearchedCourses[index];

            const int progressSize = 40;
            int courseProgress = 0;
            // With no progress data for this entry, the card is returned with only the index
            // label: no ring, image, title or click handling.
            if (searchedActivites.ContainsKey(lecture.GetID()) == false) return flowPanel;

            ProgressInfo lectureData = searchedActivites[lecture.GetID()];
            courseProgress = lectureData.GetCompletion();

            NiceProgressBar progressBar = new NiceProgressBar
            {
                Shape = NiceProgressBar.ProgressBarShape.RING,
                Width = progressSize,
                Height = progressSize,
                Top = 10,
                HasRingStroke = false,
                ProgressBackColor = Palette.ColorProgressBarGray,
                ProgressLevelColor = Palette.ColorHighlight,
                Value = courseProgress,
                StartCap = LineCap.NoAnchor,
                EndCap = LineCap.NoAnchor,
                RingStrokeThickness = 0,
                RingThickness = 4,
                Font = AppFonts.ExtraSmallFont1,
                ForeColor = Palette.ColorText,
                Text = string.Format(Strings.PercentFormat(), courseProgress)
            };
            // The card is 290 wide, so a 40-wide ring gets Left = 290 - 40 - 10 = 240, which
            // leaves a 10 px right margin.
            progressBar.Left = 290 - progressBar.Width - 10;

            flowPanel.Controls.Add(progressBar);

            Image image = Icons.CourseLogo();
            if (lecture.IsMovie())
            {
                image = CustomGraphics.ImageFromFile(lecture.GetMovieFileFullName());
            }

            PictureBox pictureBox = new PictureBox()
            {
                Width = 80,
                Height = 80,
                Left = (flowPanel.Width - 80) / 2,
                Top = 10,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = image,
            };
            flowPanel.Controls.Add(pictureBox);

            // The title sits 10 px under the picture (10 + 80 + 10 = 100) and spans the card width
            // less 10 px on each side.
            Label txt = ControlFactory.GetLabel(lecture.GetID(), pictureBox.Bottom + 10, 10, 0, 0, AppFonts.LargeFont1);
            txt.ForeColor = Palette.ColorText;
            txt.Width = flowPanel.Width - 20;
            txt.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            flowPanel.Controls.Add(txt);

            // Wired after every child is added so the recursion reaches all of them; clicking the
            // label, ring, picture or title also reports the ID.
            ChildControlClickEvent(flowPanel, lecture.GetID());

            return flowPanel;
        }

        private void OnCourseClicked(string courseId)
        {
            CourseClicked?.Invoke(courseId);
        }

        /// <summary>
        /// Recurses through all descendants; each call adds another handler, so calling it twice on
        /// the same control makes a click fire twice.
        /// </summary>
        private void ChildControlClickEvent(Control ctl, string CourseString)
        {
            ctl.Cursor = Cursors.Hand;
            ctl.Click += delegate
            {
                OnCourseClicked(CourseString);
            };
            foreach (Control c in ctl.Controls)
            {
                ChildControlClickEvent(c, CourseString);
            }
        }

        private void SetActivityData(Dictionary<string, ProgressInfo> data)
        {
            searchedActivites = data;
            RefreshFlowPanel();
        }
    }
}
