/*
 * Turns the shared exam catalog into a list of entries, one per objective bank and one per theory
 * bank of each section, and drives the top bar's content area between a paged entry list and one
 * setup panel. With more than one entry, the list is shown first; picking an entry loads it into
 * the setup panel and slides that panel in, and the back icon slides the list back. With a single
 * entry, the setup panel is shown and loaded at once, with no list and no back navigation. Closing
 * the top bar reloads the result counts shown on the list.
 */
using App.Controls;
using App.Navigation;
using App.Editors;
using Practice.Views;
using System.Collections.Generic;
using System.Linq;

namespace Admissions
{
    class ExamScreenPresenter
    {
        private TopBar _topBar;
        private AnimationBase _slide;
        private QuestionListHost _listHost;
        private ExamSetupPanel _setupPanel;

        /// <summary>
        /// The same list instance is handed to the list host and its provider, so the index given
        /// to OpenEntry refers to this list, and counts written by the host appear here too.
        /// </summary>
        private List<ExamEntry> _entries = new List<ExamEntry>();
        public ExamScreenPresenter(TopBar topBar)
        {
            _topBar = topBar;

            // One animation object serves both directions, so OpenEntry sets direction 1 and
            // GoBack sets -1 right before each transition.
            _slide = new SlideTransition(1, AnimationBase.SlidePath.Horizontal, false);
            topBar.Title.Text = App.StringTable.TitlePrefix() + AppState.SupportPhone+ App.StringTable.ListTitleSuffix();
            LoadEntries();
            // Only has an effect in the multi-entry case, because RefreshCounts does nothing while
            // _listHost is null.
            topBar.Closed += (sender, args) => { RefreshCounts(); };
        }

        /// <summary>
        /// extract subjects from main dictionary
        /// </summary>
        private void LoadEntries()
        {
            _topBar.ContentControl.BackColor = Theme.WhiteColor;

            _entries.Clear();
            // A section with both banks yields two entries, objective first and then theory; for
            // example, two such sections give four entries in that order.
            foreach (var i in ExamCatalog.GetShared().Sections())
            {
                if (i.HasObjectiveBank())
                    _entries.Add(new ExamEntry(i.ObjectiveBank));
                if (i.HasTheoryBank())
                    _entries.Add(new ExamEntry(i.TheoryBank));
            }

            // The back icon stays hidden until OpenEntry shows it, and its handler is attached
            // once, here.
            _topBar.LeftIcon.Visible = false;
            _topBar.LeftIcon.Click += (sender, args) => { GoBack(); };
            // The setup panel is built now but only added to the screen by the transition in
            // OpenEntry. The single-entry path below reads _entries[0], so it expects the catalog
            // to yield at least one entry.
            if (_entries.Count > 1)
            {
                _listHost = new QuestionListHost(_entries, OpenEntry, _topBar.ContentControl.Width, _topBar.ContentControl.Height);
                _setupPanel = new ExamSetupPanel(_topBar.ContentControl.Width, _topBar.ContentControl.Height);

                _topBar.ContentControl.Controls.Add(_listHost.View());
                return;
            }
            _topBar.Title.Text = App.StringTable.TitlePrefix() + AppState.SupportPhone + App.StringTable.SetupTitleSuffix();
            _setupPanel = new ExamSetupPanel(_topBar.ContentControl.Width, _topBar.ContentControl.Height);
            _topBar.ContentControl.Controls.Add(_setupPanel.Root());

            _setupPanel.LoadExam(_entries[0].Source);
        }
        private void OpenEntry(int index)
        {
            var entry = _entries[index];
            var section = entry.Source;

            _topBar.LeftIcon.Visible = true;
            // The panel is filled before the transition starts, so it slides in already showing
            // the chosen section.
            _setupPanel.LoadExam(section);

            _slide.SetDirection(1);
            // The completion callback puts the chosen entry's title in the bar once the slide has
            // finished.
            var transition = new ControlTransition(_topBar.ContentControl, _setupPanel.Root(), _slide,
            (sender, args) => { _topBar.LeftIcon.Visible = true; _topBar.Title.Text = App.StringTable.TitlePrefix()+entry.Title + App.StringTable.SetupTitleSuffix(); }, null);
            transition.Start();
        }
        private void GoBack()
        {
            _slide.SetDirection(-1);

            _topBar.LeftIcon.Visible = false;
            _topBar.Title.Text = App.StringTable.TitlePrefix() + AppState.SupportPhone + App.StringTable.ListTitleSuffix();

            // Uses _listHost, which exists whenever the back icon can be visible, because only the
            // list path calls OpenEntry.
            var transition = new ControlTransition(_topBar.ContentControl, _listHost.View(), _slide, null, null);

            transition.Start();
        }
        private void RefreshCounts()
        {
            if (_listHost != null)
                _listHost.Reload();
        }
        public void NavigateSlide(AnimationBase transition = null)
        {
            _topBar.Close(transition);
        }
        /// <summary>
        /// Does nothing until a setup panel exists; otherwise it puts the current user's name back
        /// in the name box.
        /// </summary>
        public void RefreshSetup()
        {
            if (_setupPanel == null)
                return;

            _setupPanel.ResetSubject();
        }
    }
}
