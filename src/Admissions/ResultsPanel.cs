/*
 * Shows one challenge round's results as a ranked, paged list, and can open summary reports built
 * from the rows currently listed. ResultsPanel builds its toolbar and list in the constructor.
 * SetChallenge empties the cached results and calls UpdateResults, which either redraws the cache
 * or loads the round through ChallengeResultRepository. If that load is empty, it posts one
 * compete request and loads again. DisplayResults keeps rows holding the chosen subject, ranks
 * them by score, finds the current user's rank and applies the search text. ReportBuilder turns
 * ScoreEntry lists into HTML statistics tables, one with a histogram, shown in a modal web browser
 * with a print button.
 */
using AiChat;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using Lib;
using NiceViews;
using Practice.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenteVia;
using ZenteVia.Properties;
using IconButton = Dialogs.IconButton;
using SearchBox = App.Navigation.SearchBox;
namespace Admissions
{
	/// <summary>
	/// Owns the toolbar, the page navigator and the cached results for one challenge. The subject
	/// box, the search box and the reset dialog all funnel into UpdateResults, so the cache and
	/// isLoading are the only state shared between them.
	/// </summary>
	internal class ResultsPanel
	{
		private int width;
		private int height;

		/// <summary>
		/// Gap in pixels used for toolbar offsets and spacing between neighbouring controls.
		/// </summary>
		private int margin = 5;

		private Panel contentPanel = new Panel();

		private string searchText = StringTable.GetString3();

		private string subjectName = StringTable.GetString3();

		/// <summary>
		/// Round id passed to the repository load and to the compete request; set by SetChallenge
		/// before any loading happens.
		/// </summary>
		private int challengeId;

		private RoundConfig roundConfig;

		private ComboBox subjectComboBox;

		private SearchBox searchBox;

		private IconButton resetButton;

		private RoundedLabel rankLabel;

		private PageNavigator pageNavigator;

		private ExamItemList itemList;

		private IconButton analyticsButton;

		private ContextMenuBuilder analyticsMenu;

		/// <summary>
		/// Cache of the round's rows. While it is non-empty, UpdateResults only re-filters it, so
		/// it must be cleared whenever the server data should be read again.
		/// </summary>
		private List<ChallengeResultTable> results = new List<ChallengeResultTable>();

		/// <summary>
		/// One-based rank of the current user in the subject-filtered list; 0 means the user was
		/// not found, and the badge then shows a different string instead of a number.
		/// </summary>
		private int userRank;

		/// <summary>
		/// Set while a load is in flight so that a second UpdateResults during that time returns
		/// instead of starting another fetch.
		/// </summary>
		private bool isLoading;

		public Panel ContentPanel
		{
			get
			{
				return contentPanel;
			}
			set
			{
				contentPanel = value;
			}
		}

		public string SearchText
		{
			get
			{
				return searchText;
			}
			set
			{
				// The text is lowercased and trimmed before comparing, so changes in case or
				// spacing alone do not trigger a refresh. DisplayResults passes this lowered form
				// to entry.Matches.
				string text = value.ToLower().Trim();
				if (!searchText.Equals(text))
				{
					searchText = text;
					UpdateResults();
				}
			}
		}

		public ResultsPanel(int x, int y, RoundConfig z)
		{
			width = x;
			height = y;
			roundConfig = z;
			ContentPanel.Width = x;
			ContentPanel.Height = y;
			BuildLayout();
		}

		/// <summary>
		/// Stacks the toolbar and the navigator. The navigator is the last child added, so
		/// StretchLastChildHeight gives it the panel height left below the toolbar.
		/// </summary>
		private void BuildLayout()
		{
			Control toolbar = BuildToolbar();
			ContentPanel.Controls.Add(toolbar);
			PageNavigator navigator = new PageNavigator
			{
				Width = width,
				BackColor = Theme.WhiteColor,
				ForeColor = Theme.DarkPanelColor,
				Top = toolbar.Bottom,
				Left = 0
			};
			navigator.Direction = FlowDirection.LeftToRight;
			// Each page of the navigator shows 20 entries from itemList.
			navigator.PageSize = 20;
			pageNavigator = navigator;
			ContentPanel.Controls.Add(pageNavigator);
			itemList = new ExamItemList(true);
			pageNavigator.DataSource = itemList;
			ControlLayoutHelpers.StretchLastChildHeight(ContentPanel, null);
		}

