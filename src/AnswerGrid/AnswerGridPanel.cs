using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using Welnora;
using Welnora.Graph;

using App;
using App.Navigation;
using Admissions;
using Chat;

namespace AnswerGrid
{
    /// <summary>Represents a panel that shows one selectable cell per question, grouped by section.</summary>
    /// <seealso cref="Chat.ReportPanelBase" />
    internal class AnswerGridPanel : Chat.ReportPanelBase
    {
        private Label captionLabel;
        private FlowLayoutPanel cellPanel;
        private List<BadgePanel> cells;
        private Dictionary<string, int> groupSizes;
        private List<string> groups;
        private string currentGroup;
        private BadgePanel selectedCell;
        private Dictionary<string, int> groupOffsets;
        private int totalCount;

        /// <summary>Initializes a new instance of the <see cref="AnswerGridPanel" /> class with the number of questions
        /// in each section.</summary>
        /// <param name="sectionAndQuestionSettings">The number of questions in each section.</param>
        /// <param name="enabledSections">The enabled sections.</param>
        public AnswerGridPanel(Dictionary<string, int> sectionAndQuestionSettings, List<string> enabledSections) : base()
        {
            // This list is replaced below by the enabledSections list itself, not a copy.
            this.groups = new List<string>();
            this.currentGroup = StringTable.GetString3();
            groupSizes = sectionAndQuestionSettings;
            groups = enabledSections;
            groupOffsets = new Dictionary<string, int>();
            totalCount = 0;
            // Offsets follow the order of enabledSections; for example, sections of 5 and 3
            // questions get offsets 0 and 5, and 8 questions in total. A section missing from the
            // settings throws here.
            foreach (string i in enabledSections)
            {
                groupOffsets[i] = totalCount;
                totalCount += sectionAndQuestionSettings[i];
            }
            this.BuildLayout();
        }
        /// <summary>Builds the caption and the cells of this panel.</summary>
        protected void BuildLayout()
        {
            panel = new Panel() { Width = 100, Height = 200, AutoScroll = true };
            this.captionLabel = ControlFactory.CreateLabel(StringTable.xno(), 0, 0, 100, 0, FontSet.MediumBoldFont);
            this.captionLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.captionLabel.Top = 40;
            this.captionLabel.Left = 20;
            panel.Controls.Add(this.captionLabel);
            this.cellPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Top = this.captionLabel.Bottom };
            panel.Controls.Add(this.cellPanel);
            cells = new List<BadgePanel>();
            Padding ps = new Padding(4, 4, 0, 0);
            int n = 0;
            foreach (string j in groups)
            {
                int l = groupSizes[j];
                List<BadgePanel> controlList = new List<BadgePanel>();
                for (int k = 0; k < l; k++)
                {
                    // Cell numbers run on across sections starting at 1, while cellIndex restarts
                    // at 0 in each section.
                    n++;
                    int questionNumber = n;
                    // The loop values are copied into locals so each click handler keeps its own
                    // number and index.
                    int cellIndex = k;
                    BadgePanel normalLabel = new BadgePanel();
                    normalLabel.SetCount(questionNumber);
                    normalLabel.Width = 54; normalLabel.Height = 50; normalLabel.SetSelectedBorderColor(Theme.LinkColor);
                    normalLabel.SetHighlightColor(Chat.ReportPanelBase.AccentColor); normalLabel.SetNormalColor(Color.WhiteSmoke);
                    normalLabel.SetCornerRadius(6); normalLabel.Margin = ps;
                    normalLabel.Cursor = Cursors.Hand;
                    controlList.Add(normalLabel);
                    normalLabel.Click += (sender, e) =>
                    {
                        // The index passed on starts at 1, as the other index methods expect.
                        this.SelectCell(normalLabel, j, cellIndex + 1);
                    };
                }
                cells.AddRange(controlList);
            }
            cellPanel.Controls.AddRange(cells.ToArray());
        }
        /// <summary>Converts a cell index in the current section to a question number.</summary>
        /// <param name="x">The index of the cell.</param>
        /// <returns>The question number.</returns>
        public int ToOverallIndex(int x)
        {
            // Section indexes start at 1, so the result is a question number that starts at 1 and
            // cells are read at number minus 1.
            return groupOffsets[this.currentGroup] + x;
        }
        /// <summary>Converts a cell index in a section to a question number.</summary>
        /// <param name="y">The section name.</param>
        /// <param name="x">The index of the cell.</param>
        /// <returns>The question number.</returns>
        public int ToAbsoluteIndex(string y, int x)
        {
            return groupOffsets[y] + x;
        }
        /// <summary>Converts a question number to a section name and cell index.</summary>
        /// <param name="questionNumber">The question number.</param>
        /// <returns>The section name and the index of the cell.</returns>
        public KeyValuePair<string, int> FindGroupAt(int questionNumber)
        {
            string s = StringTable.GetString3();
            int c = 0;
            // This walk relies on the dictionary giving keys back in insertion order, which is
            // section order. It stops at the first offset not below the number; for example, with
            // offsets 0 and 5, number 7 gives the second section and index 2.
            foreach (string j in groupOffsets.Keys)
            {
                int n = groupOffsets[j];
                if (n >= questionNumber)
                {
                    break;
                }
                s = j;
                c = questionNumber - n;
            }
            return new KeyValuePair<string, int>(s, c);
        }
        /// <summary>Selects the specified cell when the item filter accepts it.</summary>
        /// <param name="sender">The cell to select.</param>
        /// <param name="y">The section name.</param>
        /// <param name="x">The index of the cell.</param>
        private void SelectCell(BadgePanel sender, string y, int x)
        {
            // Selection needs the filter to return true; a filter that is not set blocks all
            // selection.
            if (this.ItemFilter?.Invoke(y, x) == true)
            {
                SetCurrentGroup(y);
                this.selectedCell?.SetIsSelected(false);
                sender.SetIsSelected(true);
                selectedCell = sender;
            }
        }
        /// <summary>Resizes this panel.</summary>
        /// <param name="x">The size.</param>
        public override void SetSize(Size x)
        {
            this.panel.Width = x.Width;
            this.panel.Height = x.Height;
            Size s = new Size(x.Width - 20, x.Height);
            this.captionLabel.Width = s.Width - this.captionLabel.Left;
            this.captionLabel.Invalidate();
            this.cellPanel.MaximumSize = new Size(s.Width, 0);
        }
        /// <summary>Sets the current section.</summary>
        /// <param name="x">The section name.</param>
        protected void SetCurrentGroup(string x)
        {
            currentGroup = x;
        }
        /// <summary>Selects the cell with the specified index in the specified section.</summary>
        /// <param name="x">The section name.</param>
        /// <param name="y">The index of the cell.</param>
        public override void SetHeader(string x, int y)
        {
            this.selectedCell?.SetIsSelected(false);
            SetCurrentGroup(x);
            int qn = this.ToOverallIndex(y);
            cells[qn - 1].SetIsSelected(true);
            this.selectedCell = cells[qn - 1];
        }
        /// <summary>Selects the cell with the specified index in the current section.</summary>
        /// <param name="x">The index of the cell.</param>
        public override void SetIndex(int x)
        {
            // Before any section has been selected, index calls do nothing.
            if (string.IsNullOrEmpty(this.currentGroup))
            {
                return;
            }
            this.selectedCell?.SetIsSelected(false);
            int qn = this.ToOverallIndex(x);
            cells[qn - 1].SetIsSelected(true);
            this.selectedCell = cells[qn - 1];
        }
        /// <summary>Sets the highlight of the cell with the specified index in the current section.</summary>
        /// <param name="x">The index of the cell.</param>
        /// <param name="y">Whether the cell is highlighted.</param>
        public override void SetIndexVisible(int x, bool y)
        {
            // Before any section has been selected, index calls do nothing.
            if (string.IsNullOrEmpty(this.currentGroup))
            {
                return;
            }
            int qn = this.ToOverallIndex(x);
            cells[qn - 1].SetIsHighlighted(y);
            // Unlike AddItem, this resets the panel after the change and does not just
            // invalidate the one cell.
            this.Reset();
        }
        /// <summary>Updates the cell of the specified question.</summary>
        /// <param name="y">The section name.</param>
        /// <param name="x">The index of the cell.</param>
        /// <param name="z">The question.</param>
        /// <param name="qc">Whether the score is shown.</param>
        public override void AddRow(string y, int x, Question z, bool qc)
        {
            int qn = this.ToAbsoluteIndex(y, x);
            BadgePanel lb = cells[qn - 1];
            lb.SetShowFillBand(qc);
            if (qc)
            {
                lb.SetFillLevel((float)z.GetScore());
            }
            lb.SetIsHighlighted(z.HasAnswer());
            this.Reset();
        }
        /// <summary>Refreshes the caption with the number of highlighted cells.</summary>
        public override void Reset()
        {
            if (string.IsNullOrEmpty(this.currentGroup))
            {
                return;
            }
            List<BadgePanel> lbs = this.cells;
            Int32 count = lbs.Count;
            int numCorrects = 0;
            foreach (BadgePanel lb in lbs)
            {
                // The caption counts highlighted cells across all sections, not just the current
                // one.
                numCorrects += lb.GetIsHighlighted() ? 1 : 0;
            }
            this.captionLabel.Text = string.Format(StringTable.xnp(), numCorrects, count);
            this.captionLabel.Invalidate();
        }
        /// <summary>Refreshes the cell of the specified question.</summary>
        /// <param name="y">The section name.</param>
        /// <param name="x">The index of the cell.</param>
        /// <param name="z">The question.</param>
        /// <param name="qc">Whether the score is shown.</param>
        public override void AddItem(string y, int x, Question z, bool qc)
        {
            int qn = this.ToAbsoluteIndex(y, x);
            BadgePanel lb = cells[qn - 1];
            lb.SetShowFillBand(qc);
            if (qc)
            {
                lb.SetFillLevel((float)z.GetScore());
                lb.SetBorderStep(z.GetReviews());
            }
            lb.SetIsHighlighted(z.HasAnswer());
            lb.Invalidate();
        }
    }
}
