/*
 * Builds a fixed-size rounded panel that shows one quiz set's settings as icon-labelled rows and
 * writes the user's choices back into that set. The constructor stores the set and lays out the
 * rows once, in order: the title, a topic combo if there are several topics, a question-count
 * combo, and a topics edit button if there are several question ids. Each row is placed at a
 * running y position that AddRow returns. GetCriteria reads the combos into the set, and the edit
 * button opens a choice dialog whose result OnTopicsChosen stores and summarises.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Lib;
using NiceViews;

using App;
using App.Controls;
using Dialogs;
using App.Navigation;
using Practice.Views;

using pi = ZenteVia.Properties.Resources;

namespace Admissions
{
    class DetailsPanel
    {
        // Default Parameters
        public const int PanelWidth   = 296;            // Width of the panel
        /// <summary>
        /// Fixed height: rows are stacked inside it and the panel is never resized to fit them.
        /// </summary>
        private const int PanelHeight = 150;            // height
        private const int IconSize  = 30;            // Height of icons in labels

        private QuizSet     quizSet;           // Quiz set
        private RoundedPanel      panel;           // Panel

        private ComboBox topicCombo;          // Topic combo
        private ComboBox numberCombo;          // Number combo
        private Label  topicsLabel;        // Topics label text
        private IconButton     editButton;           // Edit Button

        public RoundedPanel Panel => panel;           // Returns Panel

        /// <summary>
        /// Read only while BuildPanel runs in the constructor, so assigning it afterwards does not
        /// change the row already shown.
        /// </summary>
        public string Title { get => title; set => title = value; }            // Default Text
        private string title = StringTable.GetString1875();

        private int margin  = 8;           // Left Margin
        private int gap   = 2;           // Gap
        /// <summary>
        /// Topic and count combos are right-aligned, so with width 296 and margin 8 each starts at
        /// x = 296 - 140 - 8 = 148.
        /// </summary>
        private int comboWidth = 140;          // Width of combo

        public DetailsPanel(QuizSet source)
        {
            quizSet = source;
            BuildPanel();
        }

        private void BuildPanel()
        {
            // Initialize Panel
            panel = new RoundedPanel() { Width = PanelWidth, Height = PanelHeight };          // Create Panel
            panel.FillColor = Theme.BeigeColor;                                      // Set Background Colors
            panel.Margin = new Padding(0, 0, 10, 10);
            panel.CornerRadius = 10;
            panel.AutoTransparentChildren = false;

            // Clears any earlier topic choice each time a panel is built for this set.
            quizSet.SetChosenTopics(new List<string>());

            int  y = margin;

            // a.Exam Subject
            y = AddRow(quizSet.Title, pi.subject, y, null, true);
            // Worked layout: y starts at 8 and the title row spans 8 to 38, so AddRow returns 38
            // and the next row starts at 42.
            y += margin / 2;

            // b. Date Combo
            if (quizSet.HasMultipleTopics())
            {
                // The callback runs inside AddRow before it returns, so the captured y still holds
                // this row's top and the combo lines up with the row.
                y = AddRow(Title,  pi.calendar, y, () =>
                {
                    List<string> topics = quizSet.TopicIds.ToList();
                    // Appends one extra entry from the string table after the real topic ids.
                    topics.Add(StringTable.GetString3072());
                    topicCombo = AddComboBox(topics.ToArray(), quizSet.CurrentTopic,(x) => { }, y);
                });
                y += margin / 2;
            }

            // c. Number Combo
            y = AddRow(StringTable.GetString2588(),  pi.number_hash, y, () =>
            {
                // Offers each allowed question count as text and starts on the set's default
                // count.
                numberCombo = AddComboBox(quizSet.QuestionCountArray().Select(x => x.ToString()).ToArray(), quizSet.DefaultCount.ToString(),(x) => { }, y);
            });
            y += margin / 2;

            // d. Topics
            if (quizSet.HasMultipleQuestionIds())
            {
                // As with the combos, the button is built while y still holds this row's top.
                y = AddRow(StringTable.GetString1767(),  pi.topic, y, () => AddEditButton(y));
                y += margin;
            }
        }

        /// <summary>
        /// Places an icon at the left margin and a label just right of it, vertically centred on
        /// the icon. It then runs the optional callback so callers can add controls at the same
        /// top, and returns the lower of the two bottoms as the next y.
        /// </summary>
        private int AddRow(string text, Image icon, int top, Action onAdded = null, bool bold = false)
        {
            PictureBox picture = new PictureBox() { Width = IconSize, Height = IconSize, SizeMode = PictureBoxSizeMode.Zoom, Top = top, Left = margin, Image = ImageExtensions.ApplyColorOverlay(icon, Theme.BackgroundColor), BackColor = Color.Transparent};
            panel.Controls.Add(picture);
            Label  label    = ControlFactory.CreateLabel(text, top, 0, 0, 0, bold ? FontSet.MediumBoldFont : FontSet.MediumFont);
            if(bold)
            {
                label.AutoSize = false;
                // Bold labels get a fixed width of 296 - 16 - 30 - 2 = 248 so that long titles end
                // in an ellipsis. Starting at x = 40, such a label ends 8 pixels short of the
                // panel edge.
                label.Width = PanelWidth - margin*2 - IconSize - gap;
                label.Height = IconSize;
                label.AutoEllipsis = true;
            }
            panel.Controls.Add(label);
            label.Left = picture.Right + gap;
            // Centres the label on the 30-pixel icon; a 20-pixel label at top 8 gets Top = 5 + 8 =
            // 13.
            label.Top = (IconSize - label.Height)/2 + top;
            label.BackColor = Color.Transparent;
            panel.Controls.Add(label);

            onAdded?.Invoke();
            return Math.Max(picture.Bottom , label.Bottom);
        }

        private ComboBox AddComboBox(string[] items, string text, Action<string> onChanged, int top)
        {
            ComboBox combo = ControlFactory.CreateComboBox(comboWidth, top,0,null);
            combo.Left = PanelWidth - combo.Width - margin;
            combo.Items.AddRange(items);
            combo.Text = text;
            combo.SelectedIndexChanged += (s, e) => onChanged?.Invoke(combo.Text);
            panel.Controls.Add(combo);
            return combo;
        }

        /// <summary>
        /// Right-aligns a 32-pixel button at x = 296 - 32 - 8 = 256. A status label 140 - 32 = 108
        /// wide starts at 148, so it ends exactly where the button begins.
        /// </summary>
        private void AddEditButton(int top)
        {
            int size = 32;
            editButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), size, size, 0, top, Theme.WhiteColor, null);
            editButton.Width = size;
            editButton.Height = size;
            editButton.Image = ImageExtensions.ApplyColorOverlay(pi.edit_pen, Theme.BackgroundColor);
            editButton.Left = PanelWidth -editButton.Width - margin;

            topicsLabel = ControlFactory.CreateLabel(StringTable.GetString2302(), top, 0, comboWidth - size, size, null);
            topicsLabel.Left = PanelWidth - comboWidth - margin;
            topicsLabel.TextAlign  = ContentAlignment.MiddleLeft;
            topicsLabel.BackColor = Color.Transparent;
            panel.Controls.Add(topicsLabel);
            panel.Controls.Add(editButton);

            editButton.Click += OnEditClick;
        }

        public QuizSet GetCriteria()
        {
            // When the user is not registered, the set is returned without applying the combo
            // values.
            if (!AppState.IsRegistered)
                return quizSet;

            // With a single topic there is no topic combo, so the first topic id is used instead.
            if (quizSet.HasMultipleTopics())
                quizSet.SetActiveTopic(topicCombo.Text.ToString());
            else
                quizSet.SetActiveTopic(quizSet.TopicIds[0]);

            // Convert.ToInt32 throws if the combo text is not an integer.
            quizSet.SetActiveCount(Convert.ToInt32(numberCombo.Text));
            return quizSet;
        }

        private void OnEditClick(object sender, EventArgs e)
        {
            ChoiceDialog dialog = new ChoiceDialog(StringTable.GetString2589() + quizSet.Title + StringTable.GetString2590(), quizSet.QuestionIdArray().ToList(), OnTopicsChosen, null);
            string[] chosen = quizSet.GetChosenTopicArray();
            // At least one id must stay checked, so the callback never receives an empty list from
            // a normal confirm.
            dialog.MinSelection = 1;           // Minimum Checked Item: 1
            dialog.ShowSelectAll = true;          // Check/Uncheck All
            // When no earlier choice is returned, every question id starts checked.
            if (chosen == null)
                dialog.SelectedItems = quizSet.QuestionIdArray().ToList();
            else
                dialog.SelectedItems = chosen.ToList();            // Checked Items
            dialog.UnitLabel = StringTable.GetString1767();     // Unit label
            dialog.ItemWeight = 1f;
            dialog.Show(ModalSize.LARGE,ModalSize.LARGE);
        }
        private void OnTopicsChosen(List<string> topics)
        {
            // Only registered users have the choice stored in the set, but the label below is
            // updated for everyone.
            if (AppState.IsRegistered)
                quizSet.SetChosenTopics(topics);

            // Choosing every id restores the label's initial text; otherwise the count is
            // formatted in, for example 3 when 3 of 10 are checked.
            if (topics.Count == quizSet.QuestionIdArray().Length)
                topicsLabel.Text = StringTable.GetString2302();
            else
                topicsLabel.Text = string.Format(StringTable.GetString2591(), topics.Count);
        }
    }
}
