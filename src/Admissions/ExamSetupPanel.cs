/*
 * Builds a fixed-layout exam setup form: a groups link, a name box and a start button on top, then
 * a scrolling flow of one details panel per chosen group, and mode, time, shuffle and help
 * controls below it. LoadExam must run before ChooseGroups or StartAsync, because both read
 * _section. StartAsync checks the inputs, builds a PracticeSession on a background thread, refuses
 * sessions with no topics or with empty topics, and then sets up test options and hooks. It then
 * opens an exam window and hides the host form, or first shows a trial dialog for users who are
 * not registered. The hooks send skipped, started, reviewed, resumed and paused events back to the
 * bookmark, result, feedback, search and chat methods here.
 */
using App;
using App.Controls;
using App.Editors;
using AiChat;
using Dialogs;
using Chat;
using App.Navigation;
using NiceViews;
using Practice.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Question = App.Navigation.Question;
using IconButton = Dialogs.IconButton;

namespace Admissions
{
    class ExamSetupPanel
    {
        /// <summary>
        /// Pixel gap between neighbouring controls and from the panel's right edge.
        /// </summary>
        private const int Spacing = 10;

        private Panel _root;
        private IconButton _groupsButton;
        private Panel _listPanel;
        private FlowLayoutPanel _groupFlow;
        /// <summary>
        /// Kept in step with _groupFlow's controls; both are always cleared together, and
        /// StartAsync builds one QuizSet from each entry.
        /// </summary>
        private List<DetailsPanel> _details = new List<DetailsPanel>();
        /// <summary>
        /// Fixed height of the scrolling group area; the note and every control below it are placed
        /// from this panel's bottom.
        /// </summary>
        private int _listHeight = 290;
        private ComboBox _nameBox;
        private IconButton _startButton;
        private IconButton _helpButton;
        private ComboBoxField _modeField;
        private DatePickerField _timeField;
        private DateTimePicker _timePicker;
        private CheckBox _shuffleQuestions;
        private CheckBox _shuffleOptions;
        private ExamSection _section;
        private ChatPanel _chat;

        /// <summary>
        /// Replaced by the score loaded in StartAsync and compared against in SaveResult to decide
        /// on a new-best notification.
        /// </summary>
        ZenteVia.ScoreTable _bestScore = new ZenteVia.ScoreTable();


        public ExamSetupPanel(int width, int height)
        {
            Build(width, height);
        }
        public Control Root()
        {
            return _root;
        }
        private void Build(int width, int height)
        {
            _root = new Panel { Width = width, Height = height};

            //heading
            _groupsButton = ControlFactory.CreateClickableLabel(StringTable.GroupsButtonText(), 120, 32, 10, 10, Theme.LinkColor, null);
            _root.Controls.Add(_groupsButton);
            _groupsButton.Click += (sender, args) => { ChooseGroups(); };

            //start
            _startButton = ControlFactory.CreateClickableLabel(StringTable.StartButtonText(), 120, 32, 0, 10, Theme.SelectionColor, ZenteVia.Properties.Resources.start);
            // Right-aligned: left = width - button width - 10.
            _startButton.Left = width - _startButton.Width - Spacing;
            _startButton.TextAlign = ContentAlignment.MiddleCenter;
            _startButton.SetAutoWidth(false);
            _root.Controls.Add(_startButton);

            //subject choice
            _nameBox = ControlFactory.CreateComboBox(260, 0, 0, null);
            _nameBox.Items.AddRange(AppState.LoadNameList().ToArray());
            _nameBox.Text = UserRepository.GetCurrentUser().Name.ToUpper();
            _nameBox.Top = Spacing; _nameBox.DropDownStyle = ComboBoxStyle.DropDown;
            // The name box sits just left of the start button and its label just left of the box,
            // so these positions are worked out right to left and need the start button placed
            // first.
            _nameBox.Left = _startButton.Left - _nameBox.Width-Spacing;
            _root.Controls.Add(_nameBox);

            var nameLabel = ControlFactory.CreateLabel(StringTable.NameCaption(), 10, 0, 0,0,FontSet.MediumBoldFont);
            nameLabel.Left = _nameBox.Left-nameLabel.Width;
            _root.Controls.Add(nameLabel);

            //list
            _listPanel = new Panel{ Width = width, Height = _listHeight, AutoScroll=true,Top=_groupsButton.Bottom+Spacing };
            _root.Controls.Add(_listPanel);
            _groupFlow = new FlowLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode=AutoSizeMode.GrowAndShrink,
                MaximumSize=new System.Drawing.Size(width-22,0),
                FlowDirection=FlowDirection.LeftToRight,
                Padding=new Padding(10,0,0,0)
            };
            _listPanel.Controls.Add(_groupFlow);
            

