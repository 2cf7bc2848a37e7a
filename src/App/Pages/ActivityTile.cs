/*
 * Paints one lecture entry as a row with an icon box, completion badge, progress strip and wrapped
 * title, drawing everything itself on a plain Control. The height in sort_time comes from
 * measuring the title at the width in z_width_size. Each bounds method derives from that height
 * and the icon width, so UpdateHeight must run before drawing. Hover changes the background only
 * while _kind is false; ApplyState sets _kind and picks the selected colour. Draw runs from the
 * paint event, and also directly through CreateGraphics on creation, hover and Refresh.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Navigation;

namespace App.Pages;

internal class ActivityTile : SectionItem
{
    private const int HalfMargin = 8;

    private readonly LectureEntry entry;

    private readonly ZenteVia.LectureActivityTable activity;

    private readonly Image icon;

    private readonly string title;

    private readonly Color textColor;

    private readonly Color borderColor;

    private readonly Font font;

    private readonly Color selectedBackColor;

    private readonly Color normalBackColor;

    private readonly Color hoverBackColor;

    private readonly Color progressColor;

    private Color backColor;

    /// <summary>
    /// The icon is the cards image for flashcards, the extension's file icon for files, and the
    /// test image otherwise. ClickState pairs z with the entry, so the handler stored in act calls
    /// z with this entry.
    /// </summary>
    public ActivityTile(LectureEntry x, ZenteVia.LectureActivityTable y, Action<LectureEntry> z)
    {
        this.textColor = Theme.DarkTextColor;
        this.borderColor = Theme.BorderColor;
        ClickState state = new ClickState();
        state.callback = z;
        state.entry = x;
        this.entry = state.entry;
        this.activity = y;
        this.title = state.entry.Title;
        Image image = ImageCatalog.TestImage();
        if (state.entry.IsFlashcardKind())
        {
            image = ImageCatalog.CardsImage();
        }
        else if (state.entry.IsFileKind())
        {
            image = ImageCatalog.FileIconFor(state.entry.File.FileExtension);
        }
        this.icon = image;
        this.act = new EventHandler(state.HandleClick);
        this.font = FontSet.MediumFont;
        this.selectedBackColor = Theme.LightTextColor;
        this.normalBackColor = Theme.TitleBarTextColor;
        this.hoverBackColor = Theme.TitleBarColor;
        this.backColor = this.normalBackColor;
        this.progressColor = Theme.BackgroundColor;
        UpdateHeight();
    }

    private void UpdateHeight()
    {
        // Adds 48 pixels of vertical padding to the wrapped title height; a single 20-pixel line
        // gives sort_time 68.
        this.sort_time = ImageExtensions.MeasureTextWithBitmap(this.title, this.font, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height + 48;
    }

    private int GetTextWidth()
    {
        // Subtracts the icon box, the 28-pixel offset before it and further margins around the
        // text. With z_width_size 400 and a 32-pixel icon, the box is 46 wide and the text gets
        // 400 - 46 - 8 - 40 = 306 pixels.
        return this.z_width_size - GetIconBoxSize() - HalfMargin - 20 - 20;
    }

    private int GetIconBoxSize()
    {
        return this.icon.Width + 14;
    }

    private Rectangle GetIconBoxBounds()
    {
        int num = HalfMargin + 20;
        int num2 = GetIconBoxSize();
        // Centres the square box vertically: for sort_time 68 and a 46-pixel box, top = (68 - 46)
        // / 2 = 11.
        int num3 = (sort_time - num2) / 2;
        return new Rectangle(num, num3, num2, num2);
    }

    private Rectangle GetIconBounds()
    {
        Rectangle rectangle = GetIconBoxBounds();
        int width = this.icon.Width;
        int left = rectangle.X + (rectangle.Width - width) / 2;
        // Uses the icon's width for both sides, so the icon is drawn square and centred in the
        // box.
        int top = rectangle.Y + (rectangle.Height - width) / 2;
        return new Rectangle(left, top, width, width);
    }

    private Rectangle GetCompletedBadgeBounds()
    {
        Rectangle rectangle = GetIconBoxBounds();
        int num = 9;
        int left = rectangle.Right - num;
        // Makes the 14-pixel badge straddle the box's top-right corner: it starts 9 pixels left of
        // the right edge and 5 pixels above the top.
        int top = rectangle.Top - (14 - num);
        return new Rectangle(left, top, 14, 14);
    }

    private Rectangle GetProgressBounds()
    {
        Rectangle rectangle = GetIconBoxBounds();
        int num = 5;
        int top = rectangle.Bottom - num;
        // A 5-pixel strip lying along the inside of the box's bottom edge. Its width is
        // CompletionLevel taken as a percentage of the box width, capped at the box width: a
        // 46-pixel box at 50 gives 23.
        return new Rectangle(rectangle.X, top, Math.Min(rectangle.Width, rectangle.Width * this.activity.CompletionLevel / 100), num);
    }

    private Rectangle GetTextBounds()
    {
        // The text starts 10 pixels right of the box and takes the full row height, so
        // VerticalCenter in Draw centres it against the icon.
        int num = GetIconBoxBounds().Right + 10;
        int top = 0;
        int num2 = GetTextWidth();
        return new Rectangle(num, top, num2, this.sort_time);
    }

    public override Control CreateControl()
    {
        // Height is measured again here because ItemWidth may have been set after construction.
        UpdateHeight();
        Control val = new Control
        {
            Width = this.z_width_size,
            Height = this.sort_time,
            Cursor = Cursors.Hand,
            Margin = new Padding(0),
            Padding = new Padding(0)
        };
        val.Click += new EventHandler(OnClick);
        val.Paint += new PaintEventHandler(OnPaint);
        val.MouseEnter += new EventHandler(OnMouseEnter);
        val.MouseLeave += new EventHandler(OnMouseLeave);
        Graphics val2 = val.CreateGraphics();
        this.Draw(val2);
        return val;
    }

    private void OnMouseLeave(object x, EventArgs y)
    {
        // A selected tile keeps its selected colour while the pointer crosses it.
        if (!this._kind)
        {
            this.backColor = this.normalBackColor;
            this.Draw(((Control)x).CreateGraphics());
        }
    }

    private void OnMouseEnter(object x, EventArgs y)
    {
        if (!this._kind)
        {
            this.backColor = this.hoverBackColor;
            this.Draw(((Control)x).CreateGraphics());
        }
    }

    private void OnClick(object x, EventArgs y)
    {
        OnActivated();
    }

    private void OnPaint(object x, PaintEventArgs y)
    {
        this.Draw(y.Graphics, false);
    }

    private void Draw(Graphics x, bool disposeGraphics = true)
    {
        x.SmoothingMode = SmoothingMode.HighQuality;
        x.InterpolationMode = InterpolationMode.HighQualityBicubic;
        SolidBrush val = new SolidBrush(this.backColor);
        // The fill starts one pixel above the top and is one pixel taller, so it still ends at
        // sort_time.
        x.FillRectangle(val, new RectangleF(0f, -1f, z_width_size, sort_time + 1));
        val.Dispose();
        // Selected tiles also get a HalfMargin-wide strip in the panel colour down their left
        // edge.
        if (_kind)
        {
            SolidBrush val2 = new SolidBrush(Theme.PanelColor);
            x.FillRectangle(val2, new RectangleF(0f, 0f, HalfMargin, sort_time));
            val2.Dispose();
        }
        x.DrawImage(this.icon, GetIconBounds());
        Pen val3 = new Pen(Color.DarkGray);
        val3.Width = 1f;
        x.DrawRectangle(val3, GetIconBoxBounds());
        val3.Dispose();
        if (this.activity.IsCompleted())
        {
            x.DrawImage(ImageCatalog.CompleteImage(), GetCompletedBadgeBounds());
        }
        SolidBrush val4 = new SolidBrush(this.progressColor);
        x.FillRectangle(val4, GetProgressBounds());
        val4.Dispose();
        Rectangle val5 = GetTextBounds();
        TextRenderer.DrawText(x, this.title, this.font, val5, this.textColor, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        // Graphics from CreateGraphics are disposed here; the paint event's belongs to the
        // framework and is left alone.
        if (disposeGraphics)
        {
            x.Dispose();
        }
    }

    public override void Refresh()
    {
        // Before CreateControl assigns gui there is nothing to redraw.
        if (gui == null)
        {
            return;
        }
        // Queues a normal paint and also draws at once through a temporary Graphics, which Draw
        // disposes.
        gui.Invalidate();
        Graphics val = gui.CreateGraphics();
        this.Draw(val);
    }

    public override void ApplyState(bool x)
    {
        // Only sets state and colour; nothing is repainted until Refresh or the next paint.
        this._kind = x;
        if (x)
        {
            this.backColor = this.selectedBackColor;
        }
        else
        {
            this.backColor = this.normalBackColor;
        }
    }

    private sealed class ClickState
    {
        public Action<LectureEntry> callback;

        public LectureEntry entry;

        internal void HandleClick(object x, EventArgs y)
        {
            callback(entry);
        }
    }
}
