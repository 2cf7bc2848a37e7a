/*
 * Shows one lecture item at a time in a scrolling panel with previous and next links, and runs the
 * test attached to an item. ShowContent picks a viewer page by the item's kind and file type,
 * creating each viewer on first use and reusing it later. StartTest builds a practice session from
 * the matching question bank and opens an exam window, hiding the lecture window until the
 * Completed hook restores it. When a test enables the chat bot, a chat panel with one thread per
 * question is toggled by the exam's pause hook.
 */
using App;
using Admissions;
using App.Controls;
using App.Navigation;
using App.Pages;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenteVia;
using Question = App.Navigation.Question;

namespace Chat
{
	internal class LectureTestPanel
	{
		/// <summary>
		/// This is the left inset of both flows; the width arithmetic below subtracts 40, which is
		/// twice this margin, as a literal.
		/// </summary>
		private const int SideMargin = 20;

		private Panel containerPanel;

		private LectureWindow lectureWindow;

		private FlowLayoutPanel navigationPanel;

		private Panel scrollPanel;

		private FlowLayoutPanel contentFlow;

		private IconButton previousButton;

		private IconButton nextButton;

		private FlowLayoutPanel pageHost;

		/// <summary>
		/// The page hosted now; Reset is called on it before another page replaces it and in
		/// ReleaseCurrentView.
		/// </summary>
		private PageBase currentPage;

		private PdfViewerPanel pdfViewer;

		private DownloadPage downloadPage;

		private HtmlPage htmlPage;

		private ImagePage imagePage;

		private MediaViewer mediaViewer;

		private DocumentView documentView;

		private TextViewer textViewer;

		private SwipePage swipePage;

		private LectureTestView lectureTestView;

		private MenuPage menuPage;

		private ThumbnailGallery thumbnailGallery;

		private ExamWindow examWindow;

		private ChatPanel chatPanel;

		public Control GetContentPanel()
		{
			return containerPanel;
		}

		public LectureTestPanel(LectureWindow window)
		{
			lectureWindow = window;
			lectureTestView = new LectureTestView(window);
			menuPage = new MenuPage(window);
			// Finishing the test intro view starts the exam through StartTest.
			lectureTestView.Completed = StartTest;
			BuildLayout();
		}

		private void BuildLayout()
		{
			containerPanel = new Panel
			{
				Width = 200
			};
			navigationPanel = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.LeftToRight,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				MinimumSize = new Size(100, 40),
				Left = 20
			};
			scrollPanel = new Panel
			{
				AutoScroll = true
			};
			containerPanel.Controls.Add(navigationPanel);
			containerPanel.Controls.Add(scrollPanel);
			scrollPanel.Top = navigationPanel.Bottom;
			contentFlow = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.TopDown,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				Left = 20,
				Padding = new Padding(0)
			};
			scrollPanel.Controls.Add(contentFlow);
			int num = 120;
			int height = 32;
			previousButton = ControlFactory.CreateClickableLabel(StringTable.PreviousLecture(), num, height, 0, 0, Theme.LinkColor, ZenteVia.Properties.Resources.previous_arrow);
			previousButton.TextAlign = ContentAlignment.MiddleLeft;
			previousButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			previousButton.ImageAlign = ContentAlignment.MiddleLeft;
			nextButton = ControlFactory.CreateClickableLabel(StringTable.NextLecture(), num, height, 0, 0, Theme.HoverColor, ZenteVia.Properties.Resources.next_arrow);
			nextButton.TextAlign = ContentAlignment.MiddleCenter;
			nextButton.TextImageRelation = TextImageRelation.TextBeforeImage;
			nextButton.ImageAlign = ContentAlignment.MiddleRight;
			navigationPanel.Controls.Add(previousButton);
			navigationPanel.Controls.Add(nextButton);
			pageHost = new FlowLayoutPanel
			{
				FlowDirection = FlowDirection.TopDown,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
			contentFlow.Controls.Add(pageHost);
			previousButton.Click += PreviousButton_Click;
			nextButton.Click += NextButton_Click;
		}

		public void RefreshNavigation()
		{
			LectureSession session = lectureWindow.LectureSetAccessor();
			// Each link is enabled only when there is more than one item and the current one is
			// not at that end; with a single item, both stay disabled.
			previousButton.Enabled = (!session.IsFirstItem() && session.GetItems().Count > 1);
			nextButton.Enabled = (!session.IsLastItem() && session.GetItems().Count > 1);
		}

		private void GoToPrevious()
		{
			lectureWindow.SelectPrevious();
		}

