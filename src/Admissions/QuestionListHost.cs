/*
 * Wraps a page navigator showing 20 exam entries per page, with cards built by
 * QuestionListProvider. Reload fetches recent results, counts them per content name and exam type,
 * writes each count onto the matching entry and redraws.
 */
using Dialogs;
using App.Navigation;
using Practice.Views;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Admissions
{
    class QuestionListHost
    {
        private PageNavigator _navigator;
        private QuestionListProvider _provider;
        private Action<int> _onSelect;
        private List<ExamEntry> _entries = new List<ExamEntry>();
        public QuestionListHost(List<ExamEntry> entries, Action<int> onSelect, int width, int height)
        {
            // The presenter's own list, so counts written here are what the provider draws.
            _entries = entries;
            _onSelect = onSelect;
            Build(width, height);
        }
        public Control View()
        {
            return _navigator;
        }
        private void Build(int width, int height)
        {
            _navigator = new PageNavigator { Width = width, Height = height };
            _navigator.Direction = FlowDirection.LeftToRight;
            _navigator.PageSize = 20;

            _provider = new QuestionListProvider(_entries, _onSelect);
            // The navigator needs its data source set before NotifyChanged draws the first page.
            _navigator.DataSource = _provider; _provider.NotifyChanged();
        }
        public void Reload()
        {
            Chat.ResultRepository.GetRecentResults(true, ApplyResultCounts, -1);
        }
        private void ApplyResultCounts(List<ZenteVia.ResultTable> results)
        {
            //count results
            Dictionary<string, int> cts = new Dictionary<string, int>();
            foreach (var i in results)
            {
                string ck = i.ContentName + App.StringTable.GetString29() + i.ExamType;
                if (cts.ContainsKey(ck))
                {
                    cts[ck]++;
                }
                else
                {
                    cts[ck] = 1;
                }
            }

            //set counts
            foreach (var i in _entries)
            {
                // Read-only sections map to Objective and the rest to Theory. An entry with no
                // matching results keeps its previous count rather than being reset to zero.
                string ck = i.Source.Config.ContentName + App.StringTable.GetString29() + (i.Source.IsReadOnly ? ContentPackage.ExamType.Objective : ContentPackage.ExamType.Theory);
                if (cts.ContainsKey(ck))
                    i.Count = cts[ck];
            }

            //redraw
            _provider.NotifyChanged();
        }
    }
}