            //incompleteness
            var note = ControlFactory.CreateTextBox(StringTable.IncompleteNotice(), width - 20, 0, 0);
            // The mode field, time field, shuffle boxes and help button all take note.Bottom as
            // their top, forming one row under the note.
            note.Top = _listPanel.Bottom; note.Left = 10;
            _root.Controls.Add(note);

            //exam mode
            _modeField = FieldFactory.CreateComboField(StringTable.ModeCaption(), 296, 80, 4);
            _modeField.Selector.Items.AddRange(ModeNames);
            _modeField.Selector.Text = ModeNames[0];
            _modeField.Left = Spacing; _modeField.Top = note.Bottom;
            _root.Controls.Add(_modeField);
            // UpdateModeHint matches the selector text against the EXAM_MODES names, and any other
            // text falls to its last branch.
            _modeField.Selector.SelectedIndexChanged += (sender, args) => { UpdateModeHint(); };

            //time field
            _timeField = FieldFactory.CreateDatePickerField(StringTable.TimeCaption(), 296, 80, 4);
            _timePicker = _timeField.Picker();
            _timePicker.Format = DateTimePickerFormat.Custom;
            _timePicker.CustomFormat = StringTable.TimeFormat();
            _timePicker.ShowUpDown = true; _timePicker.Text = StringTable.DefaultTime();
            // Placed to the right of the mode field, with the shuffle panel placed to the right of
            // this field in turn.
            _timeField.Top = note.Bottom; _timeField.Left = _modeField.Right + Spacing;
            _root.Controls.Add(_timeField);
            
            //shuffle
            FlowLayoutPanel checkPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Left = _timeField.Right + Spacing, Top = note.Bottom };
            int checkWidth = 150;
            _shuffleQuestions = ControlFactory.CreateCheckBox(StringTable.ShuffleQuestionsCaption(),checkWidth,0,0,false);
            _shuffleOptions = ControlFactory.CreateCheckBox(StringTable.ShuffleOptionsCaption(),checkWidth, 0, 0,false);
            checkPanel.Controls.Add(_shuffleQuestions);checkPanel.Controls.Add(_shuffleOptions);
            _root.Controls.Add(checkPanel);

            //help button
            _helpButton = ControlFactory.CreateClickableLabel(StringTable.HelpButtonText(), 150, 32, 0, note.Bottom, Theme.WhiteColor, null);
            _helpButton.Left =  width - _helpButton.Width-Spacing;
            _root.Controls.Add(_helpButton);
            _helpButton.Click += (sender, args) => { ShowHelp(); };

