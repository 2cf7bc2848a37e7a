/*
 * Builds a lecture's test page: a results heading, a row of info tiles, a rules description, a
 * start button, and tiles for attempt history and results. BuildControls lays out the fixed panels
 * once, and LoadMaterial then fills them asynchronously. The data comes from the lecture's test
 * attributes, the host's content package, and a stored test record looked up by the host's display
 * name and lecture identifier. The start button either asks an unregistered user to register or
 * raises Completed. Each result tile turns stored JSON into a SessionResult and can open a results
 * dialog or an HTML attempt report in a modal.
 */
using Admissions;
using AiChat;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using IconButton = Dialogs.IconButton;

namespace App.Pages
{
    class LectureTestView : PageBase
    {
        /// <summary>
        /// Offset of the main panel from the page's left and top edges.
        /// </summary>
        private const int PanelMargin = 20;
        private const int ItemHeight = 300;
        private const int ItemWidth = 400;

        private FlowLayoutPanel mainPanel;
        private FlowLayoutPanel infoPanel;
        private Label descriptionLabel;
        private FlowLayoutPanel historyPanel;
        private FlowLayoutPanel resultsPanel;
        private IconButton startButton;

        /// <summary>
        /// Raised by the start button only when AppState.IsRegistered is true; with no subscriber
        /// the click does nothing more.
        /// </summary>
        public Action Completed;

        /// <summary>
        /// Shared spacing of 10 above and below the headings, the description label and the start
        /// button.
        /// </summary>
        private Padding itemMargin = new Padding(0, 10, 0, 10);

        public LectureTestView(PageHost host) : base(host)
        {

        }

        protected override void BuildControls()
        {
            mainPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Left = PanelMargin,
                Top = PanelMargin
            };

            mainPanel.Controls.Add(CreateHeading(StringTable.GetResultsText()));

            infoPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            mainPanel.Controls.Add(infoPanel);

            descriptionLabel = CreateDescriptionLabel();
            mainPanel.Controls.Add(descriptionLabel);

            // Resize leaves this button out when it caps widths, so it keeps its 120x32 size.
            startButton = ControlFactory.CreateClickableLabel(StringTable.GetStartText(), 120, 32, 0, 0, Theme.HoverColor, ZenteVia.Properties.Resources.start);
            startButton.Margin = itemMargin;
            mainPanel.Controls.Add(startButton);

            mainPanel.Controls.Add(CreateHeading(StringTable.GetHistoryText()));

            historyPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            mainPanel.Controls.Add(historyPanel);

            resultsPanel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.LeftToRight,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
            };
            mainPanel.Controls.Add(resultsPanel);

