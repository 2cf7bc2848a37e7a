/*
 * Supplies a list view with one card for each score entry. SetItems swaps in a new list and
 * notifies the view, which then reads the count and asks GetItem for each card. The InSubject flag
 * is fixed at construction and decides both how scores are formatted and how the details dialog
 * opens.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Admissions;
using App;
using App.Navigation;
using Dialogs;

namespace Practice.Views
{
    class ExamItemList : DataSourceBase
    {
        private const int ITEMW = 440; // Item Width
        private const int ITEMH = 100; // Item Height
        private const int ICONL = 40;
        private const int INDT = 6; // Inner Distance
        private const int LBLH = 26;
        private bool InSubject;

        private List<ScoreEntry> result = new List<ScoreEntry>();

        public ExamItemList(bool flag)
        {
            InSubject = flag;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy.
        /// </summary>
        public List<ScoreEntry> GetItems()
        {
            return result;
        }

        public override int GetCount()
        {
            return result.Count;
        }

        /// <summary>
        /// The top row holds a rank badge on the left, with a flag icon and a username badge on the
        /// right. Below it come the photo, the name and the score, with the location and the grade
        /// aligned to the right. The card's height is recomputed from its contents.
        /// </summary>
        public override Control GetItem(int position)
        {
            var MARGIN = 2;
            var data = result[position];
            var panel = ControlFactory.CreateSpacer(ITEMW, ITEMH);

            // The current user's card is set apart with the input colour.
            if (data.IsCurrentUser())
            {
                panel.FillColor = Theme.InputColor;
            }

            var lblTitle = ControlFactory.CreateTextBadge(StringTable.Subject() + data.Rank.ToString(), Theme.InputBackColor, null);
            lblTitle.Left = INDT;
            lblTitle.Top = INDT;
            panel.Controls.Add(lblTitle);

            var imgIcon = new PictureBox();
            imgIcon.Width = LBLH;
            imgIcon.Height = LBLH;
            // Right-aligned: 440 - 26 - 6 = 408.
            imgIcon.Left = ITEMW - imgIcon.Width - INDT;
            imgIcon.Top = INDT;
            imgIcon.SizeMode = PictureBoxSizeMode.Zoom;
            imgIcon.Image = data.GetFlag();
            panel.Controls.Add(imgIcon);

            // Falls back to a fixed string when the entry has no username.
            var lblNumber = ControlFactory.CreateTextBadge(data.Username != null ? data.Username : StringTable.GetString3(), Theme.InputBackColor, null);
            lblNumber.Top = INDT;
            // Uses the badge's measured width to place it 2 pixels left of the flag.
            lblNumber.Left = imgIcon.Left - lblNumber.Width - MARGIN;
            panel.Controls.Add(lblNumber);

            var iconSubject = new PictureBox();
            iconSubject.Width = ICONL;
            iconSubject.Height = ICONL;
            iconSubject.Left = INDT;
            iconSubject.Top = lblTitle.Bottom + MARGIN;
            iconSubject.SizeMode = PictureBoxSizeMode.Zoom;
            iconSubject.Image = data.GetPhoto();
            panel.Controls.Add(iconSubject);

            var lblTitl = ControlFactory.CreateLabel(data.Name, iconSubject.Top, iconSubject.Right + MARGIN, 0, 0, FontSet.MediumBoldFont);
            lblTitl.ForeColor = Theme.SecondaryColor;
            lblTitl.AutoSize = true;
            panel.Controls.Add(lblTitl);

            var lblVerb = ControlFactory.CreateLabel(StringTable.Verbal() + data.FormatScore(InSubject), lblTitl.Bottom + MARGIN, lblTitl.Left, 0, 0, FontSet.MediumFont);
            lblVerb.AutoSize = true;
            panel.Controls.Add(lblVerb);

            // Left is set only after AutoSize, so Width reflects the text and the label ends INDT
            // from the right edge.
            var mode = ControlFactory.CreateLabel(data.GetLocation(), lblTitl.Top, 0, 0, 0, FontSet.MediumFont);
            panel.Controls.Add(mode);
            mode.AutoSize = true;
            mode.Left = ITEMW - mode.Width - INDT;

            var titl = ControlFactory.CreateLabel(StringTable.GradePrefix() + data.Grade, lblVerb.Top, 0, 0, 0, FontSet.MediumFont);
            panel.Controls.Add(titl);
            titl.AutoSize = true;
            titl.Left = ITEMW - titl.Width - INDT;

            // Whichever of the photo and the score line reaches lower sets the height, plus INDT,
            // replacing the first ITEMH.
            var height = System.Math.Max(iconSubject.Bottom, lblVerb.Bottom);
            panel.Height = height + INDT;

            AttachClick(panel, position);

            return panel;
        }

        /// <summary>
        /// Recurses through all child controls so a click anywhere on the card opens the details.
        /// The list is indexed at click time, so after SetItems the click reads the new list.
        /// </summary>
        private void AttachClick(Control control, int index)
        {
            control.Click += delegate (object sender, System.EventArgs e)
            {
                ControlFactory.ShowDetailsDialog(result[index], InSubject);
            };
            control.Cursor = Cursors.Hand;

            foreach (Control child in control.Controls)
            {
                AttachClick(child, index);
            }
        }

        /// <summary>
        /// Keeps a reference to the given list without copying it, then notifies the view to
        /// rebuild.
        /// </summary>
        public void SetItems(List<ScoreEntry> result)
        {
            this.result = result;
            NotifyChanged();
        }
    }
}
