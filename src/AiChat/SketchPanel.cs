/*
 * Freehand drawing panel that records mouse strokes as point lists and as an SVG path, renders the
 * composed SVG canvas to a bitmap and paints that bitmap. A GestureDetector receives mouse input
 * and raises press, drag and release callbacks. These start a stroke, append or erase points, and
 * finish it. Strokes is mirrored into the path commands, which WritePathTo rebuilds after erasing
 * or undo. Redraw coalesces overlapping requests. A release starts an idle wait that a new press
 * or ClearSketch cancels before idleElapsed handlers run.
 */
using App;
using App.Charts.Bars;
using Dialogs;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SVGContentAlignment = Welnora.SVGraphics.SVGContentAlignment;

namespace AiChat
{
	partial class SketchPanel : Panel
	{
		protected int TileSize = 8;

		/// <summary>
		/// Canvas document holding the background rectangle, the stroke path and the selection
		/// rectangle; Redraw renders it together with the children of Sketch.
		/// </summary>
		protected SvgDocument Document;

		private SvgDocument sketch = new SvgDocument(StringTable.SketchSvg());

		private SvgDocument background = new SvgDocument(StringTable.BackgroundSvg());

		private SvgDocument cursorGraphic = new SvgDocument(StringTable.CursorSvg());

		public SvgDocument Sketch
		{
			get
			{
				return sketch;
			}
			private set
			{
				sketch = value;
			}
		}

		public SvgDocument Background
		{
			get
			{
				return background;
			}
			private set
			{
				background = value;
			}
		}

		public SvgDocument CursorGraphic
		{
			get
			{
				return cursorGraphic;
			}
			private set
			{
				cursorGraphic = value;
			}
		}

		private Bitmap renderedBitmap;

		private bool isRendering;

		/// <summary>
		/// Set when Redraw is called during a render, so one more render follows; pendingInvalidate
		/// keeps whether that render should invalidate.
		/// </summary>
		private bool redrawPending;

		private bool pendingInvalidate = true;

		private bool skipNextRedraw = true;

		private GestureDetector gestures;

		private const int IdleDelayMs = 300;

		/// <summary>
		/// Token for the idle wait: WaitForIdle stops early once it is null, and NotifyIdleAsync
		/// fires only if it still holds its own delegate.
		/// </summary>
		private Action pendingIdle;

		private bool isErasing;

		/// <summary>
		/// Whether the current press began while IsClosed was false; OnReleased uses it to discard
		/// short presses.
		/// </summary>
		private bool strokeStartedOpen;

		public bool IsErasing
		{
			get
			{
				return isErasing;
			}
			set
			{
				isErasing = value;
				// While erasing, the cursor is CursorGraphic rendered at 8 by 8; otherwise it is
				// the hand cursor.
				if (isErasing)
				{
					IntPtr hicon = BitmapConverter.ToBitmap(CursorGraphic.RenderBitmap(8, 8, SVGContentAlignment.MiddleCenter)).GetHicon();
					Cursor = new Cursor(hicon);
				}
				else
				{
					Cursor = Cursors.Hand;
				}
			}
		}

		private int eraserSize = 8;

		public int EraserSize
		{
			get
			{
				return eraserSize;
			}
			set
			{
				eraserSize = value;
			}
		}

		private List<List<Point>> strokes = new List<List<Point>>();

		public List<List<Point>> Strokes
		{
			get
			{
				return strokes;
			}
			set
			{
				strokes = value;
			}
		}

		public bool IsRendering
		{
			get
			{
				return isRendering;
			}
		}

		private int strokeWidth = 2;

		public int StrokeWidth
		{
			get
			{
				return strokeWidth;
			}
			set
			{
				strokeWidth = value;
				pathElement.SetProperty(StringTable.StrokeWidthAttribute(), strokeWidth);
			}
		}

		private Color strokeColor = Color.Black;

		public Color StrokeColor
		{
			get
			{
				return strokeColor;
			}
			set
			{
				strokeColor = value;
				pathElement.SetProperty(StringTable.StrokeColorAttribute(), ColorTranslator.ToHtml(strokeColor));
			}
		}

		private Color fillColor = Color.White;

		public Color FillColor
		{
			get
			{
				return fillColor;
			}
			set
			{
				fillColor = value;
				backgroundRect.SetProperty(StringTable.FillColorAttribute(), ColorTranslator.ToHtml(fillColor));
			}
		}

		private bool isClosed;

		public bool IsClosed
		{
			get
			{
				return isClosed;
			}
			set
			{
				isClosed = value;
			}
		}

