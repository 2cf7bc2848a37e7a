/*
 * A WinForms panel that draws an SVG document through SkiaSharp and lets the user pan, zoom and
 * reset the view with the mouse. ViewMatrix holds the user transform; gestures and zoom calls
 * change it and then call Render, which rasterises the document at the client size into a GDI+
 * bitmap that OnPaint only copies to the screen. Mouse overrides feed a GestureDetector, whose
 * drag, wheel, tap and double-tap events return to the handlers here. ZoomToElements and
 * ZoomToRect fit a region to the panel either at once or through a KineticScroller animation.
 */
using Dialogs;
using Welnora.SVGraphics;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AiChat
{
    internal class SvgPanel : Panel
    {
        protected SvgDocument SvgDocument = null;
        protected SVGContentAlignment ContentAlignment = SVGContentAlignment.MiddleCenter;
        protected SKMatrix ViewMatrix = SKMatrix.CreateIdentity();
        protected float MaximumZoom = float.MaxValue;
        protected bool AllowZoom = true, AllowPan = true, AllowRotate = true, AllowDoubleTap = true;
        protected float MinimumZoom = 0;
        /// <summary>
        /// Last rasterised frame, sized to the client area at render time, which is why OnPaint
        /// draws it at the origin without scaling.
        /// </summary>
        Bitmap renderedBitmap = null;
        /// <summary>
        /// Guards Render against re-entry; a request made during a render sets renderPending and
        /// runs once afterwards, so bursts of requests collapse into one.
        /// </summary>
        bool rendering = false;
        bool renderPending = false;
        /// <summary>
        /// Invalidate flag of the latest deferred request; later requests overwrite earlier ones.
        /// </summary>
        bool invalidatePending = true;
        bool resetOnDoubleTap = true;
        KineticScroller animation = null;
        GestureDetector gestureDetector = null;
        public event Action<SvgPanel, float, float> DoubleTapped;
        public event Action<SvgPanel, float, float> Tapped;

        public bool ResetOnDoubleTap { get { return resetOnDoubleTap; } set { resetOnDoubleTap = value; } }
        public bool IsRendering { get { return rendering; } }
        public float MinZoom
        {
            get { return MinimumZoom; }
            set
            {
                // Setters refuse a value that would cross the other bound: with MaxZoom 4, setting
                // MinZoom to 5 is ignored.
                if (value > MaximumZoom) return;
                MinimumZoom = value;
            }
        }
        public float MaxZoom
        {
            get { return MaximumZoom; }
            set
            {
                if (value < MinimumZoom) return;
                MaximumZoom = value;
            }
        }
        public bool ZoomEnabled { get { return AllowZoom; } set { AllowZoom = value; } }
        public bool PanEnabled { get { return AllowPan; } set { AllowPan = value; } }
        public bool RotateEnabled { get { return AllowRotate; } set { AllowRotate = value; } }
        public bool DoubleTapEnabled { get { return AllowDoubleTap; } set { AllowDoubleTap = value; } }
        public SvgDocument GetDocument() { return SvgDocument; }
        /// <summary>
        /// Setting Document or Matrix does not re-render; Render must be called to show the change.
        /// </summary>
        public SvgDocument Document { get { return SvgDocument; } set { SvgDocument = value; } }
        public SVGContentAlignment Alignment { get { return ContentAlignment; } set { ContentAlignment = value; } }
        public SKMatrix Matrix { get { return ViewMatrix; } set { ViewMatrix = value; } }

        public SvgPanel() : base()
        {
            InitializeGestures();
        }
        protected void InitializeGestures()
        {
            // Double buffering avoids flicker while the bitmap is repainted on every drag step,
            // and ResizeRedraw repaints the whole panel on resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Hand;
            gestureDetector = new GestureDetector();
            // With the detector enabled, each single tap is held back for DoubleTapInterval so it
            // can become a double tap.
            gestureDetector.Enabled = true;
            gestureDetector.Tapped += (px, py) => { OnGestureTapped(px, py); };
            gestureDetector.DoubleTapped += (px, py) => { OnGestureDoubleTapped(px, py); };
            gestureDetector.Dragged += (dx, dy) => { OnGestureDragged(dx, dy); };
            gestureDetector.Pressed += (px, py) => { };
            gestureDetector.DragStarted += (px, py) => { OnGestureDragStarted(px, py); };
            gestureDetector.Released += (px, py) => { OnGestureReleased(px, py); };
            gestureDetector.WheelScrolled += (factor, px, py) => OnGestureWheel(factor, px, py);
        }

        public void LoadSvg(string svg)
        {
            // The element tree is updated right after parsing, but nothing is drawn until Render
            // runs.
            SvgDocument = new SvgDocument(svg);
            SvgDocument.GetRootElement().UpdateTree();
        }
        public void AlignContent(float degrees, SVGContentAlignment alignment)
        {
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            // The rotation pivot is the negated offset for the client rectangle and alignment; the
            // view is not re-rendered here.
            SKPoint offset = SvgHelpers.GetAlignmentOffset(new SKRect(0, 0, width, height), new SKPoint(0, 0), alignment);
            RotateAbout(degrees, -offset.X, -offset.Y);
        }
        public void RotateAbout(float degrees, float pivotX, float pivotY)
        {
            ViewMatrix = MatrixHelper.Rotate(ViewMatrix, degrees, pivotX, pivotY);
        }
        public void Render(bool invalidate = true)
        {
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            // Client areas under 2 by 2 pixels, or no document, make Render a no-op.
            if (SvgDocument == null || width < 2 || height < 2) return;
            // When busy, or when the document reports rendering or cached, the request is only
            // recorded; it is run at the end of the next render that completes here.
            if (rendering || SvgDocument.IsRendering() || SvgDocument.IsCached())
            {
                renderPending = true;
                invalidatePending = invalidate;
                return;
            }
            rendering = true;
            // The old bitmap is disposed and a collection forced before the new one is made,
            // keeping one full-size frame alive.
            if (renderedBitmap != null) { renderedBitmap.Dispose(); renderedBitmap = null; GC.Collect(); }
            var skBitmap = SvgDocument.RenderBitmapSized(width, height, ContentAlignment, null, MatrixHelper.Copy(ViewMatrix));
            renderedBitmap = BitmapConverter.ToBitmap(skBitmap);
            if (invalidate) Invalidate();
            rendering = false;
            // rendering is already cleared, so this recursive call is not deferred again; it uses
            // the latest view and the last requested invalidate flag.
            if (renderPending)
            {
                renderPending = false;
                bool pendingInvalidate = invalidatePending;
                invalidatePending = false;
                Render(pendingInvalidate);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Nothing is painted before the first successful Render.
            if (renderedBitmap == null) return;
            var graphics = e.Graphics;
            ApplyHighQuality(graphics);
            graphics.DrawImage(renderedBitmap, new PointF(0, 0));
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Render();
        }

        public void ZoomAt(float factor, float pivotX, float pivotY)
        {
            ViewMatrix = MatrixHelper.Scale(ViewMatrix, factor, factor, pivotX, pivotY);
            Render();
        }
        public void ZoomCentered(float factor)
        {
            float centerX = ClientSize.Width / 2f;
            float centerY = ClientSize.Height / 2f;
            ZoomAt(factor, centerX, centerY);
        }
        /// <summary>
        /// Each mouse override calls the base first, so the control's own mouse events still fire,
        /// then passes the event on with the matching action.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Down);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Up);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Move);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Wheel);
        }
        private static void ApplyHighQuality(Graphics graphics)
        {
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
        }
        private void OnGestureTapped(float x, float y) { Tapped?.Invoke(this, x, y); }
        private void OnGestureDoubleTapped(float x, float y)
        {
            if (!AllowDoubleTap) return;
            // When resetting, the view returns to identity and DoubleTapped is not raised;
            // subscribers see it only with ResetOnDoubleTap off.
            if (ResetOnDoubleTap)
            {
                ViewMatrix = SKMatrix.CreateIdentity();
                Render();
                return;
            }
            DoubleTapped?.Invoke(this, x, y);
        }
        private void OnGestureDragged(float dx, float dy)
        {
            if (!AllowPan) return;
            // Each drag step translates by that step's delta and re-renders at once, relying on
            // Render to collapse overlapping requests.
            ViewMatrix = MatrixHelper.Translate(ViewMatrix, dx, dy);
            Render();
        }
        private void OnGestureDragStarted(float x, float y) { Cursor = Cursors.SizeAll; }
        private void OnGestureReleased(float x, float y) { Cursor = Cursors.Hand; }
        /// <summary>
        /// The wheel always zooms about the panel centre, not the cursor position. AllowZoom is
        /// checked here.
        /// </summary>
        private void OnGestureWheel(float factor, float x, float y) { if (!AllowZoom) return; ZoomCentered(factor); }

        /// <summary>
        /// Client size, alignment and view matrix are passed so the document can map panel
        /// coordinates onto its elements.
        /// </summary>
        public SvgElement HitTest(float x, float y, bool recursive, bool exact) { return SvgDocument.HitTest(x, y, ClientSize.Width, ClientSize.Height, ContentAlignment, ViewMatrix, recursive, exact); }
        public void DisableInteraction()
        {
            // Tap events still reach subscribers, and AllowRotate is left as it is.
            AllowPan = AllowZoom = AllowDoubleTap = false;
        }
        public void ZoomToElement(SvgElement element, int duration, float factor) { ZoomToElement(element, duration, factor, null); }
        public void ZoomToElement(SvgElement element, int duration, float factor, CallbackSet callback)
        {
            var elements = new List<SvgElement>();
            elements.Add(element);
            ZoomToElements(elements, duration, factor, callback);
        }
        public void ZoomToElements(List<SvgElement> elements, int duration, float factor) { ZoomToElements(elements, duration, factor, null); }
        public void ZoomToElements(List<SvgElement> elements, int duration, float factor, CallbackSet callback)
        {
            float width = ClientSize.Width, height = ClientSize.Height;
            // An empty list returns without changing the view.
            if (elements.Count == 0) return;
            // Alignment placement comes first, then the user's ViewMatrix, so the outlines land in
            // the pixels the user currently sees.
            SKMatrix transform = SvgDocument.GetAlignmentMatrix(width, height, ContentAlignment);
            transform = transform.PostConcat(ViewMatrix);
            // The first outline is the accumulator; the others are appended so the tight bounds
            // enclose every element.
            SKPath path = elements[0].GetOutlinePath();
            for (int i = 1; i < elements.Count; i++) path.AddPath(elements[i].GetOutlinePath());
            path.Transform(transform);
            SKRect bounds = new SKRect();
            path.GetTightBounds(out bounds);
            ZoomToRect(bounds, duration, factor, callback);
        }
        public void ZoomToRect(SKRect rect, int duration, float factor) { ZoomToRect(rect, duration, factor, null); }
        public void ZoomToRect(SKRect rect, int duration, float factor, CallbackSet callback)
        {
            // A running animation is cancelled first so it does not keep driving the view.
            StopAnimation();
            float width = ClientSize.Width, height = ClientSize.Height;
            // An 800×600 panel, a 200×100 rect centred at (150,100) and factor 0.9 give scale
            // min(4, 6) × 0.9 = 3.6 and offset (250, 200). The smaller ratio keeps the whole rect
            // visible.
            float midX = rect.MidX, midY = rect.MidY, rectWidth = rect.Width, rectHeight = rect.Height, centerX = width / 2, centerY = height / 2, offsetX = centerX - midX, offsetY = centerY - midY, scale = Math.Min(width / rectWidth, height / rectHeight) * factor;
            if (duration > 0)
            {
                // The animation gets the rect centre, the panel centre and the target scale, and
                // RaiseFrame starts it; the matrix is not changed here.
                SKPoint from = new SKPoint(midX, midY);
                SKPoint to = new SKPoint(centerX, centerY);
                animation = new KineticScroller(this, from, to, scale, duration, callback);
                animation.RaiseFrame();
                return;
            }
            // The rect centre is moved to the panel centre first, then scaled about that centre,
            // so the rect ends centred.
            ViewMatrix = MatrixHelper.Translate(ViewMatrix, offsetX, offsetY);
            ViewMatrix = MatrixHelper.Scale(ViewMatrix, scale, scale, centerX, centerY);
            Render();
        }
        public void StopAnimation()
        {
            if (IsAnimating()) animation.Cancel();
        }
        /// <summary>
        /// False when no animation was created or the last one reports it has finished.
        /// </summary>
        public bool IsAnimating() { return animation != null && !animation.HasFinished(); }
    }
}
