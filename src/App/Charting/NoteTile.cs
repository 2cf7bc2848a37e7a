/*
 * Draws a collapsible note row with an optional header, the note body and an arrow that shows
 * whether it is expanded. The constructor splits the note on a separator: the last piece is the
 * body and the earlier pieces, joined, form the header. CalcSize measures both at the width left
 * of the arrow, and CreateControl calls it before building the control and wiring hover, paint and
 * click. Clicks activate the owner tile. SetSelected swaps the arrow, sets IsExpanded and calls
 * OnExpandedChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Controls2;
using Localization;
using Resources2;

namespace App.Charting
{
    internal class NoteTile : NoteTileBase
    {
        private readonly string HeaderText;
        private readonly string Text;

        private readonly Image ExpandedArrow;
        private readonly Image CollapsedArrow;
        private Image Arrow;

        private Color BackColor = Color.Green;
        private Color TextColor = Color.Black;
        private Color HoverBackColor;
        private Color DefaultBackColor;
        private Color HeaderColor;

        /// <summary>
        /// Stays 0 when there is no header; GetTextRect and DrawCardContent use that to choose the
        /// layout.
        /// </summary>
        private int HeaderVtSize;

        public NoteTile(string text)
        {
            // Empty pieces are dropped, so leading, trailing or repeated separators add nothing;
            // three pieces a, b, c give header "a", joiner, "b" and body "c".
            string[] parts = text.Split(new string[] { Strings.NoteSeparator() }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length <= 1)
            {
                // With one piece or none, the whole original text, separators included, is the
                // body and HeaderText stays null.
                Text = text;
            }
            else
            {
                string[] headerParts = new string[parts.Length - 1];
                Array.Copy(parts, headerParts, parts.Length - 1);
                Text = parts[parts.Length - 1];
                HeaderText = string.Join(Strings.NoteJoiner(), headerParts);
            }

            // Both arrows are tinted black and resized ahead of time; the note starts collapsed.
            ExpandedArrow = CustomGraphics.ResizeImage(CustomGraphics.Tint(ZenteVia.Properties.Resources.arrow_down1, Color.Black), new Size(32, 32), true);
            CollapsedArrow = CustomGraphics.ResizeImage(CustomGraphics.Tint(ZenteVia.Properties.Resources.arrow_right1, Color.Black), new Size(32, 32), true);
            Arrow = CollapsedArrow;

            HeaderColor = Palette.ColorText;
            HoverBackColor = Palette.ColorNoteHover;
            DefaultBackColor = Palette.ColorNoteBack;
            BackColor = DefaultBackColor;
        }

        private void CalcSize()
        {
            // Body height plus 40 px padding; a non-empty header adds its height plus 4, so
            // HeaderVtSize is at least 4 whenever a header exists.
            ControlVtSize = CustomGraphics.TextSize(Text, AppFonts.LargeFont1, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height + 40;
            if (!string.IsNullOrEmpty(HeaderText))
            {
                HeaderVtSize = CustomGraphics.TextSize(HeaderText, AppFonts.DefaultFont1, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height;
                HeaderVtSize += 4;
                ControlVtSize += HeaderVtSize;
            }
        }

        private int GetTextWidth()
        {
            // Leaves room for the current arrow plus margins; with ColumnWidth 300 and a 32 px
            // arrow: 300 - 20 - 32 - 4 = 244.
            return ColumnWidth - 20 - Arrow.Width - 4;
        }

        public override Control CreateControl()
        {
            CalcSize();
            // Overrides the initial black body colour each time a control is created.
            TextColor = Palette.ColorNoteText;

            Control ctlBase = new Control()
            {
                Width = ColumnWidth,
                Height = ControlVtSize,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Left = 0,
                Top = 0,
                Cursor = Cursors.Hand
            };
            ctlBase.Click += CtlBase_Click;
            ctlBase.Paint += CtlBase_Paint;
            ctlBase.MouseEnter += CtlBase_MouseEnter;
            ctlBase.MouseLeave += CtlBase_MouseLeave;

            Graphics g = ctlBase.CreateGraphics();
            DrawCardContent(g);
            g.Dispose();

            return ctlBase;
        }
        private void CtlBase_MouseLeave(object sender, EventArgs e)
        {
            BackColor = DefaultBackColor;
            using (Graphics g = ((Control)sender).CreateGraphics())
            {
                DrawCardContent(g);
            }
        }
        private void CtlBase_MouseEnter(object sender, EventArgs e)
        {
            BackColor = HoverBackColor;
            using (Graphics g = ((Control)sender).CreateGraphics())
            {
                DrawCardContent(g);
            }
        }
        private void CtlBase_Click(object sender, EventArgs e)
        {
            // The click goes to the owner tile rather than toggling this note directly.
            GetOwnerTile().Activate();
        }
        private void CtlBase_Paint(object sender, PaintEventArgs e)
        {
            DrawCardContent(e.Graphics);
        }

        private Rectangle GetTextRect()
        {
            // Without a header the body fills the full height and is centred vertically; with one,
            // the body starts 20 px plus the header height down and keeps a 20 px bottom margin.
            if (HeaderVtSize == 0)
            {
                return new Rectangle(10, 0, GetTextWidth(), ControlVtSize);
            }
            int top = 20 + HeaderVtSize;
            return new Rectangle(10, top, GetTextWidth(), ControlVtSize - top - 20);
        }

        private Rectangle GetHeaderRect()
        {
            int top = 20;
            return new Rectangle(10, top, GetTextWidth(), HeaderVtSize);
        }

        private void DrawCardContent(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            Rectangle rect = new Rectangle(0, 0, ColumnWidth, ControlVtSize);
            Rectangle RectText = GetTextRect();

            SolidBrush brush = new SolidBrush(BackColor);
            g.FillRectangle(brush, rect);

            if (!string.IsNullOrEmpty(HeaderText))
            {
                Rectangle RectHeader = GetHeaderRect();
                TextRenderer.DrawText(g, HeaderText, AppFonts.DefaultFont1, RectHeader, HeaderColor, Color.Transparent, TextFormatFlags.WordBreak);
            }

            TextFormatFlags flags = TextFormatFlags.WordBreak;
            if (HeaderVtSize == 0)
            {
                flags = TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter;
            }
            TextRenderer.DrawText(g, Text, AppFonts.LargeFont1, RectText, TextColor, Color.Transparent, flags);
            brush.Dispose();

            // The arrow is placed 10 px from the right edge and centred vertically with integer
            // division.
            g.DrawImage(Arrow, new PointF(ColumnWidth - Arrow.Width - 10, (ControlVtSize - Arrow.Height) / 2));
        }

        /// <summary>
        /// The parameter means expanded; nothing is redrawn here, so the arrow change shows on the
        /// next Refresh or paint.
        /// </summary>
        public override void SetSelected(bool expanded)
        {
            Arrow = expanded ? ExpandedArrow : CollapsedArrow;
            IsExpanded = expanded;
            OnExpandedChanged();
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
    }
}
