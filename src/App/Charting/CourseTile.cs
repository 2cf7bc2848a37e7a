/*
 * Draws one course row of a list by hand onto a plain Control. The row has a background, a
 * selection accent bar when selected, and the course icon inside a bordered box. It also draws a
 * completion mark, a progress strip along the bottom of the box, and the word-wrapped title.
 * CalcSize sets the row height from the wrapped title height at the inherited ColumnWidth, and
 * CreateControl repeats it before sizing the control. Hover changes the background only while the
 * row is not selected and redraws right away through CreateGraphics; Paint redraws the same way.
 * SetSelected changes only state and colour, so the new look shows on the next Refresh or paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Controls2;
using Resources2;
using ZenteVia;

namespace App.Charting
{
    internal class CourseTile : ListTileBase
    {
        /// <summary>
        /// Width of the selection bar on the left edge; it also pushes the icon box right, which
        /// starts at 8 + 20 = 28.
        /// </summary>
        private static int AccentWidth;

        private readonly LectureActivityTable ActivityData;
        private readonly ResourceItem Course;

        private string Text;
        private Font TextFont;
        private Color TextForeColor = Palette.ColorTileText;
        private Color SecondaryColor = Palette.ColorTileSubText;
        private Color BackColor;
        private Color DefaultBackColor;
        private Color SelectedHoverColor;
        private Color SelectedBackColor;
        private Color ProgressColor;
        private Image Image;

        static CourseTile()
        {
            AccentWidth = 8;
        }

        public CourseTile(ResourceItem course, LectureActivityTable data, Action<ResourceItem> clickEvent)
        {
            ResourceItem course1 = course;
            Course = course1;
            ActivityData = data;
            this.Text = course1.GetTitle();
            Image iml = Icons.ChannelLogo();
            // A link takes precedence over a movie: links get the web logo, movies get an icon
            // looked up by file extension, and anything else gets the channel logo.
            if (course1.IsLink()) iml = Icons.ChannelLogoWeb();
            else if (course1.IsMovie()) iml = Icons.Get(course1.GetMovieBasicData().FileExtension);
            this.Image = iml;
            ClickHandler = delegate
            {
                clickEvent(course1);
            };
            TextFont = AppFonts.DefaultFont1;
            SelectedBackColor = Palette.ColorBackSelected;
            DefaultBackColor = Palette.ColorBackDefault;
            SelectedHoverColor = Palette.ColorBackSelectedHover;
            BackColor = DefaultBackColor;
            ProgressColor = Palette.ColorHighlight;

            CalcSize();
        }

        private void CalcSize()
        {
            // Height is the wrapped title height with no height limit, plus 48 px of vertical
            // padding.
            ControlVtSize = CustomGraphics.TextSize(Text, TextFont, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height + 48;
        }

        private int GetTextWidth()
        {
            // Subtracts the icon box, the accent bar and two 20 px gaps; with ColumnWidth 300 and
            // a 32 px image: 300 - 46 - 8 - 20 - 20 = 206.
            return ColumnWidth - GetIconBoxSize() - AccentWidth - 20 - 20;
        }

        private int GetIconBoxSize()
        {
            // The box adds 7 px around the image on each side; only Width is read, and the image
            // is drawn square.
            return Image.Width + 14;
        }

        private Rectangle GetIconBoxRect()
        {
            int left = AccentWidth + 20;
            int size = GetIconBoxSize();
            // Centres the box vertically; a row 80 high with a 46 box gives top = 17.
            int top = (ControlVtSize - size) / 2;
            return new Rectangle(left, top, size, size);
        }

        private Rectangle GetImageRect()
        {
            Rectangle box = GetIconBoxRect();
            int size = Image.Width;
            int left = box.X + (box.Width - size) / 2;
            int top = box.Y + (box.Height - size) / 2;
            return new Rectangle(left, top, size, size);
        }

        private Rectangle GetCompleteMarkRect()
        {
            Rectangle box = GetIconBoxRect();
            // The 14x14 mark straddles the box's top-right corner: it overhangs 5 px to the right
            // and 5 px above.
            int inset = 9;
            int left = box.Right - inset;
            int top = box.Top - (14 - inset);
            return new Rectangle(left, top, 14, 14);
        }

        private Rectangle GetProgressRect()
        {
            Rectangle box = GetIconBoxRect();
            int barHeight = 5;
            int top = box.Bottom - barHeight;
            // Width follows CompletionLevel as a percent with integer division, capped at the box
            // width: box 46 at 33 gives 46 * 33 / 100 = 15, and 150 is capped at 46.
            return new Rectangle(box.X, top, Math.Min(box.Width, box.Width * ActivityData.CompletionLevel / 100), barHeight);
        }

        private Rectangle GetTextRect()
        {
            int left = GetIconBoxRect().Right + 10;
            int top = 0;
            int width = GetTextWidth();
            return new Rectangle(left, top, width, ControlVtSize);
        }

        public override Control CreateControl()
        {
            // Recomputes the height against the current ColumnWidth before sizing the control.
            CalcSize();

            Control ctlBase = new Control()
            {
                Width = ColumnWidth,
                Height = ControlVtSize,
                Cursor = Cursors.Hand,
                Margin = new Padding(0),
                Padding = new Padding(0)
            };
            ctlBase.Click += CtlBase_Click;
            ctlBase.Paint += CtlBase_Paint;
            ctlBase.MouseEnter += CtlBase_MouseEnter;
            ctlBase.MouseLeave += CtlBase_MouseLeave;

            // Draws onto the new control at once; later paints go through CtlBase_Paint.
            Graphics g = ctlBase.CreateGraphics();
            DrawCardContent(g);
            g.Dispose();

            return ctlBase;
        }
        private void CtlBase_MouseLeave(object sender, EventArgs e)
        {
            // While selected, hover leaves the selected background in place.
            if (IsSelected) return;

            BackColor = DefaultBackColor;
            using (Graphics g = ((Control)sender).CreateGraphics()) DrawCardContent(g);
        }
        private void CtlBase_MouseEnter(object sender, EventArgs e)
        {
            if (IsSelected) return;

            BackColor = SelectedHoverColor;
            using (Graphics g = ((Control)sender).CreateGraphics()) DrawCardContent(g);
        }
        private void CtlBase_Click(object sender, EventArgs e)
        {
            RaiseClick();
        }
        private void CtlBase_Paint(object sender, PaintEventArgs e)
        {
            DrawCardContent(e.Graphics);
        }

        private void DrawCardContent(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            SolidBrush brush = new SolidBrush(BackColor);
            g.FillRectangle(brush, new RectangleF(0, -1, ColumnWidth, ControlVtSize + 1));
            brush.Dispose();

            if (IsSelected)
            {
                SolidBrush brush1 = new SolidBrush(Palette.ColorSelectionBar);
                g.FillRectangle(brush1, new RectangleF(0, 0, AccentWidth, ControlVtSize));
                brush1.Dispose();
            }

            g.DrawImage(Image, GetImageRect());

            Pen pen = new Pen(Color.DarkGray);
            pen.Width = 1;
            g.DrawRectangle(pen, GetIconBoxRect());
            pen.Dispose();

            // Drawn after the border so the mark overlaps the box corner.
            if (ActivityData.IsCompleted())
            {
                g.DrawImage(Icons.CompletedMark(), GetCompleteMarkRect());
            }

            // Drawn after the image, so the strip covers the bottom 5 px of the icon box.
            SolidBrush progressBrush = new SolidBrush(ProgressColor);
            g.FillRectangle(progressBrush, GetProgressRect());
            progressBrush.Dispose();

            Rectangle RectText = GetTextRect();
            TextRenderer.DrawText(g, Text, TextFont, RectText, TextForeColor, Color.Transparent, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter);

            // The caller owns the Graphics and disposes it when needed; the one from
            // PaintEventArgs belongs to the framework.
        }

        public override void Refresh()
        {
            if (BaseControl == null) return;

            // Queues a Paint and also draws at once through a new Graphics that is disposed
            // afterwards.
            BaseControl.Invalidate();
            Graphics g = BaseControl.CreateGraphics();
            DrawCardContent(g);
            g.Dispose();
        }

        /// <summary>
        /// Sets only the state and background colour without redrawing; callers need Refresh or a
        /// paint to show the change.
        /// </summary>
        public override void SetSelected(bool selected)
        {
            IsSelected = selected;
            if (selected)
            {
                BackColor = SelectedBackColor;
                return;
            }
            BackColor = DefaultBackColor;
        }
    }
}
