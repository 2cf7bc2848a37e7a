/*
 * Draws a stack of up to five rounded cards, one per Wobbler in Items, with the selected card on
 * top and upright and the cards behind it tilted by their own Wobble angle. OnPaint sets smoothing
 * and calls DrawCarousel, which builds a DrawContext from the client size, OuterMargin and
 * InnerPadding and hands it to each item. Mouse down, move and up go to a GestureDetector. Its
 * Dragged event stores the drag totals that shift the selected card, and its Released event clears
 * them, each followed by Invalidate. ShowNext and ShowPrevious step SelectedIndex with wraparound
 * and repaint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Controls;
using App;

namespace AiChat
{
    /// <summary>
    /// 轮播面板
    /// </summary>
    internal class CarouselPanel : Panel
    {
        /// <summary>
        /// 数据集
        /// </summary>
        protected List<Wobbler> ItemList = new List<Wobbler>();

        /// <summary>
        /// 背景颜色
        /// </summary>
        private Color ringColor = Color.LightGray;

        /// <summary>
        /// 实心环颜色
        /// </summary>
        private Color activeColor = Color.White;

        /// <summary>
        /// 空心环颜色
        /// </summary>
        private Color shadowColor = Color.DarkGray;

        /// <summary>
        /// 外边距
        /// </summary>
        private int outerMargin = 50;

        /// <summary>
        /// 圆角半径
        /// </summary>
        private int cornerRadius = 8;

        /// <summary>
        /// 阴影扩展
        /// </summary>
        private int shadowSpread = 2;

        /// <summary>
        /// 内边距
        /// </summary>
        private int innerPadding = 8;

        /// <summary>
        /// 选中项
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// 字体
        /// </summary>
        private Font labelFont;

        /// <summary>
        /// 拖动的偏移X
        /// </summary>
        private int dragOffsetX;

        /// <summary>
        /// 拖动的偏移Y
        /// </summary>
        private int dragOffsetY;

        /// <summary>
        /// 触摸解决方案
        /// </summary>
        private GestureDetector gestureDetector;

        /// <summary>
        /// 数据集
        /// </summary>
        public List<Wobbler> Items
        {
            // Returns the list itself, so items added or removed appear only after the panel next
            // repaints.
            get { return ItemList; }
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color RingColor
        {
            get { return ringColor; }
            set { ringColor = value; }
        }

        /// <summary>
        /// 实心环颜色
        /// </summary>
        public Color ActiveColor
        {
            get { return activeColor; }
            set { activeColor = value; }
        }

        /// <summary>
        /// 空心环颜色
        /// </summary>
        public Color ShadowColor
        {
            get { return shadowColor; }
            set { shadowColor = value; }
        }

        /// <summary>
        /// 外边距
        /// </summary>
        public int OuterMargin
        {
            // Applied on every side; twice this value must stay below both client width and height
            // or DrawCarousel paints nothing.
            get { return outerMargin; }
            set { outerMargin = value; }
        }

        /// <summary>
        /// 圆角半径
        /// </summary>
        public int CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }

        /// <summary>
        /// 阴影扩展
        /// </summary>
        public int ShadowSpread
        {
            get { return shadowSpread; }
            set { shadowSpread = value; }
        }

        /// <summary>
        /// 内边距
        /// </summary>
        public int InnerPadding
        {
            get { return innerPadding; }
            set { innerPadding = value; }
        }

        /// <summary>
        /// 选中项
        /// </summary>
        public int SelectedIndex
        {
            // Stored as given; DrawCarousel paints only the background while it is not below
            // Items.Count.
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CarouselPanel()
        {
            InitializePanel();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected void InitializePanel()
        {
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer lets OnPaint draw the
            // whole panel into a back buffer without flicker, and ResizeRedraw repaints it
            // whenever its size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            gestureDetector = new GestureDetector();
            gestureDetector.Dragged += OnDragged;
            gestureDetector.Released += OnReleased;
        }

        /// <summary>
        /// 绘制区域
        /// </summary>
        private DrawContext CreateDrawContext()
        {
            // Bounds is the card rectangle, the client area inset by OuterMargin on each side:
            // with the default 50, a 300x200 panel gives (50,50,200,100).
            Rectangle bounds = new Rectangle(OuterMargin, OuterMargin, ClientSize.Width - OuterMargin * 2, ClientSize.Height - OuterMargin * 2);
            DrawContext context = new DrawContext();
            context.LabelFont = Font;
            context.Bounds = bounds;
            context.OutlineColor = ForeColor;
            context.Size = InnerPadding;
            // Area is Bounds inset again by InnerPadding, so the default 8 turns (50,50,200,100)
            // into (58,58,184,84).
            context.Area = new Rectangle(bounds.X + InnerPadding, bounds.Y + InnerPadding, bounds.Width - InnerPadding * 2, bounds.Height - InnerPadding * 2);
            return context;
        }

        /// <summary>
        /// 设置:抗锯齿，高清绘制质量
        /// </summary>
        private static void ConfigureGraphics(Graphics graphics)
        {
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        /// <summary>
        /// 绘制
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ConfigureGraphics(e.Graphics);
            DrawCarousel(e.Graphics);
        }

        /// <summary>
        /// 绘制
        /// </summary>
        private void DrawCarousel(Graphics graphics)
        {
            //默认绘制区域
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            int margins = OuterMargin * 2;
            // If the margins leave no width or height, nothing is drawn, not even the background.
            if (margins >= width || margins >= height)
            {
                return;
            }

            //  绘图参数
            labelFont = new Font(Font.FontFamily, Math.Max(Font.Size * 2f / 4f, 8f), FontStyle.Regular);
            // labelFont, rebuilt just above on every paint, is half the control font size but
            // never below 8 points: 9pt gives 8pt, 20pt gives 10pt.
            DrawContext context = CreateDrawContext();
            int count = Items.Count;
            SolidBrush background = new SolidBrush(RingColor);
            graphics.FillRectangle(background, ClientRectangle);
            background.Dispose();
            // An empty list, or a SelectedIndex at or past the count, leaves only the background.
            if (SelectedIndex >= count)
            {
                return;
            }
            int spread = ShadowSpread;
            SolidBrush cardBrush = new SolidBrush(ActiveColor);
            GraphicsPath cardPath = ImageExtensions.CreateRoundedRectanglePath(context.Bounds.X, context.Bounds.Y, context.Bounds.Width, context.Bounds.Height, CornerRadius, CornerRadius);
            // The shadow path is the card outline grown by ShadowSpread on every side; filling it
            // before the card leaves a ShadowColor rim of that width around each card.
            GraphicsPath shadowPath = ImageExtensions.CreateRoundedRectanglePath(context.Bounds.X - spread, context.Bounds.Y - spread, context.Bounds.Width + spread * 2, context.Bounds.Height + spread * 2, CornerRadius, CornerRadius);
            SolidBrush shadowBrush = new SolidBrush(ShadowColor);
            int visibleCount = Math.Min(5, Items.Count);
            for (int layer = 0; layer < visibleCount; layer++)
            {
                //环状图层叠方式为环绕方式
                int index = (SelectedIndex + visibleCount - 1 - layer);
                // Layers count down from the card farthest after the selection to the selection
                // itself, wrapping through the modulo, so the selected card is painted last and
                // sits on top: with 7 items and SelectedIndex 2, layers 0 to 4 draw items 6, 5, 4,
                // 3, 2.
                index %= count;
                //  绘图参数
                Wobbler item = Items[index];
                // Matrix.Rotate takes Wobble as degrees; the selected card is always drawn at
                // zero.
                float angle = index == SelectedIndex ? 0f : item.Wobble;
                Matrix transform = CreateRotation(context.Bounds, angle);
                //选中的偏移量
                if (index == SelectedIndex)
                {
                    // Matrix.Translate prepends by default, so the drag offset moves the card
                    // before the rotation, which for the selected card is zero, giving a plain
                    // shift by the drag totals.
                    transform.Translate(dragOffsetX, dragOffsetY);
                }
                // Setting the transform makes the shadow, card, item content and page label of
                // this layer share the same tilt and offset.
                graphics.Transform = transform;
                graphics.FillPath(shadowBrush, shadowPath);
                graphics.FillPath(cardBrush, cardPath);
                //  数据标注
                if (layer >= visibleCount - 2)
                {
                    // Only the top two layers, the selected card and the one just under it, draw
                    // their item content; lower cards show only their page label.
                    item.Draw(index, graphics, context);
                }
                //编号
                DrawPageLabel(index, graphics, context);
                transform.Dispose();
            }
            cardBrush.Dispose();
            shadowPath.Dispose();
        }

        /// <summary>
        /// 文本
        /// </summary>
        private void DrawPageLabel(int index, Graphics graphics, DrawContext context)
        {
            //文本
            string text = string.Format(StringTable.GetPageFormat(), index + 1, Items.Count);
            // The label shows the one-based position and the item count, so index 0 of 5 items
            // passes 1 and 5 to the StringTable format.
            SizeF textSize = ImageExtensions.MeasureStringSize(text, labelFont, 20, 4);
            // The label sits at the top-left of the card, InnerPadding inside Bounds, at (58,58)
            // with the defaults, and takes its size from the measured text.
            Rectangle labelBounds = new Rectangle(InnerPadding + context.Bounds.X, InnerPadding + context.Bounds.Y, (int)textSize.Width, (int)textSize.Height);
            GraphicsPath labelPath = ImageExtensions.CreateRoundedRectanglePath(labelBounds.X, labelBounds.Y, labelBounds.Width, labelBounds.Height, labelBounds.Height / 2, labelBounds.Height / 2);
            using (Pen pen = new Pen(ForeColor))
            {
                pen.Width = 1f;
                // Outline and centred text are drawn under the layer's transform, so the label
                // tilts and moves with its card.
                graphics.DrawPath(pen, labelPath);
                using (StringFormat format = new StringFormat())
                {
                    using (Brush brush = new SolidBrush(ForeColor))
                    {
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;
                        graphics.DrawString(text, labelFont, brush, labelBounds, format);
                    }
                }
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        private Matrix CreateRotation(Rectangle bounds, float angle)
        {
            //  设置对象原点到旋转中心点
            Matrix matrix = new Matrix();
            // Translate, rotate and translate back pivot the rotation on the centre of bounds;
            // since each call prepends, points are first moved by the negative centre, then
            // rotated, then moved back.
            matrix.Translate(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            matrix.Rotate(angle);
            matrix.Translate(-(bounds.X + bounds.Width / 2f), -(bounds.Y + bounds.Height / 2f));
            return matrix;
        }

        /// <summary>
        /// 下一个
        /// </summary>
        public void ShowNext()
        {
            // With no items there is nothing to step to, and the modulo below would divide by
            // zero.
            if (Items.Count == 0)
            {
                return;
            }
            SelectedIndex = SelectedIndex + 1;
            // Wraps past the end: with 5 items, index 4 becomes 0.
            SelectedIndex = SelectedIndex % Items.Count;
            Invalidate();
        }

        /// <summary>
        /// 上一个
        /// </summary>
        public void ShowPrevious()
        {
            if (Items.Count == 0)
            {
                return;
            }
            SelectedIndex = SelectedIndex - 1;
            // Stepping back from 0 wraps to the last item.
            if (SelectedIndex < 0)
            {
                SelectedIndex = Items.Count - 1;
            }
            Invalidate();
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Mouse down, move and up are forwarded unchanged; the detector raises the Dragged and
            // Released events subscribed in InitializePanel.
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Down);
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Up);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            gestureDetector.ProcessMotion(e, GestureDetector.MotionEventAction.Move);
        }

        /// <summary>
        /// 拖动
        /// </summary>
        private void OnDragged(float offsetX, float offsetY)
        {
            // The card follows the detector's running totals TotalX and TotalY, truncated to whole
            // pixels.
            dragOffsetX = (int)gestureDetector.TotalX;
            dragOffsetY = (int)gestureDetector.TotalY;
            Invalidate();
        }

        /// <summary>
        /// 拖动
        /// </summary>
        private void OnReleased(float offsetX, float offsetY)
        {
            // Releasing puts the selected card back at its resting place on the next repaint.
            dragOffsetX = 0;
            dragOffsetY = 0;
            Invalidate();
        }
    }
}
