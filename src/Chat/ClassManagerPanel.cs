/*
 * Builds the class-management screen inside a TopBar. It reconciles the recent files and
 * class-to-lecture groupings stored in KeyStore with the active content. It fills the footer with
 * a class selector and add, edit and results buttons, and shows lectures in a paged PageNavigator
 * fed by an ActivityListProvider. The chapters dictionary maps a class name to the lecture names
 * it holds and is saved as JSON through KeyStore.SetChapterSettings after each change;
 * selectedChapter picks which list filters the view. Opening or resuming a lecture hides the host
 * form, and the close callback re-runs the filter before showing the form again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Editors;
using App.Navigation;
using App.Pages;
using Dialogs;
using App;
using Newtonsoft.Json;

namespace Chat
{
    partial class ClassManagerPanel
    {
        /// <summary>
        /// Static, so the saved-session check in SelectChapter runs at most once per process across
        /// every panel instance, not once per panel.
        /// </summary>
        private static bool isModalShown;
        private TopBar container;
        private AnimationBase slideTransition;
        private PageNavigator wrapper;
        private ContentPackage manager;
        private ComboBox chapterSelector;
        private IconButton addChapterButton;
        private IconButton modifyChapterButton;
        private IconButton settingsButton;
        public string GetSelectedChapter()
        {
            return selectedChapter;
        }
        /// <summary>
        /// Null when no active content was obtained in the constructor; otherwise the content's
        /// ExtraContent.
        /// </summary>
        public LearnerSession GetLearnerSession()
        {
            if (manager == null)
            {
                return null;
            }
            return manager.ExtraContent;
        }
        /// <summary>
        /// Class name mapped to the lecture names in that class; names added by this panel are
        /// uppercased. The whole dictionary is replaced in the constructor and in ResetChapters.
        /// </summary>
        private Dictionary<string, List<string>> chapters = new Dictionary<string, List<string>>();
        private string selectedChapter = StringTable.GetString3();
        public ClassManagerPanel(TopBar container)
        {
            this.container = container;
            slideTransition = new SlideTransition(1, AnimationBase.SlidePath.Horizontal, false);
            container.Title.Text = StringTable.GetPanelTitle();
            manager = AppServices.GetActiveContent();
            // Ends true when settings were cleared, when the stored list was empty, or when there
            // are no current file names to compare. Ends false when every current file appears in
            // the stored list. Example: stored ["a","b"] and current ["a","c"] clear the settings
            // at "c", so the recent list is rewritten as ["a","c"].
            bool flag = true;
            try
            {
                List<string> list = JsonConvert.DeserializeObject<List<string>>(KeyStore.GetRecentFiles());
                // A non-empty stored list is checked file by file, and the first current file
                // missing from it clears the chapter settings. An empty stored list clears them
                // straight away.
                if (list.Count > 0)
                {
                    foreach (string materialKey in manager.GetFileNames())
                    {
                        flag = false;
                        if (!list.Contains(materialKey))
                        {
                            KeyStore.SetChapterSettings(StringTable.GetEmptySettings());
                            flag = true;
                            break;
                        }
                    }
                }
                else
                {
                    KeyStore.SetChapterSettings(StringTable.GetEmptySettings());
                }
            }
            catch
            {
            }
            // Saves the current file names as the new recent list, so the next start compares
            // against this content.
            if (flag)
            {
                KeyStore.SetRecentFiles(JsonConvert.SerializeObject(manager.GetFileNames()));
            }
            try
            {
                // Falls back to one default class when the stored groupings are empty or fail to
                // load. A null deserialization result makes chapters.Count throw, and the catch
                // handles that case too.
                chapters = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(KeyStore.GetChapterSettings());
                if (chapters.Count == 0)
                {
                    ResetChapters();
                }
            }
            catch
            {
                ResetChapters();
            }
            // Prefers the class named after the current user, uppercased to match the keys made by
            // ResetChapters and OnAddChapterClick; otherwise it takes the first stored class.
            selectedChapter = UserRepository.GetCurrentUser().Name.ToUpper();
            if (!chapters.ContainsKey(selectedChapter) && chapters.Count > 0)
            {
                selectedChapter = chapters.Keys.First();
            }
            // BuildLayout creates chapterSelector and wires OnChapterSelected, so it must run
            // before the selector text is set below.
            this.BuildLayout();
            container.RightActivated = new EventHandler(OnRightActivated);
            // Setting Text to a matching item lets the ComboBox select it, which raises
            // SelectedIndexChanged and applies the first filter through OnChapterSelected.
            chapterSelector.Text = selectedChapter;
        }
        /// <summary>
        /// Builds the default grouping: one class named after the current user, uppercased, holding
        /// every material name. It saves the grouping at once so the next start finds it.
        /// </summary>
        private void ResetChapters()
        {
            chapters = new Dictionary<string, List<string>>();
            chapters[UserRepository.GetCurrentUser().Name.ToUpper()] = manager.ExtraContent.GetMaterialNames().ToList();
            KeyStore.SetChapterSettings(JsonConvert.SerializeObject(chapters));
        }
        /// <summary>
        /// Lays out the footer from fixed sizes. The icon sits at 0 and the 250-wide selector at 42
        /// (32 + 10). Each following button starts 10 pixels after the previous control's Right,
        /// and the results button is placed 10 pixels in from the footer's right edge. Event
        /// handlers are attached last.
        /// </summary>
        private void BuildLayout()
        {
            int margin = 10;
            int iconSize = 32;
            PictureBox userIcon = new PictureBox
            {
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = iconSize,
                Height = iconSize,
                Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.user_black, Theme.BackgroundShade)
            };
            this.container.FooterControl.Controls.Add(userIcon);
            chapterSelector = ControlFactory.CreateComboBox(250, 0, iconSize + margin, null);
            chapterSelector.Items.AddRange(chapters.Keys.ToArray());
            this.container.FooterControl.Controls.Add(chapterSelector);
            int buttonHeight = 32;
            int buttonWidth = 120;
            addChapterButton = ControlFactory.CreateClickableLabel(StringTable.GetAddClassText(), buttonWidth, buttonHeight, chapterSelector.Right + margin, 0, Theme.SelectionColor, ZenteVia.Properties.Resources.add_user);
            this.container.FooterControl.Controls.Add(addChapterButton);
            modifyChapterButton = ControlFactory.CreateClickableLabel(StringTable.GetEditClassText(), buttonWidth, buttonHeight, addChapterButton.Right + margin, 0, Theme.LinkColor, ZenteVia.Properties.Resources.change);
            this.container.FooterControl.Controls.Add(modifyChapterButton);
            settingsButton = ControlFactory.CreateClickableLabel(StringTable.GetResultsText(), buttonWidth, buttonHeight, this.container.FooterControl.Width - buttonWidth - margin, 0, Theme.ButtonColor, ZenteVia.Properties.Resources.table);
            this.container.FooterControl.Controls.Add(settingsButton);
            container.ContentControl.BackColor = Theme.WhiteColor;
            wrapper = new PageNavigator
            {
                Width = container.ContentControl.Width,
                Height = container.ContentControl.Height
            };
            wrapper.Direction = FlowDirection.LeftToRight;
            wrapper.PageSize = 20;
            activityList = new ActivityListProvider(manager);
            // Clicking a folder in the list opens that lecture through OpenLecture.
            activityList.FolderClicked = new Action<string>(OpenLecture);
            wrapper.DataSource = activityList;
            container.ContentControl.Controls.Add(wrapper);
            // Fills the navigator with the unfiltered list; SelectChapter applies the class filter
            // later.
            activityList.NotifyChanged();
            chapterSelector.SelectedIndexChanged += OnChapterSelected;
            addChapterButton.Click += OnAddChapterClick;
            modifyChapterButton.Click += OnModifyChapterClick;
            settingsButton.Click += OnSettingsClick;
        }
        /// <summary>
        /// Hands the learner session and current class to SavedAnswerStore, with ResumeSession as
        /// the callback that reopens a lecture from a ResumeInfo.
        /// </summary>
        private void OnSettingsClick(object sender, EventArgs e)
        {
            SavedAnswerStore answerStore = new SavedAnswerStore(GetLearnerSession(), selectedChapter, new Action<ResumeInfo>(ResumeSession));
            answerStore.SaveAnswers();
        }
        /// <summary>
        /// Opens the lecture named in info. Before loading, it calls Register on the first entry of
        /// that folder whose Identifier equals info.MaterialCode, when both the folder and the
        /// entry exist.
        /// </summary>
        private void ResumeSession(ResumeInfo info)
        {
            LectureWindow lectureWindow = new LectureWindow(manager, selectedChapter, new Action(OnResumedLectureClosed));
            LectureFolder folder = manager.ExtraContent.FindFolder(info.Name);
            if (folder != null)
            {
                foreach (LectureEntry entry in folder.Entries)
                {
                    if (entry.Identifier().Equals(info.MaterialCode))
                    {
                        entry.Register();
                        break;
                    }
                }
            }
            lectureWindow.LoadLecture(info.Name);
            lectureWindow.ShowWindow();
            // Hides the host form while the lecture window is open; OnResumedLectureClosed shows
            // it again.
            this.container.ContentControl.FindForm().Hide();
        }
        /// <summary>
        /// Edits the current class, with its stored lecture names preselected.
        /// </summary>
        private void OnModifyChapterClick(object sender, EventArgs e)
        {
            EditChapter(selectedChapter, chapters[GetSelectedChapter()]);
        }
        /// <summary>
        /// Asks for a new class name in a small modal, using a prompt built from the existing class
        /// names. It then continues in EditChapter with every lecture preselected.
        /// </summary>
        private void OnAddChapterClick(object sender, EventArgs e)
        {
            ModalDialog popUp = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.SMALL);
            TextInputPanel institute = popUp.AddTextField(StringTable.GetClassNameText(), 1f, StringTable.GetString3(), false, StringTable.GetString3(), PromptFactory.BuildUserPrompt(chapters.Keys.ToArray(), StringTable.GetClassNameText(), 50));
            popUp.Title = StringTable.GetAddClassText();
            popUp.AddCancelButton(StringTable.GetString130());
            popUp.AnchorTop = true;
            popUp.PrependActionButton(StringTable.GetConfirmText(), null, (object _, EventArgs __) =>
            {
                // Returns without dismissing the modal, so the user can correct the name.
                if (!popUp.AreInputsValid())
                {
                    return;
                }
                // Uppercased to match the other keys. Confirming an existing name overwrites that
                // class instead of adding a second entry.
                string institute3 = institute.GetValue().ToUpper();
                EditChapter(institute3, GetLearnerSession().GetMaterialNames());
                popUp.Dismiss();
            }, StringTable.GetString3(), StringTable.GetString3());
            popUp.ShowDialog(container.ContentControl.FindForm());
        }
        /// <summary>
        /// Shows every material name with chapterNames preselected and at least one choice
        /// required. On confirm it stores the selection under the given class, saves the whole
        /// dictionary and selects the class.
        /// </summary>
        private void EditChapter(string institute, List<string> chapterNames)
        {
            ChoiceDialog choiceDialog = new ChoiceDialog(StringTable.GetChooseLecturesText(), GetLearnerSession().GetMaterialNames(), delegate (List<string> selectedNames)
            {
                chapters[institute] = selectedNames;
                KeyStore.SetChapterSettings(JsonConvert.SerializeObject(chapters));
                // A name is added only once, so editing a class again does not duplicate it in the
                // selector.
                if (!chapterSelector.Items.Contains(institute))
                {
                    chapterSelector.Items.Add(institute);
                }
                // Changing Text lets the selector raise SelectedIndexChanged, and that event
                // selects the class. When the text already names this class no event fires, so
                // SelectChapter is called directly to apply the edited list.
                if (chapterSelector.Text != institute)
                {
                    chapterSelector.Text = institute;
                    return;
                }
                SelectChapter(institute);
            }, null);
            choiceDialog.SelectedItems = chapterNames;
            choiceDialog.MinSelection = 1;
            choiceDialog.ShowSelectAll = true;
            choiceDialog.UnitLabel = StringTable.GetLecturesUnitText();
            choiceDialog.Show(NiceViews.ModalSize.MEDIUM, NiceViews.ModalSize.MEDIUM);
        }
        /// <summary>
        /// Ignores changes that leave no item selected, such as typed text that matches no class.
        /// </summary>
        private void OnChapterSelected(object sender, EventArgs e)
        {
            if (chapterSelector.SelectedIndex < 0)
            {
                return;
            }
            SelectChapter(chapterSelector.Text);
        }
        /// <summary>
        /// The class must be a key of chapters. Only the first call in the process also asks
        /// SavedAnswerStore whether a saved session exists for the class.
        /// </summary>
        private void SelectChapter(string chapterName)
        {
            selectedChapter = chapterName;
            activityList.ApplyFilter(selectedChapter, chapters[selectedChapter]);
            if (!isModalShown)
            {
                SavedAnswerStore.CheckForSession(selectedChapter, new Action<ResumeInfo>(ResumeSession));
                isModalShown = true;
            }
        }
        /// <summary>
        /// Opens a lecture under the current class and hides the host form until OnLectureClosed
        /// shows it again.
        /// </summary>
        private void OpenLecture(string lectureName)
        {
            LectureWindow lectureWindow = new LectureWindow(manager, selectedChapter, new Action(OnLectureClosed));
            lectureWindow.LoadLecture(lectureName);
            lectureWindow.ShowWindow();
            this.container.ContentControl.FindForm().Hide();
        }
        public void Navigate(AnimationBase animation = null)
        {
            this.container.Close(animation);
        }
        /// <summary>
        /// Has no body, so OnRightActivated has no visible effect.
        /// </summary>
        public void Refresh()
        {
        }
        private void OnRightActivated(object sender, EventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Re-runs the filter for the current class, then shows the hidden form. isModalShown is
        /// already set by then, so the saved-session check does not repeat.
        /// </summary>
        private void OnResumedLectureClosed()
        {
            SelectChapter(selectedChapter);
            this.container.ContentControl.FindForm().Show();
        }
        private void OnLectureClosed()
        {
            SelectChapter(selectedChapter);
            this.container.ContentControl.FindForm().Show();
        }
    }
}