		private void GoToNext()
		{
			lectureWindow.SelectNext();
		}

		public void ShowContent(LectureEntry entry)
		{
			// The old control is removed and its page reset before a new page is chosen, so
			// pageHost never holds more than one page.
			pageHost.Controls.Clear();
			if (currentPage != null)
			{
				currentPage.Reset();
				currentPage = null;
			}
			// Order matters: a test item always gets the test view. An unregistered user sees the
			// menu page for any item but the first. A file that still needs fetching gets the
			// gallery before its file type is checked.
			if (entry.IsTestKind())
			{
				currentPage = lectureTestView;
			}
			else if (!AppState.IsRegistered && !entry.IsFirst())
			{
				currentPage = menuPage;
			}
			else if (entry.IsFileKind() && entry.NeedsFetch())
			{
				if (thumbnailGallery == null)
				{
					thumbnailGallery = new ThumbnailGallery(lectureWindow);
				}
				currentPage = thumbnailGallery;
			}
			else if (entry.File.IsPDF())
			{
				if (pdfViewer == null)
				{
					pdfViewer = new PdfViewerPanel(lectureWindow);
				}
				currentPage = pdfViewer;
			}
			else if (entry.File.IsMedia())
			{
				if (mediaViewer == null)
				{
					mediaViewer = new MediaViewer(lectureWindow);
				}
				currentPage = mediaViewer;
			}
			else if (entry.IsFlashcardKind())
			{
				if (swipePage == null)
				{
					swipePage = new SwipePage(lectureWindow);
				}
				currentPage = swipePage;
			}
			else if (entry.File.IsImage())
			{
				if (imagePage == null)
				{
					imagePage = new ImagePage(lectureWindow);
				}
				currentPage = imagePage;
			}
			else if (entry.File.IsHTML())
			{
				if (htmlPage == null)
				{
					htmlPage = new HtmlPage(lectureWindow);
				}
				currentPage = htmlPage;
			}
			else if (entry.File.IsRichText())
			{
				if (textViewer == null)
				{
					textViewer = new TextViewer(lectureWindow);
				}
				currentPage = textViewer;
			}
			else if (entry.File.IsText())
			{
				if (documentView == null)
				{
					documentView = new DocumentView(lectureWindow);
				}
				currentPage = documentView;
			}
			else
			{
				// Any file type not matched above falls back to the download page.
				if (downloadPage == null)
				{
					downloadPage = new DownloadPage(lectureWindow);
				}
				currentPage = downloadPage;
			}
			if (currentPage != null)
			{
				currentPage.LoadMaterial(entry);
				// The width leaves 40 for the side margins and 10 more; for example, an 800-wide
				// scroll panel gives the page 750.
				currentPage.Resize(scrollPanel.Width - 40 - 10, scrollPanel.Height);
				pageHost.Controls.Add(currentPage.GetControl());
			}
		}

		public void ResizeContent(int width, int height)
		{
			containerPanel.Width = width;
			containerPanel.Height = height;
			scrollPanel.Width = width;
			scrollPanel.Height = height - scrollPanel.Top;
			// A height of 0 in MaximumSize leaves the flow's height unlimited while capping its
			// width 40 below the panel's.
			contentFlow.MaximumSize = new Size(width - 40, 0);
			if (currentPage != null)
			{
				currentPage.Resize(scrollPanel.Width - 40 - 10, scrollPanel.Height);
			}
		}