		/// <summary>
		/// Lays out a 40-pixel strip: subject icon, subject combo, search box and analytics button
		/// from the left, and the reset button pinned to the right edge with the rank badge just to
		/// its left. The badge is moved again in DisplayResults each time its text width changes.
		/// </summary>
		private Control BuildToolbar()
		{
			Panel panel = new Panel
			{
				Width = width - margin * 4,
				Height = 40,
				Top = margin,
				Left = margin * 2
			};
			int iconSize = 32;
			resetButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), iconSize, iconSize, 0, 0, Theme.SelectionColor, Resources.update);
			resetButton.Left = panel.Width - resetButton.Width;
			resetButton.Click += OnResetClicked;
			panel.Controls.Add(resetButton);
			PictureBox pictureBox = new PictureBox
			{
				SizeMode = PictureBoxSizeMode.Zoom,
				Width = iconSize,
				Height = iconSize,
				Image = ImageExtensions.ApplyColorOverlay(Resources.subject, Theme.BackgroundColor)
			};
			panel.Controls.Add(pictureBox);
			subjectComboBox = ControlFactory.CreateComboBox(200, 0, pictureBox.Right + margin, null);
			subjectComboBox.Height = 26;
			// Index 0 is this extra first entry, and UpdateResults maps it to a different key than
			// its shown text. The round's player names follow from index 1.
			subjectComboBox.Items.Add(StringTable.vsl());
			subjectComboBox.Items.AddRange(roundConfig.players.ToArray());
			// The handler is attached after the first selection is set, so this assignment does
			// not start a load before a challenge is chosen.
			subjectComboBox.SelectedIndex = 0;
			subjectComboBox.SelectedIndexChanged += OnSubjectChanged;
			panel.Controls.Add(subjectComboBox);
			searchBox = new SearchBox();
			searchBox.SetClearVisible(false);
			searchBox.Surface().Width = 340;
			searchBox.Surface().Height = panel.Height;
			searchBox.Surface().Left = subjectComboBox.Right + margin;
			panel.Controls.Add(searchBox.Surface());
			analyticsButton = ControlFactory.CreateClickableLabel(StringTable.upk(), 120, iconSize, searchBox.Surface().Right + margin, 0, Theme.LinkColor, Resources.analytics);
			panel.Controls.Add(analyticsButton);
			analyticsMenu = new ContextMenuBuilder();
			analyticsMenu.AddItem(StringTable.vsm(), Resources.analytics, ShowChartReport, Keys.None);
			analyticsMenu.AddItem(StringTable.vsn(), Resources.analytics, ShowSubjectReport, Keys.None);
			analyticsMenu.AddItem(StringTable.vso(), Resources.analytics, ShowGroupedReport, Keys.None);
			analyticsButton.Click += OnAnalyticsClicked;
			rankLabel = ControlFactory.CreateTextBadge(StringTable.vsp(), Theme.LightestColor, null);
			rankLabel.Left = resetButton.Left - rankLabel.Width - margin;
			panel.Controls.Add(rankLabel);
			ControlLayoutHelpers.CenterChildrenVertically(panel, null);
			searchBox.AddTextListener(OnSearchTextChanged);
			return panel;
		}

		private void RefreshResults()
		{
			UpdateResults();
		}

		/// <summary>
		/// Asks for confirmation in a modal. The action button clears the stored results through
		/// the repository and then reloads. The panel stays disabled until the repository callback
		/// runs.
		/// </summary>
		private void OnResetClicked(object x, EventArgs y)
		{
			ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.MEDIUM);
			dialog.AddLabel(StringTable.vsq(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString3(), null);
			dialog.Title = StringTable.vsr();
			dialog.AddCancelButton(StringTable.GetString130());
			dialog.AnimateOnClose = false;
			dialog.PrependActionButton(StringTable.urr(), null, delegate
			{
				dialog.Dismiss();
				SetBusy(true);
				ChallengeResultRepository.ClearResults(delegate
				{
					SetBusy(false);
					// The cache is emptied here, so UpdateResults reloads from the server
					// rather than redisplaying the old list.
					results.Clear();
					UpdateResults();
				});
			}, StringTable.GetString3(), StringTable.GetString3());
			dialog.ShowDialog(ContentPanel.FindForm());
		}

		public void SetChallenge(int x)
		{
			challengeId = x;
			results.Clear();
			UserRepository.GetCurrentUser();
			UpdateResults();
		}

		/// <summary>
		/// Picks the subject key, then redraws from the cache if it holds rows, or starts a load if
		/// it does not. A negative index means nothing is selected and nothing happens. A load
		/// shows an empty list first, so the old rows disappear while the panel is busy.
		/// </summary>
		private void UpdateResults()
		{
			if (subjectComboBox.SelectedIndex < 0)
			{
				return;
			}
			// Example: with the first item selected, rows are looked up under StringTable.usk().
			// With a player item selected, they are looked up under that item's text.
			if (subjectComboBox.SelectedIndex == 0)
			{
				subjectName = StringTable.usk();
			}
			else
			{
				subjectName = subjectComboBox.Text;
			}
			if (results.Count > 0)
			{
				userRank = 0;
				DisplayResults(results);
			}
			else
			{
				if (isLoading)
				{
					return;
				}
				isLoading = true;
				SetBusy(isLoading);
				userRank = 0;
				DisplayResults(new List<ChallengeResultTable>());
				FetchResults(fetch: true);
			}
		}

		/// <summary>
		/// fetch true allows one compete attempt when the round comes back empty. Compete calls
		/// back with fetch false, so a second empty load ends with a message dialog instead of
		/// another compete. A non-empty load fills the cache, displays it and clears the busy
		/// state.
		/// </summary>
		private void FetchResults(bool fetch)
		{
			ChallengeResultRepository.LoadRound(challengeId, delegate(List<ChallengeResultTable> x)
			{
				if (x.Count == 0)
				{
					if (fetch)
					{
						Compete();
						return;
					}
					string message = StringTable.vfd();
					FinishLoading(true, message);
				}
				else
				{
					results = x;
					DisplayResults(x);
					isLoading = false;
					SetBusy(isLoading);
				}
			});
		}

		/// <summary>
		/// While the request runs, a sidebar item stands in as a progress indicator. Its key is
		/// kept so the callback can remove it whether the post succeeds or fails. On failure, the
		/// response message is shown and loading ends.
		/// </summary>
		private void Compete()
		{
			string challengeKey = SidebarManager.Instance().AddItem(StringTable.vss(), Resources.compete, ItemAlignment.Center, null);
			ApiClient client = new ApiClient();
			client.PostById(challengeId, delegate(ApiResponse response)
			{
				SidebarManager.Instance().RemoveItem(challengeKey);
				if (response.IsSuccess())
				{
					FetchResults(false);
					return;
				}
				FinishLoading(true, response.GetMessage());
			});
		}

		/// <summary>
		/// Builds one ScoreEntry per result row that has a value for subjectName. The Notes field
		/// joins the row's subject combination. The entries are then sorted, ranked, matched to the
		/// current user and filtered by the search text.
		/// </summary>
		private void DisplayResults(List<ChallengeResultTable> onn)
		{
			List<ScoreEntry> list = new List<ScoreEntry>();
			foreach (ChallengeResultTable item2 in onn)
			{
				if (item2.GetResultMap().ContainsKey(subjectName))
				{
					ScoreEntry item = new ScoreEntry(1, item2, subjectName);
					item.Notes = string.Join(StringTable.sqa(), item2.SubjectCombo());
					list.Add(item);
				}
			}
			// Orders by score, highest first. Scores within 1E-05 of each other are ordered by
			// Points, lowest first. Example: scores 9.5 and 8.0 put 9.5 first. Two scores of 7.0
			// with points 3 and 5 put the entry with points 3 first.
			list.Sort((x, y) => (y.Score > x.Score) ? 1 : ((Math.Abs(x.Score - y.Score) < 1E-05) ? x.Points.CompareTo(y.Points) : (-1)));
			userRank = 0;
			int count = list.Count;
			UserTable User = UserRepository.GetCurrentUser();
			List<ScoreEntry> list3 = new List<ScoreEntry>();
			// Ranks are given over the full subject list before the search filter, so a row found
			// by search keeps its overall rank, and the user's rank is found even when the search
			// hides that row.
			for (int i = 0; i < count; i++)
			{
				ScoreEntry entry = list[i];
				entry.Rank = i + 1;
				// The username match ignores case and is skipped when the current user has no
				// username set, which leaves userRank at 0.
				if (User.IsUsernameSet() && entry.Username.Equals(User.Username, StringComparison.OrdinalIgnoreCase))
				{
					userRank = entry.Rank;
				}
				if (string.IsNullOrEmpty(searchText) || entry.Matches(searchText))
				{
					list3.Add(entry);
				}
			}
			itemList.SetItems(list3);
			rankLabel.Text = StringTable.vst() + ((userRank == 0) ? StringTable.vsu() : userRank.ToString());
			// The badge width is measured from its new text, plus 20 pixels of padding, and the
			// badge is then placed against the reset button again.
			rankLabel.Width = (int)ImageExtensions.MeasureStringSize(rankLabel.Text, rankLabel.Font, 0, 0).Width + 20;
			rankLabel.Left = resetButton.Left - rankLabel.Width - margin;
		}

		/// <summary>
		/// Clears the loading flag and re-enables the panel. ntf decides whether txt is also shown
		/// in a message dialog.
		/// </summary>
		private void FinishLoading(bool ntf, string txt)
		{
			isLoading = false;
			SetBusy(isLoading);
			if (ntf)
			{
				ControlFactory.ShowMessageDialog(txt, StringTable.vse(), StringTable.GetString3(), null, null);
			}
		}
		/// <summary>
		/// Disables the whole content panel while busy, which blocks the toolbar and the list
		/// together.
		/// </summary>
		private void SetBusy(bool x)
		{
			ContentPanel.Enabled = !x;
		}

		private void OnSubjectChanged(object x, EventArgs y)
		{
			RefreshResults();
		}

		private void ShowChartReport()
		{
			new ReportBuilder(itemList.GetItems(), true, subjectComboBox.Text).ShowChartReport();
		}

		private void ShowSubjectReport()
		{
			new ReportBuilder(itemList.GetItems(), true, subjectComboBox.Text).ShowSubjectReport();
		}

		private void ShowGroupedReport()
		{
			// The grouped report is built from the whole cache across all players in the round
			// config, not from the search-filtered rows the other two reports use.
			new ReportBuilder(itemList.GetItems(), true, subjectComboBox.Text).ShowGroupedReport(ReportBuilder.GroupResultsBySubjects(results, roundConfig.players));
		}

		private void OnAnalyticsClicked(object x, EventArgs y)
		{
			analyticsMenu.ShowBeside(analyticsButton, true);
		}

		private void OnSearchTextChanged(string x)
		{
			SearchText = x;
		}
	}



	/// <summary>
	/// Builds statistics reports from a list of ScoreEntry. useFinalScore is passed to every
	/// GetScore and GetRawScore call to choose which score is read, and subjectName only feeds
	/// titles.
	/// </summary>
	internal class ReportBuilder
	{
		private List<ScoreEntry> entries;

		private bool useFinalScore;

		private string subjectName = StringTable.GetString3();

		public ReportBuilder(List<ScoreEntry> x, bool y, string subject)
		{
			entries = x;
			useFinalScore = y;
			subjectName = subject;
		}

		/// <summary>
		/// Groups the entries by GetLocation, creating each list the first time its key appears.
		/// The order inside each group follows the input list.
		/// </summary>
		public Dictionary<string, List<ScoreEntry>> GroupEntries()
		{
			Dictionary<string, List<ScoreEntry>> obj = new Dictionary<string, List<ScoreEntry>>();
			foreach (ScoreEntry item in entries)
			{
				if (!obj.ContainsKey(item.GetLocation()))
				{
					obj[item.GetLocation()] = new List<ScoreEntry>();
				}
				obj[item.GetLocation()].Add(item);
			}
			return obj;
		}

		private void ShowEmptyMessage()
		{
			ControlFactory.ShowMessageDialog(StringTable.vsv(), StringTable.upk(), StringTable.GetString3(), null, null);
		}

		/// <summary>
		/// Shows one two-column table of count, max, min, mean, median and LastMode, plus a
		/// histogram image, over the raw scores of all entries. An empty list shows a message
		/// instead.
		/// </summary>
		public void ShowChartReport()
		{
			if (entries.Count == 0)
			{
				ShowEmptyMessage();
				return;
			}
			List<double> nud = (from entry in entries
					select entry.GetRawScore(useFinalScore)).ToList();
			nud.Sort();
			SampleStatistics stats = new SampleStatistics(nud, 3);
			List<string> list = new List<string>
			{
				StringTable.tke(),
				StringTable.ubw()
			};
			List<string> list2 = new List<string>();
			List<string> list3 = new List<string>();
			list2.Add(StringTable.upl());
			list3.Add(stats.Count().ToString());
			list2.Add(StringTable.upm());
			list3.Add(stats.Maximum().ToString(StringTable.GetString11()));
			list2.Add(StringTable.upn());
			list3.Add(stats.Minimum().ToString(StringTable.GetString11()));
			list2.Add(StringTable.upo());
			list3.Add(stats.Mean().ToString(StringTable.GetString11()));
			list2.Add(StringTable.upp());
			list3.Add(stats.Median().ToString(StringTable.GetString11()));
			list2.Add(StringTable.upq());
			list3.Add(stats.LastMode().ToString(StringTable.GetString11()));
			Dictionary<string, List<string>> nuh = new Dictionary<string, List<string>>();
			nuh[StringTable.tke()] = list2;
			nuh[StringTable.ubw()] = list3;
			// The header list gives the column order, and the dictionary maps each header to its
			// column of cells, so the two lists must stay aligned row by row.
			string value = ReportHtml.BuildTable(list, nuh, false);
			value = StringTable.uqb() + value + StringTable.tdf();
			ChartBuilder chart = new ChartBuilder();
			chart.PlotHistogram(nud, 10);
			chart.Plot.StartHandle().Title(subjectName + StringTable.vsw());
			chart.Plot.EndHandle().Title(StringTable.tbe());
			// The plot is laid out and rendered at 800 by 400, converted to a Bitmap, and embedded
			// in the HTML as Base64 text, so the browser needs no image file.
			SkiaSharp.SKRect skRect = chart.Plot.ApplyPlotLayout(800f, 400f, 0.8f);
			Bitmap bitmap = BitmapConverter.ToBitmap(chart.Plot.RenderBitmap(skRect, 800, 400, 1f));
			string doc = ReportHtml.BuildLink(StringTable.upz() + ImageExtensions.BitmapToBase64(bitmap, true) + StringTable.vsx() + value, ReportHtml.WrapText(StringTable.upk()));
			WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
			browser.ScrollBarsEnabled = true;
			browser.WebBrowserShortcutsEnabled = true;
			browser.DocumentText = doc;
			ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
			dialog.AddSizedControl(browser, 1f, 1f, false, StringTable.GetString3());
			dialog.Title = subjectName + StringTable.vsy();
			dialog.AddCancelButton(StringTable.GetString10());
			dialog.PrependActionButton(StringTable.GetString51(), null, delegate
			{
				browser.ShowPrintDialog();
			}, StringTable.GetString3(), StringTable.GetString3());
			dialog.ShowDialog();
		}

		/// <summary>
		/// Gives one row per location group, ordered by the group's highest score. Each row shows
		/// the group's top scorer and the same statistics as the chart report.
		/// </summary>
		public void ShowSubjectReport()
		{
			if (entries.Count == 0)
			{
				ShowEmptyMessage();
				return;
			}
			Dictionary<string, List<ScoreEntry>> value = GroupEntries();
			List<KeyValuePair<string, SampleStatistics>> list = new List<KeyValuePair<string, SampleStatistics>>();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (string key in value.Keys)
			{
				List<ScoreEntry> list3 = value[key];
				// Sorting ascending puts the highest score last, so the next lines read the top
				// scorer from the final element. This sort changes the group lists in place.
				list3.Sort((x, y) => x.GetScore(useFinalScore).CompareTo(y.GetScore(useFinalScore)));
				List<double> nud2 = (from entry in list3
						select entry.GetRawScore(useFinalScore)).ToList();
				dictionary[key] = list3[list3.Count - 1].GetDisplayName();
				list.Add(new KeyValuePair<string, SampleStatistics>(key, new SampleStatistics(nud2, 3)));
			}
			// Comparing y with x orders the groups by maximum score, highest first.
			list.Sort((x, y) => y.Value.Maximum().CompareTo(x.Value.Maximum()));
			List<string> list4 = new List<string>();
			List<string> list5 = new List<string>();
			List<string> list6 = new List<string>();
			List<string> list7 = new List<string>();
			List<string> list8 = new List<string>();
			List<string> list9 = new List<string>();
			List<string> list10 = new List<string>();
			List<string> list11 = new List<string>();
			foreach (KeyValuePair<string, SampleStatistics> item2 in list)
			{
				list4.Add(item2.Key);
				list5.Add(dictionary[item2.Key]);
				list6.Add(item2.Value.Count().ToString());
				list7.Add(item2.Value.Maximum().ToString(StringTable.GetString11()));
				list8.Add(item2.Value.Minimum().ToString(StringTable.GetString11()));
				list9.Add(item2.Value.Mean().ToString(StringTable.GetString11()));
				list10.Add(item2.Value.Median().ToString(StringTable.GetString11()));
				list11.Add(item2.Value.LastMode().ToString(StringTable.GetString11()));
			}
			List<string> keys = new List<string>
			{
				StringTable.vpo(),
				StringTable.upl(),
				StringTable.vsz(),
				StringTable.upm(),
				StringTable.upn(),
				StringTable.upo(),
				StringTable.upp(),
				StringTable.upq()
			};
			Dictionary<string, List<string>> nuh = new Dictionary<string, List<string>>();
			// The header order puts count in the second column and top scorer in the third. That
			// is why list6 and list5 are paired here out of their declaration order.
			nuh[keys[0]] = list4;
			nuh[keys[1]] = list6;
			nuh[keys[2]] = list5;
			nuh[keys[3]] = list7;
			nuh[keys[4]] = list8;
			nuh[keys[5]] = list9;
			nuh[keys[6]] = list10;
			nuh[keys[7]] = list11;
			string xwm = StringTable.vta() + subjectName + StringTable.vtb();
			string value2 = ReportHtml.BuildTable(keys, nuh, true);
			string doc = ReportHtml.BuildLink(xwm + value2, ReportHtml.WrapText(StringTable.upk()));
			WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
			browser.ScrollBarsEnabled = true;
			browser.WebBrowserShortcutsEnabled = true;
			browser.DocumentText = doc;
			ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
			dialog.AddSizedControl(browser, 1f, 1f, false, StringTable.GetString3());
			dialog.Title = StringTable.vtc() + subjectName + StringTable.vsw();
			dialog.AddCancelButton(StringTable.GetString10());
			dialog.PrependActionButton(StringTable.GetString51(), null, delegate
			{
				browser.ShowPrintDialog();
			}, StringTable.GetString3(), StringTable.GetString3());
			dialog.ShowDialog();
		}

		/// <summary>
		/// Builds one group per subject name in y, holding an entry for every result row that has
		/// that subject. A row with several subjects appears in several groups. Subjects with no
		/// rows get no key, so the result is empty only when no subject has any row.
		/// </summary>
		public static Dictionary<string, List<ScoreEntry>> GroupResultsBySubjects(List<ChallengeResultTable> x, List<string> y)
		{
			Dictionary<string, List<ScoreEntry>> dictionary = new Dictionary<string, List<ScoreEntry>>();
			foreach (string key in y)
			{
				foreach (ChallengeResultTable item in x)
				{
					if (item.GetResultMap().ContainsKey(key))
					{
						ScoreEntry item2 = new ScoreEntry(1, item, key);
						item2.Notes = string.Join(StringTable.sqa(), item.SubjectCombo());
						if (!dictionary.ContainsKey(key))
						{
							dictionary[key] = new List<ScoreEntry>();
						}
						dictionary[key].Add(item2);
					}
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Same table as ShowSubjectReport, but over groups supplied by the caller and with a
		/// different first header. The group lists are sorted in place, so the caller's dictionary
		/// is reordered.
		/// </summary>
		public void ShowGroupedReport(Dictionary<string, List<ScoreEntry>> ajq)
		{
			if (ajq.Count == 0)
			{
				ShowEmptyMessage();
				return;
			}
			List<KeyValuePair<string, SampleStatistics>> list = new List<KeyValuePair<string, SampleStatistics>>();
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			foreach (string key in ajq.Keys)
			{
				List<ScoreEntry> list2 = ajq[key];
				list2.Sort((x, y) => x.GetScore(useFinalScore).CompareTo(y.GetScore(useFinalScore)));
				List<double> nud2 = (from entry in list2
						select entry.GetRawScore(useFinalScore)).ToList();
				// After the ascending sort, the last entry holds the group's highest score, and
				// its display name fills the top scorer column.
				dictionary[key] = list2[list2.Count - 1].GetDisplayName();
				list.Add(new KeyValuePair<string, SampleStatistics>(key, new SampleStatistics(nud2, 3)));
			}
			list.Sort((x, y) => y.Value.Maximum().CompareTo(x.Value.Maximum()));
			List<string> list3 = new List<string>();
			List<string> list4 = new List<string>();
			List<string> list5 = new List<string>();
			List<string> list6 = new List<string>();
			List<string> list7 = new List<string>();
			List<string> list8 = new List<string>();
			List<string> list9 = new List<string>();
			List<string> list10 = new List<string>();
			foreach (KeyValuePair<string, SampleStatistics> item2 in list)
			{
				list3.Add(item2.Key);
				list4.Add(dictionary[item2.Key]);
				list5.Add(item2.Value.Count().ToString());
				list6.Add(item2.Value.Maximum().ToString(StringTable.GetString11()));
				list7.Add(item2.Value.Minimum().ToString(StringTable.GetString11()));
				list8.Add(item2.Value.Mean().ToString(StringTable.GetString11()));
				list9.Add(item2.Value.Median().ToString(StringTable.GetString11()));
				list10.Add(item2.Value.LastMode().ToString(StringTable.GetString11()));
			}
			List<string> keys = new List<string>
			{
				StringTable.uqg(),
				StringTable.upl(),
				StringTable.vsz(),
				StringTable.upm(),
				StringTable.upn(),
				StringTable.upo(),
				StringTable.upp(),
				StringTable.upq()
			};
			Dictionary<string, List<string>> nuh = new Dictionary<string, List<string>>();
			nuh[keys[0]] = list3;
			nuh[keys[1]] = list5;
			nuh[keys[2]] = list4;
			nuh[keys[3]] = list6;
			nuh[keys[4]] = list7;
			nuh[keys[5]] = list8;
			nuh[keys[6]] = list9;
			nuh[keys[7]] = list10;
			string value = ReportHtml.BuildTable(keys, nuh, true);
			string doc = ReportHtml.BuildLink(value, ReportHtml.WrapText(StringTable.upk()));
			WebBrowser browser = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
			browser.ScrollBarsEnabled = true;
			browser.WebBrowserShortcutsEnabled = true;
			browser.DocumentText = doc;
			ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
			dialog.AddSizedControl(browser, 1f, 1f, false, StringTable.GetString3());
			dialog.Title = StringTable.vso();
			dialog.AddCancelButton(StringTable.GetString10());
			dialog.PrependActionButton(StringTable.GetString51(), null, delegate
			{
				browser.ShowPrintDialog();
			}, StringTable.GetString3(), StringTable.GetString3());
			dialog.ShowDialog();
		}
	}



	/// <summary>
	/// Abstract base for a page driven by one menu control. Subclasses supply SetItems, Activate,
	/// Deactivate and Reset.
	/// </summary>
	public abstract class MenuPageBase
	{
		protected enum MenuList
		{
			NOMENU,
			PRACTICE,
			VOCAGAME,
			MATHTIPS,
			MATHSOLVER
		}

		/// <summary>
		/// Static, so one value is shared by every subclass instance rather than kept per page.
		/// </summary>
		protected static MenuList CurrentMenu;

		public Control MenuControl;

		/// <summary>
		/// Always the namespace of MenuPageBase itself, because it uses typeof(MenuPageBase) rather
		/// than the runtime type of the subclass.
		/// </summary>
		protected string NamespaceName = typeof(MenuPageBase).Namespace;

		protected bool IsActive;

		protected string Caption = UiStrings.ProviderHeading;

		public MenuPageBase(Control x)
		{
			MenuControl = x;
		}

		public abstract void SetItems();

		public abstract void Activate();

		public abstract void Deactivate();

		public abstract void Reset();
	}
}
