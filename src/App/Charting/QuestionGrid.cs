/*
 * Shows one numbered button per question for all sections in the given order, with the numbers
 * running on across sections. The constructor turns section sizes into sectionOffsets, the count
 * of questions before each section. BuildLayout creates the buttons in the same order, so number n
 * within a section maps to buttons[offset + n - 1]. currentSection, set by clicks and
 * SelectQuestion, decides which section plain numbers refer to, and clicks pass through the
 * QuestionSelecting handler, which can refuse a selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using Controls2;
using GameCore;
using Widgets;
using Resources2;

using Localization;

namespace App.Charting
{
    partial class QuestionGrid : ChapterPageBase
    {
        /// <summary>
        /// Every name in sectionNames must be a key in sizes, or the dictionary lookup throws. For
        /// sections A with 3 questions and B with 2, the offsets become A = 0 and B = 3, and
        /// totalCount is 5.
        /// </summary>
        public QuestionGrid(Dictionary<String, int> sizes, List<String> sectionNames)
        {
            sections = new List<String>();
            currentSection = Strings.EmptyText();

            sectionSizes = sizes;
            sections = sectionNames;

            sectionOffsets = new Dictionary<String, int>();

            totalCount = 0;
            foreach (String section in sectionNames)
            {
                sectionOffsets[section] = totalCount;
                totalCount += sizes[section];
            }

            BuildLayout();
        }

        protected void BuildLayout()
        {
            RootPanel = new Panel();
            RootPanel.Width = 100;
            RootPanel.Height = 200;
            RootPanel.AutoScroll = true;

            countLabel = ControlFactory.CreateLabel(Strings.AnsweredLabel(), 0, 0, 100, 0, AppFonts.Medium);
            countLabel.TextAlign = ContentAlignment.MiddleCenter;
            countLabel.Top = 40;
            countLabel.Left = 20;
            RootPanel.Controls.Add(countLabel);

            buttonPanel = new FlowLayoutPanel();
            buttonPanel.FlowDirection = FlowDirection.LeftToRight;
            buttonPanel.AutoSize = true;
            buttonPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonPanel.Top = countLabel.Bottom;
            RootPanel.Controls.Add(buttonPanel);

            buttons = new List<LevelButton>();
            // Buttons get a 4-pixel margin on the left and top only, so they pack tightly into
            // rows in the flow panel.
            Padding margin = new Padding(4, 4, 0, 0);
            int number = 0;
            foreach (String section in sections)
            {
                int count = sectionSizes[section];
                List<LevelButton> row = new List<LevelButton>();
                for (int i = 0; i < count; i++)
                {
                    // number runs across all sections, so in the example B's first button shows 4.
                    number++;

                    LevelButton button = new LevelButton();
                    button.SetNumber(number);
                    button.Width = 54;
                    button.Height = 50;
                    button.SetAccentColor(Palette.Primary);
                    button.SetBorderColor(BorderColor);
                    button.SetFillColor(Color.WhiteSmoke);
                    button.SetCornerRadius(6);
                    button.Margin = margin;
                    button.Cursor = Cursors.Hand;

                    row.Add(button);

                    // A for loop shares i across iterations, so this copy gives each click handler
                    // its own index; the handler passes it on as a 1-based number within the
                    // section.
                    int index = i;
                    button.Click +=
                            (sender, args) => OnButtonClicked(button, section, index + 1);
                }
                buttons.AddRange(row);
            }
            buttonPanel.Controls.AddRange(buttons.ToArray());
        }
        /// <summary>
        /// Converts a number within the current section to a grid-wide one; currentSection must be
        /// a key of sectionOffsets. In the example, B with 2 gives 5, the fifth button.
        /// </summary>
        public int ToQuestionNumber(int number)
        {
            return sectionOffsets[currentSection] + number;
        }
        public int ToQuestionNumberIn(String section, int number)
        {
            return sectionOffsets[section] + number;
        }
        /// <summary>
        /// Inverse of ToQuestionNumberIn: it keeps the last section whose offset is below
        /// questionNumber and returns the number relative to it. With A = 0 and B = 3, 4 gives (B,
        /// 1) and 3 gives (A, 3). The early break assumes the keys are enumerated in ascending
        /// offset order. If no offset is below questionNumber, as for 0, the result is
        /// Strings.EmptyText() and 0.
        /// </summary>
        public KeyValuePair<String, int> FindSection(int questionNumber)
        {
            String found = Strings.EmptyText();
            int number = 0;
            foreach (String section in sectionOffsets.Keys)
            {
                int offset = sectionOffsets[section];
                if (offset >= questionNumber)
                {
                    break;
                }
                found = section;
                number = questionNumber - offset;
            }
            return new KeyValuePair<string, int>(found, number);
        }
        /// <summary>
        /// With no handler subscribed the click counts as refused and nothing changes. An accepted
        /// click makes its section current and moves the single selection to this button.
        /// </summary>
        private void OnButtonClicked(LevelButton button, String section, int number)
        {
            bool accepted = QuestionSelecting?.Invoke(section, number) ?? false;
            if (!accepted)
            {
                return;
            }

            SetSection(section);

            if (selectedButton != null)
            {
                selectedButton.SetSelected(false);
            }
            button.SetSelected(true);
            selectedButton = button;
        }

        /// <summary>
        /// The root panel takes the full size, but the label and the flow panel's maximum width
        /// leave out 20 pixels, so with width 300 the label spans 260 from its left edge at 20. A
        /// maximum height of 0 leaves the height unbounded, so the buttons wrap onto new rows.
        /// </summary>
        public override void Resize(Size size)
        {
            RootPanel.Width = size.Width;
            RootPanel.Height = size.Height;

            Size inner = new Size(size.Width - 20, size.Height);
            countLabel.Width = inner.Width - countLabel.Left;
            countLabel.Invalidate();

            buttonPanel.MaximumSize = new Size(inner.Width, 0);
        }
        protected void SetSection(String section)
        {
            currentSection = section;
        }
        /// <summary>
        /// number is 1-based within section; the section is switched before the lookup so that the
        /// offset matches.
        /// </summary>
        public override void SelectQuestion(String section, int number)
        {
            if (selectedButton != null)
            {
                selectedButton.SetSelected(false);
            }
            SetSection(section);
            int index = ToQuestionNumber(number);
            buttons[index - 1].SetSelected(true);
            selectedButton = buttons[index - 1];
        }
        /// <summary>
        /// Does nothing while currentSection is null or empty; otherwise it moves the selection
        /// within the current section.
        /// </summary>
        public override void HighlightQuestion(int number)
        {
            if (String.IsNullOrEmpty(currentSection))
            {
                return;
            }
            if (selectedButton != null)
            {
                selectedButton.SetSelected(false);
            }
            int index = ToQuestionNumber(number);
            buttons[index - 1].SetSelected(true);
            selectedButton = buttons[index - 1];
        }
        /// <summary>
        /// Uses the current section's offset, then notifies listeners of the change.
        /// </summary>
        public override void SetMarked(int number, bool marked)
        {
            int index = ToQuestionNumber(number);
            buttons[index - 1].SetMarked(marked);
            NotifyChanged();
        }
        /// <summary>
        /// Finds the button through its own section, not the current one. The score is set only for
        /// answered questions, while the mark follows the level either way.
        /// </summary>
        public override void UpdateQuestion(String section, int number, LevelState level, bool answered)
        {
            int index = ToQuestionNumberIn(section, number);
            LevelButton button = buttons[index - 1];
            button.SetAnswered(answered);
            if (answered)
            {
                button.SetScore(Convert.ToSingle(level.GetScore()));
            }
            button.SetMarked(level.IsMarked());

            NotifyChanged();
        }
        /// <summary>
        /// Counts answered buttons over the whole grid, not just the current section, and shows
        /// that count against the total.
        /// </summary>
        public override void UpdateCounts()
        {
            if (String.IsNullOrEmpty(currentSection))
            {
                return;
            }
            List<LevelButton> allButtons = buttons;
            int total = allButtons.Count;
            int answered = 0;
            foreach (LevelButton button in allButtons)
            {
                answered += button.IsAnswered() ? 1 : 0;
            }
            countLabel.Text = string.Format(Strings.AnsweredFormat(), answered, total);
            countLabel.Invalidate();
        }

        /// <summary>
        /// Like UpdateQuestion, but it also sets the select type and only repaints the button,
        /// without calling NotifyChanged.
        /// </summary>
        public override void RefreshQuestion(String section, int number, LevelState level, bool answered)
        {
            int index = ToQuestionNumberIn(section, number);
            LevelButton button = buttons[index - 1];
            button.SetAnswered(answered);
            if (answered)
            {
                button.SetScore(Convert.ToSingle(level.GetScore()));
                button.SetSelectType(level.GetSelectType());
            }
            button.SetMarked(level.IsMarked());

            button.Invalidate();
        }

    }
}
