/*
 * Paints a clickable section header whose text may carry a subtitle above a bold title, with an
 * arrow on the right showing whether the section is open. The constructor splits the text into
 * those two parts. UpdateHeight, run from CreateHeaderControl, sets sort_time and subtitleHeight,
 * which the bounds methods and Draw read. A click asks ParentSection to toggle, while
 * ApplyExpanded swaps the arrow, records the state in kind and repaints through this class's
 * Toggle. Hovering switches between two background colours and redraws at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Navigation;

namespace App.Pages;

internal class ExpandableTextItem : SectionHeader
{
    private Color backColor;

    private Color textColor;

    private readonly string title;

    private readonly string subtitle;

    private readonly Image expandedArrow;

    private readonly Image collapsedArrow;

    private Image arrow;

    private readonly Color subtitleColor;

    private readonly Color hoverBackColor;

    private readonly Color normalBackColor;

    private int subtitleHeight;

    public ExpandableTextItem(string x)
    {
        this.backColor = Color.Green;
        this.textColor = Color.Black;
        // Splits on the StringTable.GetString180() separator, dropping empty pieces. For "A",
        // separator, "B", separator, "C", the title is "C" and the subtitle is "A" and "B" joined
        // with StringTable.urx(). Text with no separator, or empty text, stays whole as the title
        // and leaves the subtitle null.
        string[] array = x.Split(new string[1] { StringTable.GetString180() }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length <= 1)
        {
            this.title = x;
        }
        else
        {
            string[] array2 = new string[array.Length - 1];
            Array.Copy(array, array2, array.Length - 1);
            this.title = array[array.Length - 1];
            this.subtitle = string.Join(StringTable.urx(), array2);
        }
        // Both arrows are tinted black and scaled to 32 by 32, so swapping them leaves
        // GetTextWidth unchanged.
        this.expandedArrow = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay((Image)ZenteVia.Properties.Resources.arrow_down1, Color.Black), new Size(32, 32), true);
        this.collapsedArrow = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay((Image)ZenteVia.Properties.Resources.arrow_right1, Color.Black), new Size(32, 32), true);
        this.arrow = this.collapsedArrow;
        this.subtitleColor = Theme.SecondaryColor;
        this.hoverBackColor = Theme.HeaderColor;
        this.normalBackColor = Theme.HeaderTextColor;
        this.backColor = this.normalBackColor;
    }

    private void UpdateHeight()
    {
        // The bold title gets 40 pixels of padding, and a subtitle adds its measured height plus
        // 4. For example, a 24-pixel title and a 20-pixel subtitle give sort_time 24 + 40 + 24 =
        // 88.
        this.sort_time = ImageExtensions.MeasureTextWithBitmap(this.title, FontSet.MediumBoldFont, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height + 40;
        if (!string.IsNullOrEmpty(this.subtitle))
        {
            this.subtitleHeight = ImageExtensions.MeasureTextWithBitmap(this.subtitle, FontSet.MediumFont, GetTextWidth(), int.MaxValue, TextFormatFlags.WordBreak).Height;
            this.subtitleHeight += 4;
            this.sort_time += this.subtitleHeight;
        }
    }

    private int GetTextWidth()
    {
        // Takes away 20 pixels of margin, the arrow and 4 more: a width of 400 with the 32-pixel
        // arrow gives 344.
        return this.z_width_size - 20 - this.arrow.Width - 4;
    }

    public override Control CreateHeaderControl()
    {
        this.UpdateHeight();
        // textColor is set only here, so a header drawn before CreateHeaderControl uses the black from
        // the constructor.
        this.textColor = Theme.ShadowColor;
        Control val = new Control
        {
            Width = this.z_width_size,
            Height = this.sort_time,
            Margin = new Padding(0),
            Padding = new Padding(0),
            Left = 0,
            Top = 0,
            Cursor = Cursors.Hand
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
        // There is no selection check here, so every leave restores the normal colour.
        this.backColor = this.normalBackColor;
        this.Draw(((Control)x).CreateGraphics());
    }

    private void OnMouseEnter(object x, EventArgs y)
    {
        this.backColor = this.hoverBackColor;
        this.Draw(((Control)x).CreateGraphics());
    }

    private void OnClick(object x, EventArgs y)
    {
        // The click goes only to ParentSection; the arrow changes only when ApplyExpanded is
        // called.
        ParentSection.Toggle();
    }

    private void OnPaint(object x, PaintEventArgs y)
    {
        this.Draw(y.Graphics, false);
    }

    private Rectangle GetTitleBounds()
    {
        // With no subtitle the title takes the full height, and Draw centres it vertically.
        if (this.subtitleHeight == 0)
        {
            return new Rectangle(10, 0, GetTextWidth(), this.sort_time);
        }
        // Otherwise the title sits below the subtitle, which starts at 20, and keeps 20 pixels
        // free at the bottom. In the 88-pixel example the title starts at 44 and is 24 pixels
        // high.
        int num = 20 + this.subtitleHeight;
        return new Rectangle(10, num, GetTextWidth(), this.sort_time - num - 20);
    }

    private Rectangle GetSubtitleBounds()
    {
        int num = 20;
        return new Rectangle(10, num, GetTextWidth(), this.subtitleHeight);
    }

    private void Draw(Graphics x, bool disposeGraphics = true)
    {
        x.SmoothingMode = SmoothingMode.HighQuality;
        x.InterpolationMode = InterpolationMode.HighQualityBicubic;
        Rectangle val = new Rectangle(0, 0, z_width_size, this.sort_time);
        Rectangle val2 = GetTitleBounds();
        SolidBrush val3 = new SolidBrush(this.backColor);
        x.FillRectangle(val3, val);
        if (!string.IsNullOrEmpty(this.subtitle))
        {
            Rectangle val4 = GetSubtitleBounds();
            TextRenderer.DrawText(x, this.subtitle, FontSet.MediumFont, val4, this.subtitleColor, Color.Transparent, TextFormatFlags.WordBreak);
        }
        TextFormatFlags val5 = TextFormatFlags.WordBreak;
        if (this.subtitleHeight == 0)
        {
            val5 = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
        }
        TextRenderer.DrawText(x, this.title, FontSet.MediumBoldFont, val2, this.textColor, Color.Transparent, val5);
        val3.Dispose();
        // The arrow is drawn 10 pixels from the right edge and centred vertically.
        x.DrawImage(this.arrow, new PointF(z_width_size - this.arrow.Width - 10, (sort_time - this.arrow.Height) / 2));
        // Disposes Graphics from CreateGraphics, but not the paint event's, which the framework
        // owns.
        if (disposeGraphics)
        {
            x.Dispose();
        }
    }

    /// <summary>
    /// This class's Toggle only repaints and does not call ParentSection, so applying the state
    /// does not start another toggle.
    /// </summary>
    public override void ApplyExpanded(bool x)
    {
        this.arrow = (x ? this.expandedArrow : this.collapsedArrow);
        this.kind = x;
        this.Toggle();
    }

    public override void Toggle()
    {
        if (this.gui == null)
        {
            return;
        }
        this.gui.Invalidate();
        Graphics val = this.gui.CreateGraphics();
        this.Draw(val);
    }
}