		private void StartTest()
		{
			LectureEntry entry = lectureWindow.AppContext().ExtraContent.CurrentEntry();
			LectureTestAttribute test = entry.Test;
			ExamSection section = null;
			// Objective tests draw from the objective bank and others from the theory bank. A
			// missing bank, subject group or topic each shows the same not-found message and
			// stops.
			if (test.IsObjective && lectureWindow.AppContext().HasObjectiveBank())
			{
				section = lectureWindow.AppContext().ObjectiveBank;
			}
			else if (!test.IsObjective && lectureWindow.AppContext().HasTheoryBank())
			{
				section = lectureWindow.AppContext().TheoryBank;
			}
			if (section == null)
			{
				ControlFactory.ShowMessageDialog(StringTable.QuestionNotFound(), StringTable.QuestionNoticeText(), StringTable.GetString3(), null, null);
				return;
			}
			QuizSet quizSet = section.FindGroup(test.Subject);
			if (quizSet == null)
			{
				ControlFactory.ShowMessageDialog(StringTable.QuestionNotFound(), StringTable.QuestionNoticeText(), StringTable.GetString3(), null, null);
				return;
			}
			if (!quizSet.TopicIds.Contains(test.Season))
			{
				ControlFactory.ShowMessageDialog(StringTable.QuestionNotFound(), StringTable.QuestionNoticeText(), StringTable.GetString3(), null, null);
				return;
			}
			quizSet.SetActiveTopic(test.Season);
			// A numeric QuestionNumber sets how many questions are asked. Text equal to
			// RandomOption, compared ignoring case, sets the flag given to ExamRecord instead. For
			// example, "20" sets the count to 20 and leaves the flag false.
			if (int.TryParse(test.QuestionNumber, out int value))
			{
				quizSet.SetActiveCount(value);
			}
			bool numbersSet = test.QuestionNumber.Equals(StringTable.RandomOption(), StringComparison.OrdinalIgnoreCase);
			ExamRecord item = new ExamRecord(quizSet, test.ShuffleQuestion, test.ShuffleOption, numbersSet, false);
			PracticeSession session = new PracticeSession(new List<ExamRecord>
			{
				item
			}, test.Duration, test.Mode, entry.FlatName());
			session.PassPercent = test.PassMark;
			session.Category = lectureWindow.DisplayName();
			TestOptions paperDisplayer = new TestOptions();
			paperDisplayer.Mode(test.Mode);
			paperDisplayer.ObtainableMark(test.ObtainableMark);
			paperDisplayer.AllowLogout(true);
			paperDisplayer.FullScreen(false);
			paperDisplayer.IncludeUserColumn(false);
			// Reviewing an item shows feedback, and answering refreshes the chat context. Started
			// records the result, Completed returns to the lecture and Paused toggles the chat
			// panel.
			TestHooks hooks = new TestHooks
			{
				ItemReviewed = ShowAnswerFeedback,
				ItemAnswered = OnItemAnswered,
				Started = OnResultReady,
				Completed = OnCompleted,
				Paused = ToggleChat
			};
			hooks.ShowTimer(test.EnableChatBot);
			hooks.ShowProgress(true);
			hooks.AllowReview(true);
			hooks.AllowNavigation(false);
			hooks.AllowPause(false);
			examWindow = new ExamWindow(session, UserProfile.LoadProfilePhoto(false), paperDisplayer, hooks);
			// The chat panel is created only for chat-enabled tests, and before the exam starts.
			if (test.EnableChatBot)
			{
				CreateChatPanel();
			}
			examWindow.Start();
			// The lecture window stays hidden during the exam; OnTestFinished shows it again.
			lectureWindow.HideWindow();
		}

		private string GetThreadKey()
		{
			// The key comes from the lowercased path of the exam's current question, so each
			// question has its own chat thread; loading, saving and syncing all use it.
			string text = examWindow.CurrentAttempt.GetCurrentTopic().CurrentQuestion.Path.ToLower();
			return lectureWindow.LectureSetAccessor().BuildThreadKey(text);
		}

		private void ToggleChat(PracticeSession session)
		{
			// A pause while the panel is visible dismisses it; otherwise the context is rebuilt
			// for the current question before the panel is shown over the exam window.
			if (chatPanel.Window.Visible)
			{
				chatPanel.Dismiss();
				return;
			}
			UpdateChatContext(session.GetCurrentTopic().CurrentQuestion);
			chatPanel.ShowAt(examWindow.Window);
		}

		private void CreateChatPanel()
		{
			chatPanel = new ChatPanel(OnChatMessagesSaved, OnChatSync);
			chatPanel.Dismissed += delegate
			{
			};
			chatPanel.VisibilityChanged += delegate
			{
			};
		}

		private void UpdateChatContext(Question question)
		{
			string newInstruction = StringTable.GetString3();
			LectureEntry entry = lectureWindow.AppContext().ExtraContent.CurrentEntry();
			// An exam-mode attempt not yet passed gets the formatted message. Otherwise a
			// completed or active attempt gets the secondary message, and anything else gets the
			// formatted one.
			if (examWindow.CurrentAttempt.IsExamMode() && !examWindow.CurrentAttempt.IsPassed())
			{
				newInstruction = ReportBuilder.BuildFormattedMessage(entry, question, lectureWindow.DisplayName());
			}
			else if (examWindow.CurrentAttempt.IsCompleted || examWindow.CurrentAttempt.IsActive)
			{
				newInstruction = ReportBuilder.BuildSecondaryMessage(entry, question, lectureWindow.DisplayName());
			}
			else
			{
				newInstruction = ReportBuilder.BuildFormattedMessage(entry, question, lectureWindow.DisplayName());
			}
			// The new instruction is loaded first; the stored history for the same thread key is
			// then fetched into chatPanel.LoadHistory.
			chatPanel.LoadConversation(newInstruction, GetThreadKey(), true);
			lectureWindow.LectureSetAccessor().FetchChatMessages(chatPanel.LoadHistory, GetThreadKey());
		}

