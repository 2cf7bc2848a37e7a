/*
 * Shows numbered badge tiles for one unit at a time, under a title that reports how many of that
 * unit's tiles are highlighted. BuildLayout creates every unit's tiles up front and keeps them in
 * m_Knobs, and ShowCategory swaps which unit's list sits in the flow panel. m_CurrentUnit and
 * m_SelectedKnob carry state between calls. SetIndex, SetIndexVisible and Reset act only on the
 * current unit and return early while it is null or empty, so SetHeader must set a unit first.
 * Positions are 1-based and become list indexes by subtracting one.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App;
using App.Navigation;
using Admissions;
using Chat;

namespace AnswerGrid
{
    internal partial class CategoryPicker : ReportPanelBase
    {
        /// <summary>
        /// Every key in unitKeys needs an entry in knobCount, or BuildLayout throws when it looks
        /// up that unit's tile count.
        /// </summary>
        public CategoryPicker(Dictionary<string, int> knobCount, List<string> unitKeys)
        {
            m_CurrentUnit = StringTable.GetString3();
            m_UnitKeys = new List<string>();

            m_KnobCount = knobCount;
            m_UnitKeys = unitKeys;

            BuildLayout();
        }

        protected void BuildLayout()
        {
            panel = new Panel
                    {
                        Width = 100, Height = 200,
                        AutoScroll = true
                    };

            m_Title = ControlFactory.CreateLabel(StringTable.GetPickerTitle(), 0, 0, 100, 0, FontSet.MediumBoldFont);
            m_Title.TextAlign = ContentAlignment.MiddleCenter;
            m_Title.Top = 20;
            m_Title.Left = 20;
            panel.Controls.Add(m_Title);

            m_UnitPanel = new FlowLayoutPanel
                          {
                              FlowDirection = FlowDirection.LeftToRight,
                              AutoSize = true,
                              AutoSizeMode = AutoSizeMode.GrowAndShrink,
                              Top = m_Title.Bottom
                          };
            panel.Controls.Add(m_UnitPanel);

            m_Knobs = new Dictionary<string, List<BadgePanel>>();

            Padding offset = new Padding(4, 4, 0, 0);
            foreach (var unitKey in m_UnitKeys)
            {
                int count = m_KnobCount[unitKey];

                List<BadgePanel> knobListByUnit = new List<BadgePanel>();
                // Tile i shows the number i + 1, so a count of 3 gives tiles labelled 1, 2 and 3
                // at list indexes 0, 1 and 2. A count of zero leaves the unit with an empty list.
                for (int i = 0; i < count; i++)
                {
                    var scoreBlock = new BadgePanel();
                    scoreBlock.SetCount(i + 1);
                    scoreBlock.Width = 54;
                    scoreBlock.Height = 50;
                    scoreBlock.SetSelectedBorderColor(Theme.LinkColor);
                    scoreBlock.SetHighlightColor(AccentColor);
                    scoreBlock.SetNormalColor(Color.WhiteSmoke);
                    scoreBlock.SetCornerRadius(6);
                    scoreBlock.Margin = offset;
                    scoreBlock.Cursor = Cursors.Hand;

                    knobListByUnit.Add(scoreBlock);
                    // A for loop's i is one variable shared by all iterations, so the handler
                    // captures this per-iteration copy. Capturing i would make every tile report
                    // count + 1.
                    int position = i + 1;
                    scoreBlock.Click += (sender, e) => { OnBlockClick(scoreBlock, unitKey, position); };
                }
                m_Knobs[unitKey] = knobListByUnit;
            }
        }

        private void OnBlockClick(BadgePanel block, string unit, int position)
        {
            // A click counts only when ItemFilter exists and returns true for this unit and
            // 1-based position, so with no filter every click is ignored. Selection moves to this
            // tile, but m_CurrentUnit is left unchanged.
            if (ItemFilter?.Invoke(unit, position) != true)
            {
                return;
            }

            if (m_SelectedKnob != null)
            {
                m_SelectedKnob.SetIsSelected(false);
            }
            block.SetIsSelected(true);
            m_SelectedKnob = block;
        }

        public override void SetSize(Size size)
        {
            panel.Width = size.Width;
            panel.Height = size.Height;

            // The title and the unit panel both stay 20 pixels narrower than the panel. For a
            // width of 300 the limit is 280, and with the title's Left of 20 the title gets 260.
            Size labelSize = new Size(size.Width - 20, size.Height);
            m_Title.Width = labelSize.Width - m_Title.Left;
            m_Title.Invalidate();

            m_UnitPanel.MaximumSize = new Size(labelSize.Width, 0);
        }

        /// <summary>
        /// Clearing first leaves only one unit's tiles in the flow panel. The tiles stay in m_Knobs
        /// and are reused whenever the unit is shown again.
        /// </summary>
        protected void ShowCategory(string unit)
        {
            m_CurrentUnit = unit;
            m_UnitPanel.Controls.Clear();
            m_UnitPanel.Controls.AddRange(m_Knobs[unit].ToArray());
        }

        /// <summary>
        /// Deselects the old tile before switching units, then selects the tile at position - 1 in
        /// the new unit, so position 1 is the first tile.
        /// </summary>
        public override void SetHeader(string unit, int position)
        {
            if (m_SelectedKnob != null)
            {
                m_SelectedKnob.SetIsSelected(false);
            }
            ShowCategory(unit);
            m_Knobs[unit][position - 1].SetIsSelected(true);
            m_SelectedKnob = m_Knobs[unit][position - 1];
        }

        public override void SetIndex(int position)
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }

            if (m_SelectedKnob != null)
            {
                m_SelectedKnob.SetIsSelected(false);
            }

            m_Knobs[m_CurrentUnit][position - 1].SetIsSelected(true);
            m_SelectedKnob = m_Knobs[m_CurrentUnit][position - 1];
        }

        public override void SetIndexVisible(int position, bool isWatch)
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }
            m_Knobs[m_CurrentUnit][position - 1].SetIsHighlighted(isWatch);
            Reset();
        }

        /// <summary>
        /// Takes an explicit unit, so it can update a tile that is not on screen. The fill band and
        /// score are applied only when isEnable is true. Reset recounts only the current unit, so
        /// updating another unit leaves the title figures unchanged.
        /// </summary>
        public override void AddRow(string unit, int position, Question question, bool isEnable)
        {
            var knob = m_Knobs[unit][position - 1];

            knob.SetShowFillBand(isEnable);
            if (isEnable)
            {
                knob.SetFillLevel((float) question.GetScore());
            }
            knob.SetIsHighlighted(question.HasAnswer());

            Reset();
        }

        public override void Reset()
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }

            List<BadgePanel> knobsByUnit = m_Knobs[m_CurrentUnit];

            // The title pairs the chosen count with the unit's total. With 5 tiles of which 2 are
            // highlighted, the format receives 2 and 5.
            int selectableSlots = knobsByUnit.Count;
            int chosenSlots = 0;

            foreach (var knob in knobsByUnit)
            {
                chosenSlots += knob.GetIsHighlighted() ? 1 : 0;
            }

            m_Title.Text = string.Format(StringTable.GetSelectedCountFormat(), chosenSlots, selectableSlots);
            m_Title.Invalidate();
        }

        /// <summary>
        /// Does what AddRow does and also sets the review-based border step. It repaints only this
        /// tile and does not call Reset, so the title count stays as it was.
        /// </summary>
        public override void AddItem(string unit, int position, Question question, bool isEnable)
        {
            BadgePanel block = m_Knobs[unit][position - 1];
            block.SetShowFillBand(isEnable);
            if (isEnable)
            {
                block.SetFillLevel((float) question.GetScore());
                block.SetBorderStep(question.GetReviews());
            }
            block.SetIsHighlighted(question.HasAnswer());
            block.Invalidate();
        }
    }
}
