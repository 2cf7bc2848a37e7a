/*
 * Base for each collapsible section of the results dialog. The constructor builds a header row
 * with an arrow icon and title above a flow panel that subclasses fill, and ResizeRow fits both to
 * the dialog's width. BuildRow is static, so the same header-and-body pair can be built without a
 * section. Clicking the icon shows or hides the body and swaps the arrow.
 */
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App;
using App.Navigation;

namespace Chat
{
    internal abstract class ResultSection
    {
        protected Panel RowPanel;
        protected FlowLayoutPanel ContentFlow;
        protected SessionResult Summary;
        protected string Title = StringTable.GetString3();

        public FlowLayoutPanel Container { get; set; }

        /// <summary>
        /// BuildLayout runs inside the base constructor, so Container, RowPanel and ContentFlow
        /// exist before any subclass constructor body runs.
        /// </summary>
        public ResultSection(SessionResult summary, string title)
        {
            Summary = summary;
            Title = title;
            BuildLayout();
        }

        protected void BuildLayout()
        {
            Container = BuildRow(Title, out RowPanel, out ContentFlow);
        }

        public static FlowLayoutPanel BuildRow(string title, out Panel header, out FlowLayoutPanel body)
        {
            int margin = 8;
            FlowLayoutPanel container = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0, margin, 0, 0)
            };

            // The header width is only initial; ResizeRow sets it. The icon is centred vertically:
            // with RowHeight 40 and a 32-px icon it sits 4 px down.
            header = new Panel { Width = 100, Height = ResultsDialog.RowHeight, BackColor = ResultsDialog.PanelBackground };
            int iconSize = 32;
            int iconTop = (ResultsDialog.RowHeight - iconSize) / 2;
            PictureBox icon = new PictureBox
            {
                Width = iconSize,
                Height = iconSize,
                Image = UiResources.ArrowDownIcon,
                SizeMode = PictureBoxSizeMode.Zoom,
                Top = iconTop,
                Left = margin,
                Cursor = Cursors.Hand
            };
            header.Controls.Add(icon);

            Label label = ControlFactory.CreateLabel(title, 0, icon.Right + margin, 0, iconSize, FontSet.MediumBoldFont);
            label.TextAlign = ContentAlignment.MiddleLeft;
            header.Controls.Add(label);
            container.Controls.Add(header);

            body = new FlowLayoutPanel
            {
                Margin = new Padding(0, margin, 0, margin),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };
            container.Controls.Add(body);

            // Copied to a local because an out parameter cannot be captured by a lambda.
            FlowLayoutPanel section = body;
            icon.Click += (sender, args) =>
            {
                section.Visible = !section.Visible;
                if (section.Visible)
                {
                    icon.Image = UiResources.ArrowDownIcon;
                    return;
                }
                icon.Image = UiResources.ArrowRightIcon;
            };
            return container;
        }

        /// <summary>
        /// Takes the header's horizontal margins off the width. MinimumSize is reset before the new
        /// maximum is set so the old minimum does not interfere. A maximum height of 0 leaves the
        /// body's height unbounded.
        /// </summary>
        public virtual void ResizeRow(Size size)
        {
            size = new Size(size.Width - RowPanel.Margin.Left - RowPanel.Margin.Right, size.Height);
            RowPanel.Width = size.Width;
            ContentFlow.MinimumSize = new Size(0, 0);
            Size minimum = new Size(size.Width, 50);
            ContentFlow.MaximumSize = new Size(size.Width, 0);
            ContentFlow.MinimumSize = minimum;
        }
    }
}