		private void OnItemAnswered(Question question)
		{
			// The chat follows the answered question only while the panel exists and is visible.
			if (chatPanel != null && chatPanel.Window.Visible)
			{
				UpdateChatContext(question);
			}
		}

		private void OnResultReady(ExamWindow window, SessionResult result)
		{
			// Study-mode attempts are not recorded.
			if (!window.CurrentAttempt.IsStudyMode())
			{
				lectureWindow.LectureSetAccessor().RecordTestResult(result, null, delegate(bool t, bool s)
				{
					PracticeSession attempt = window.CurrentAttempt;
					// Here s gates both the notification and the saved session state. The
					// notification goes out for a passed exam or for any non-exam attempt. For
					// example, a failed exam-mode attempt with s true saves its state but
					// publishes nothing.
					if ((attempt.IsExamMode() && attempt.IsPassed() || !attempt.IsExamMode()) && s)
					{
						string text = lectureWindow.CurrentCourse().CurrentEntry().ResourceKey();
						string msg = string.Format(StringTable.CongratulationsYouScored(), lectureWindow.LectureTitle(), result.ScoreWhole(), text, FormatHelper.ToShortDuration(result.ItemCount.ToString()));
						string title = StringTable.QuizResult();
						Dictionary<string, string> data = new Dictionary<string, string>
						{
							{
								StringTable.Result(),
								StringTable.QuizResult()
							}
						};
						PushNotification.Publish(title, msg, NotifyCategory.NEW_SCORE.ToString(), data, false);
						lectureWindow.RefreshItem(100);
					}
					// This refresh does not depend on s.
					if (attempt.IsStudyMode() || !lectureWindow.CurrentLecture().Test.IsObjective)
					{
						lectureWindow.RefreshItem(100);
					}
					if (s)
					{
						lectureWindow.LectureSetAccessor().SaveSessionState(window.CurrentAttempt, lectureWindow.CurrentLecture());
					}
				});
			}
		}

		private void OnTestFinished()
		{
			LectureTestAttribute test = lectureWindow.CurrentLecture().Test;
			// chatPanel is cleared so the next chat-enabled test builds a fresh panel; the lecture
			// window then returns and reselects the current lecture.
			if (test.IsStudyMode() || !test.IsObjective)
			{
				lectureWindow.RefreshItem(100);
			}
			chatPanel = null;
			lectureWindow.ShowWindow();
			lectureWindow.SelectLecture(lectureWindow.CurrentLecture());
		}

		private void ShowAnswerFeedback(Question question)
		{
			ModalDialogs.ShowFeedbackDialog(question.IsSubjective() ? StringTable.Correct() : StringTable.Incorrect(), StringTable.YourAnswerWas() + question.GetSubject(), question.GetSeason(), question.GetRemainder());
		}

		public void ReleaseCurrentView()
		{
			if (currentPage != null)
			{
				currentPage.Reset();
			}
		}

		public void LoadBatch(List<LectureEntry> entries)
		{
			// This is the same gallery ShowContent uses for items that need fetching; every entry
			// is loaded before all items are selected.
			if (thumbnailGallery == null)
			{
				thumbnailGallery = new ThumbnailGallery(lectureWindow);
			}
			foreach (LectureEntry item in entries)
			{
				thumbnailGallery.LoadMaterial(item);
			}
			thumbnailGallery.SelectAllItems();
		}

		private void PreviousButton_Click(object sender, EventArgs e)
		{
			GoToPrevious();
		}

		private void NextButton_Click(object sender, EventArgs e)
		{
			GoToNext();
		}

		private void OnCompleted(PracticeSession session)
		{
			OnTestFinished();
		}

		private void OnChatMessagesSaved(string text, List<ChatMessage> messages)
		{
			// The thread key is computed when the call happens, so messages go to whichever
			// question is current then.
			lectureWindow.LectureSetAccessor().SaveChatMessages(messages, GetThreadKey(), null);
		}

		private void OnChatSync(string text)
		{
			lectureWindow.LectureSetAccessor().SyncChatThread(GetThreadKey(), null);
		}
	}
}
