using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Navigation;
using Dialogs;

namespace Admissions
{
    /// <summary>
    /// Data source for the institution search's course cards, one card per course in list order.
    /// </summary>
    class ResultAdapter : DataSourceBase
    {
        const int CardWidth = 444;
        const int PaddingSize = 10;
        List<Course> courses = new List<Course>();

        public override int GetCount() => courses.Count;

        /// <summary>
        /// Replaces the list and signals the view to redraw; it keeps the caller's list.
        /// </summary>
        public void SetItems(List<Course> items) { courses = items; NotifyChanged(); }

        public override Control GetItem(int index)
        {
            Course course = courses[index];
            RoundedPanel card = new RoundedPanel() { Width = CardWidth, Height = 80 };
            card.CornerRadius = PaddingSize;
            card.FillColor = Theme.BeigeColor;
            card.BorderWidth = 0;
            card.Margin = new Padding(PaddingSize);

            Label heading = ControlFactory.CreateLabel(course.FormatHeading(), PaddingSize, PaddingSize, 0, 0, FontSet.MediumBoldFont);
            heading.AutoSize = true;
            heading.MaximumSize = new Size(CardWidth - 2 * PaddingSize, 0);
            card.Controls.Add(heading);

            Label size = ControlFactory.CreateLabel(course.GetSizeLabel(), heading.Bottom + PaddingSize, PaddingSize, 0, 0, FontSet.MediumFont);
            size.AutoSize = true;
            card.Controls.Add(size);
            card.Height = size.Bottom + PaddingSize;
            return card;
        }
    }
}
