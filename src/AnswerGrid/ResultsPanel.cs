/*
 * Shows a list of saved exam results as rounded card panels for the grid, one card per
 * ResultSummary. GetItem builds each card from the summary's user name, date, score, duration,
 * exam mode and per-subject marks, and colours the number badge by whether the result passed. One
 * ContextMenuBuilder, created in the constructor, serves every card: a card's arrow button stores
 * its row in _index and opens the menu beside itself. The menu entries open the score or
 * objective-results dialog, or delete the result after confirmation. Deleting or replacing the
 * list calls NotifyChanged so the grid rebuilds its cards.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using ZenteVia.Properties;

namespace AnswerGrid
{
    internal class ResultsPanel : DataSourceBase
    {
        private const int _panelWidth = 444;
        private const int _itemHeight = 10;
        /// <summary>
        /// Card height: 184 normally, 208 when the constructor's question flag adds the exam-type
        /// line at the bottom.
        /// </summary>
        private int _itemPanelHeight = 140;
        /// <summary>
        /// One context menu shared by all cards; it acts on the row held in _index.
        /// </summary>
        private ContextMenuBuilder _manage;
        /// <summary>
        /// Row whose arrow button last opened the menu; the parameterless Make_* handlers read it.
        /// </summary>
        private int _index;
        private bool _question;

        private List<ResultSummary> _resultTables = new List<ResultSummary>();

        /// <summary>
        /// Returns the live list, so callers see later removals made by Make_Delete.
        /// </summary>
        public List<ResultSummary> GetResults()
        {
            return _resultTables;
        }

        public ResultsPanel(List<ResultSummary> data, bool question)
        {
            _resultTables = data;
            _question = question;

            _itemPanelHeight = question ? 208 : 180 + 4;
            _manage = new ContextMenuBuilder();

            _manage.AddItem(StringTable.GetResultText(), Resources.result, Make_Score, Keys.None);
            _manage.AddItem(StringTable.GetReportText(), Resources.report, Make_Question, Keys.None);
            _manage.AddItem(StringTable.GetDeleteText(), Resources.delete_bin, Make_Delete, Keys.None);
        }

        private void Make_Delete(int x)
        {
            ResultSummary result = _resultTables[x];
            // The summary is captured as an object rather than by index, so Remove drops the right
            // entry even if the list changed while the dialog and delete request were pending; the
            // list only changes after ResultRepository reports success.
            ControlFactory.ShowMessageDialog(StringTable.GetDeleteConfirmTitle(), StringTable.GetDeleteConfirmText(), StringTable.GetDeleteText(), dialog =>
                ResultRepository.DeleteResult(result.Result().Id, () =>
                {
                    _resultTables.Remove(result);
                    NotifyChanged();
                }), null);
        }

        private void Make_Score(int x)
        {
            ResultsDialog.ShowResults(_resultTables[x].Result());
        }

        private void Make_Question(int x)
        {
            ResultsDialog.ShowObjectiveResults(_resultTables[x].Result());
        }

        public override int GetCount()
        {
            return _resultTables.Count;
        }

        public void SetResults(List<ResultSummary> data)
        {
            _resultTables = data;
            NotifyChanged();
        }

        /// <summary>
        /// Lays the card out top to bottom: badge and arrow button, centred name, date with score
        /// on the right, duration with exam mode on the right, subject marks, then optionally exam
        /// type. Each later row is placed from the Bottom of an earlier control, so reordering
        /// these steps shifts the layout.
        /// </summary>
        public override Control GetItem(int index)
        {
            int height = _panelWidth;

            RoundedPanel panel = new RoundedPanel
            {
                Width = _panelWidth,
                Height = _itemPanelHeight
            };

            panel.CornerRadius = 10;
            panel.FillColor = Theme.BeigeColor;
            panel.BorderWidth = 0;

            ResultSummary resultTable = _resultTables[index];
            // Passed results get the lightest theme colour on their badge; others get the input
            // colour.
            Color color = resultTable.Passed() ? Theme.LightestColor : Theme.InputColor;

            // The badge shows a 1-based number: row 0 is labelled 1.
            RoundedLabel title = ControlFactory.CreateTextBadge(string.Format(StringTable.GetItemNumberFormat(), index + 1), color, null);
            title.Left = 10;
            title.Top = 10;
            panel.Controls.Add(title);

            int size = 32;
            IconButton button = ControlFactory.CreateClickableLabel(StringTable.GetString3(), size, size, 0, 10, Theme.BackgroundColor, Resources.arrow_down1);
            // Right-aligns the button with a 10px margin: with a width of 32 this gives 444 - 32 -
            // 10 = 402.
            button.Left = height - button.Width - 10;
            panel.Controls.Add(button);

            Label schoolName = ControlFactory.CreateLabel(resultTable.UserName(), 10, 0, 0, 0, FontSet.MediumBoldFont);
            panel.Controls.Add(schoolName);
            schoolName.AutoSize = true;
            // AutoSize is set before Width is read, so centring uses the measured text width; a
            // 100px name gives Left = (444 - 100) / 2 = 172.
            schoolName.Left = (height - schoolName.Width) / 2;

            Label time = ControlFactory.CreateLabel(resultTable.DateText(), 10, 0, 0, 0, null);
            time.Left = 10;
            time.Top = button.Bottom + 10;
            panel.Controls.Add(time);

            Label time2 = ControlFactory.CreateLabel(resultTable.ScoreText(), 10, 0, 0, 0, null);
            time2.AutoSize = true;
            panel.Controls.Add(time2);
            // Right-aligned from the measured width, on the same row as the date.
            time2.Left = height - time2.Width - 10;
            time2.Top = time.Top;

            Label duration = ControlFactory.CreateLabel(StringTable.GetDurationText() + resultTable.TimeText(), 10, 0, 0, 0, null);
            duration.Left = 10;
            duration.Top = time.Bottom + 5;
            panel.Controls.Add(duration);

            Label examSubject = ControlFactory.CreateLabel(StringTable.GetExamModeText() + resultTable.Result().ExamMode, 10, 0, 0, 0, null);
            panel.Controls.Add(examSubject);
            examSubject.AutoSize = true;
            examSubject.Left = height - examSubject.Width - 10;
            examSubject.Top = duration.Top;
            panel.Controls.Add(examSubject);

            // More than one comma-separated subject picks a different label text; "A,B" splits
            // into 2 parts, while "A" gives 1.
            string text = resultTable.Result().Subjects.Split(',').Length > 1 ? StringTable.GetString72() : StringTable.GetString3();
            Label scoreMark = ControlFactory.CreateLabel(StringTable.GetScoresMarksText() + text + StringTable.GetColonText() + resultTable.Result().SubjectsScoresMarks(), duration.Bottom + 5, 10, 0, 0, null);
            scoreMark.AutoSize = true;
            scoreMark.Top = duration.Bottom + 5;
            // Caps the marks text at 424px wide (444 minus both margins) and 60px high, cutting
            // off overflow with an ellipsis.
            scoreMark.MaximumSize = new Size(height - 10 - 10, 60);
            scoreMark.AutoEllipsis = true;
            panel.Controls.Add(scoreMark);

            if (_question)
            {
                Label examType = ControlFactory.CreateLabel(StringTable.GetExamTypeText() + resultTable.Result().ExamType, scoreMark.Bottom + 5, 10, 0, 0, null);
                panel.Controls.Add(examType);
            }

            // Index is captured per card so the menu later acts on this card's row.
            button.Click += (sender, args) => AddControl(button, index);
            return panel;
        }

        private void AddControl(Control control, int index)
        {
            _index = index;
            // _index must be set before the menu is shown, because its handlers read it.
            _manage.ShowBeside(control, false);
        }

        private void AddControl(Control control, Control selected, int index)
        {
            control.Cursor = Cursors.Hand;

            control.Click += (sender, args) => AddControl(selected, index);
            foreach (Control control2 in control.Controls)
            {
                AddControl(control2, selected, index);
            }
        }

        private void Make_Score()
        {
            // Returns without action if the stored row is past the end, e.g. _index 3 after a
            // delete left 3 items.
            if (_index >= _resultTables.Count) return;
            Make_Score(_index);
        }

        private void Make_Question()
        {
            if (_index >= _resultTables.Count) return;
            Make_Question(_index);
        }

        private void Make_Delete()
        {
            if (_index >= _resultTables.Count) return;
            Make_Delete(_index);
        }
    }
}
