/*
 * Animates a splash screen into a PictureBox with a WinForms timer. The constructor derives all
 * layout rectangles from the box's client size. Start paints frame zero and starts the timer, and
 * each tick adds the timer interval to currenttime and repaints a fresh bitmap. DrawMyLeftRight
 * draws the static background and text. DrawMyPic uses currenttime thresholds to slide the logo
 * from the big circle to the second small square and to reveal text and a filled circle one by
 * one. Past the last threshold the timer gets a longer interval and finishpaint is set, so the
 * next tick stops and disposes the timer and invokes the completion callback.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Welnora;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Admissions;
using App.Controls;
using Color = System.Drawing.Color;
using System.Drawing.Text;

namespace App.Navigation
{
    class SplashAnimator
    {
        Timer atimer;
        PictureBox aPictureBox;
        int m_width;
        int m_height;
        Rectangle aspashbackt;
        Rectangle aspashdot;
        Rectangle allt;
        Rectangle aMlt;
        Rectangle absquare;
        Rectangle acsquare;
        Rectangle adsquare;
        Rectangle aesquare;
        Rectangle afsquare;
        Rectangle agsquare;
        Rectangle ahsquare;
        Rectangle aisquare;
        Point aCenterPoint;
        Point adestination;
        Font alefont;
        Font itemfont;
        const int interval = 500;
        /// <summary>
        /// In ms of currenttime, the logo moves from 1000 for overtime ms and text appears in the
        /// first square after 2500. The second square fills after 3000, the third shows text after
        /// 3500, and the fourth shows text and ends the animation after 4000.
        /// </summary>
        int overtime = 1000;
        int cabspartstart = 1000, cabspartend = 2500;
        int cabscharstart = 3000, cabscharend = 3500, cabspart = 4000;
        /// <summary>
        /// Summed from timer intervals rather than measured, so late ticks do not make it catch up.
        /// </summary>
        int currenttime;
        /// <summary>
        /// finishstart skips painting while a paint is already running; finishpaint marks that the
        /// last frame has been drawn.
        /// </summary>
        bool finishstart;
        bool finishpaint;
        Action ashowdone;
        public SplashAnimator(PictureBox apb, Action act)
        {
            this.aPictureBox = apb;
            this.ashowdone = act;
            // All layout is fixed from the size at construction and does not follow later
            // resizing.
            m_width = apb.ClientSize.Width;
            m_height = apb.ClientSize.Height;

            atimer = new Timer();
            atimer.Interval = 100;
            atimer.Tick += atimer_Tick;


            // Top sixth, middle two thirds and bottom sixth bands. Example with a 600 by 300 box:
            // bands at y 0, 50 and 250, with heights 50, 200 and 50.
            acsquare = new Rectangle(0, 0, m_width, m_height / 6);
            aesquare = new Rectangle(0, acsquare.Bottom, m_width, 2 * m_height / 3);

            adsquare = new Rectangle(0, aesquare.Bottom, m_width, m_height / 6);
            var dim = aesquare.Height;
            var left = (aesquare.Width - dim) / 2;
            // A square as tall as the middle band, centred horizontally: 200 by 200 at x 200 in
            // the example.
            absquare = new Rectangle(left, acsquare.Bottom, dim, dim);
            // A sixth of the square's side, 33 in the example. The four small squares sit side by
            // side at x 233, 266, 299 and 332 with top y 133.
            var sqdim = absquare.Width / 6;
            var top = absquare.Top + (absquare.Height - sqdim) / 2;
            afsquare = new Rectangle(sqdim + left, top, sqdim, sqdim);
            agsquare = new Rectangle(sqdim * 2 + left, top, sqdim, sqdim);
            ahsquare = new Rectangle(sqdim * 3 + left, top, sqdim, sqdim);
            aisquare = new Rectangle(sqdim * 4 + left, top, sqdim, sqdim);
            // The logo starts at the big square's centre (300,150) and ends at agsquare's centre
            // (282,149).
            aCenterPoint = new Point(left + absquare.Width / 2, absquare.Top + absquare.Height / 2);
            adestination = new Point(agsquare.Left + agsquare.Width / 2, agsquare.Top + agsquare.Height / 2);

            // Text rows: two in the top band starting at y 20, and two starting 10 below the
            // middle band.
            aspashbackt = new Rectangle(0, 20, m_width, acsquare.Height / 2);
            aspashdot = new Rectangle(0, aspashbackt.Bottom, m_width, acsquare.Height / 3);
            aMlt = new Rectangle(0, 10 + aesquare.Bottom, m_width, adsquare.Height / 3);
            allt = new Rectangle(0, aMlt.Bottom, m_width, adsquare.Height / 2);
            alefont = new Font(FontSet.FontFamilyName, 18, FontStyle.Bold);
            itemfont = new Font(StringTable.GetString97(), 40, FontStyle.Bold);
        }

        void atimer_Tick()
        {
            // The interval is added before the checks, so currenttime already includes the tick
            // being handled.
            currenttime += this.atimer.Interval;
            // Once the last frame is drawn, this tick stops and disposes the timer, so ashowdone
            // is called once.
            if (finishpaint)
            {
                Stop();
                this.ashowdone?.Invoke();
                return;
            }
            // Skips this tick if a paint is still in progress.
            if (finishstart)
            {
                return;
            }
            finishstart = true;
            this.StratPaint();
            finishstart = false;
        }
        void atimer_Tick(object sender, EventArgs e)
        {
            atimer_Tick();
        }
        public void Start()
        {
            // Paints the frame for currenttime 0 at once, so the box is not blank until the first
            // tick.
            this.StratPaint();
            this.atimer.Start();
        }
        public void Stop()
        {
            if (atimer != null)
            {
                atimer.Stop();
                atimer.Dispose();
            }
        }
        /// <summary>
        /// Draws the whole frame into a new bitmap, then swaps it into the PictureBox and disposes
        /// the previous image, so only the current frame is held.
        /// </summary>
        private void StratPaint()
        {
            var abufferimage = new Bitmap(m_width, m_height);
            var anewgd = Graphics.FromImage(abufferimage);
            anewgd.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            anewgd.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            anewgd.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            DrawMyLeftRight(anewgd);
            DrawMyPic(anewgd);

            anewgd.Dispose();
            if (aPictureBox.Image != null)
            {
                aPictureBox.Image.Dispose();
            }
            ;
            aPictureBox.Image = abufferimage;
        }

        /// <summary>
        /// Static part of every frame: a rounded background fill, a 4-pixel border inset by 2 on
        /// each side, four centred text lines, and a radial gradient disk in absquare.
        /// </summary>
        private void DrawMyLeftRight(Graphics anewgd)
        {
            //backcolos
            var cornerdiameter = Math.Min(m_width, m_height) / 20;
            var agp = ImageExtensions.CreateRoundedRectanglePath(0, 0, m_width, m_height, cornerdiameter, cornerdiameter);
            var ab = new SolidBrush(Theme.SecondaryColor);
            anewgd.FillPath(ab, agp);
            //Draw layout borders
            var lpadding = 4;
            var borderdiameter = Math.Min(m_width - lpadding, m_height - lpadding) / 20;
            var abp = new Pen(Theme.BackgroundColor);
            abp.Width = 4;
            var aGraphicsPath = ImageExtensions.CreateRoundedRectanglePath(lpadding / 2, lpadding / 2, m_width - lpadding, m_height - lpadding, borderdiameter, borderdiameter);
            anewgd.DrawPath(abp, aGraphicsPath);
            aGraphicsPath.Dispose();
            abp.Dispose();

            agp.Dispose();
            ab.Dispose();

            TextRenderer.DrawText(anewgd, AppState.BaseUrl, alefont, this.aspashbackt, Color.White, Color.Transparent, TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(anewgd, AppState.RegistryFolderName, FontSet.MediumBoldFont, this.aspashdot, Color.White, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(anewgd, StringTable.GetSplashTitle(), FontSet.MediumFont, this.aMlt, Color.White, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            TextRenderer.DrawText(anewgd, StringTable.GetSplashSubtitle(), FontSet.XSmallFont, this.allt, Color.White, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            // In a PathGradientBrush, blend position 0 is the ellipse edge and 1 the centre, so
            // the disk runs from SecondaryColor at the rim to white in the middle.
            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddEllipse(absquare);
            PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
            pathGradientBrush.CenterPoint = new PointF((float)(absquare.Left + absquare.Width / 2), (float)(absquare.Top + absquare.Height / 2));
            pathGradientBrush.CenterColor = Color.White;
            ColorBlend colorBlend = new ColorBlend(2);
            colorBlend.Colors = new Color[2] { Theme.SecondaryColor, Color.White };
            colorBlend.Positions = new float[2] { 0.0f, 1.0f };
            pathGradientBrush.FocusScales = new PointF(0.0f, 0.0f);
            pathGradientBrush.InterpolationColors = colorBlend;
            pathGradientBrush.WrapMode = WrapMode.TileFlipXY;
            anewgd.FillPath(pathGradientBrush, graphicsPath);
            pathGradientBrush.Dispose();
            graphicsPath.Dispose();
        }
        void DrawMyPic(Graphics anewgd)
        {
            // This local hides the aMlt field and holds the logo's current rectangle from
            // GetImageArea.
            var aMlt = GetImageArea();
            if (currenttime > cabspartend)
            {
                TextRenderer.DrawText(anewgd, StringTable.GetString17(), itemfont, this.afsquare, Theme.SecondaryColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            // Filled before the logo is drawn, so from 3000 on the logo, already at agsquare's
            // centre, sits on top of this circle.
            if (currenttime > cabscharstart)
            {
                var ss = new SolidBrush(Theme.SecondaryColor);
                anewgd.FillEllipse(ss, agsquare);
                ss.Dispose();
            }
            var grPath = new GraphicsPath();
            grPath.AddEllipse(aMlt);
            // Clips to an ellipse so the logo appears round; ResetClip follows so the later text
            // is not clipped.
            anewgd.SetClip(grPath, CombineMode.Intersect);
            anewgd.DrawImage(AppState.LogoImage, aMlt.X, aMlt.Y, aMlt.Width, aMlt.Height);
            anewgd.ResetClip();
            grPath.Dispose();
            if (currenttime > cabscharend)
            {
                TextRenderer.DrawText(anewgd, StringTable.GetString17(), itemfont, this.ahsquare, Theme.SecondaryColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if (currenttime > cabspart)
            {
                TextRenderer.DrawText(anewgd, StringTable.GetString17(), itemfont, this.aisquare, Theme.SecondaryColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                // The final frame stays up for 2000 ms before the next tick ends the animation.
                atimer.Stop();
                atimer.Interval = 2000;
                atimer.Start();
                finishpaint = true;
            }
        }
        /// <summary>
        /// Linear move with v1 = 1 - (currenttime - 1000)/1000, clamped to 0..1. At 1500, v1 = 0.5,
        /// so in the example box the centre is halfway and the size is 0.7*200*0.5 + 0.8*33*0.5 =
        /// 83. Up to 1000 the logo is 140 wide at the big centre, and from 2000 on it is 26 wide at
        /// agsquare's centre.
        /// </summary>
        private Rectangle GetImageArea()
        {
            float v1 = 1f;
            v1 = (float)Math.Max(Math.Min(1 - (float)(currenttime - cabspartstart) / (float)overtime, 1), 0);
            float v2 = 1 - v1;

            int abx = Convert.ToInt32(aCenterPoint.X * v1 + adestination.X * v2);
            int aby = Convert.ToInt32(aCenterPoint.Y * v1 + adestination.Y * v2);

            int abSize = Convert.ToInt32(0.7 * absquare.Width * v1 + 0.8 * agsquare.Width * v2); //Protruding width
            return new Rectangle(abx - abSize / 2, aby - abSize / 2, abSize, abSize);
        }
    }
}
