using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Dialogs;
using Question = App.Navigation.Question;

namespace Chat
{
    /// <summary>
    /// The exam window's question panel: the item label, a read-aloud toggle, the question text and
    /// one lettered option row (GameTile) per choice. A click on an option reports its 1-based
    /// number; a fill-in item reports the text typed in its answer box. Once answering is over, or at once in a randomized attempt, the chosen option gets a
    /// cross when wrong and the correct one a tick.
    /// </summary>
    internal class LookupPanel
    {
        private const int HeaderHeight = 40;
        private const int SpeechButtonSize = 32;
        private readonly Action<string> answerSelected;
        private readonly Func<Keys, bool> keyHandler;
        private readonly Panel container;
        private readonly Label itemLabel;
        private readonly IconButton speechButton;
        private readonly FlowLayoutPanel contentFlow;
        private readonly ContentViewer questionViewer;
        private readonly List<GameTile> tiles = new List<GameTile>();
        private readonly TextBox answerBox;
        private bool toggled;
        private bool canAnswer = true;

        /// <summary>
        /// Raised with the new state when the read-aloud toggle is flipped by the user.
        /// </summary>
        public Action<bool> Toggled;

        public LookupPanel(Action<string> answerSelected, int optionCount, Func<Keys, bool> keyHandler)
        {
            this.answerSelected = answerSelected;
            this.keyHandler = keyHandler;
            container = new Panel { BackColor = Theme.WhiteColor };
            container.KeyUp += (sender, args) => args.Handled = keyHandler(args.KeyData);
            itemLabel = new Label { Left = 20, Top = 0, Height = HeaderHeight, AutoSize = false, Font = FontSet.MediumBoldFont, ForeColor = Theme.DefaultTextColor, TextAlign = ContentAlignment.MiddleLeft };
            container.Controls.Add(itemLabel);
            speechButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), SpeechButtonSize, SpeechButtonSize, 0, (HeaderHeight - SpeechButtonSize) / 2, Theme.WhiteColor, ZenteVia.Properties.Resources.speech_icon);
            speechButton.Click += (sender, args) => Toggle();
            container.Controls.Add(speechButton);
            contentFlow = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Top = HeaderHeight, Left = 0 };
            container.Controls.Add(contentFlow);
            questionViewer = ControlFactory.CreateWebViewOrBrowser(100, 30, true, true);
            questionViewer.GetControl().Margin = new Padding(20, 0, 20, 10);
            contentFlow.Controls.Add(questionViewer.GetControl());
            for (int i = 0; i < optionCount; i++)
            {
                GameTile tile = new GameTile(i, OnOptionClicked);
                tile.TilePanel.Margin = new Padding(20, 0, 20, 6);
                tiles.Add(tile);
                contentFlow.Controls.Add(tile.TilePanel);
            }
            // A fill-in item (one choice, its answer text) is answered by typing; Enter gives the text.
            answerBox = new TextBox { Font = FontSet.MediumFont, Margin = new Padding(20, 0, 20, 6), Visible = false };
            answerBox.KeyUp += (sender, args) => { if (args.KeyCode == Keys.Return && canAnswer) answerSelected(answerBox.Text.Trim()); };
            contentFlow.Controls.Add(answerBox);
        }

        public Control GetContainer()
        {
            return container;
        }

        public void LayoutBounds(Size size, Point location)
        {
            container.Size = size;
            container.Location = location;
            speechButton.Left = size.Width - SpeechButtonSize - 20;
            itemLabel.Width = Math.Max(0, speechButton.Left - itemLabel.Left);
            contentFlow.Size = new Size(size.Width, Math.Max(0, size.Height - HeaderHeight));
            int rowWidth = Math.Max(0, size.Width - 40 - SystemInformation.VerticalScrollBarWidth);
            questionViewer.GetControl().Width = rowWidth;
            answerBox.Width = rowWidth;
            questionViewer.UpdateLayout();
            foreach (GameTile tile in tiles)
            {
                tile.ResizeChartAsync(new Size(rowWidth, 0));
            }
        }

        /// <summary>
        /// Shows a question. With answering open only the chosen option is marked, unless the
        /// attempt is randomized and the question already answered; then, as after answering, the
        /// ticks and crosses show and the options no longer take clicks.
        /// </summary>
        public void SubmitQuery(Question question, string label, bool answering, bool randomized)
        {
            itemLabel.Text = label;
            questionViewer.SetContent(question.Text, true);
            int answer = question.GetAnswerIndex();
            bool reveal = !answering || (randomized && question.HasAnswer());
            canAnswer = !reveal;
            bool fillIn = question.IsSingleOption();
            int correct = reveal ? (fillIn ? 1 : question.GetCorrectIndex()) : 0;
            answerBox.Visible = fillIn;
            answerBox.Text = question.GetAnswer();
            answerBox.Enabled = canAnswer;
            for (int i = 0; i < tiles.Count; i++)
            {
                GameTile tile = tiles[i];
                // A fill-in item's one choice is its answer, shown only once revealed.
                bool shown = i < question.Choices.Length && (reveal || !fillIn);
                tile.TilePanel.Visible = shown;
                if (!shown)
                {
                    continue;
                }
                tile.SetChartTitle(question.Choices[i]);
                tile.SetTileState(answer == i + 1);
                tile.SetTileFlags(reveal && answer == i + 1 && answer != correct, reveal && correct == i + 1);
                tile.TileButton.Enabled = canAnswer;
            }
        }

        /// <summary>
        /// Flips the read-aloud toggle and tells the owner.
        /// </summary>
        public void Toggle()
        {
            SetToggled(!toggled);
            Toggled?.Invoke(toggled);
        }

        /// <summary>
        /// Sets the toggle without telling the owner, as when the reading has ended.
        /// </summary>
        public void SetToggled(bool value)
        {
            toggled = value;
            speechButton.Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.speech_icon, toggled ? Theme.ButtonColor : Color.Black);
        }

        private void OnOptionClicked(LetteredCheckBox button)
        {
            if (!canAnswer)
            {
                return;
            }
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i].TileButton == button)
                {
                    answerSelected((i + 1).ToString());
                    return;
                }
            }
        }
    }
}
