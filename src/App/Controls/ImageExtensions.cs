/*
 * Collects static GDI+ and WinForms helpers that scale, crop, rotate, recolor and encode images.
 * They also draw styled lines, shapes and text, measure strings, and build shapes such as rounded
 * rectangles, folded-corner banners and paths read from SVG-style path text. Many methods allocate
 * a new Bitmap or GraphicsPath and hand it to the caller, while the caller's inputs are read and
 * left in place unless noted. A few call chains connect the helpers: DrawImageFitted uses
 * ComputeScaledSize, CreateBadgeImage recolors through ApplyColorOverlay and ApplyColorMatrix, and
 * the banner methods reuse MirrorPoints and TranslatePoints. ParseSvgPath tokenises its text
 * through SplitPathParameters, SplitCommand and GetParameterCount before walking a small drawing
 * state machine. Shared state is limited to static default colors, the public FileFilter and the
 * list of accepted extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using App;

namespace App.Controls
{
    /// <summary>
    /// 常用图像扩展类
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// 获取指定图像按目标Size等比缩放之后的Size
        /// </summary>
        /// <param name="image">需要等比缩放的源图像</param>
        /// <param name="target">按该值等比</param>
        /// <returns>缩放之后的Size</returns>
        public static Size ComputeScaledSize(Image image, Size target)
        {
            
            // h receives the image width and w the image height, and every ratio below divides
            // target.Width by h and target.Height by w.
            int h = image.Width;
            int w = image.Height;

            float rate = 0;

            // A target side of zero or less means that side is unconstrained, so the other side
            // alone sets the rate. If both sides are zero or less, the first branch yields a rate
            // of zero or below and the returned size is not positive.
            if (target.Width <= 0) {

                // 按高度比
                rate = (float)target.Height / (float)w;

            } else if (target.Height <= 0) {

                // 按宽度比
                rate = (float)target.Width / (float)h;

            } else {

                // Example: a 400x200 image fitted to 100x100 gives rateW 0.25 and rateH 0.5. The
                // smaller rate, 0.25, is kept, so the result is 100x50 and fits inside the target
                // on both sides.
                var rateW = (float)target.Width / (float)h;
                var rateH = (float)target.Height / (float)w;

                // 选择小的一边,确保全部显示
                rate = rateH < rateW ? rateH : rateW;
            }

            // The int casts truncate, so the result can be one pixel under the exact scaled value;
            // for example, 0.3 * 333 = 99.9 becomes 99.
            return new Size((int)(rate * h), (int)(rate * w));
        }

        /// <summary>
        /// 缩放指定Image
        /// </summary>
        /// <param name="image">源Image</param>
        /// <param name="target">目标大小</param>
        /// <param name="keepRatio">是否保持等比缩放</param>
        /// <returns>生成的Image</returns>
        public static Image ResizeImage(this Image image, Size target, bool keepRatio = true)
        {

            // The keepRatio branch repeats ComputeScaledSize's rule inline, with the same
            // width-in-h and height-in-w layout, so a change to one rule should be made in the
            // other as well.
            int h = image.Width;
            int w = image.Height;

            float rate = 0;

            int W1 = target.Width;
            int H1 = target.Height;

            // With keepRatio false, target is used as given and the image is stretched: 400x200
            // into 100x100 yields a 100x100 bitmap with a changed aspect ratio.
            if (keepRatio) {

                // 保持等比缩放
                float bili1 = 0;
                float bili2 = 0;

                if (W1 <= 0) {

                    // 按高度比
                    rate = (float)target.Height / (float)w;

                } else if (H1 <= 0) {

                    // 按宽度比
                    rate = (float)target.Width / (float)h;

                } else {


                    bili1 = (float)target.Width / (float)h;
                    bili2 = (float)target.Height / (float)w;

                    // 选择小的一边,确保全部显示
                    rate = bili2 < bili1 ? bili2 : bili1;
                }

                // Only in this branch are W1 and H1 replaced by the scaled size, so an
                // unconstrained target side (zero or less) is filled in from the rate here.
                W1 = (int)(h * rate);
                H1 = (int)(w * rate);
            }

            // Bitmap rejects zero or negative dimensions, so each side is raised to at least 1.
            // This also covers tiny results such as a scaled side of 0.4 that truncates to 0, or a
            // non-positive side when keepRatio is false.
            W1 = Math.Max(1, W1);
            H1 = Math.Max(1, H1);

            // The new bitmap belongs to the caller; the source image is only read and is not
            // disposed.
            var b1 = new Bitmap(W1, H1);
            var g1 = Graphics.FromImage(b1);
            // Bicubic interpolation with high-quality pixel offset gives the smoothest GDI+
            // scaling, at a higher cost per call.
            g1.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g1.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g1.SmoothingMode = SmoothingMode.AntiAlias;
 
            g1.DrawImage(image, 0, 0, W1, H1);
            g1.Dispose();
            return b1;
        }

        /// <summary>
        /// 绘制线条
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="start">开始坐标</param>
        /// <param name="end">结束坐标</param>
        /// <param name="thickness">线条像素宽度</param>
        /// <param name="color">线条颜色</param>
        public static void DrawStyledLine(this Graphics graphics, Point start, Point end, float thickness = 1, Color? color = null)
        {
            // A null color falls back to the shared defaultPenColor field; the pen is created and
            // disposed on each call, so nothing is cached between draws.
            Color penColor = color ?? defaultPenColor;
            var p = new Pen(penColor, thickness);
            graphics.DrawLine(p, start, end);
            p.Dispose();
        }

        /// <summary>
        /// 绘制折线
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="points">折线坐标</param>
        /// <param name="thickness">线条像素宽度</param>
        /// <param name="color">线条颜色</param>
        public static void DrawStyledPolyline(this Graphics graphics, Point[] points, float thickness = 1, Color? color = null)
        {
            Color penColor = color ?? defaultPenColor;
            var p = new Pen(penColor, thickness);
            // DrawLines joins consecutive points, so n points give n - 1 connected segments.
            graphics.DrawLines(p, points);
            p.Dispose();
        }

        /// <summary>
        /// 绘制矩形边框
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="location">开始坐标</param>
        /// <param name="size">矩形大小</param>
        /// <param name="thickness">线条宽度</param>
        /// <param name="color">线条颜色</param>
        public static void DrawStyledRectangle(this Graphics graphics, Point location, Size size, float thickness = 1, Color? color = null)
        {
            Color penColor = color ?? defaultPenColor;
            var p = new Pen(penColor, thickness);
            // DrawRectangle strokes with the pen centered on the edge, so a thick pen reaches half
            // its width outside the rectangle given by location and size.
            graphics.DrawRectangle(p, new Rectangle(location, size));
            p.Dispose();
        }

        /// <summary>
        /// 创建纯色矩形
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="location">开始坐标</param>
        /// <param name="size">矩形大小</param>
        /// <param name="color">矩形颜色</param>
        public static void FillColoredRectangle(this Graphics graphics, Point location, Size size, Color? color = null)
        {
            // A null color uses defaultBrushColor, the same default the text helper uses.
            Color fillColor = color ?? defaultBrushColor;
            var sb = new SolidBrush(fillColor);
            graphics.FillRectangle(sb, new Rectangle(location, size));
            sb.Dispose();
        }

        /// <summary>
        /// 创建文本
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="text">需要绘制的文字</param>
        /// <param name="location">位置坐标</param>
        /// <param name="font">文字字体</param>
        /// <param name="color">字体颜色</param>
        public static void DrawColoredText(this Graphics graphics, String text, PointF location, Font font, Color? color = null)
        {
            Color textColor = color ?? defaultBrushColor;
            var sb = new SolidBrush(textColor);
            // A fresh default StringFormat is used, and DrawString is given a point rather than a
            // layout box, so the text starts at location with no wrapping.
            var sf = new StringFormat();
            graphics.DrawString(text, font, sb, location, sf);
            sb.Dispose();
            sf.Dispose();
        }

        /// <summary>
        /// 绘制图片
        /// </summary>
        /// <param name="graphics">绘图对象</param>
        /// <param name="image">需要绘制的图像</param>
        /// <param name="bounds">绘制的坐标和大小</param>
        public static void DrawImageFitted(this Graphics graphics, Image image, Rectangle bounds)
        {
            // The fitted size is placed at the top-left of bounds, so any spare space ends up on
            // the right or at the bottom instead of being centered.
            var size = ComputeScaledSize(image, bounds.Size);
            var r = new Rectangle(bounds.X, bounds.Y, size.Width, size.Height);
            bounds.Size = size;
            graphics.DrawImage(image, r);
        }

        /// <summary>
        /// 切片图像
        /// </summary>
        /// <param name="image">源图像</param>
        /// <param name="stripHeight">每片的高度</param>
        /// <returns>切片后的图像数组</returns>
        public static Image[] SplitIntoStrips(this Image image, int stripHeight)
        {
            // Full-width horizontal strips are cut from the top down, and each strip is a separate
            // bitmap made by CropImage.
            var w = image.Width;
            var h = image.Height;

            List<Image> images = new List<Image>();

            // yLeft counts the rows not yet cut, and top is where the next strip begins; the loop
            // stops after the strip that takes the final yLeft rows.
            int yLeft = h;
            int top = 0;
            int height = 0;
            bool enable = true;

            while (enable)
            {
                // Example: height 250 with stripHeight 100 gives strips of 100, 100 and 50 rows at
                // tops 0, 100 and 200. A height of exactly 200 gives two strips of 100.
                if (yLeft <= stripHeight)
                {
                    height = yLeft;
                    enable = false;
                }
                else
                {
                    height = stripHeight;
                }

                Rectangle rec = new Rectangle(0, top, w, height);
                var strip = CropImage(image, rec);

                images.Add(strip);

                yLeft -= stripHeight;
                top += height;
            }

            return images.ToArray();
        }

        /// <summary>
        /// 裁剪图片
        /// </summary>
        /// <param name="image">需要裁剪的图片</param>
        /// <param name="area">裁剪的矩形区域</param>
        public static Bitmap CropImage(this Image image, Rectangle area)
        {
            // The image is first copied into a temporary Bitmap so that Bitmap.Clone can be used
            // on any Image; the using block disposes that copy once the clone exists.
            using (Bitmap bitmap = new Bitmap(image)) {
                // The returned bitmap is a new object owned by the caller. area must lie inside
                // the image, because Clone rejects rectangles that go outside it.
                return bitmap.Clone(area, bitmap.PixelFormat);
            }
        }

        /// <summary>
        /// 获取控件快照
        /// </summary>
        /// <param name="control">需要获取快照的控件</param>
        public static Image CaptureControlImage(this Control control)
        {
            int width = control.Width;
            int height = control.Height;

            Bitmap bitmap;

            // A control with zero width or height yields a blank 1x1 bitmap, because Bitmap cannot
            // be created with a zero dimension.
            if (width == 0 || height == 0) {
                bitmap = new Bitmap(1, 1);
            } else {
                bitmap = new Bitmap(width, height);
                // DrawToBitmap renders the control at its current size into the top-left of the
                // new bitmap.
                control.DrawToBitmap(bitmap, new Rectangle(0, 0, width, height));
            }
 
            return bitmap;
        }

        /// <summary>
        /// 绘制图片
        /// </summary>
        /// <param name="graphics">原始Graphics</param>
        /// <param name="image">需要绘制的图像</param>
        /// <param name="angle">旋转角度，正数为顺时针、负数为逆时针，0为不旋转</param>
        /// <param name="location">绘制的坐标</param>
        public static void DrawRotatedImage(this Graphics graphics, Image image, float angle, Point location)
        {
            // RotateTransform turns about the Graphics origin, not about the image. The rotation
            // and the interpolation mode stay set on the caller's Graphics after return, so later
            // drawing on it is also rotated unless the caller resets the transform.
            graphics.RotateTransform(angle);
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // DrawImageUnscaled draws at the image's own size, and location is read in the rotated
            // coordinate space.
            graphics.DrawImageUnscaled(image, location);
        }

        /// <summary>
        /// 将控件区域保存到图片
        /// </summary>
        /// <param name="control">需要保存的控件</param>
        /// <param name="fileName">保存图像的文件名</param>
        /// <param name="chooseFile">是否需要选择文件名，默认为需要</param>
        /// <param name="openAfterSave">是否需要保存之后打开，默认为需要</param>
        public static void SaveControlImage(this Control control, String fileName = "image.png", bool chooseFile = true, bool openAfterSave = true)
        {
            // When chooseFile is true, the path chosen in the dialog replaces fileName, and Cancel
            // returns before anything is captured or written.
            if (chooseFile) {
                var sfd = new SaveFileDialog();
                sfd.Filter = FileFilter;
                sfd.FileName = fileName;
                if (sfd.ShowDialog() == DialogResult.Cancel) {
                    return;
                }
                fileName = sfd.FileName;
            }

            // Image.Save(string) does not look at the file extension, so the format comes from the
            // captured bitmap rather than from the name typed in the dialog.
            CaptureControlImage(control).Save(fileName);

            if (openAfterSave) {
                // Opening happens only after the save has finished, and the saved path is passed
                // to Process.Start.
                Process.Start(fileName);
            }
        }

        /// <summary>
        /// 保存当前图像
        /// </summary>
        /// <param name="image">需要保存的图像</param>
        /// <param name="openAfterSave">保存之后是否打开,默认为打开</param>
        public static void SaveImageWithDialog(this Image image, bool openAfterSave = true)
        {

            // The dialog's suggested name comes from StringTable; only the user's final choice is
            // used as the save path.
            string fileName = StringTable.GetString88();
            var sfd = new SaveFileDialog();
            sfd.Filter = FileFilter;
            sfd.FileName = fileName;
            // Cancel leaves the image unsaved and opens nothing; any other dialog result goes on
            // to save.
            if (sfd.ShowDialog() == DialogResult.Cancel) {
                return;
            }

            fileName = sfd.FileName;

            // The caller keeps ownership of image: it is saved here but not disposed.
            image.Save(fileName);

            if (openAfterSave) {
                Process.Start(fileName);
            }

        }

        /// <summary>
        /// 选择图片打开
        /// </summary>
        public static Image OpenImageWithDialog()
        {
            // The method returns null when the dialog closes with any result other than OK or Yes.
            Image image = null;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = FileFilter;
            var result = ofd.ShowDialog();

            if (result == DialogResult.OK || result == DialogResult.Yes)
            {
                // Loading goes through LoadImageFromFile, which copies the file into memory before
                // decoding.
                image = LoadImageFromFile(ofd.FileName);
            }

            ofd.Dispose();

            return image;
        }

        /// <summary>
        /// 按照指定系数调整图片透明度
        /// </summary>
        /// <param name="image">原始图像</param>
        /// <param name="opacity">不透明度系数 ( 0 - 1 ) </param>
        public static Image ApplyOpacity(this Image image, float opacity)
        {
            try {
                // A new transparent canvas of the same size receives the faded copy, and the
                // source image is left as it was.
                Bitmap bitmap = new Bitmap(image.Width, image.Height);
                using (Graphics g = Graphics.FromImage(bitmap)) {
                    // A new ColorMatrix is the identity, so setting only Matrix33 scales alpha.
                    // Opacity 0.5 turns an opaque pixel (alpha 255) into alpha of about 127 and
                    // leaves RGB unchanged.
                    ColorMatrix colorMatrix = new ColorMatrix();
                    colorMatrix.Matrix33 = opacity;
                    ImageAttributes imageAttributes = new ImageAttributes();
                    // ColorAdjustType.Bitmap applies the matrix to bitmap drawing, which is what
                    // the DrawImage call below does.
                    imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    g.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                }
                return bitmap;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// 根据传入的背景颜色值，计算出更易观察的文字颜色
        /// </summary>
        /// <param name="background">背景颜色值</param>
        /// <param name="lightText">浅色文字颜色</param>
        /// <param name="darkText">深色文字颜色</param>
        /// <returns></returns>
        public static Color PickContrastColor(Color background, Color? lightText = null, Color? darkText = null)
        {
            Color lightColor = lightText ?? Color.White;        //默认浅色为白色
            Color darkColor = darkText ?? Color.Black;         //默认深色为黑色

            // tempWhite is one minus the perceived brightness, using the 0.299/0.587/0.114
            // weights. White gives 0 and so dark text, black gives 1 and so light text, and
            // mid-grey (128,128,128) gives about 0.498, so light text is chosen.
            double tempWhite = 1 - ((0.299 * background.R + 0.587 * background.G + 0.114 * background.B) / 255);
            //如果差异值小于0.45则认为背景为浅色，使用深色文字
            if (tempWhite < 0.45) {
                return darkColor;
            } else {
                return lightColor;
            }
        }

        /// <summary>
        /// 生成带曲线边缘的色块图像
        /// </summary>
        /// <param name="host">宿主控件</param>
        /// <param name="fillColor">色块颜色</param>
        /// <param name="backColor">背景颜色</param>
        public static Image CreateBlobImage(Control host, Color fillColor, Color backColor)
        {
            // The bitmap takes the host's current size, so a host with zero width or height cannot
            // produce an image here.
            int h = host.Height;
            int w = host.Width;
            Rectangle rect = new Rectangle(0, 0, w, h);
            Bitmap image = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(image);

            Brush br = new SolidBrush(fillColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // The whole canvas is painted with backColor first, and then the sigmoid-edged
            // outline, sampled at 50 points, is filled over it with fillColor.
            g.FillRectangle(new SolidBrush(backColor), rect);
            // FillClosedCurve draws a cardinal spline through the points, which smooths the joins
            // between neighbouring samples.
            g.FillClosedCurve(br, CreateSigmoidOutline(h, w, 50), FillMode.Alternate);

            br.Dispose();
            g.Dispose();

            return image;

        }

        //sigmoid 曲线 
        private static PointF[] CreateSigmoidOutline(int height, int width, int accuracy = 100)
        {
            // Array layout: index 0 is the bottom-left corner, indices 1 to accuracy trace the
            // curve, accuracy + 1 is the bottom-right corner, and the last slot repeats index 0.
            // With accuracy 50 the array holds 53 points.
            PointF[] points = new PointF[accuracy + 3];
            // Sample i lies at x = i * width / (accuracy - 1), so accuracy must be greater than 1
            // to give a positive, finite step.
            double xInterval = 1.0 * width / (accuracy - 1.0); //每一步x轴上移动的量
            double middle = width / 2.0;
            // height is an int, so height / 2 is integer division; for a height of 101, half is
            // 50.
            double half = height / 2;

            //控制sigmoid曲线陡峭度
            double slopy = 30 / middle;

            //第0个点
            points[0] = new PointF(0, height);

            for (var i = 1; i < accuracy + 1; i++)
            {
                double x0 = xInterval * i;

                double disY = 0.0;
                // Left of middle, the curve is a sigmoid centered at x = half. There the exponent
                // is 0 and disY equals height / 2; further left disY approaches height (the
                // bottom), and further right it approaches 0 (the top).
                if (x0 < middle)
                {
                    disY = height - height / (1 + Math.Exp(slopy * (-x0 + half)));
                }
                else
                {
                    // Right of middle, the curve mirrors this around x = width - half, where disY
                    // is again height / 2. disY returns toward height as x nears the right edge,
                    // so the filled shape is a plateau with curved sides.
                    disY = height - (height - height / (1 + Math.Exp(slopy * (-x0 + width - half))));
                }
                //计算每一个点在sigmoid上的Y值
                points[i] = new PointF((float)x0, (float)disY);
            }
            //最后一个点
            points[accuracy + 1] = new PointF(width, height);
            //封闭图形
            points[accuracy + 2] = points[0];
            return points;
        }

        /// <summary>
        /// 计算控件文本的宽度和高度
        /// </summary>
        /// <param name="control">控件</param>
        public static Size MeasureControlText(Control control)
        {
            // The Graphics is created from the control itself, so the measurement matches that
            // control's device together with its current Text and Font.
            string text = control.Text;
            Font font = control.Font;
            SizeF size = control.CreateGraphics().MeasureString(text, font);
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even value, so
            // 10.5 becomes 10 and 11.5 becomes 12; it does not truncate.
            return new Size(Convert.ToInt32(size.Width), Convert.ToInt32(size.Height));
        }

        /// <summary>
        /// 使用控件的绘图面计算字符串的宽度和高度
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="font">文本字体</param>
        /// <param name="control">用于测量的控件</param>
        public static Size MeasureTextSize(string text, Font font, Control control)
        {
            // This is the same measurement as MeasureControlText, but the text and font come from
            // the caller and the control only supplies the drawing surface.
            SizeF size = control.CreateGraphics().MeasureString(text, font);
            return new Size(Convert.ToInt32(size.Width), Convert.ToInt32(size.Height));
        }

        /// <summary>
        /// 使用指定的Graphics计算文本大小
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="font">文本字体</param>
        /// <param name="graphics">绘图对象</param>
        /// <param name="width">最大宽度</param>
        /// <param name="height">最大高度</param>
        /// <param name="flags">文本格式</param>
        public static Size MeasureTextWithGraphics(string text, Font font, Graphics graphics, int width, int height, TextFormatFlags flags)
        {
            Size proposedSize = new Size(width, height);
            // TextRenderer measures with GDI, so these sizes match TextRenderer.DrawText and can
            // differ from Graphics.MeasureString.
            return TextRenderer.MeasureText(graphics, text, font, proposedSize, flags);
        }

        /// <summary>
        /// 使用临时位图计算文本大小
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="font">文本字体</param>
        /// <param name="width">最大宽度</param>
        /// <param name="height">最大高度</param>
        /// <param name="flags">文本格式</param>
        public static Size MeasureTextWithBitmap(string text, Font font, int width, int height, TextFormatFlags flags)
        {
            // The 1x1 bitmap exists only to supply a Graphics for measuring, and both are disposed
            // before the method returns.
            using (Bitmap b = new Bitmap(1, 1)) {
                using (Graphics g = Graphics.FromImage(b)) {
                    Size proposedSize = new Size(width, height);
                    return TextRenderer.MeasureText(g, text, font, proposedSize, flags);
                }
            }
        }

        /// <summary>
        /// 功能方法：获取旋转指定角度之后的Image,并实现将指定点作为旋转中心点
        /// </summary>
        /// <param name="image">需要旋转的图像</param>
        /// <param name="angle">旋转的角度，正数为顺时针旋转，负数为逆时针旋转</param>
        /// <param name="origin">绘制的初始坐标</param>
        public static Image RotateImageAround(Image image, float angle, PointF origin)
        {
            // The output canvas has the source's size, so any rotated pixels that fall outside it
            // are clipped.
            var temp = new Bitmap(image.Width, image.Height);

            var graphic = Graphics.FromImage(temp);

            // Translating and then rotating puts the pivot at origin: the source's top-left corner
            // is drawn at origin and the image turns around it. For example, angle 90 with origin
            // (50,50) on a 100x100 canvas leaves only a 50x50 quarter visible.
            graphic.TranslateTransform(origin.X, origin.Y);
            graphic.RotateTransform(angle);
            graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphic.DrawImage(image, new Point(0, 0));
            graphic.Dispose();
 
            return temp;
        }
        
        /// <summary>
        /// 卷轴效果
        /// </summary>
        /// <param name="background">需要添加卷轴的背景图</param>
        /// <param name="texture">需要添加的卷轴图像</param>
        /// <param name="backColor">卷轴背面颜色</param>
        /// <param name="rollSize">卷轴大小（水平）</param>
        /// <param name="maxSize">卷轴最大大小，用于计算旋转角度</param>
        /// <param name="angleThreshold">角度阈值，超过时按上方卷起计算</param>
        /// <param name="open">是否以另一侧为旋转中心</param>
        /// <returns></returns>
        public static Image DrawDiagonalBanner(Image background, Image texture, Color backColor, float rollSize, float maxSize, float angleThreshold, bool open = true)
        {
            float height = background.Height;
            float width = background.Width;
            // rotationAngle grows linearly from 45 at rollSize 0 to 90 at rollSize equal to
            // maxSize; for example, rollSize 50 with maxSize 100 gives 67.5 degrees. maxSize must
            // be nonzero.
            float rotationAngle = 45 + 45 * rollSize / maxSize;            // 随着卷轴变大,旋转角度从 45° - 90° 逐渐增大
            float rotationRadian = (float)(rotationAngle * Math.PI / 180); // 转弧度制

            // start and end bound the folded part along the bottom row, which covers the last
            // rollSize pixels. start is the lower end of the fold line.
            PointF start = new PointF(width - rollSize, height), end = new PointF(width, height);     // 原始坐标

            float rolledWidth = 0;   // 水平距离

            PointF[] outerPoints;   // 第一个卷轴
            PointF[] innerPoints;   // 第二个卷轴
            // The fold line leaves start at rotationAngle above the horizontal. Above the
            // threshold, the flap is a trapezoid cut off by the top edge; otherwise it is a
            // triangle ending on the right edge, which stays inside the image only while
            // rolledHeight is at most height.
            if (rotationAngle > angleThreshold) {

                // Example: width 200, height 100, rollSize 50 and angle 67.5 (tan about 2.414)
                // give rolledWidth = 50 - 100 / 2.414, about 8.58. The flap is then (150,100),
                // (200,100), (200,0), (191.4,0).
                rolledWidth = rollSize - height / (float)Math.Tan(rotationRadian);                  // 计算出横向卷起的距离

                PointF topRight = new PointF(width, 0);
                PointF topLeft = new PointF(width - rolledWidth, 0);

                outerPoints = new PointF[] { start, end, topRight, topLeft };
                // innerPoints is the same shape taken relative to the pivot with x negated, so for
                // the example it is (-50,0), (0,0), (-41.4,-100), (-50,-100).
                innerPoints = new PointF[] { new PointF(-rollSize, 0), new PointF(0, 0), 
                                     new PointF(rolledWidth - rollSize, -height), new PointF(-rollSize, -height) };

            } else {

                // Example: rollSize 50 at 50 degrees (tan about 1.19) gives rolledHeight of about
                // 59.6, so the triangle is (150,100), (200,100), (200,40.4).
                float rolledHeight = rollSize * (float)Math.Tan(rotationRadian);       // 计算出纵向卷起的距离
                PointF edge = new PointF(width, height - rolledHeight);

                outerPoints = new PointF[] { start, end, edge };
                innerPoints = new PointF[] { new PointF(-rollSize, 0), new PointF(0, 0), new PointF(-rollSize, -rolledHeight) };
            }

            // direction and pivot control where innerPoints are drawn: the points are translated
            // to pivot and then rotated by direction * (180 - 2 * rotationAngle).
            int direction = 1;              // 角度旋转方向
            PointF pivot = start;         // 旋转中心点
            if (open) {       // 将中线设置为旋转点
                // With open set, the flap moves to the left edge by mirroring about x = width / 2,
                // so start (150,100) becomes (50,100).
                outerPoints = MirrorPoints(outerPoints, new PointF(width / 2, height), 1);
                // Mirroring about x = -width / 2 + rollSize and then adding the width - 2 *
                // rollSize offset simply negates x. With width 200 and rollSize 50, the point
                // (-50,0) goes to -50 and then to 50.
                innerPoints = MirrorPoints(innerPoints, new PointF(-width / 2 + rollSize, -height), 1);

                var offset = new PointF(width - 2 * rollSize, 0);
                innerPoints = TranslatePoints(innerPoints, offset);
                // Negating direction turns the back face the other way, matching the mirrored
                // flap, whose pivot is now (rollSize, height).
                direction *= -1;

                pivot = new PointF(rollSize, height);
            }

            // All drawing happens on a clone, so background itself is not changed and the returned
            // image belongs to the caller.
            Image image = background.Clone() as Image;
            Graphics graphics = Graphics.FromImage(image);
            var textureBrush = new TextureBrush(texture); // 第一个卷轴(外面一层)
            var solidBrush = new SolidBrush(backColor);    // 第二个卷轴（里面一层）
            // The outer flap is painted first, using the tiled texture.
            graphics.FillPolygon(textureBrush, outerPoints);
            graphics.TranslateTransform(pivot.X, pivot.Y);
            // Mirroring across the vertical through the pivot and then rotating by 180 - 2 *
            // rotationAngle equals reflecting across the fold line, so the back face appears
            // folded over onto the page. At 67.5 degrees the turn is 45 degrees.
            graphics.RotateTransform(direction * (180 - 2 * rotationAngle));
            graphics.FillPolygon(solidBrush, innerPoints);
            textureBrush.Dispose();
            solidBrush.Dispose();
            graphics.Dispose();
 
            return image;
        }

        /// <summary>
        /// 卷轴效果
        /// </summary>
        /// <param name="background">需要添加卷轴的背景图</param>
        /// <param name="texture">需要添加的卷轴图像</param>
        /// <param name="rollSize">卷轴大小（水平）</param>
        /// <param name="maxSize">卷轴最大大小，用于计算旋转角度</param>
        /// <param name="angleThreshold">角度阈值，超过时按上方卷起计算</param>
        /// <param name="open">是否以另一侧为旋转中心</param>
        /// <returns></returns>
        public static Image DrawSplitBanner(Image background, Image texture, float rollSize, float maxSize, float angleThreshold, bool open = true)
        {
            // The geometry here is the same as in DrawDiagonalBanner; only the back face differs,
            // filled with half of texture instead of a solid color.
            float height = background.Height;
            float width = background.Width;
            float rotationAngle = 45 + 45 * rollSize / maxSize; // 随着卷轴变大,旋转角度从 45° - 90° 逐渐增大
            float rotationRadian = (float)(rotationAngle * Math.PI / 180); // 转弧度制

            PointF start = new PointF(width - rollSize, height), end = new PointF(width, height);    // 左右坐标

            float rolledWidth = 0;   // 水平距离
            PointF[] outerPoints, innerPoints;
            if (rotationAngle > angleThreshold) {

                rolledWidth = rollSize - height / (float)Math.Tan(rotationRadian);

                PointF topRight = new PointF(width, 0);
                PointF topLeft = new PointF(width - rolledWidth, 0);
                outerPoints = new[] {
                    start,
                    end,
                    topRight,
                    topLeft
                };

                innerPoints = new[] {
                    new PointF(-rollSize, 0),
                    new PointF(0, 0),
                    new PointF(rolledWidth - rollSize, -height),
                    new PointF(-rollSize, -height)
                };
            } else {

                float rolledHeight = rollSize * (float)Math.Tan(rotationRadian);
                PointF edge = new PointF(width, height - rolledHeight);


                outerPoints = new[] {
                    start,
                    end,
                    edge
                };

                innerPoints = new[] {
                    new PointF(-rollSize, 0),
                    new PointF(0, 0),
                    new PointF(-rollSize, -rolledHeight)
                };
            }

            int direction = 1; // 角度旋转方向
            PointF pivot = start;
            if (open) {
                // 将中线设置为旋转点
                outerPoints = MirrorPoints(outerPoints, new PointF(width / 2, height), 1);
                innerPoints = MirrorPoints(innerPoints, new PointF(-width / 2 + rollSize, -height), 1);
                PointF offset = new PointF(width - 2 * rollSize, 0);
                innerPoints = TranslatePoints(innerPoints, offset);
                direction *= -1;

                pivot = new PointF(rollSize, height);
            }

            Image image = background.Clone() as Image;

            // The back face uses the right half of texture when open is set and the left half
            // otherwise. The crop is sized from background, so texture must be at least as large
            // as background. For width 201, the right half starts at x 100 and is 101 pixels wide.
            Image innerTexture = open ? CropImage(texture, new Rectangle((int)width / 2, 0, (int)width - (int)width / 2, (int)height)) : CropImage(texture, new Rectangle(0, 0, (int)width / 2, (int)height));

            Graphics graphics = Graphics.FromImage(image);

            var textureBrush = new TextureBrush(texture); // 第一个卷轴(外面一层)
            var innerBrush = new TextureBrush(innerTexture); // 第二个卷轴（里面一层）

            graphics.FillPolygon(textureBrush, outerPoints);
            graphics.TranslateTransform(pivot.X, pivot.Y);
            graphics.RotateTransform(direction * (180 - 2 * rotationAngle));
            // innerBrush tiles its half-texture in the translated and rotated space, so the
            // pattern on the back face turns with the fold.
            graphics.FillPolygon(innerBrush, innerPoints);
            textureBrush.Dispose();
            innerBrush.Dispose();
            graphics.Dispose();

            // innerTexture is a temporary crop and is disposed once drawing ends; texture and
            // background remain owned by the caller.
            innerTexture.Dispose();

            return image;
        }

        /// <summary>
        /// 对坐标点整体偏移
        /// </summary>
        /// <param name="points">需要偏移的坐标</param>
        /// <param name="offset">偏移量</param>
        public static PointF[] TranslatePoints(PointF[] points, PointF offset)
        {
            // A new array is returned and the input is left unchanged, unlike RotatePoints, which
            // overwrites its argument.
            var result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++) {
                result[i] = AddPoints(points[i], offset);
            }
            return result;
        }

        /// <summary>
        /// 坐标偏移计算
        /// </summary>
        /// <param name="point">原坐标</param>
        /// <param name="offset">偏移量</param>
        /// <returns>偏移后的坐标</returns>
        public static PointF AddPoints(PointF point, PointF offset)
        {
            return new PointF(point.X + offset.X, point.Y + offset.Y);
        }

        /// <summary>
        /// 对坐标数组进行轴对称变换
        /// </summary>
        /// <param name="points">需要变化的坐标系</param>
        /// <param name="center">中心点坐标</param>
        /// <param name="mode">对称类型:0为沿水平线对称（翻转Y），1为沿竖直线对称（翻转X），其他为中心对称</param>
        public static PointF[] MirrorPoints(PointF[] points, PointF center, int mode)
        {
            // Each coordinate is reflected as 2 * center - value. The point (10,5) about center
            // (50,0) becomes (90,5) in mode 1 and (10,-5) in mode 0; any mode other than 0 or 1
            // reflects through the center point itself.
            var result = new PointF[points.Length];

            float px = center.X;
            float py = center.Y;
            for (int i = 0; i < points.Length; i++) {
                float x1 = points[i].X;
                float y1 = points[i].Y;
                if (mode == 0)
                {
                    y1 = 2 * py - y1;
                } else if (mode == 1) {
                    x1 = 2 * px - x1;
                } else {
                    x1 = 2 * px - x1;
                    y1 = 2 * py - y1;
                }
                result[i] = new PointF(x1, y1);
            }
            return result;
        }

        /// <summary>
        /// 对坐标点整体旋转
        /// </summary>
        /// <param name="points">需要旋转的坐标系</param>
        /// <param name="center">旋转中心点坐标</param>
        /// <param name="angle">旋转角度（弧度）</param>
        public static PointF[] RotatePoints(PointF[] points, PointF center, float angle)
        {
            // The array passed in is overwritten in place and the same reference is returned, so a
            // caller that needs the original points must copy them first.
            for (int i = 0; i < points.Length; i++) {
                points[i] = RotatePoint(points[i], center, angle);
            }
            return points;
        }

        /// <summary>
        /// 坐标旋转（数学坐标系）
        /// </summary>
        /// <param name="point">需要旋转的坐标</param>
        /// <param name="center">旋转中心点坐标</param>
        /// <param name="angle">旋转角度（弧度）</param>
        public static PointF RotatePoint(PointF point, PointF center, float angle)
        {

            // This is the standard rotation about center. On screen, where y grows downward, a
            // positive angle turns clockwise: (1,0) rotated about (0,0) by pi / 2 gives about
            // (0,1).
            float x1 = center.X + ((point.X - center.X) * (float)Math.Cos(angle) - (point.Y - center.Y) * (float)Math.Sin(angle));    // 旋转后的x轴
            float y1 = center.Y + ((point.X - center.X) * (float)Math.Sin(angle) + (point.Y - center.Y) * (float)Math.Cos(angle));    // 旋转后的y轴

            return new PointF(x1, y1);
        }

        /// <summary>
        /// 创建矩形
        /// </summary>
        /// <param name="x">开始坐标X</param>
        /// <param name="y">开始坐标Y</param>
        /// <param name="width">矩形宽度</param>
        /// <param name="height">矩形高度</param>
        /// <param name="radiusX">圆角x</param>
        /// <param name="radiusY">圆角y</param>
        /// <returns>得到的图像路径</returns>
        public static GraphicsPath CreateRoundedRectanglePath(float x, float y, float width, float height, float radiusX, float radiusY)
        {
            var path = new GraphicsPath();     // 创建 路径
            // A radius of zero or less on either axis falls back to a plain rectangle.
            if (radiusX <= 0 || radiusY <= 0) {   //  无圆角
                path.AddRectangle(new RectangleF(x, y, width, height));
                return path;
            }

            // 添加圆角路径
            float arcWidth = radiusX * 2;                            // 椭圆的宽度 = 圆角的直径
            float arcHeight = radiusY * 2;                        // 椭圆的高度 = 圆角的直径
            // One arcWidth x arcHeight box is moved to each corner in turn, and the path joins the
            // end of each arc to the start of the next with a straight edge.
            var rectF = new RectangleF(x, y, arcWidth, arcHeight); // 创建矩形

            // Arc angles are in degrees, measured clockwise from the x axis: 180 to 270 is the
            // top-left corner, and the arcs starting at 270, 0 and 90 continue around clockwise.
            path.AddArc(rectF, 180, 90);          // 添加左上角的弧线

            // 右上角的圆角
            // 将矩形切换，切换到右上角
            rectF.X = x + width - arcWidth;
            path.AddArc(rectF, 270, 90);          // 添加右上角的弧线

            // 切换到右下角
            rectF.Y = y + height - arcHeight;
            path.AddArc(rectF, 0, 90);            // 添加右下角的弧线

            // 切换到左下角
            rectF.X = x;
            path.AddArc(rectF, 90, 90);           // 添加左下角的弧线
            // CloseFigure adds the left edge, running from the bottom-left arc back up to the
            // top-left arc.
            path.CloseFigure();                 // 将终点和起点相连

            return path;
        }

        /// <summary>
        /// 创建带圆角矩形
        /// </summary>
        /// <param name="bounds">当前矩形的大小</param>
        /// <param name="radius">圆角半径</param>
        /// <param name="topLeft">左上角是否需要圆角</param>
        /// <param name="topRight">右上角是否需要圆角</param>
        /// <param name="bottomRight">右下方是否需要圆角</param>
        /// <param name="bottomLeft">左下角是否需要圆角</param>
        /// <returns>返回的图像区域</returns>
        public static GraphicsPath CreateRoundedRectPath(Rectangle bounds, int radius, bool topLeft = true, bool topRight = true, bool bottomRight = true, bool bottomLeft = true)
        {
            // 创建 路径
            int nDiameter = radius * 2;
            // arc is a box one diameter square, starting at the top-left corner; below, it is
            // moved to each corner as in CreateRoundedRectanglePath, but each corner can be
            // rounded or left sharp.
            var objSize = new Size(nDiameter, nDiameter);
            var arc = new Rectangle(bounds.Location, objSize);
            var path = new GraphicsPath();

            // 若没有圆角，直接返回
            if (radius == 0) {
                // Only a radius of exactly zero produces a plain rectangle; any other value goes
                // on to build arcs.
                path.AddRectangle(bounds);// 添加矩形
                return path;
            }

            // 添加左上角的弧线
            if (topLeft) {
                path.AddArc(arc, 180, 90);
            } else {
                // A zero-length line at the corner point keeps the path passing through the sharp
                // corner, so the edges to the neighbouring corners meet there.
                path.AddLine(new Point(bounds.Left, bounds.Top), new Point(bounds.Left, bounds.Top));
            }

            // 切换到右上角
            arc.X = bounds.Right - nDiameter;
            if (topRight) {
                path.AddArc(arc, 270, 90);
            } else {
                path.AddLine(new Point(bounds.Left + bounds.Width, bounds.Top), new Point(bounds.Left + bounds.Width, bounds.Top));
            }

            // 切换到右下角
            arc.Y = bounds.Bottom - nDiameter;
            if (bottomRight) {
                path.AddArc(arc, 0, 90);
            } else {
                path.AddLine(new Point(bounds.Left + bounds.Width, bounds.Top + bounds.Height), new Point(bounds.Left + bounds.Width, bounds.Top + bounds.Height));
            }


            // 切换到左下角
            arc.X = bounds.Left;
            if (bottomLeft) {
                path.AddArc(arc, 90, 90);
            } else {
                path.AddLine(new Point(bounds.Left, bounds.Top + bounds.Height), new Point(bounds.Left, bounds.Top + bounds.Height));
            }

            path.CloseFigure();

            return path;  // 返回路径
        }

        /// <summary>
        /// 色彩变化器
        /// </summary>
        /// <param name="image">源图像</param>
        /// <param name="oldColor">从该颜色</param>
        /// <param name="newColor">变换到该颜色</param>
        public static Image RecolorImage(Image image, Color oldColor, Color newColor)
        {
            // This wraps RemapImageColors with single-element arrays.
            return RemapImageColors(image, new Color[1] { oldColor }, new Color[1] { newColor });
        }

        /// <summary>
        /// 色彩变化器
        /// </summary>
        /// <param name="image">源图像</param>
        /// <param name="oldColors">从该颜色</param>
        /// <param name="newColors">变换到该颜色</param>
        public static Image RemapImageColors(Image image, Color[] oldColors, Color[] newColors)
        {
            // Drawing into a fresh transparent canvas leaves the source image unchanged, and
            // pixels that match no old color are copied through as they are.
            var temp = new Bitmap(image.Width, image.Height);    // 声明一个临时画布，防止背景覆盖
            var graph = Graphics.FromImage(temp);


            int num = oldColors.Length;
            var cmaps = new ColorMap[oldColors.Length];
            // oldColors and newColors are paired by index, so newColors needs at least as many
            // entries as oldColors; any extra newColors entries are ignored.
            for (int i = 0; i < num; i++) {
                var m = new ColorMap();
                m.OldColor = oldColors[i];
                m.NewColor = newColors[i];
                cmaps[i] = m;
            }

            var iAttr = new ImageAttributes();
            // The remap table matches whole ARGB values, so a pixel that differs in any channel,
            // alpha included, is left as it was.
            iAttr.SetRemapTable(cmaps);
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            graph.DrawImage(image, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, iAttr);
            graph.Dispose();
            iAttr.Dispose();

            return temp;
        }

        /// <summary>
        /// 判断两个颜色是否相同
        /// </summary>
        /// <param name="first">第一个颜色</param>
        /// <param name="second">第二个颜色</param>
        public static bool ColorsEqual(Color first, Color second)
        {
            // Only the four ARGB channels are compared, so a named color and an unnamed color with
            // the same ARGB value count as equal, which Color.Equals would not report.
            return (first.R == second.R && first.G == second.G && first.B == second.B && first.A == second.A);
        }

        /// <summary>
        /// 生成仿iOS样式图标
        /// </summary>
        /// <param name="text">标题文字</param>
        /// <param name="size">图标尺寸</param>
        /// <param name="font">标题字体</param>
        /// <param name="foreColor">文字颜色</param>
        /// <param name="backColor">背景色</param>
        /// <param name="drawBorder">是否背景描边</param>
        /// <param name="cornerRadius">圆角半径</param>
        /// <param name="borderWidth">描边宽度</param>
        /// <param name="borderColor">描边颜色</param>
        public static Image CreateTextBadge(string text, Size size, Font font, Color foreColor, Color backColor, bool drawBorder = false, int cornerRadius = 4, int borderWidth = 2, Color? borderColor = null)
        {
            var iconBitmap = new Bitmap(size.Width, size.Height);                         // 创建一个临时图标
            var graphics = Graphics.FromImage(iconBitmap);
            // rec is one pixel smaller than the bitmap, so shapes drawn along its right and bottom
            // edges stay inside the image.
            var rec = new Rectangle(0, 0, size.Width - 1, size.Height - 1);       // 获取整体 可处理的 大小

            var brush = new SolidBrush(backColor);                             // 画面底色
            if (drawBorder) {                                    // 描边解决
                Color penColor = borderColor ?? Color.DarkOrange;        // 生成边框颜色

                // All four corners are rounded with cornerRadius, and PenAlignment.Inset keeps the
                // stroke inside the path so the border does not run off the bitmap.
                var path = CreateRoundedRectPath(rec, cornerRadius, true, true, true, true);              // 生成边框路径
                var penroundborder = new Pen(penColor);                  // 生成边框画笔
                penroundborder.Width = borderWidth;                                // 设置描边宽度
                penroundborder.Alignment = PenAlignment.Inset;              // 描边对齐
                graphics.DrawPath(penroundborder, path);                          // 设置描边

                penroundborder.Dispose();

                // The background is filled after the border, inset by borderWidth on every side,
                // so it does not cover the stroke. For 64x64 with a border of 2, the fill is the
                // rectangle (2,2) of size 60x60.
                var rec2 = new Rectangle(borderWidth, borderWidth, size.Width - 2 * borderWidth, size.Height - 2 * borderWidth); // 矩形减去描边部分
                graphics.FillRectangle(brush, rec2);                        // 填充背景
            } else {
                graphics.FillRectangle(brush, rec);                         // 填充背景
            }
            brush.Dispose();



            // The text is centered in rec over a transparent back color, so the filled background
            // shows around the glyphs.
            TextRenderer.DrawText(graphics, text, font, rec, foreColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter); // 添加文字
            graphics.Dispose();


            return iconBitmap;
        }

        /// <summary>
        /// 生成绘制正多边形各边的坐标列表
        /// </summary>
        /// <param name="radius">多边形的半径</param>
        /// <param name="centerX">坐标中心横坐标</param>
        /// <param name="centerY">坐标中心纵坐标</param>
        /// <param name="sides">边数</param>
        /// <param name="startAngle">开始角度</param>
        /// <returns></returns>
        public static List<PointF> CreatePolygonPoints(float radius, float centerX, float centerY, int sides, float startAngle = 0)
        {
            // Each side adds two points, its start vertex and its end vertex, so the list holds 2
            // * sides points meant for drawing separate segments; zero or negative sides gives an
            // empty list.
            var pList = new List<PointF>();
            float angle = 360.0f / sides;
            float _startAngle = startAngle;
            for (int i = 0; i < sides; i++)
            {
                float start = Convert.ToSingle(_startAngle * Math.PI / 180.0);
                // The end angle is wrapped with % 360. With sides 4 and startAngle 0, the edges
                // run from 0 to 90, 90 to 180, 180 to 270 and 270 to 0 degrees.
                float end = Convert.ToSingle(((_startAngle + angle) % 360.0) * Math.PI / 180.0);
                // With radius 10 at center (0,0), angle 0 gives (10,0) and angle 90 gives about
                // (0,10), which is below the center on screen.
                float start_x = radius * Convert.ToSingle(Math.Cos((double)start)) + centerX;
                float start_y = radius * Convert.ToSingle(Math.Sin((double)start)) + centerY;
                float end_x = radius * Convert.ToSingle(Math.Cos((double)end)) + centerX;
                float end_y = radius * Convert.ToSingle(Math.Sin((double)end)) + centerY;
                _startAngle += angle;
                pList.Add(new PointF(start_x, start_y));
                pList.Add(new PointF(end_x, end_y));
            }
            return pList;
        }

        /// <summary>
        /// 获取字符串的宽度和高度
        /// </summary>
        /// <param name="text">字符串对象</param>
        /// <param name="font">字体样式</param>
        /// <param name="extraWidth">附加宽度</param>
        /// <param name="extraHeight">附加高度</param>
        /// <returns></returns>
        public static SizeF MeasureStringSize(string text, Font font, int extraWidth = 0, int extraHeight = 0)
        {
            var ss = new Bitmap(2, 2);
            var drawingg = Graphics.FromImage(ss);
            // A throwaway 2x2 bitmap supplies the Graphics. StringFormat.GenericTypographic leaves
            // out the padding MeasureString adds by default, so extraWidth and extraHeight are how
            // the caller adds spacing back.
            SizeF size = drawingg.MeasureString(text, font, new PointF(0, 0), StringFormat.GenericTypographic);
            size = new SizeF(size.Width + extraWidth, size.Height + extraHeight);
            drawingg.Dispose();
            ss.Dispose();
            return size;
        }

        /// <summary>
        /// 计算字符串的宽度和高度
        /// </summary>
        /// <param name="text">显示的内容</param>
        /// <param name="font">字体样式</param>
        /// <param name="maxSize">最大宽度限制</param>
        /// <returns></returns>
        public static Size MeasureTextFitted(string text, Font font, Size maxSize)
        {
            // WordBreak wraps the text at maxSize's width, so the returned height grows with the
            // number of wrapped lines.
            return TextRenderer.MeasureText(text, font, maxSize, TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// Tokens are split on commas and spaces. A token matching the StringTable pattern is
        /// broken on '.' and rebuilt: its first two parts are joined by the StringTable separator,
        /// and each further part becomes its own token prefixed by that separator. Other tokens
        /// pass through unchanged.
        /// </summary>
        private static String[] SplitPathParameters(string thePathInfo)
        {
            string[] pi = thePathInfo.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var pic = new List<string>();
            Regex reg = new Regex(StringTable.GetString89());
            foreach (var t in pi)
            {
                if (t.Length > 0)
                {
                    if (reg.IsMatch(t))
                    {
                        var parts = t.Split('.');
                        for (int i = 1; i < parts.Length; i++)
                        {
                            if (i == 1)
                            {
                                pic.Add(parts[0] + StringTable.GetString18() + parts[1]);
                            }
                            else
                            {
                                pic.Add(StringTable.GetString18() + parts[i]);
                            }
                        }
                    }
                    else
                        pic.Add(t);
                }
            }
            return pic.ToArray();
        }

        /// <summary>
        /// This returns how many numbers one use of each path command consumes, ignoring case; z
        /// and any unknown command report 0.
        /// </summary>
        private static Int32 GetParameterCount(String command)
        {
            switch (command.ToLower())
            {
                case "m":
                    return 2;
                case "z":
                    return 0;
                case "l":
                    return 2;
                case "h":
                    return 1;
                case "v":
                    return 1;
                case "q":
                    return 4;
                case "c":
                    return 6;
                case "s":
                    return 4;
                case "t":
                    return 2;
                case "a":
                    return 7;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// This splits one command letter and its flat list of numbers into repeated commands of
        /// fixed arity; for example, a command of arity 2 with values 1 2 3 4 becomes two entries,
        /// (1,2) and (3,4).
        /// </summary>
        private static List<KeyValuePair<String, float[]>> SplitCommand(String command, List<float> values)
        {

            var result = new List<KeyValuePair<String, float[]>>();

            Int32 count = GetParameterCount(command);
            Int32 total = values.Count;
            // An upper-case letter means absolute coordinates; this choice decides which
            // StringTable command the extra values are relabeled to below.
            bool isAbsolute = !Char.IsLower(command[0]);     //判断是否是绝对坐标系

            // For the command matched by this StringTable value, the first count values stay with
            // the original letter, and the remaining values are relabeled to another command and
            // taken two at a time.
            if (command.ToLower().Equals(StringTable.GetString90()) && total > count)
            {
                result.Add(new KeyValuePair<String, float[]>(command, values.GetRange(0, count).ToArray()));//m后至少2个点
                values = values.GetRange(count, total - count);
                command = isAbsolute ? StringTable.GetString92() : StringTable.GetString91();
                total = values.Count;
                count = 2;
            }
            // Values left over after the last full group are dropped: 5 values for arity 2 give
            // two entries, and the fifth value is ignored.
            for (int i = 0; i < total / count; i++)
            {
                var group = values.GetRange(i * count, count).ToArray();
                result.Add(new KeyValuePair<String, float[]>(command, group));
            }
            
            return result;

        }

        /// <summary>
        /// 将一个字符串转换成为图像路径
        /// </summary>
        /// <param name="pathData">需要处理的字符串</param>
        /// <returns>得到的图像路径</returns>
        public static GraphicsPath ParseSvgPath(string pathData)
        {
            // The first pass turns the text into a flat list of (command, numbers) entries; the
            // second pass walks that list and builds the GraphicsPath.
            var commands = new List<KeyValuePair<String, float[]>>();

            Regex regex = new Regex(StringTable.GetString93(), RegexOptions.IgnoreCase);
            // The regex comes from StringTable; group 1 is read as the command letter and group 2
            // as its parameter text.
            foreach (Match match in regex.Matches(pathData.Replace(StringTable.GetString29(), StringTable.GetString94()))) {
                string tag = match.Groups[1].Value;         //命令
                string param = match.Groups[2].Value.Trim();//参数列表

                // A command with no parameter text is kept with an empty array, so closing
                // commands still reach the switch below.
                if (param.Length == 0) {
                    commands.Add(new KeyValuePair<String, float[]>(tag, new float[0]));
                } else {

                    var paramList = new List<float>();
                    try {
                        // Convert.ToSingle parses using the current culture. If any token fails to
                        // parse, the catch leaves paramList empty, and a command that needs
                        // numbers then produces no entries.
                        paramList = SplitPathParameters(param).Select(value => Convert.ToSingle(value)).ToList();
                    } catch (Exception) {

                    }

                    commands.AddRange(SplitCommand(tag, paramList));
                }
            }

            var path = new GraphicsPath();

            // Parser state: cur is the current point, start is the figure's first point used by
            // close, and ctrl2 is the last second control point, which S and T reflect.
            float curX = 0, curY = 0, startX = 0, startY = 0, endX = 0, endY = 0, ctrl1X = 0, ctrl1Y = 0, ctrl2X = 0, ctrl2Y = 0;


            foreach (var command in commands)
            {
                string name = command.Key;


                float[] args = command.Value;

                // Matching is case-sensitive: upper-case letters take absolute coordinates and
                // lower-case letters are offsets from the current point. An entry whose letter has
                // no case here draws nothing and leaves the state unchanged.
                switch (name)
                {
                    case "M":
                        // Each move starts a new figure, so it is not joined to the previous one.
                        path.StartFigure();
                        startX = args[0];
                        startY = args[1];
                        curX = startX;
                        curY = startY;
                        break;
                    case "m":
                        path.StartFigure();
                        // For a relative move, a current point of (10,10) with m 5 5 starts the
                        // figure at (15,15).
                        startX = args[0] + curX;
                        startY = args[1] + curY;
                        curX = startX;
                        curY = startY;
                        break;
                    case "Z":
                        // Closing joins the figure back to its start, and the current point
                        // returns there for the next relative command.
                        path.CloseFigure();
                        curX = startX;
                        curY = startY;
                        break;
                    case "z":
                        path.CloseFigure();
                        curX = startX;
                        curY = startY;
                        break;
                    case "L":
                        endX = args[0];
                        endY = args[1];
                        path.AddLine(curX, curY, endX, endY);
                        curX = endX;
                        curY = endY;
                        break;
                    case "l":
                        endX = args[0] + curX;
                        endY = args[1] + curY;
                        path.AddLine(curX, curY, endX, endY);
                        curX = endX;
                        curY = endY;
                        break;
                    case "H":
                        endX = args[0];
                        // H and V change one axis only, keeping the other coordinate of the
                        // current point.
                        path.AddLine(curX, curY, endX, curY);
                        curX = endX;
                        break;
                    case "h":
                        endX = args[0] + curX;
                        path.AddLine(curX, curY, endX, curY);
                        curX = endX;
                        break;
                    case "V":
                        endY = args[0];
                        path.AddLine(curX, curY, curX, endY);
                        curY = endY;
                        break;
                    case "v":
                        endY = args[0] + curY;
                        path.AddLine(curX, curY, curX, endY);
                        curY = endY;
                        break;
                    case "Q":
                        // A quadratic curve is drawn as a cubic Bezier whose two control points
                        // both sit at the quadratic control point; ctrl2 records that point so a
                        // following S or T can reflect it.
                        ctrl1X = args[0];
                        ctrl1Y = args[1];
                        ctrl2X = ctrl1X;
                        ctrl2Y = ctrl1Y;
                        endX = args[2];
                        endY = args[3];
                        var points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "q":
                        ctrl1X = args[0] + curX;
                        ctrl1Y = args[1] + curY;
                        ctrl2X = ctrl1X;
                        ctrl2Y = ctrl1Y;
                        endX = args[2] + curX;
                        endY = args[3] + curY;
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "C":
                        ctrl1X = args[0];
                        ctrl1Y = args[1];
                        ctrl2X = args[2];
                        ctrl2Y = args[3];
                        endX = args[4];
                        endY = args[5];
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl2X, ctrl2Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "c":
                        ctrl1X = args[0] + curX;
                        ctrl1Y = args[1] + curY;
                        ctrl2X = args[2] + curX;
                        ctrl2Y = args[3] + curY;
                        endX = args[4] + curX;
                        endY = args[5] + curY;
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl2X, ctrl2Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "S":
                        // The first control point is the previous second control point reflected
                        // through the current point: a current point of (10,10) with a previous
                        // ctrl2 of (5,0) gives (15,20).
                        ctrl1X = curX * 2 - ctrl2X;
                        ctrl1Y = curY * 2 - ctrl2Y;
                        ctrl2X = args[0];
                        ctrl2Y = args[1];
                        endX = args[2];
                        endY = args[3];
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl2X, ctrl2Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "s":
                        ctrl1X = curX * 2 - ctrl2X;
                        ctrl1Y = curY * 2 - ctrl2Y;
                        ctrl2X = args[0] + curX;
                        ctrl2Y = args[1] + curY;
                        endX = args[2] + curX;
                        endY = args[3] + curY;
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl2X, ctrl2Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                    case "T":
                        // T reflects the previous control point the same way, uses the result as
                        // both control points, and stores it as ctrl2 so that chained T commands
                        // keep reflecting.
                        ctrl1X = curX * 2 - ctrl2X;
                        ctrl1Y = curY * 2 - ctrl2Y;
                        ctrl2X = ctrl1X;
                        ctrl2Y = ctrl1Y;
                        endX = args[0];
                        endY = args[1];
                        points = new List<PointF>();
                        points.Add(new PointF(curX, curY));
                        points.Add(new PointF(ctrl1X, ctrl1Y));
                        points.Add(new PointF(ctrl2X, ctrl2Y));
                        points.Add(new PointF(endX, endY));
                        path.AddBeziers(points.ToArray());
                        curX = endX;
                        curY = endY;
                        break;
                }
            }


            return path;

        }

        /// <summary>
        /// 将图片转化为 dataURL 的格式
        /// </summary>
        /// <param name="image">需要转变的图像，转换后会被释放</param>
        /// <returns>返回图像的base64字符串</returns>
        public static String ToBase64DataUri(Image image)
        {
            // The image is encoded as PNG whatever its original format, then disposed here, so
            // callers must not use it afterwards; the base64 text is inserted into a StringTable
            // template.
            var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            var base64 = Convert.ToBase64String(stream.ToArray());
            image.Dispose();
            stream.Dispose();
            return String.Format(StringTable.GetString95(), base64);
        }

        /// <summary>
        /// 按系数缩放颜色亮度
        /// </summary>
        /// <param name="color">源颜色</param>
        /// <param name="factor">亮度系数</param>
        public static Color ScaleColorBrightness(Color color, float factor)
        {
            byte alpha = color.A;
            // Channels are scaled and truncated, and only the upper bound is capped: R 200 with
            // factor 1.5 gives 300, which becomes 255. factor must not be negative, because
            // Color.FromArgb rejects values below 0.
            int newR = (int)(color.R * factor);
            int newG = (int)(color.G * factor);
            int newB = (int)(color.B * factor);
            return Color.FromArgb(alpha, Math.Min(newR, 255), Math.Min(newG, 255), Math.Min(newB, 255)); // 避免溢出
        }

        /// <summary>
        /// 将颜色与白色混合以提亮
        /// </summary>
        /// <param name="color">源颜色</param>
        /// <param name="amount">提亮系数 ( 0 - 1 ) </param>
        public static Color BlendColorWithWhite(Color color, float amount)
        {
            byte alpha = color.A;
            // Each channel is mixed linearly toward 255: R 100 with amount 0.5 gives 50 + 127.5 =
            // 177.5, truncated to 177. An amount of 0 keeps the color and 1 gives white.
            int newR = (int)(color.R * (1 - amount) + (amount * 255));
            int newG = (int)(color.G * (1 - amount) + (amount * 255));
            int newB = (int)(color.B * (1 - amount) + (amount * 255));
            return Color.FromArgb(alpha, Math.Min(newR, 255), Math.Min(newG, 255), Math.Min(newB, 255)); // 避免溢出
        }

        /// <summary>
        /// 复制多个图像，并创建为一个图像
        /// </summary>
        /// <param name="image">源图像</param>
        /// <param name="countX">X方向的数量</param>
        /// <param name="countY">Y方向的数量</param>
        /// <returns></returns>
        public static Image TileImage(Image image, int countX, int countY)
        {
            int w = image.Width;
            int h = image.Height;
            // The output is a grid of countX by countY copies; a 32x16 image with counts 3 and 2
            // gives a 96x32 bitmap drawn 6 times. Both counts must be positive for Bitmap to
            // accept the size.
            int width = w * countX;
            int height = h * countY;
            var newBitmap = new Bitmap(width, height);
            var graphics = Graphics.FromImage(newBitmap);
            for (int i = 0; i < countX; i++)
            {
                for (int j = 0; j < countY; j++)
                {
                    graphics.DrawImage(image, i * w, j * h, w, h);
                }
            }
            graphics.Dispose();
            return newBitmap;
        }

        /// <summary>
        /// 生成带数字角标的图标
        /// </summary>
        /// <param name="icon">需要处理的图片图标</param>
        /// <param name="count">角标数字</param>
        /// <param name="size">生成的图像宽高</param>
        /// <param name="color">图标着色颜色</param>
        /// <returns></returns>
        public static Image CreateBadgeImage(Image icon, int count, int size, Color color)
        {
            var shot = new Bitmap(size, size);
            var graphics = Graphics.FromImage(shot);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            // The icon is recolored by ApplyColorOverlay, which keeps its alpha, and scaled into
            // the size x size square.
            graphics.DrawImage(ApplyColorOverlay(icon, color), new Rectangle(0, 0, size, size), 0, 0, icon.Width, icon.Height, GraphicsUnit.Pixel);
            // A count of zero or less returns the recolored icon with no badge.
            if (count <= 0)
            {
                graphics.Dispose();
                return shot;
            }


            // The badge circle fills the top-right quarter: for size 40 it is the rectangle (20,0)
            // of 20x20, and the font size is 40 / 5 = 8 by integer division.
            var rect = new Rectangle(size / 2, 0, size / 2, size / 2);
            Brush brush = new SolidBrush(Color.Red);
            graphics.FillEllipse(brush, rect);

            string label = count.ToString();
            // Counts above 10 are replaced by a fixed StringTable label, while 10 itself is still
            // shown as a number.
            if (count > 10) label = StringTable.GetString96();

            graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            var font = new Font(StringTable.GetString97(), size / 5, FontStyle.Bold);
            TextRenderer.DrawText(graphics, label, font, rect, Color.White, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            brush.Dispose();
            graphics.Dispose();



            return shot;
        }

        /// <summary>
        /// 创建圆角图像
        /// </summary>
        /// <param name="size">图像宽高</param>
        /// <param name="backColor">背景颜色</param>
        /// <param name="borderColor">描边颜色</param>
        /// <param name="borderWidth">描边宽</param>
        /// <param name="radius">圆角半径</param>
        /// <param name="fill">填充的图像</param>
        /// <returns></returns>
        public static Bitmap CreateRoundedImage(Size size, Color backColor, Color borderColor, int borderWidth, int radius, Image fill)
        {
            var shot = new Bitmap(size.Width, size.Height);
            var graphics = Graphics.FromImage(shot);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // borderWidth / 2 is integer division before the result is stored as a float, so a
            // width of 3 insets the path by 1. The path sits on that inset so the centered pen
            // stroke stays mostly inside the bitmap.
            float pix = borderWidth / 2;
            // The radius is capped at half the smaller side, also by integer division: radius 40
            // on a 60x100 image becomes 30.
            float mRadius = Math.Min(radius, Math.Min(size.Width / 2, size.Height / 2));
            GraphicsPath path = CreateRoundedRectanglePath(pix, pix, size.Width - 2 * pix, size.Height - 2 * pix, mRadius, mRadius);

            // Color.Empty turns a layer off: an empty backColor skips the background fill, and an
            // empty borderColor skips the border.
            if (!backColor.Equals(Color.Empty))
            {
                using (var brush = new SolidBrush(backColor))
                {
                    graphics.FillPath(brush, path);
                }
            }
            //绘制图像
            if (fill != null)
            {
                var rect = new Rectangle(0, 0, size.Width, size.Height);
                // Saving the graphics state around SetClip confines the picture to the rounded
                // path and then removes the clip, so the border drawn afterwards is not clipped.
                var state = graphics.Save();
                graphics.SetClip(path, CombineMode.Intersect);
                graphics.DrawImage(fill, rect);
                graphics.Restore(state);
            }
            //绘制边框
            if (!borderColor.Equals(Color.Empty))
            {
                using (var pen = new Pen(borderColor))
                {
                    pen.Width = borderWidth;
                    pen.Alignment = PenAlignment.Center;
                    graphics.DrawPath(pen, path);
                }
            }
            //释放资源
            path.Dispose();

            return shot;
        }

        /// <summary>
        /// 将一个图片转为base64字符串
        /// </summary>
        /// <param name="image">图片对象</param>
        /// <param name="withHeader">是否拼接头</param>
        /// <returns></returns>
        public static String ImageToBase64(Image image, bool withHeader = true)
        {
            // Copying into a Bitmap lets any Image go through BitmapToBase64; the copy is
            // disposed, and the caller's image is not touched.
            var temp = new Bitmap(image);
            var base64 = BitmapToBase64(temp, withHeader);
            temp.Dispose();
            return base64;
        }

        /// <summary>
        /// 将一个位图转为base64字符串
        /// </summary>
        /// <param name="bitmap">位图对象</param>
        /// <param name="withHeader">是否拼接头</param>
        /// <returns></returns>
        public static String BitmapToBase64(Bitmap bitmap, bool withHeader = true)
        {
            var stream = new MemoryStream();
            // The bitmap is encoded as PNG; when withHeader is true, the text is wrapped in the
            // same StringTable template that ToBase64DataUri uses.
            bitmap.Save(stream, ImageFormat.Png);
            var base64 = Convert.ToBase64String(stream.ToArray());
            stream.Dispose();
            if (withHeader)
            {
                return String.Format(StringTable.GetString95(), base64);
            }
            return base64;
        }

        /// <summary>
        /// 将指定路径的图片转为base64字符串
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="withHeader">是否拼接头</param>
        /// <returns></returns>
        public static String FileToBase64(String path, bool withHeader = false)
        {
            // The file's raw bytes are encoded unchanged, so the result keeps the file's own
            // format rather than being re-encoded as PNG.
            var stream = File.ReadAllBytes(path);
            var base64 = Convert.ToBase64String(stream);
            if (withHeader)
            {
                // The header uses the lower-cased extension without its dot; a path with no
                // extension makes Substring(1) throw when withHeader is true.
                String extension = Path.GetExtension(path).Substring(1).ToLower();
                base64 = StringTable.GetString98() + extension + StringTable.GetString99() + base64;
            }
            return base64;
        }

        /// <summary>
        /// 将base64字符串转为图片
        /// </summary>
        /// <param name="base64">base64字符串</param>
        public static Image Base64ToImage(string base64)
        {
            Image image;
            // Image.FromStream needs its stream for as long as the image is used, so the decoded
            // image is copied into a new Bitmap before both the stream and the loaded image are
            // disposed.
            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(Convert.FromBase64String(base64))) {
                using (Image loaded = Image.FromStream(memStream)) {
                    image = new Bitmap(loaded);
                }
            }
            return image;
        }

        /// <summary>
        /// These are the shared defaults used when the drawing helpers receive a null color.
        /// </summary>
        private static Color defaultPenColor = Color.Black;

        private static Color defaultBrushColor = Color.Black;

        /// <summary>
        /// 默认图像文件过滤
        /// </summary>
        public static String FileFilter = StringTable.GetString100();

        /// <summary>
        /// IsSupportedImagePath compares against these entries, using the lower-cased result of
        /// Path.GetExtension, which includes the leading dot, so each entry must be in that form to
        /// match.
        /// </summary>
        private static String[] defaultExtension = { StringTable.GetString101(), StringTable.GetString102(), StringTable.GetString103(), StringTable.GetString104(), StringTable.GetString105() };

        /// <summary>
        /// 验证文件地址是否是图片地址
        /// </summary>
        /// <param name="path">图片地址</param>
        /// <returns></returns>
        public static bool IsSupportedImagePath(string path)
        {
            String extension = Path.GetExtension(path);
            // Path.GetExtension returns null only for a null path; a path without an extension
            // yields an empty string, which matches only if the list contains one.
            if (extension == null) return false;
            return defaultExtension.Contains(extension.ToLower());
        }

        /// <summary>
        /// 使用平均值法转灰度
        /// </summary>
        /// <param name="color">原始颜色</param>
        /// <returns>灰度值</returns>
        public static Color ToGrayscaleColor(Color color)
        {
            // The three channels are averaged with integer division, so (30,60,90) gives 60. Alpha
            // is not carried over, so the result is always opaque.
            var gray = (byte)((color.R + color.G + color.B) / 3);
            return Color.FromArgb(gray, gray, gray);
        }

        /// <summary>
        /// 将图片转为灰度图
        /// </summary>
        /// <param name="source">原图像</param>
        public static Bitmap ToGrayscaleBitmap(Bitmap source)
        {
            // Pixels are read and written one at a time with GetPixel and SetPixel, which is slow
            // on large images; every output pixel is opaque.
            var bitmap = new Bitmap(source.Width, source.Height);
            for (int j = 0; j < source.Width; j++)
            {
                for (int k = 0; k < source.Height; k++)
                {
                    //将图片像素切成灰度
                    Color color = ToGrayscaleColor(source.GetPixel(j, k));
                    bitmap.SetPixel(j, k, color);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 将灰度图转为 0 - 1 的亮度矩阵
        /// </summary>
        /// <param name="source">灰度图</param>
        public static double[,] ToIntensityMatrix(Bitmap source)
        {
            var matrix = new double[source.Width, source.Height];
            for (int i = 0; i < source.Width; i++)
            {
                for (int j = 0; j < source.Height; j++)
                {
                    // Only the red channel is read, so the input is expected to be grey already,
                    // as ToGrayscaleBitmap produces. The matrix is indexed [x, y].
                    matrix[i, j] = source.GetPixel(i, j).R / 255.0;
                }
            }
            return matrix;
        }

        /// <summary>
        /// 将一个亮度矩阵转灰度图
        /// </summary>
        /// <param name="matrix">亮度矩阵</param>
        public static Bitmap FromIntensityMatrix(double[,] matrix)
        {
            var bitmap = new Bitmap(matrix.GetLength(0), matrix.GetLength(1));
            for (int l = 0; l < bitmap.Width; l++)
            {
                for (int m = 0; m < bitmap.Height; m++)
                {
                    // Values are scaled to the 0 to 255 range and rounded with ties going to even,
                    // so 0.5 gives 127.5, which rounds to 128. The result is then clamped, so
                    // out-of-range values become black or white.
                    int color = (int)Math.Round(matrix[l, m] * 255);
                    if (color > 255) color = 255;
                    if (color < 0) color = 0;
                    bitmap.SetPixel(l, m, Color.FromArgb(color, color, color));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// 获取默认图像
        /// </summary>
        public static Image CreateDefaultImage()
        {
            var picture = new PlaceholderImages();
            return picture.GetImage();
        }

        /// <summary>
        /// 根据图片位置打开
        /// </summary>
        /// <param name="path">文件路径</param>
        public static Image LoadImageFromFile(String path)
        {
            Image image;
            // The image is decoded from an in-memory copy of a stream opened read-only, and the
            // using block closes the file stream, so the file is not held open by the returned image.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                // The MemoryStream is not disposed, because the returned image reads from it for
                // as long as the image is used.
                var ms = new MemoryStream();
                fs.CopyTo(ms);
                ms.Position = 0;
                image = Image.FromStream(ms);
                fs.Close();
            }
            return image;
        }

        /// <summary>
        /// 给图像整体加滤镜颜色
        /// </summary>
        /// <param name="image">原图像</param>
        /// <param name="matrix">颜色矩阵</param>
        public static Image ApplyColorMatrix(Image image, ColorMatrix matrix)
        {
            // The matrix is applied while drawing into a new bitmap of the same size; the source
            // is untouched and the result belongs to the caller.
            var imgAttributes = new ImageAttributes();
            imgAttributes.SetColorMatrix(matrix);
            var dest = new Bitmap(image.Width, image.Height);
            var graphics = Graphics.FromImage(dest);
            var rect = new Rectangle(0, 0, image.Width, image.Height);
            graphics.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttributes); // 绘制图像
            return dest;
        }

        /// <summary>
        /// 给纯色图像添加滤镜效果
        /// </summary>
        /// <param name="image">原图像</param>
        /// <param name="color">滤镜颜色</param>
        public static Image ApplyColorOverlay(Image image, Color color)
        {
            // The three zero rows discard the source R, G and B, the fourth row keeps alpha, and
            // the last row adds the target color as a constant. Every pixel therefore becomes
            // color with its own alpha: a half-transparent white pixel with color (255,0,0) turns
            // half-transparent red.
            var colorMatrix = new ColorMatrix(new[] {
                new float[5],
                new float[5],
                new float[5],
                new float[]{0.0f, 0.0f, 0.0f, 1.0f, 0.0f},
                new float[]{color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, 0.0f, 1.0f}
             });
            return ApplyColorMatrix(image, colorMatrix);
        }

        /// <summary>
        /// 获取颜色的反色
        /// </summary>
        /// <param name="color">原颜色</param>
        /// <param name="whitenGray">是否转为灰度并将中灰调整为白色</param>
        public static Color InvertColor(Color color, bool whitenGray = false)
        {
            // Each channel is inverted as 255 - value, so (100,150,200) becomes (155,105,55).
            double grayR = 255 - color.R;
            double grayG = 255 - color.G;
            double grayB = 255 - color.B;

            // gray is the weighted brightness of the inverted color, and it is used only when
            // whitenGray is set.
            double gray = 0.299 * grayR + 0.587 * grayG + 0.114 * grayB;

            if (whitenGray) {//将反色转为灰度，各通道接近中灰（127±10）时调整为白色

                double mid = 127;
                double error = 10;

                double midL = mid - error;
                double midH = mid + error;

                // If every inverted channel lies strictly between 117 and 137, the result becomes
                // white. An input of (128,128,128) inverts to 127 in each channel and is whitened,
                // while (100,100,100) inverts to 155 and becomes grey 155.
                if (grayR > midL && grayR < midH && grayG > midL && grayG < midH && grayB > midL && grayB < midH) {
                    gray = 255;
                }

                grayR = gray;
                grayG = gray;
                grayB = gray;
            }

            // Alpha is kept, and Convert.ToInt32 rounds the weighted gray to the nearest integer.
            return Color.FromArgb(color.A, Convert.ToInt32(grayR), Convert.ToInt32(grayG), Convert.ToInt32(grayB));
        }

        /// <summary>
        /// 绘制环形进度条
        /// </summary>
        /// <param name="host">宿主控件</param>
        /// <param name="percent">百分值</param>
        /// <param name="trackColor">未达进度时颜色</param>
        /// <param name="progressColor">已经达进度时颜色</param>
        /// <param name="thickness">粗细</param>
        public static void DrawProgressArc(Control host, float percent, Color trackColor, Color progressColor, float thickness = 10)
        {
            // percent is on a 0 to 100 scale, so 25 gives a 90 degree sweep.
            float angel = 360 * percent / 100;            // 进度角度度数

            // The drawing goes straight onto the control's current surface rather than through a
            // Paint handler, so a later repaint of the control can erase it.
            Graphics graphic = host.CreateGraphics();                  // 绘图面板
            // The circle's box is inset by thickness at the top and left and sized from the
            // smaller side minus 2 * thickness. A 120x100 host with thickness 10 gives a square at
            // (10,10) with side 80.
            float min = Math.Min(host.Width, host.Height) - 2 * thickness;
            var trackBrush = new SolidBrush(trackColor);
            var progressBrush = new SolidBrush(progressColor);
            Pen drawPen = new Pen(trackBrush, thickness);        //画笔
            Pen drawPen1 = new Pen(progressBrush, thickness);       //画笔

            // Round caps are set only on the progress pen, so only the progress arc gets rounded
            // ends.
            drawPen1.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);//这个为了让画笔结束是圆形的

            Rectangle rect = new Rectangle(Convert.ToInt32(thickness), Convert.ToInt32(thickness),
                Convert.ToInt32(min), Convert.ToInt32(min));// 获取进度矩形对应界限

            graphic.SmoothingMode = SmoothingMode.HighQuality;
            graphic.DrawArc(drawPen, rect, 0, 360);
            // The full track circle is drawn first, and then the progress arc is drawn over it,
            // starting at -90 (twelve o'clock) and sweeping clockwise.
            graphic.DrawArc(drawPen1, rect, -90, angel);
            drawPen.Dispose();
            drawPen1.Dispose();
            trackBrush.Dispose();
            progressBrush.Dispose();
            graphic.Dispose();

        }
    }
}