		private Color selectionColor = ColorTranslator.FromHtml(StringTable.GetString26());

		public Color SelectionColor
		{
			get
			{
				return selectionColor;
			}
			set
			{
				selectionColor = value;
			}
		}

		/// <summary>
		/// Invoked once input has been idle for IdleDelayMs after a release, and directly by Undo.
		/// </summary>
		private Action<SketchPanel> idleElapsed;

		public void AddIdleElapsed(Action<SketchPanel> handler)
		{
			idleElapsed += handler;
		}

		public void RemoveIdleElapsed(Action<SketchPanel> handler)
		{
			idleElapsed -= handler;
		}

		private Action<SketchPanel> strokeCompleted;

		public void AddStrokeCompleted(Action<SketchPanel> handler)
		{
			strokeCompleted += handler;
		}

		public void RemoveStrokeCompleted(Action<SketchPanel> handler)
		{
			strokeCompleted -= handler;
		}

		public SketchPanel()
		{
			SetupCanvas();
		}

		protected void SetupCanvas()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, value: true);
			gestures = new GestureDetector();
			// Tap and drag-start get empty handlers; strokes begin on Pressed instead.
			gestures.Tapped += (x, y) => { };
			gestures.Dragged += HandleDragged;
			gestures.Pressed += HandlePressed;
			gestures.DragStarted += (x, y) => { };
			gestures.Released += HandleReleased;
			Document = new SvgDocument(StringTable.CanvasSvg());
			backgroundRect = (Document.GetRootElement().AddChild(string.Format(StringTable.BackgroundRectFormat(), TileSize, TileSize)) as RectangleElement);
			backgroundRect.SetProperty(StringTable.FillColorAttribute(), ColorTranslator.ToHtml(fillColor));
			pathElement = (Document.GetRootElement().AddChild(StringTable.PathTag()) as SvgPathElement);
			pathElement.GetCommands().Clear();
			pathElement.SetProperty(StringTable.StrokeColorAttribute(), ColorTranslator.ToHtml(strokeColor));
			pathElement.SetProperty(StringTable.StrokeWidthAttribute(), strokeWidth);
			selectionRect = (Document.GetRootElement().AddChild(string.Format(StringTable.SelectionRectFormat(), TileSize, TileSize)) as RectangleElement);
			selectionRect.SetProperty(StringTable.StrokeColorAttribute(), ColorTranslator.ToHtml(SelectionColor));
			IsErasing = false;
		}

		/// <summary>
		/// A press that began while open and lasted under 250 ms drops the newest stroke, so a
		/// short tap leaves no mark. Otherwise a one-point stroke gets three more points forming a
		/// tiny square that renders visibly: (10, 10) adds (11, 10), (11, 9) and (10, 9), each
		/// clamped by AddPoint.
		/// </summary>
		private void OnReleased()
		{
			if (!isErasing && strokeStartedOpen && gestures.PressDuration < 250)
			{
				if (Strokes.Count > 0 && Strokes[Strokes.Count - 1].Count > 0)
				{
					Strokes.RemoveAt(Strokes.Count - 1);
					WritePathTo(pathElement);
				}
				Redraw(true);
				return;
			}
			else if (!isErasing && Strokes.Count > 0 && Strokes[Strokes.Count - 1].Count == 1)
			{
				Point point = Strokes[Strokes.Count - 1][0];
				AddPoint(point.X + 1, point.Y);
				AddPoint(point.X + 1, point.Y - 1);
				AddPoint(point.X, point.Y - 1);
				Redraw(true);
			}
			NotifyIdleAsync();
		}

		/// <summary>
		/// Debounces idle notification. Each call stores a new delegate in pendingIdle, waits on a
		/// pool thread for up to IdleDelayMs, and invokes it only if pendingIdle still holds that
		/// same instance. A later release replaces the token and a press or ClearSketch nulls it,
		/// so only the last release in a burst notifies. Returns at once when nothing is
		/// subscribed.
		/// </summary>
		private async Task NotifyIdleAsync()
		{
			if (idleElapsed == null)
			{
				return;
			}
			Action pending = RaiseIdleElapsed;
			pendingIdle = pending;
			await Task.Run(() => WaitForIdle());
			if (pendingIdle != null && ReferenceEquals(pending, pendingIdle))
			{
				pendingIdle?.Invoke();
			}
		}

		/// <summary>
		/// Clearing pendingIdle cancels any running idle wait. When IsClosed, the overlay is
		/// emptied first and any exception from that is ignored. While erasing no stroke is
		/// started.
		/// </summary>
		private void OnPressed()
		{
			strokeStartedOpen = !IsClosed;
			pendingIdle = null;
			try
			{
				if (IsClosed)
				{
					Sketch.GetRootElement().RemoveAllChildren();
				}
			}
			catch
			{
			}
			if (!isErasing)
			{
				pathElement.GetCommands().Add(new KeyValuePair<string, float[]>(StringTable.MoveToCommand(), new float[2] {
					gestures.CurrentX,
					gestures.CurrentY
				}));
				strokes.Add(new List<Point> {
					new Point(gestures.CurrentX, gestures.CurrentY)
				});
			}
			strokeCompleted?.Invoke(this);
		}

		/// <summary>
		/// Skips the position when it equals the current stroke's first point. The erasing check
		/// comes first, so Strokes is not indexed while erasing; while drawing, OnPressed must
		/// already have added a stroke.
		/// </summary>
		private void OnDragged()
		{
			if (!isErasing && Strokes[Strokes.Count - 1].Count > 0)
			{
				Point point = Strokes[Strokes.Count - 1][0];
				if (point.X == gestures.CurrentX && point.Y == gestures.CurrentY)
				{
					return;
				}
			}
			AddPoint(gestures.CurrentX, gestures.CurrentY);
			// Only every second accepted drag point triggers a redraw, halving render work while
			// dragging.
			skipNextRedraw = !skipNextRedraw;
			if (!skipNextRedraw)
			{
				Redraw(true);
			}
		}

		/// <summary>
		/// While erasing, the position removes points instead. Otherwise it is clamped 2 pixels
		/// inside the panel: with Width 100, x = 150 becomes 98 and x = -5 becomes 2. It is then
		/// appended both as a path command and to the last stroke.
		/// </summary>
		private void AddPoint(int x, int y)
		{
			if (isErasing)
			{
				ErasePoint(x, y);
				return;
			}
			x = Math.Min(Math.Max(x, 2), Width - 2);
			y = Math.Min(Math.Max(y, 2), Height - 2);
			pathElement.GetCommands().Add(new KeyValuePair<string, float[]>(StringTable.GetString92(), new float[2] { (float)x, (float)y }));
			Strokes[Strokes.Count - 1].Add(new Point(x, y));
		}

		/// <summary>
		/// Removes points inside the eraser square and splits strokes at the gaps, dropping pieces
		/// shorter than two points. With EraserSize 8 at (20, 20) the square covers 16 to 23 on
		/// each axis, since Rectangle.Contains excludes the right and bottom edges. A stroke p0..p4
		/// with only p2 inside becomes [p0, p1] and [p3, p4].
		/// </summary>
		private void ErasePoint(int x, int y)
		{
			Rectangle rectangle = new Rectangle(x - EraserSize / 2, y - EraserSize / 2, EraserSize, EraserSize);
			List<List<Point>> list = new List<List<Point>>();
			foreach (List<Point> item in Strokes)
			{
				List<Point> list2 = new List<Point>();
				int count = item.Count;
				for (int i = 0; i < count; i++)
				{
					Point item2 = item[i];
					if (!rectangle.Contains(item2))
					{
						list2.Add(item2);
					}
					else
					{
						if (list2.Count > 1)
						{
							list.Add(list2);
						}
						list2 = new List<Point>();
					}
				}
				if (list2.Count > 1)
				{
					list.Add(list2);
				}
			}
			Strokes.Clear();
			Strokes.AddRange(list);
			WritePathTo(pathElement);
		}

		/// <summary>
		/// Does nothing below a 2 by 2 client area. If a render is under way or the document
		/// reports rendering or cached, the request is only recorded, then replayed once after the
		/// current render; the latest invalidate flag wins.
		/// </summary>
		public void Redraw(bool invalidate = true)
		{
			int width = base.ClientSize.Width;
			int height = base.ClientSize.Height;
			if (Document != null && width >= 2 && height >= 2)
			{
				if (isRendering || Document.IsRendering() || Document.IsCached())
				{
					redrawPending = true;
					pendingInvalidate = invalidate;
					return;
				}
				isRendering = true;
				if (renderedBitmap != null)
				{
					renderedBitmap.Dispose();
					renderedBitmap = null;
					GC.Collect();
				}
				Document.GetRootElement().SetProperty(StringTable.WidthAttribute(), width);
				Document.GetRootElement().SetProperty(StringTable.HeightAttribute(), height);
				backgroundRect.SetProperty(StringTable.WidthAttribute(), width - 2);
				backgroundRect.SetProperty(StringTable.HeightAttribute(), height - 2);
				selectionRect.SetProperty(StringTable.WidthAttribute(), width - 2);
				selectionRect.SetProperty(StringTable.HeightAttribute(), height - 2);
				selectionRect.SetDisplayed(IsClosed);
				selectionRect.SetProperty(StringTable.StrokeColorAttribute(), ColorTranslator.ToHtml(SelectionColor));
				// The overlay is resized only when it has content; its children are passed into
				// the render below.
				if (Sketch.GetRootElement().Children.Count > 0)
				{
					Sketch.GetRootElement().SetProperty(StringTable.WidthAttribute(), width);
					Sketch.GetRootElement().SetProperty(StringTable.HeightAttribute(), height);
					Sketch.GetRootElement().UpdateTree();
				}
				renderedBitmap = BitmapConverter.ToBitmap(Document.RenderBitmapSized(width, height, SVGContentAlignment.TopLeft, Sketch.GetRootElement().Children, SKMatrix.Identity));
				if (invalidate)
				{
					Invalidate();
				}
				isRendering = false;
				if (redrawPending)
				{
					redrawPending = false;
					bool nextInvalidate = pendingInvalidate;
					pendingInvalidate = false;
					Redraw(nextInvalidate);
				}
			}
		}

		/// <summary>
		/// Paints only the cached bitmap, so nothing shows until Redraw has produced one.
		/// </summary>
		protected override void OnPaint(PaintEventArgs x)
		{
			if (renderedBitmap != null)
			{
				Graphics graphics = x.Graphics;
				ConfigureGraphics(graphics);
				graphics.DrawImage(renderedBitmap, new PointF(0f, 0f));
			}
		}

		private static void ConfigureGraphics(Graphics x)
		{
			x.SmoothingMode = SmoothingMode.AntiAlias;
			x.InterpolationMode = InterpolationMode.HighQualityBilinear;
			x.CompositingQuality = CompositingQuality.HighQuality;
		}

		protected override void OnMouseDown(MouseEventArgs x)
		{
			base.OnMouseDown(x);
			gestures.ProcessMotion(x, GestureDetector.MotionEventAction.Down);
		}

		protected override void OnMouseUp(MouseEventArgs x)
		{
			base.OnMouseUp(x);
			gestures.ProcessMotion(x, GestureDetector.MotionEventAction.Up);
		}

		protected override void OnMouseMove(MouseEventArgs x)
		{
			base.OnMouseMove(x);
			gestures.ProcessMotion(x, GestureDetector.MotionEventAction.Move);
		}

		protected override void OnKeyDown(KeyEventArgs x)
		{
			base.OnKeyDown(x);
		}

		protected override void OnResize(EventArgs x)
		{
			base.OnResize(x);
			Redraw();
		}

		/// <summary>
		/// Checks only the first stroke: true when it has at least two points.
		/// </summary>
		public bool HasDrawableStroke()
		{
			if (Strokes.Count > 0)
			{
				return Strokes[0].Count > 1;
			}
			return false;
		}

		/// <summary>
		/// Removes the newest stroke, rebuilds or clears the path, and notifies idle handlers
		/// immediately rather than after the delay.
		/// </summary>
		public void Undo()
		{
			if (Strokes.Count == 0)
			{
				return;
			}
			Strokes.RemoveAt(Strokes.Count - 1);
			if (!HasDrawableStroke())
			{
				pathElement.GetCommands().Clear();
			}
			else
			{
				WritePathTo(pathElement);
			}
			Redraw();
			idleElapsed?.Invoke(this);
		}

		/// <summary>
		/// Always cancels a pending idle notification; the rest runs only when strokes exist.
		/// </summary>
		public void ClearSketch()
		{
			pendingIdle = null;
			if (Strokes.Count != 0)
			{
				Strokes.Clear();
				pathElement.GetCommands().Clear();
				Sketch.GetRootElement().RemoveAllChildren();
				Redraw();
			}
		}

		/// <summary>
		/// Emits a MoveToCommand at each non-empty stroke's start and a StringTable.GetString92
		/// command for every further point. The list stays empty when the first stroke has fewer
		/// than two points, even if later strokes are longer.
		/// </summary>
		protected void WritePathTo(SvgPathElement x)
		{
			List<KeyValuePair<string, float[]>> list = x.GetCommands();
			list.Clear();
			if (!HasDrawableStroke())
			{
				return;
			}
			foreach (List<Point> item in Strokes)
			{
				if (item.Count != 0)
				{
					int count = item.Count;
					list.Add(new KeyValuePair<string, float[]>(StringTable.MoveToCommand(), new float[2] { (float)item[0].X, (float)item[0].Y }));
					for (int i = 1; i < count; i++)
					{
						Point point = item[i];
						list.Add(new KeyValuePair<string, float[]>(StringTable.GetString92(), new float[2] { (float)point.X, (float)point.Y }));
					}
				}
			}
		}

		public Bitmap RenderDefaultBitmap()
		{
			return RenderBitmapSized(StrokeColor, FillColor);
		}

		public Bitmap RenderBitmapSized(Color strokeColor, Color backgroundColor, int strokeWidth = 2, int padding = 8)
		{
			return RenderBitmapWithPadding(strokeColor, backgroundColor, 0, 0, strokeWidth, padding);
		}

		/// <summary>
		/// Renders into a separate export document, leaving the on-screen canvas untouched. Size is
		/// the path outline plus padding on each side: a 100 by 40 outline with padding 8 gives 116
		/// by 56, with the path moved to (8, 8). Zero width or height means that content size.
		/// </summary>
		public Bitmap RenderBitmapWithPadding(Color strokeColor, Color backgroundColor, int width, int height, int strokeWidth, int padding)
		{
			SvgDocument document = new SvgDocument(StringTable.ExportSvg());
			RectangleElement background = document.GetRootElement().AddChild(StringTable.ExportRectPrefix() + ColorTranslator.ToHtml(backgroundColor) + StringTable.ExportRectSuffix()) as RectangleElement;
			SvgPathElement path = document.GetRootElement().AddChild(StringTable.PathTag()) as SvgPathElement;
			WritePathTo(path);
			path.SetProperty(StringTable.StrokeColorAttribute(), ColorTranslator.ToHtml(strokeColor));
			path.SetProperty(StringTable.StrokeWidthAttribute(), strokeWidth);
			document.GetRootElement().UpdateTree();
			SKRect bounds = path.GetOutlineBounds();
			int contentWidth = (int)bounds.Width + padding * 2;
			int contentHeight = (int)bounds.Height + padding * 2;
			document.GetRootElement().SetProperty(StringTable.WidthAttribute(), contentWidth);
			document.GetRootElement().SetProperty(StringTable.HeightAttribute(), contentHeight);
			background.SetProperty(StringTable.WidthAttribute(), contentWidth);
			background.SetProperty(StringTable.HeightAttribute(), contentHeight);
			document.GetRootElement().UpdateTree();
			path.Align((float)padding, (float)padding, SVGContentAlignment.TopLeft, true);
			width = ((width == 0) ? contentWidth : width);
			height = ((height == 0) ? contentHeight : height);
			return BitmapConverter.ToBitmap(document.RenderBitmap(width, height, SVGContentAlignment.MiddleCenter));
		}

		public SKRect GetSketchBounds()
		{
			pathElement.UpdateTree();
			return pathElement.GetBounds();
		}

		/// <summary>
		/// Area from the sketch's right edge to the panel's right edge, centered vertically on the
		/// sketch. A positive maxHeight caps the height: top 10, height 100, maxHeight 40 gives top
		/// 40 and bottom 80.
		/// </summary>
		public SKRect GetSideRect(int maxHeight)
		{
			SKRect skRect = GetSketchBounds();
			int width = base.ClientSize.Width;
			float num = skRect.Right;
			float num2 = ((maxHeight > 0) ? Math.Min(skRect.Height, maxHeight) : skRect.Height);
			float num3 = skRect.Top + (skRect.Height - num2) / 2f;
			if (num > (float)width)
			{
				num = width;
			}
			return new SKRect(num, num3, width, num3 + num2);
		}

		private void HandleDragged(float x, float y)
		{
			OnDragged();
		}

		private void HandlePressed(float x, float y)
		{
			OnPressed();
		}

		private void HandleReleased(float x, float y)
		{
			OnReleased();
		}

		private void RaiseIdleElapsed()
		{
			idleElapsed?.Invoke(this);
		}

		/// <summary>
		/// Polls every 15 ms until IdleDelayMs pass or pendingIdle becomes null.
		/// </summary>
		private void WaitForIdle()
		{
			DateTime now = DateTime.Now;
			while (pendingIdle != null && DateTime.Now.Subtract(now).TotalMilliseconds < IdleDelayMs)
			{
				Thread.Sleep(15);
			}
		}
	}
}