            // Wired once here, so rebuilding the panels is the only way a second handler could be
            // added.
            startButton.Click += new EventHandler(OnStartClicked);
        }

        private void OnStartClicked(object sender, EventArgs e)
        {
            // Unregistered users get a dialog whose button dismisses it and creates a
            // CheckoutForm; Completed is not raised on this path.
            if (!AppState.IsRegistered)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetRegisterRequiredText(), StringTable.GetRegisterTitleText(), StringTable.GetRegisterButtonText(), dialog =>
                {
                    dialog.Dismiss();
                    new CheckoutForm(ActivityNames.Navigator);
                }, null);
                return;
            }

            Completed?.Invoke();
        }

        /// <summary>
        /// AutoSize combined with the MaximumSize width that Resize sets makes long rule text wrap
        /// inside the page instead of widening it.
        /// </summary>
        private Label CreateDescriptionLabel()
        {
            return new Label
            {
                Font = FontSet.MediumFont,
                BackColor = Theme.InputColor,
                Padding = new Padding(10),
                AutoSize = true,
                Margin = itemMargin
            };
        }

        private Label CreateHeading(string text)
        {
            Label label = ControlFactory.CreateLabel(text, 0, 0, 0, 0, FontSet.LargeBoldFont);
            label.AutoSize = true;
            label.ForeColor = Theme.SecondaryColor;
            label.Margin = itemMargin;
            return label;
        }

        /// <summary>
        /// Nothing is reset here; LoadTestInfo clears and refills every dynamic panel each time a
        /// lecture is loaded.
        /// </summary>
        public override void Reset()
        {

        }

        public override Control GetControl()
        {
            return mainPanel;
        }

        public override void Resize(int width, int height)
        {
            // Example: a width of 1000 caps mainPanel at 960 and each other child at 958; a height
            // of 0 in MaximumSize means no height limit.
            int maxWidth = width - 40;
            mainPanel.MaximumSize = new Size(maxWidth, 0);
            foreach (Control control in mainPanel.Controls)
            {
                if (control != startButton)
                {
                    control.MaximumSize = new Size(maxWidth - 2, 0);
                }
            }
        }

        public override void LoadMaterial(LectureEntry lecture)
        {
            LoadTestInfo(lecture);
        }

        /// <summary>
        /// Fills the info tiles and the rules text first, then the history and result tiles, all
        /// from one record lookup.
        /// </summary>
        private async Task LoadTestInfo(LectureEntry lecture)
        {
            ZenteVia.LectureTestAttribute test = lecture.Test;
            ContentPackage package = host.GetContext();
            int questionCount;

            // QuestionNumber is text. When it parses, as "12" gives 12, that number is used.
            // Otherwise the count comes from the objective or theory bank's group for the subject,
            // weighted by season, or is 0 when no group matches.
            if (!int.TryParse(test.QuestionNumber, out questionCount))
            {
                ExamSection section = null;

                if (test.IsObjective)
                {
                    section = package.ObjectiveBank;
                }
                else
                {
                    section = package.TheoryBank;
                }

                QuizSet group = section.FindGroup(test.Subject);

                if (group == null)
                {
                    questionCount = 0;
                }
                else
                {
                    questionCount = group.GetTopicWeight(test.Season);
                }
            }

            // The lookup runs off the UI thread; a null record means the user has no stored
            // attempt for this lecture.
            ZenteVia.LectureTestTable record = await Task.Run(() => LectureDataAccess.FindTestByUsernameAndMaterial(host.DisplayName(), lecture.Identifier()));

            // Clearing first keeps tiles from stacking up when another lecture is loaded into the
            // same page.
            infoPanel.Controls.Clear();

            infoPanel.Controls.Add(CreateInfoPanel(StringTable.GetQuestionCountLabel(), questionCount.ToString()));

            // The rules text is built by appending fragments. Time limit and total marks appear
            // only outside study mode; the pass mark, shown with a percent sign, appears only in
            // pass mode.
            string rules = StringTable.GetRulesIntro();
            if (!test.IsStudyMode())
            {
                infoPanel.Controls.Add(CreateInfoPanel(StringTable.GetTimeLimitLabel(), FormatHelper.SecondsTextToClock(test.Duration.ToString())));
                infoPanel.Controls.Add(CreateInfoPanel(StringTable.GetTotalMarksLabel(), test.ObtainableMark.ToString()));
            }
            if (test.IsPassMode())
            {
                infoPanel.Controls.Add(CreateInfoPanel(StringTable.GetPassMarkLabel(), test.PassMark + StringTable.GetPercentSign()));
                rules += StringTable.GetPassRuleText();
            }
            if (test.EnableChatBot)
            {
                rules += StringTable.GetChatBotRuleText();
            }
            // Exactly one of three retake texts is appended: retakes allowed, else first attempt
            // when there is no record, else no retake.
            if (test.Retake)
            {
                rules += StringTable.GetRetakeAllowedText();
            }
            else if (record == null)
            {
                rules += StringTable.GetFirstAttemptText();
            }
            else
            {
                rules += StringTable.GetNoRetakeText();
            }

            descriptionLabel.Text = rules;

            historyPanel.Controls.Clear();
            resultsPanel.Controls.Clear();

            // History and result tiles appear only for an existing record. Of the two result
            // tiles, only the best-result tile gets a review button.
            if (record != null)
            {
                historyPanel.Controls.Add(CreateInfoPanel(StringTable.GetAttemptsLabel(), record.AttemptCount.ToString()));
                historyPanel.Controls.Add(CreateInfoPanel(StringTable.GetLastAttemptLabel(), FormatHelper.ToTimeAgo(record.LastDate)));

                resultsPanel.Controls.Add(CreateResultPanel(record.FirstResult, StringTable.GetFirstResultTitle(), ControlPaint.LightLight(Theme.IconColor), false));
                resultsPanel.Controls.Add(CreateResultPanel(record.BestResult, string.Format(StringTable.GetBestResultTitleFormat(), record.BestAttemptNumber), Theme.LightestColor, true));
            }
        }

        /// <summary>
        /// Builds a 400x60 tile with the label 20 px from the left and the value badge
        /// right-aligned 20 px from the right, both vertically centred. Example: an 80 px wide
        /// badge gets Left 300, and a 20 px high label gets Top 20.
        /// </summary>
        private Panel CreateInfoPanel(string label, string value)
        {
            int width = 400;
            int height = 60;

            Panel panel = new Panel
            {
                BackColor = Theme.HighlightColor,
                Width = width,
                Height = height,
                Margin = new Padding(0, 10, 10, 0)
            };
            Label nameLabel = ControlFactory.CreateLabel(label, 0, 0, 0, 0, null);
            RoundedLabel valueLabel = ControlFactory.CreateTextBadge(value, null, null);
            nameLabel.Left = 20;
            valueLabel.Left = width - 20 - valueLabel.Width;
            nameLabel.Top = (panel.Height - nameLabel.Height) / 2;
            valueLabel.Top = (panel.Height - valueLabel.Height) / 2;
            panel.Controls.Add(nameLabel);
            panel.Controls.Add(valueLabel);
            return panel;
        }

        /// <summary>
        /// Any failure to deserialize the JSON or to apply target scores returns the tile with only
        /// its title badge, at the initial height of 100.
        /// </summary>
        private Panel CreateResultPanel(string resultJson, string title, Color color, bool allowReview = false)
        {
            int width = 400;
            int height = 100;

            Panel panel = new Panel
            {
                BackColor = Theme.HighlightColor,
                Width = width,
                Height = height,
                Margin = new Padding(0, 10, 10, 0)
            };
            RoundedLabel titleLabel = ControlFactory.CreateTextBadge(title, color, null);
            titleLabel.Left = 20;
            titleLabel.Top = 20;
            panel.Controls.Add(titleLabel);

            ZenteVia.LectureTestAttribute test = host.CurrentLecture().Test;
            SessionResult result;
            try
            {
                result = new SessionResult(JsonConvert.DeserializeObject<Dictionary<string, object>>(resultJson));
                result.ApplyTargetScores(test.ObtainableMark, 0d);
            }
            catch
            {
                return panel;
            }

            // Passing means ScorePercent is at least PassMark. The tick or cross icon appears only
            // for objective tests with a PassMark above zero.
            bool passed = result.ScorePercent() >= test.PassMark;

            if (test.IsObjective && test.PassMark > 0)
            {
                PictureBox passIcon = new PictureBox
                {
                    Width = titleLabel.Height,
                    Height = titleLabel.Height,
                    Left = width - 20 - titleLabel.Height,
                    Top = 20,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Image = passed ? ZenteVia.Properties.Resources.correct : ZenteVia.Properties.Resources.wrong
                };
                panel.Controls.Add(passIcon);
            }

            // Each entry becomes a row with the key label at the left and a right-aligned value
            // badge. Rows stack 20 px below the previous badge's bottom, and equal keys would keep
            // only the last value.
            Dictionary<string, string> details = new Dictionary<string, string>();
            details[StringTable.GetScoreLabel()] = string.Format(StringTable.GetScoreFormat(), result.ScoreWhole(), result.TargetWhole());
            details[StringTable.GetTimeTakenLabel()] = FormatHelper.ToClockText((long)result.ItemCount);
            // StartTime is read as Unix seconds before it is formatted with the StringTable date
            // format.
            DateTime startTime = FormatHelper.FromUnixSeconds((long)result.StartTime);
            details[StringTable.GetDateLabel()] = startTime.ToString(StringTable.GetDateFormat());

            int top = titleLabel.Bottom + 20;
            foreach (string key in details.Keys)
            {
                string value = details[key];
                Label keyLabel = ControlFactory.CreateLabel(key, 0, 0, 0, 0, null);
                RoundedLabel valueLabel = ControlFactory.CreateTextBadge(value, null, null);
                keyLabel.Left = 20;
                valueLabel.Left = width - 20 - valueLabel.Width;
                keyLabel.Top = top;
                valueLabel.Top = top;
                panel.Controls.Add(keyLabel);
                panel.Controls.Add(valueLabel);
                top = valueLabel.Bottom + 20;
            }

            int buttonWidth = 120;
            int buttonHeight = 32;
            // The buttons sit below the last detail row; the review button is placed 20 px to the
            // right of this one.
            IconButton resultButton = ControlFactory.CreateClickableLabel(StringTable.GetResultsText(), buttonWidth, buttonHeight, 20, top, Theme.SelectionColor, ZenteVia.Properties.Resources.result);
            panel.Controls.Add(resultButton);
            resultButton.Click += (sender, e) =>
            {
                // Opens a large modal showing the parsed result, with a base64 data URI made from
                // a clone of the app logo.
                ResultsDialog viewer = new ResultsDialog(result, ImageExtensions.ToBase64DataUri(AppState.LogoImage.Clone() as Image));
                ModalDialog dialog = ControlFactory.CreateModal(NiceViews.ModalSize.LARGE, NiceViews.ModalSize.LARGE);
                dialog.AddSizedControl(viewer.ContentPanel, 1f, 1f, false, StringTable.GetString3());
                dialog.Title = title + StringTable.GetResultTitleSuffix();
                dialog.AddCancelButton(StringTable.GetString10());
                dialog.ShowDialog();
            };

            if (allowReview)
            {
                IconButton reviewButton = ControlFactory.CreateClickableLabel(StringTable.GetReviewText(), buttonWidth, buttonHeight, 20 + resultButton.Right, top, Theme.GridColor, ZenteVia.Properties.Resources.questionnaire);
                panel.Controls.Add(reviewButton);
                // Loads the lecture's saved session asynchronously through the host's lecture set
                // and passes it to ShowAttemptReport.
                reviewButton.Click += (sender, e) => host.GetLectureSet().LoadSessionStateAsync(host.CurrentLecture(), ShowAttemptReport);
                // Since & binds tighter than ||, the button shows in practice mode, or in pass
                // mode only when this result passed.
                reviewButton.Visible = test.IsPracticeMode() || test.IsPassMode() & passed;
            }

            // The tile grows to fit its content: the result button's bottom plus 20.
            panel.Height = resultButton.Bottom + 20;
            return panel;
        }

        /// <summary>
        /// A null session gives a message dialog instead of a report. Otherwise the HTML for the
        /// first topic key is shown in a web browser inside a large modal, with a print action.
        /// </summary>
        private void ShowAttemptReport(PracticeSession session)
        {
            string title = StringTable.GetReportTitle();
            if (session == null)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetNoReportMessage(), title, StringTable.GetString3(), null, null);
                return;
            }

            WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
            browser.ScrollBarsEnabled = true;
            ModalDialog dialog = ControlFactory.CreateModal(NiceViews.ModalSize.LARGE, NiceViews.ModalSize.LARGE);
            List<string> topics = session.TopicKeys;
            LectureEntry lecture = host.CurrentLecture();
            string reportName = StringTable.GetReportNamePrefix() + lecture.FlatName();
            // Only the first entry of TopicKeys is rendered, under a name made from a StringTable
            // prefix and the lecture's flat name.
            string html = HtmlReportBuilder.BuildSectionHtml(session, topics[0], reportName, true);
            dialog.AddSizedControl(browser, 1f, 1f, false, StringTable.GetString3());
            browser.DocumentText = html;
            dialog.Title = title;
            dialog.AddCancelButton(StringTable.GetString10());
            // The prepended action opens the browser's print dialog for the rendered report.
            dialog.PrependActionButton(StringTable.GetString51(), null, (sender, e) => browser.ShowPrintDialog(), StringTable.GetString3(), StringTable.GetString3());
            dialog.ShowDialog();
        }
    }
}