            _startButton.Click += (sender, args) => 
            {
                // The task is not awaited, so the click handler returns once StartAsync reaches
                // its background await.
                StartAsync();
            };
        }
        /// <summary>
        /// Study mode hides the time field, matching StartAsync, which rejects a zero time in every
        /// mode except Study. Practice and every other text keep the field visible and differ only
        /// in the hint.
        /// </summary>
        private void UpdateModeHint()
        {
            string textval = _modeField.GetInputText();

            if (textval.Equals(ContentPackage.EXAM_MODES.Practice.ToString()))
            {
                _modeField.SetHintText(StringTable.PracticeModeHint());
                _timeField.Visible = true;
            }
            else if (textval.Equals(ContentPackage.EXAM_MODES.Study.ToString()))
            {
                _modeField.SetHintText(StringTable.StudyModeHint());
                _timeField.Visible = false;
            }
            else
            {
                _modeField.SetHintText(StringTable.ExamModeHint());
                _timeField.Visible = true;
            }
        }
        private void ShowHelp()
        {
            var dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.LARGE);
            var picture = new PictureBox{ SizeMode=PictureBoxSizeMode.Zoom,Height=200,Image= ImageExtensions.LoadImageFromFile(AppState.HistoryFilePath)};

            dialog.AddControl(picture,1f,false,StringTable.GetString3());
            dialog.AddLabel(StringTable.HelpText(),true, ContentAlignment.TopLeft,0f,1f,false,StringTable.GetString3(), null);
            dialog.Title = StringTable.HelpTitle();
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.ShowDialog();
        }
        private void ChooseGroups()
        {
            // Preselects the section's enabled group names and requires at least one choice;
            // ShowSubjects is the dialog's callback for the chosen names.
            var chooser = new ChoiceDialog(StringTable.GroupsDialogTitle(), _section.GroupNames.ToList(), ShowSubjects, null);
            chooser.MinSelection = 1;
            chooser.UnitLabel = StringTable.GroupsUnit();
            chooser.SelectedItems = _section.GetEnabledNames();
            chooser.ShowSelectAll = true;
            chooser.ItemWeight = 0.5f;
            chooser.Show(ModalSize.MEDIUM,ModalSize.LARGE);
        }
        public void ShowSubjects(List<string> names)
        {
            // The group area is rebuilt from scratch, one DetailsPanel per name looked up with
            // FindGroup, in the order given.
            _groupFlow.Controls.Clear();_details.Clear();

            foreach (var name in names)
            {
                var details = new DetailsPanel(_section.FindGroup(name));
                _groupFlow.Controls.Add(details.Panel);
                _details.Add(details);
            }
        }
        /// <summary>
        /// Resets time, mode and both shuffle boxes to the section's configured defaults, then
        /// shows its enabled groups, so any earlier choices are dropped.
        /// </summary>
        public void LoadExam(ExamSection section)
        {
            _section = section;
            _details.Clear();_groupFlow.Controls.Clear();

            _timePicker.Text = section.Config.ExamTimeLabel;
            _modeField.Selector.Text = section.Config.ExamModeLabel;
            _shuffleQuestions.Checked = section.Config.DefaultShuffleQuestions;
            _shuffleOptions.Checked = section.Config.DefaultShuffleOptions;

            ShowSubjects(section.GetEnabledNames());
        }
        public void ResetSubject()
        {
            if (_nameBox == null)
                return;

            _nameBox.Text = UserRepository.GetCurrentUser().Name.ToUpper();
        }
        /// <summary>
        /// Ignores text shorter than two characters after trimming. Otherwise it stores the text,
        /// reloads the drop-down from the returned list and writes the typed text back after the
        /// items are replaced.
        /// </summary>
        public void SearchSubjects()
        {
            string text = _nameBox.Text.Trim();
            if (text.Length < 2)
                return;

            var names = AppState.AddAndPersistEntry(text);
            _nameBox.Items.Clear();
            _nameBox.Items.AddRange(names.ToArray());
            _nameBox.Text = text;
        }

        async Task StartAsync()
        {
            if (_details.Count == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.NoGroupsMessage(),StringTable.StartErrorTitle(), StringTable.GetString3(), null, null);
                return;
            }
            string subject;
            int time;
            List<QuizSet> scripts;
            string mode;
            bool shuffle;
            bool shuffleOptions;
            PracticeSession session;

            //inputs
            subject = _nameBox.Text.Trim().ToUpper();
            // The picker text is turned into whole seconds; a result of 0 blocks starting in every
            // mode except Study.
            time = Convert.ToInt32(FormatHelper.ParseDurationToSeconds(_timePicker.Text));
            if (_modeField.GetInputText().Equals(ContentPackage.EXAM_MODES.Study.ToString()) == false && time == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.MissingTimeMessage(), StringTable.InvalidInputTitle(), StringTable.GetString3(), null, null);
                return;
            }
            // The same two-character minimum as SearchSubjects, checked on the trimmed,
            // upper-cased name.
            if (subject.Trim().Length < 2)
            {
                ControlFactory.ShowMessageDialog(StringTable.MissingNameMessage(), StringTable.InvalidInputTitle(), StringTable.GetString3(), null, null);
                return;
            }
            // One QuizSet per shown group, in display order.
            scripts = new List<QuizSet>();
            foreach (DetailsPanel i in _details)
            { scripts.Add(i.GetCriteria()); }

            mode = _modeField.GetInputText().ToUpper();
            // Start stays disabled while the session is built and is enabled again on both the
            // failure and the success path, so a second click can't start a second build.
            _startButton.Enabled = false;
            shuffle = _shuffleQuestions.Checked; shuffleOptions = _shuffleOptions.Checked;

            //generate quiz container
            try
            {
                // Control values have already been read into locals, so the background lambda
                // reads no controls; any exception it throws comes back through the await and is
                // shown with its message.
                session = await System.Threading.Tasks.Task.Run(() =>
                {
                    // Questions are shuffled only for registered users, while option shuffling
                    // follows the checkbox as it stands.
                    return new PracticeSession(scripts, time, mode, shuffle && AppState.IsRegistered, shuffleOptions, false, _section.Config.ContentName);
                });
            }
            catch (Exception ex)
            {
                _startButton.Enabled = true;
                ControlFactory.ShowMessageDialog(ex.Message, StringTable.StartErrorTitle(), StringTable.GetString3(), null, null);
                return;
            }
            session.Category = subject;
            _startButton.Enabled = true;

            //guard
            if (session.TopicKeys.Count == 0)
            {
                ControlFactory.ShowMessageDialog(StringTable.NoTopicsMessage(), StringTable.StartErrorTitle(), StringTable.GetString3(), null, null);
                return;
            }
            foreach (var i in session.TopicKeys)
            {
                var j = session.TopicMap[i];
                if (j.HasQuestions() == false)
                {
                    ControlFactory.ShowMessageDialog(StringTable.EmptyTopicPrefix() + j.SubjectName + StringTable.EmptyTopicSuffix(), StringTable.StartErrorTitle(), StringTable.GetString3(), null, null);
                    return;
                }
            }

            TestOptions options = new TestOptions();
            options.Mode(session.Mode);
            options.FullScreen(true);
            options.AllowLogout(true);
            options.IncludeUserColumn(false);

            // The quick-view text is added only for editable sections.
            if (_section.IsEditable)
            {
                options.QuickView(StringTable.QuickViewText());
            }

            TestHooks hooks = new TestHooks();
            hooks.AllowPause(true);
            hooks.AllowReview(true);
            hooks.AllowNavigation(true);

            // The host form is hidden when the exam window opens and shown again here when the
            // test completes.
            hooks.Completed = (finished) =>
            {
                _listPanel.FindForm().Show();
            };
            hooks.ItemSkipped = BookmarkQuestion;
            hooks.Started = SaveResult;
            hooks.ItemReviewed = ShowFeedback;
            hooks.Resumed = OpenSearch;
            // Only practice and study sessions show a timer and route pause to ToggleChat; the
            // chat is created below only when the timer is shown, so ToggleChat always finds _chat
            // set.
            if (session.IsPracticeMode() || session.IsStudyMode())
            {
                hooks.ShowTimer(true);
                hooks.Paused = ToggleChat;
            }
            else
            {
                hooks.ShowTimer(false);
            }

            // Every start saves the subject name to the persisted name list.
            AppState.AddAndPersistEntry(subject);

            //update scores
            ScoreRepository.LoadScore(StringTable.AppContentName(), StringTable.ScoreCategory(), (score) =>
            {
                _bestScore = score;
            });

            // Registered users go straight in. Others get a trial dialog whose start button
            // repeats the same steps and whose upgrade button opens checkout instead.
            if (AppState.IsRegistered)
            {
                if (hooks.ShowTimer())
                {
                    OpenChat(subject);
                }
                ExamWindow window = new ExamWindow(session, UserProfile.LoadProfilePhoto(false), options, hooks);

                window.Start();
                //switch off this window
                _listPanel.FindForm().Hide();
            }
            else
            {
                var dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.MEDIUM);
                dialog.Title = StringTable.TrialTitle();
                dialog.AddLabel(StringTable.TrialMessage(), false, ContentAlignment.MiddleCenter, 1, 1, false, StringTable.GetString3(), null);
                dialog.AnchorTop = true;
                dialog.ShowTitle = false;
                dialog.PrependActionButton(StringTable.StartButtonText(), null, (sender, args) => 
                {
                    dialog.Dismiss();
                    if (hooks.ShowTimer())
                    {
                        OpenChat(subject);
                    }

                    ExamWindow window = new ExamWindow(session, UserProfile.LoadProfilePhoto(false), options, hooks);

                    window.Start();
                    //switch off this window
                    _listPanel.FindForm().Hide();
                },StringTable.GetString3(), StringTable.GetString3());

                dialog.AddActionButton(StringTable.UpgradeButtonText(), null, (sender, args)=> 
                {
                    dialog.Dismiss();
                    // The checkout form is only constructed here and is not kept.
                    new CheckoutForm(Form.ActiveForm);
                }, StringTable.GetString3(), StringTable.GetString3());

                dialog.ShowDialog();
            }
        }

        private void OpenChat(string subject)
        {
            _chat = TutorChatStore.CreateChatDialog(StringTable.AppContentName(), subject, null);
        }

        /// <summary>
        /// Refuses while the session is inactive unless it is in study mode. Otherwise it toggles
        /// the chat: it hides a visible window, or loads the current question into the chat and
        /// shows it over the active form.
        /// </summary>
        private void ToggleChat(PracticeSession session)
        {
            if (!session.IsActive && !session.IsStudyMode())
            {
                ControlFactory.ShowMessageDialog(StringTable.ChatUnavailableMessage(), StringTable.ChatUnavailableTitle(), StringTable.GetString3(), null, null);
                return;
            }

            if (_chat.Window.Visible)
            {
                _chat.Dismiss();
                return;
            }

            //check start
            AskAboutQuestion(session.GetCurrentTopic().CurrentQuestion);
            _chat.ShowAt(Form.ActiveForm);
        }
        private void AskAboutQuestion(Question question)
        {
            string text = question.ToDisplayText(StringTable.QuestionDisplayFormat());
            string subject = question.GetSubject();
            string url = Chat.ReportBuilder.BuildUrl(UserRepository.GetCurrentUser().Name, text, subject);
            // The lower-cased question path keys both the conversation and the stored chat
            // records.
            string path = question.Path.ToLower();

            _chat.LoadConversation(url, path,true);
            TutorChatStore.LoadChatRecords(path, _chat);
        }
        /// <summary>
        /// Read-only sections count as Objective and the rest as Theory, the same mapping
        /// QuestionListHost uses when counting results. Saving the result, importing the score, the
        /// optional notification and the upload of pending records run in that order through nested
        /// callbacks.
        /// </summary>
        private void SaveResult(ExamWindow window, SessionResult result)
        {
            string examType = _section.IsReadOnly ? ContentPackage.ExamType.Objective.ToString() : ContentPackage.ExamType.Theory.ToString();
            ResultRepository.AddResultFromSummary(result, examType, window.CurrentAttempt.Mode, (saved) =>
            {
                ScoreRepository.ImportTestResult(result, StringTable.AppContentName(), (score) =>
                {
                    if (score.IsBetterThan(_bestScore))
                    {
                        string title = StringTable.NewBestTitle();
                        string message = StringTable.NewBestMessageFormat();
                        // Formats content name, score rounded to one decimal (87.46 becomes 87.5)
                        // and short duration into the message.
                        message = string.Format(message, StringTable.AppContentName(),Math.Round(score.Score,1),FormatHelper.ToShortDuration(score.Time.ToString()));
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add(StringTable.NotificationTypeKey(), StringTable.NotificationTypeValue());
                        data.Add(StringTable.NotificationTargetKey(), StringTable.NotificationTargetValue());
                        PushNotification.Publish(title, message, data);
                    }

                    ApiClient client = new ApiClient();
                    client.UploadPendingRecords(null);
                });
            });
        }
        private void BookmarkQuestion(Question question)
        {
            // Theory or Objective follows the question's own kind here, not the section's
            // read-only flag as in SaveResult.
            ZenteVia.BookmarkTable bookmark = new ZenteVia.BookmarkTable{ContentName=_section.Config.ContentName, EntryDate=FormatHelper.NowInUnixSeconds()
                ,ExamType=question.IsSubjective() ? ContentPackage.ExamType.Theory.ToString() : ContentPackage.ExamType.Objective.ToString()
                , QuestionID=question.Path, QuestionNo=question.GetRemainder(), Season=question.GetSeason(), Subject=question.GetSubject() };

            // The hash is taken only after the initializer has set every field, so it covers all
            // of them.
            bookmark.Hash = bookmark.GenerateHash();
            // The callback shows the bookmark-error message naming the question path.
            BookmarkRepository.SaveBookmark(bookmark, () =>
            {
                ControlFactory.ShowMessageDialog(StringTable.BookmarkErrorPrefix()+ question.Path + StringTable.BookmarkErrorSuffix(), StringTable.BookmarkErrorTitle(), StringTable.GetString3(), null, null);
            });
        }
        private void ShowFeedback(Question question)
        {
            ModalDialogs.ShowFeedbackDialog(question.IsSubjective() ? StringTable.TheoryFeedbackTitle() : StringTable.ObjectiveFeedbackTitle(),question.GetSubject(),question.GetSeason(),question.GetRemainder());
        }

        private void OpenSearch(PracticeSession session)
        {
            // Search is allowed under the same condition that ToggleChat requires: an active
            // session, or study mode.
            if (session.IsActive || session.IsStudyMode())
            {
                new SearchPanel();
                return;
            }

            ControlFactory.ShowMessageDialog(StringTable.SearchUnavailableMessage(), StringTable.SearchUnavailableTitle(),StringTable.GetString3(), null, null);
        }
        /// <summary>
        /// Built once from the string table; the first name is the default mode set in Build.
        /// </summary>
        public static string[] ModeNames = new string[] { StringTable.FirstModeName(), StringTable.SecondModeName(), StringTable.ThirdModeName() };
    }
}
