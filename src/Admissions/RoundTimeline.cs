/*
 * Shows a list of timed exam rounds beside a detail view, and keeps each round's status up to date
 * while the clock runs. RoundTimeline builds one clickable row per round from a RoundConfig and
 * reports clicks through its onSelect callback. RoundEntry works out every time state from a start
 * epoch, a duration and a fixed posting window. TimelinePresenter builds the header, puts the
 * timeline and a RoundView side by side, and slides a ResultsPanel in and out. Both the timeline
 * and the round view run timers, and the presenter pauses and resumes them together as views
 * change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using App;
using App.Controls;
using App.Navigation;
using App.Editors;
using Dialogs;
using Chat;

namespace Admissions
{
	class RoundTimeline
	{
		/* This class handles the individual widgets and their placement */

		const int Spacing = 10;
		const int RowHeight = 70;
		const int LabelHeight = 25;
		const int Indent = 20;
		const int BadgeWidth = 80;

		/// <summary>
		/// Created in the field initializer so the constructor can size the panel and add rows to
		/// it before any setter is called.
		/// </summary>
		private Panel canvas = new Panel();
		public Panel Canvas() { return this.canvas; }
		public void Canvas(Panel x) { this.canvas = x; }

		RoundConfig config;
		int width;
		int height;
		/// <summary>
		/// A 1-based round number. It stays 0 until the first Select call, and SetHighlight ignores
		/// 0.
		/// </summary>
		int selectedIndex;
		/// <summary>
		/// These two lists fill in the same order as config.rounds, so RefreshStatuses can look up
		/// a round's badge and detail label by the round's position in the list.
		/// </summary>
		List<RoundedLabel> badges = new List<RoundedLabel>();
		List<Label> detailLabels = new List<Label>();
		List<Control> rows = new List<Control>();
		Color highlightColor = ColorTranslator.FromHtml(StringTable.vrh());
		Color normalColor = Color.Empty;
		Action<int> onSelect;
		System.Windows.Forms.Timer timer;
		bool finished = false;

		public RoundTimeline(int x, int y, RoundConfig z, Action<int> onSelect)
		{
			this.width = x;
			this.height = y;
			this.config = z;
			this.onSelect = onSelect;

			Canvas().Width = x;
			Canvas().Height = y;

			Canvas().AutoScroll = true;
			Canvas().Left = 0;
			Canvas().Top = 0;

			// Rows are built in config order, and this order has to match the order
			// RefreshStatuses walks later.
			foreach (var round in z.rounds)
			{
				var row = CreateRow(round);
				this.rows.Add(row);
				Canvas().Controls.Add(row);
			}

			// The timer is created disabled and only runs after SetTimerEnabled(true). Its ticks
			// arrive on the UI thread, which lets RefreshStatuses change labels directly.
			this.timer = new System.Windows.Forms.Timer();
			this.timer.Interval = 5000;
			this.timer.Tick += new System.EventHandler(this.OnTimerTick);
		}

		void SetHighlight(int x, bool y)
		{
			// x is a 1-based round number and is used as rows[x - 1]. This expects round n to be
			// the nth row, which holds when rounds are configured in number order.
			if (x < 1) { return; }
			if (y) { this.rows[x - 1].BackColor = this.highlightColor; }
			else { this.rows[x - 1].BackColor = normalColor; }
		}

		public void Select(int x)
		{
			// The old row is cleared before the new one is highlighted. Selecting the same round
			// again keeps its highlight and still calls onSelect once more.
			if (x != this.selectedIndex)
			{
				this.SetHighlight(this.selectedIndex, false);
			}
			this.SetHighlight(x, true);
			this.selectedIndex = x;

			this.onSelect?.Invoke(x);
		}

		Control CreateRow(RoundEntry x)
		{
			// The round's number, not its place in the list, sets the vertical position. For
			// example, round 3 gets Top = 2 * 70 = 140.
			int index = x.Number() - 1;
			int rowWidth = this.width - Spacing * 4;

			Panel row = new Panel
			{
				Left = Spacing * 2,
				Top = (index * RowHeight),
				Width = rowWidth,
				Height = RowHeight,
			};

			// For rowWidth 360, halfWidth is 180, wideWidth is 216 and narrowWidth is 144. The
			// badge sits at Left 280, and the detail label at offset 216 ends exactly at 360.
			int halfWidth = rowWidth / 2;
			int wideWidth = (3 * rowWidth / 5);
			int narrowWidth = (2 * rowWidth / 5);

			Label titleLabel = ControlFactory.CreateLabel(
				StringTable.vri() + (index + 1).ToString(),
				Spacing, 0, 0, 0,
				FontSet.MediumBoldFont);
			titleLabel.Height = LabelHeight;
			titleLabel.Width = halfWidth;
			titleLabel.ForeColor = Theme.SecondaryColor;
			titleLabel.TextAlign = ContentAlignment.BottomLeft;
			row.Controls.Add(titleLabel);

			Label startLabel = ControlFactory.CreateLabel(
				x.GetStartLabel(),
				titleLabel.Bottom, 0, 0, 0,
				FontSet.MediumFont);
			startLabel.Height = LabelHeight;
			startLabel.Width = wideWidth;
			startLabel.TextAlign = ContentAlignment.BottomLeft;
			row.Controls.Add(startLabel);

			RoundedLabel badge = new RoundedLabel
			{
				Left = rowWidth - BadgeWidth,
				Top = Spacing,
				Width = BadgeWidth,
				Height = LabelHeight,
			};
			badge.BorderWidth = 1f;
			badge.FillColor = x.GetStatusColor();
			badge.Text = x.GetStatusText();
			badge.TextAlign = ContentAlignment.MiddleCenter;
			badge.Font = FontSet.MediumFont;
			row.Controls.Add(badge);

			Label detailLabel = ControlFactory.CreateLabel(
				x.GetStatusDetail(),
				titleLabel.Bottom, (rowWidth - narrowWidth), 0, 0,
				FontSet.MediumFont);
			detailLabel.Height = LabelHeight;
			detailLabel.Width = narrowWidth;
			detailLabel.TextAlign = ContentAlignment.BottomRight;
			row.Controls.Add(detailLabel);

			this.detailLabels.Add(detailLabel);
			this.badges.Add(badge);

			LabeledDivider divider = new LabeledDivider();
			divider.TextGap(1);
			divider.LineColor(Color.LightGray);
			divider.Left = 0;
			// The one-pixel divider sits on the last pixel row of the 70-pixel row and acts as a
			// separator line.
			divider.Top = RowHeight - 1;
			divider.Width = rowWidth;
			divider.Height = 1;
			row.Controls.Add(divider);

			// This must run after every child has been added. WireClick only reaches the controls
			// present at that moment, so a click anywhere in the row selects the round.
			WireClick(row, x.Number());

			return row;
		}

		void WireClick(Control x, int y)
		{
			// Each lambda captures its own round number y. The handler is added again on every
			// call, so wiring a control twice would make it fire twice.
			x.Click += (o, ae) => Select(y);
			x.Cursor = Cursors.Hand;
			foreach (Control item in x.Controls)
			{
				WireClick(item, y);
			}
		}

		void RefreshStatuses()
		{
			// This starts true so that a round that has not ended turns it false. With no rounds
			// at all it stays true and the timer stops on the first tick.
			bool allEnded = true;
			int index = -1;
			foreach (var round in this.config.rounds)
			{
				index++;
				allEnded = allEnded && round.IsEnded();

				// Upcoming rounds are skipped because they still show the text set when the row
				// was built. A round is refreshed once it becomes active or has ended.
				if (!round.IsUpcoming())
				{
					Label detailLabel = this.detailLabels[index];
					RoundedLabel badge = this.badges[index];

					// Text is only set when it differs, which avoids needless repaints every five
					// seconds. The fill colour is only updated together with a text change.
					if (!detailLabel.Text.Equals(round.GetStatusDetail()))
					{
						detailLabel.Text = round.GetStatusDetail();
					}

					if (!badge.Text.Equals(round.GetStatusText()))
					{
						badge.Text = round.GetStatusText();
						badge.FillColor = round.GetStatusColor();
					}
				}
			}

			if (allEnded)
			{
				// Once every round has ended, the finished flag keeps SetTimerEnabled from
				// starting the timer again.
				this.finished = allEnded;
				this.timer.Stop();
			}
		}

		public void SetTimerEnabled(bool x)
		{
			// Ignores both enable and disable requests after finishing, because the timer has
			// already been stopped.
			if (this.finished) { return; }
			this.timer.Enabled = x;
		}

		private void OnTimerTick(object x, EventArgs y)
		{
			RefreshStatuses();
		}
	}

	class RoundEntry
	{
		const string GreenHex = "#C8E6C9";
		const string AmberHex = "#FFECB3";
		const string RedHex = "#FFCDD2";
		/// <summary>
		/// Results can be posted for 30 minutes (1800 seconds) after a round ends. GetExpiry,
		/// GetTimeDescription and GetFooterText all use this window.
		/// </summary>
		const int PostingWindowSeconds = 30 * 60;
		int number;
		long startEpoch;
		int durationSeconds;
		double score;
		double rating;
		int attempts;
		int correct;
		string data;
		ZenteVia.RoundTable table;

		public RoundEntry(int x, long y, int z, string data, ZenteVia.RoundTable table)
		{
			this.number = x;
			this.startEpoch = y;
			this.durationSeconds = z;
			this.data = data;
			this.table = table;
		}

		public ZenteVia.RoundTable GetTable() { return this.table; }
		public bool HasTable() { return this.table != null; }

		public int Number() { return this.number; }
		public long StartEpoch() { return this.startEpoch; }
		public int DurationSeconds() { return this.durationSeconds; }

		public double GetScore() { return this.score; }
		public void SetScore(double x) { this.score = x; }

		public double GetRating() { return this.rating; }
		public void SetRating(double x) { this.rating = x; }

		public int GetAttempts() { return this.attempts; }
		public void SetAttempts(int x) { this.attempts = x; }

		public int GetCorrect() { return this.correct; }
		public void SetCorrect(int x) { this.correct = x; }

		public string GetData() { return this.data; }

		public string GetStartLabel()
		{
			return this.GetStart().ToString(StringTable.uzh());
		}

		/// <summary> The start date and time of the exam </summary>
		public DateTime GetStart()
		{
			var start = new DateTime(1970, 1, 1, 0, 0, 0);
			// The start is read as seconds since 1970-01-01 UTC, for example 1800000000 gives a
			// moment in 2027. The cast to int limits this to values up to 2147483647, and the
			// moment is turned into local time, so it compares with local DateTime.Now.
			start = start.AddSeconds((int)this.startEpoch);

			return start.ToLocalTime();
		}

		public DateTime GetEnd()
		{
			var end = new DateTime(1970, 1, 1, 0, 0, 0);
			end = end.AddSeconds((int)this.startEpoch);
			end = end.AddSeconds(this.durationSeconds);

			return end.ToLocalTime();
		}

		public int GetRemainingSeconds()
		{
			var start = this.GetStart();
			var elapsed = System.DateTime.Now.Subtract(start);
			return Math.Max(0, this.durationSeconds - (int)elapsed.TotalSeconds);
		}

		/// <summary> Whether the exam has ended or not </summary>
		public bool IsEnded()
		{
			DateTime now = DateTime.Now;
			var end = this.GetEnd();
			return (now >= end);
		}

		/// <summary> Whether the window to post the results has ended or not </summary>
		public bool IsExpired()
		{
			DateTime now = DateTime.Now;
			var expiry = this.GetExpiry();
			return (now > expiry);
		}

		public bool IsReadyToAdvance()
		{
			// The && stops at the first false, so table is only used after expiry. Past that point
			// a null table would throw.
			return IsExpired() && this.table.HasStarted() && this.table.IsSubjectComplete();
		}

		public int SecondsUntilExpiry()
		{
			DateTime now = DateTime.Now;
			var expiry = this.GetExpiry();
			return (int)expiry.Subtract(now).TotalSeconds;
		}

		public DateTime GetExpiry()
		{
			var expiry = this.GetEnd();
			expiry = expiry.AddSeconds(PostingWindowSeconds);
			return expiry;
		}

		/// <summary> Whether the exams is yet to be written or not </summary>
		public bool IsUpcoming()
		{
			DateTime now = DateTime.Now;
			var start = this.GetStart();
			return (now < start);
		}

		/// <summary> Whether the exam is currently being written or not </summary>
		public bool IsActive()
		{
			DateTime now = DateTime.Now;
			var start = this.GetStart();
			var end = this.GetEnd();

			// The window includes the start and excludes the end, so upcoming, active and ended
			// together cover every moment exactly once.
			return now >= start && now < end;
		}

		public string GetStatusText()
		{
			if (this.IsUpcoming()) { return StringTable.ury(); }
			else if (this.IsActive()) { return StringTable.vrj(); }
			return StringTable.vrk();
		}

		public Color GetStatusColor()
		{
			if (this.IsUpcoming()) { return ColorTranslator.FromHtml(StringTable.vrl()); }
			else if (this.IsActive()) { return ColorTranslator.FromHtml(StringTable.vrm()); }
			return ColorTranslator.FromHtml(StringTable.vrn());
		}

		public string GetStatusDetail()
		{
			if (this.IsUpcoming()) { return StringTable.vro(); }
			else if (this.IsActive()) { return StringTable.vrp(); }
			return StringTable.vrq();
		}

		public string GetTimeDescription()
		{
			if (this.IsUpcoming())
			{
				var start = this.GetStart();
				var remaining = start.Subtract(DateTime.Now);
				return string.Format(StringTable.vrr(), StringHelpers.DescribeDuration(remaining));
			}

			else if (this.IsActive())
			{
				return StringTable.vrs() + string.Format(StringTable.vrt(), StringTable.vru(), FormatHelper.SecondsTextToClock((this.GetRemainingSeconds().ToString() ?? StringTable.GetString3())));
			}

			else if (this.IsExpired())
			{
				var end = this.GetEnd();
				return StringTable.vrv() + end.ToString(StringTable.uzh());
			}

			var time = this.GetEnd();
			var text = StringTable.vrv() + time.ToString(StringTable.uzh());
			time = time.AddSeconds(PostingWindowSeconds);
			var result = text + StringTable.vrw() + time.ToString(StringTable.vrx());
			return result;
		}

		public string GetActionText()
		{
			if (this.IsUpcoming()) { return StringTable.GetString3(); }
			else if (this.IsActive() && !this.table.HasSubmitted()) { return StringTable.vrp(); }
			else if (!this.IsExpired() && this.table.HasSubmitted() && !this.table.IsPosted()) { return StringTable.vry(); }
			return StringTable.vrz();
		}

		public Dictionary<string, List<string>> BuildSubjectMap(List<string> x)
		{
			var y = new Dictionary<string, List<string>>();
			var fields = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(this.data);
			y = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(fields[StringTable.vsa()]);

			var result = new Dictionary<string, List<string>>();

			foreach (var subject in x)
			{
				result.Add(subject, y[subject]);
			}

			return result;
		}

		public string GetFooterText() { return string.Format(StringTable.vsb() + this.GetExpiry().ToString(StringTable.vrx())); }

		public PracticeSession BuildExam()
		{
			var section = ExamCatalog.GetShared().FirstSection().ObjectiveBank;
			var subjects = this.table.GetSubjects();
			var parts = this.BuildSubjectMap(subjects);
			var records = new List<ExamRecord>();
			foreach (var item in subjects)
			{
				var set = section.FindGroup(item);
				set.ResetSelection();
				var selection = set.BuildSelectionDocument(parts[item]);
				records.Add(new ExamRecord(set, selection, true, true, true, false));
			}

			var elapsed = this.durationSeconds - this.GetRemainingSeconds();
			PracticeSession session = new PracticeSession(records, this.durationSeconds, ContentPackage.EXAM_MODES.Mock.ToString().ToUpper(), section.Config.ContentName, elapsed);
			session.Category = UserRepository.GetCurrentUser().Name;

			return session;
		}
	}

	class TimelinePresenter
	{
		public TopBar Host;

		int width;
		int height;
		public Control Container;
		public Control Content;
		int headerHeight = 32;
		int defaultWidth = 300;
		int listWidth;
		int detailWidth;
		Padding headerPadding = new Padding(4, 10, 4, 0);
		Padding contentPadding = new Padding(4);
		/// <summary>
		/// Stays at the placeholder value when the presenter is built on a plain Panel, because
		/// only the TopBar constructor sets it.
		/// </summary>
		string title = StringTable.GetString3();

		RoundConfig config;
		RoundTimeline timeline;
		Label headerLabel;
		RoundView roundView;
		public AnimationBase forwardSlide = new SlideTransition(1, AnimationBase.SlidePath.Horizontal, false);
		public AnimationBase backSlide = new SlideTransition(-1, AnimationBase.SlidePath.Horizontal, false);
		ResultsPanel results;
		int selectedRound;
		public Action OnComplete;

		public TimelinePresenter(TopBar x)
		{
			// Host and the title have to be set before Attach, because Attach reads Host to decide
			// whether to wire the back icon.
			this.Host = x;
			this.title = AppState.ApplyPlaceholders(StringTable.vsc());

			x.Title.Text = this.title;
			this.Attach(x.ContentControl);
			x.Closed = (o, ae) => this.OnClosed();
			x.RightActivated = (o, ae) => this.PauseTimers();
		}

		void OnClosed()
		{
			// Returning to this presenter shows the last selected round again and restarts the
			// timeline timer.
			if (this.roundView != null && this.selectedRound > 0)
			{
				this.roundView.ShowRound(this.selectedRound);
				this.timeline.SetTimerEnabled(true);
			}

			this.OnComplete?.Invoke();
			// Cleared after the call, so each assigned callback runs at most once.
			this.OnComplete = null;
		}

		void PauseTimers()
		{
			this.roundView.SetTimerEnabled(false);
			this.timeline.SetTimerEnabled(false);
		}

		public TimelinePresenter(Panel x)
		{
			this.Attach(x);
		}

		public void Attach(Control x)
		{
			// The config is loaded again on every Attach, and the timeline, round view and results
			// panel are all rebuilt from it.
			this.config = AppServices.GetSettingsStore();

			this.Container = x;
			this.Container.BackColor = Theme.WhiteColor;
			this.width = this.Container.Width;
			this.height = this.Container.Height;

			this.BuildContent();
			this.Container.Controls.Add(this.Content);

			// Round 1 is selected first. A presenter made on a plain panel has no Host, and so no
			// back icon.
			this.selectedRound = 1;
			if (this.Host != null)
			{
				this.Host.LeftIcon.Visible = false;
				this.Host.LeftActivated = (o, ae) => this.SlideBack();
			}

			// The results panel is built here but only shown later, by the slide transition in
			// ShowResults.
			this.results = new ResultsPanel(this.width, this.height, this.config);

			// This calls OnRoundSelected through the timeline's callback, which sets the header
			// and fills the round view. BuildContent must therefore have run first.
			this.timeline.Select(this.selectedRound);
			this.timeline.SetTimerEnabled(true);
		}

		void BuildContent()
		{
			this.Content = new Panel { Width = this.width, Height = this.height };

			var header = new Panel { Width = this.width, Height = this.headerHeight, BackColor = Theme.SecondaryColor };
			var aboutIcon = new PictureBox
			{
				Width = 24,
				Height = 24,
				SizeMode = PictureBoxSizeMode.Zoom,
				Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.abouticon, Color.White),
				Left = 20,
				Top = 0,
				Cursor = Cursors.Hand,
			};
			aboutIcon.Click += (o, ae) => this.ShowAbout();
			header.Controls.Add(aboutIcon);

			this.headerLabel = ControlFactory.CreateLabel(StringTable.GetString49(), 0, 0, 0, 0, FontSet.MediumBoldFont);
			this.headerLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.headerLabel.ForeColor = Theme.BackgroundShade;
			this.headerLabel.Width = (this.width / 2);
			// The label takes half the width and is centred. For width 1000 it is 500 wide,
			// starting at 250.
			this.headerLabel.Left = (this.width - this.headerLabel.Width) / 2;
			header.Controls.Add(this.headerLabel);
			this.Content.Controls.Add(header);

			// The list gets 40% of the width and the detail view the rest. For width 1000 that is
			// 400 and 600, with the detail view starting at x = 400.
			this.listWidth = (int)(this.width * 0.4);
			this.detailWidth = this.width - this.listWidth;

			this.timeline = new RoundTimeline(this.listWidth, (this.height - header.Bottom), this.config, this.OnRoundSelected);
			this.timeline.Canvas().Top = this.headerHeight;
			this.Content.Controls.Add(this.timeline.Canvas());

			this.roundView = new RoundView(this.detailWidth, (this.height - header.Bottom), this.config, this.ShowResults);
			this.roundView.ContentPanel.Top = this.headerHeight;
			this.roundView.ContentPanel.Left = (this.width - this.detailWidth);
			this.Content.Controls.Add(this.roundView.ContentPanel);
		}

		void ShowAbout()
		{
			var dialog = ControlFactory.CreateModal(NiceViews.ModalSize.MEDIUM, NiceViews.ModalSize.LARGE);
			dialog.AddLabel(this.config.title, true, ContentAlignment.TopLeft, 1f, 1f, true, StringTable.GetString3(), default(Color?)).ForeColor = Color.Black;
			dialog.AddCancelButton(StringTable.vdc());
			dialog.Title = StringTable.vsd();
			dialog.ShowDialog();
		}

		public void SelectRound(int x)
		{
			// Numbers outside 1 to tableCount are ignored, so they never reach the row lookup in
			// SetHighlight.
			if (x <= 0 || x > this.config.tableCount) { return; }
			this.timeline.Select(x);
		}

		public void ResetScroller()
		{
			this.roundView.OnActionClicked();
		}

		void OnRoundSelected(int x)
		{
			this.selectedRound = x;
			this.headerLabel.Text = StringTable.vri() + x.ToString();
			this.roundView.ShowRound(x);
		}

		void ShowResults(int x)
		{
			var transition = new ControlTransition(this.Container,
							  this.results.ContentPanel,
							  this.forwardSlide,
							  (o, ae) =>
							  {
								  if (this.Host != null)
								  {
									  this.Host.Title.Text = this.title + string.Format(StringTable.xrx(), StringTable.vse(), StringTable.xry(), x);
									  this.Host.LeftIcon.Visible = true;
								  }
								  this.timeline.SetTimerEnabled(false);
								  this.roundView.SetTimerEnabled(false);
							  },
							  (o, ae) =>
							  {
								  this.results.SetChallenge(x);
							  });
			transition.Start();
		}

		void SlideBack()
		{
			var transition = new ControlTransition(this.Container,
							  this.Content,
							  this.backSlide,
							  (o, ae) =>
							  {
								  this.Host.Title.Text = this.title;
								  this.timeline.SetTimerEnabled(true);
								  this.roundView.SetTimerEnabled(true);
							  },
							  (o, ae) =>
							  {
								  this.Host.LeftIcon.Visible = false;
							  });
			transition.Start();
		}

		public void NavigateWith(AnimationBase x = null)
		{
			// Does nothing on a presenter that has no Host.
			this.Host?.Close(x);
		}
	}
}
