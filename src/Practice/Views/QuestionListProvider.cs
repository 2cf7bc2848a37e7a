/*
 * Supplies the paged list with one 360 by 80 rounded card per exam entry. Each card holds a tinted
 * icon, title, subtitle and a right-aligned description. A click anywhere on a card passes its
 * index to the selection callback.
 */
using Admissions;
using App.Controls;
using App.Navigation;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia;

namespace Practice.Views
{
    class QuestionListProvider: DataSourceBase
    {
        private const int ItemWidth = 360;
        private const int ItemHeight = 80;
        private const int Spacing = 10;
        private const int IconSize = 60;

        private Action<int> _onSelect;
        private List<ExamEntry> _entries = new List<ExamEntry>();
        public QuestionListProvider(List<ExamEntry> entries, Action<int> onSelect)
        {
            _entries = entries;
            _onSelect = onSelect;
        }
        public override int GetCount() { return _entries.Count; }
        public override Control GetItem(int index)
        {
            RoundedPanel panel = new RoundedPanel{Width=ItemWidth,Height=ItemHeight};
            // The corner radius reuses the 10-pixel spacing.
            panel.CornerRadius = Spacing;
            panel.FillColor = Theme.BeigeColor;
            panel.BorderWidth = 0;

            //icon
            ExamEntry entry = _entries[index];
            
            PictureBox icon = new PictureBox
            {
                Width = IconSize,
                Height = IconSize,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = ImageExtensions.ApplyColorOverlay(entry.Image, Theme.BackgroundColor),
                Top = Spacing, Left = Spacing,
                BackColor = Color.Transparent
            };
            panel.Controls.Add(icon);

            var titleLabel = ControlFactory.CreateLabel(entry.Title, icon.Top, icon.Right + Spacing, 0, 0, FontSet.MediumBoldFont);
            panel.Controls.Add(titleLabel);
            titleLabel.BackColor = Color.Transparent;

            var subtitleLabel = ControlFactory.CreateLabel(entry.Subtitle, 0, titleLabel.Left, 0, 0, null);
            // Bottom-aligned with the icon: the icon spans 10 to 70, so the subtitle's top is 70
            // minus its own height.
            subtitleLabel.Top = icon.Bottom - subtitleLabel.Height;
            subtitleLabel.BackColor = Color.Transparent;
            panel.Controls.Add(subtitleLabel);

            var resultLabel = ControlFactory.CreateLabel(entry.Description, subtitleLabel.Top, 0, 0, 0, null);
            // Right-aligned on the card: 360 - label width - 10, on the subtitle's row.
            resultLabel.Left = ItemWidth - resultLabel.Width - Spacing;
            resultLabel.BackColor = Color.Transparent;
            panel.Controls.Add(resultLabel);

            // Attached after every child is added, so the recursion reaches all of them.
            AttachClick(panel,index);

            return panel;
        }
        private void SelectEntry(int index)
        {
            _ = _entries[index].Source;
            // Does nothing when no callback was given.
            _onSelect?.Invoke(index);
        }
        private void AttachClick(Control control,int index)
        {
            control.Cursor = Cursors.Hand;
            // WinForms clicks don't pass from a child to its parent, so each nested control gets
            // its own handler carrying the same index.
            control.Click += (sender, args) => { SelectEntry(index); };

            foreach(Control ctl in control.Controls)
            {
                AttachClick(ctl, index);
            }
        }
    }
}
