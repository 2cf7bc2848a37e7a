/*
 * Drives question search. BuildView creates a SearchView in the host control, loads the first
 * section of the exam catalog from StartupResourcesDir and fills the subject list with its group
 * names. The search button reads both boxes and calls RunSearch, which scores questions and writes
 * them into the results browser as one document. Only the TopBar constructor stores topBar, which
 * ShowPage uses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using Admissions;
using Chat;
using ZenteVia.Properties;
namespace App.Navigation
{
    class SearchController
    {
        private SearchView view;
        private TopBar topBar;
        private ContentPackage contentPackage;
        public SearchController(TopBar x, string y)
        {
            topBar = x;
            BuildView(x.ContentControl, y);
        }
        public SearchController(Control x, string y)
        {
            BuildView(x, y);
        }
        private void BuildView(Control x, string y)
        {
          
            view = new SearchView(x);
            contentPackage = new ExamCatalog(AppState2.StartupResourcesDir, AppState.AuthorId, true).FirstSection();
            view.SubjectBox.Items.AddRange(contentPackage.ObjectiveBank.GroupNames);
            view.SearchButton.Click += new EventHandler(OnSearchClick);
        }
        private void OnSearchClick(object x, EventArgs y)
        {
            string text = view.SubjectBox.Text;
            string text2 = view.QueryBox.Text;
            RunSearch(text, text2);
        }
        /// <summary>
        /// An empty query does nothing. The named group gets a StringTable topic and an active
        /// count of 2000, and GetScoredQuestions is called with 0.20. Each hit is numbered from 1
        /// (the third gets 3) between fixed StringTable markup strings; when nothing matches, a
        /// fixed message is shown instead.
        /// </summary>
        public void RunSearch(string x, string y)
        {
            if (y.Length == 0)
                return;
            QuizSet quizSet = contentPackage.ObjectiveBank.FindGroup(x);
            quizSet.SetActiveTopic(StringTable.vle());
            quizSet.SetActiveCount(2000);
            ExamRecord record = new ExamRecord(quizSet, false, true, true, false);
            List<KeyValuePair<Question, double>> collection = record.GetScoredQuestions(y, 0.20);
            if (collection.Count == 0)
            {
                view.ResultsBrowser.DocumentText = StringTable.wyb();
                return;
            }
            string text = StringTable.GetString3();
            for (int i = 0; i < collection.Count; i++)
            {
                Question question = collection[i].Key;
                text= text +  StringTable.uqr()+ (i + 1).ToString()+ StringTable.wyc()+question.GetFullSolution() + StringTable.wik();
            }
            view.ResultsBrowser.DocumentText = text;
        }
        public void ShowPage(AnimationBase x = null)
        {
            topBar.Close(x);
        }
    }
}
