/*
 * Converts points, rectangles and sizes between System.Drawing and SkiaSharp, and copies pixels
 * between GDI+ bitmaps and Skia bitmaps, images, pixmaps and pictures. The Skia-to-GDI+ paths all
 * end in ToBitmapFromImage, which lets Skia write straight into a locked 32-bit premultiplied ARGB
 * bitmap. The GDI+-to-Skia paths all end in CopyToPixmap, which draws with GDI+ into the pixmap's
 * own memory. CopyToPixmap and ToSkImage call each other, and each call chain stops after one hop
 * because the image that ToSkImage creates already has the platform color type.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SkiaSharp;

namespace AiChat
{
    // Skia 형식과 System.Drawing 형식 간의 변환 확장 메서드를 호스트함.

    static class BitmapConverter
    {
        public static SKPoint ToSkPoint(this PointF point)
        {
            return new SKPoint(point.X, point.Y);
        }

        public static SKPointI ToSkPointI(this Point point)
        {
            return new SKPointI(point.X, point.Y);
        }

        public static PointF ToPointF(this SKPoint point)
        {
            return new PointF(point.X, point.Y);
        }

        public static Point ToPoint(this SKPointI point)
        {
            return new Point(point.X, point.Y);
        }

        public static SKRect ToSkRect(this RectangleF rect)
        {
            return new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static SKRectI ToSkRectI(this Rectangle rect)
        {
            return new SKRectI(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static RectangleF ToRectangleF(this SKRect rect)
        {
            return RectangleF.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static Rectangle ToRectangle(this SKRectI rect)
        {
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public static SKSize ToSkSize(this SizeF size)
        {
            return new SKSize(size.Width, size.Height);
        }

        public static SKSizeI ToSkSizeI(this Size size)
        {
            return new SKSizeI(size.Width, size.Height);
        }

        public static SizeF ToSizeF(this SKSize size)
        {
            return new SizeF(size.Width, size.Height);
        }

        public static Size ToSize(this SKSizeI size)
        {
            return new Size(size.Width, size.Height);
        }

        /// <summary>
        /// The picture is rasterised at the given size, and the temporary image is disposed once
        /// its pixels have been copied into the new Bitmap.
        /// </summary>
        public static Bitmap ToBitmapFromPicture(this SKPicture picture, SKSizeI dimensions)
        {
            using (SKImage image = SKImage.FromPicture(picture, dimensions))
            {
                return image.ToBitmapFromImage();
            }
        }

        public static Bitmap ToBitmapFromImage(this SKImage image)
        {
            // The Bitmap's format and the default SKImageInfo (platform color type, premultiplied
            // alpha) describe the same pixel layout, so Skia can write into the locked memory with
            // no extra conversion.
            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppPArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);

            // The pixmap only borrows the locked buffer, using its stride as the row size, so
            // ReadPixels fills the Bitmap in place; this must end before UnlockBits releases the
            // memory.
            using (SKPixmap pixmap = new SKPixmap(new SKImageInfo(data.Width, data.Height), data.Scan0, data.Stride))
            {
                image.ReadPixels(pixmap, 0, 0);
            }

            bitmap.UnlockBits(data);
            return bitmap;
        }

        public static Bitmap ToBitmap(this SKBitmap skiaBitmap)
        {
            // Both the pixmap and the image borrow skiaBitmap's pixel memory.
            using (SKPixmap pixmap = skiaBitmap.PeekPixels())
            {
                using (SKImage image = SKImage.FromPixels(pixmap))
                {
                    Bitmap bitmap = image.ToBitmapFromImage();
                    // Keeps skiaBitmap from being collected while its borrowed pixels are still
                    // being read into the new Bitmap.
                    GC.KeepAlive(skiaBitmap);

                    return bitmap;
                }
            }
        }

        public static Bitmap ToBitmapFromPixmap(this SKPixmap pixmap)
        {
            using (SKImage image = SKImage.FromPixels(pixmap))
            {
                return image.ToBitmapFromImage();
            }
        }

        /// <summary>
        /// Allocates a Skia bitmap with the platform color type and fills it through its own
        /// pixmap.
        /// </summary>
        public static SKBitmap ToSKBitmap(this Bitmap bitmap)
        {
            SKBitmap skiaBitmap = new SKBitmap(new SKImageInfo(bitmap.Width, bitmap.Height));

            using (SKPixmap pixmap = skiaBitmap.PeekPixels())
            {
                bitmap.CopyToPixmap(pixmap);
            }

            return skiaBitmap;
        }

        public static SKImage ToSkImage(this Bitmap bitmap)
        {
            // The raster image is created with the platform color type, so the CopyToPixmap call
            // below takes its direct GDI+ branch instead of coming back here.
            SKImage image = SKImage.Create(new SKImageInfo(bitmap.Width, bitmap.Height));

            using (SKPixmap pixmap = image.PeekPixels())
            {
                bitmap.CopyToPixmap(pixmap);
            }

            return image;
        }

        public static void CopyToPixmap(this Bitmap bitmap, SKPixmap pixmap)
        {
            // When the color types match, the pixmap's memory is wrapped as a premultiplied ARGB
            // GDI+ bitmap, using RowBytes as the stride, and drawn into directly.
            if (pixmap.ColorType == SKImageInfo.PlatformColorType)
            {
                SKImageInfo info = pixmap.Info;
                using (Bitmap target = new Bitmap(info.Width, info.Height, info.RowBytes, PixelFormat.Format32bppPArgb, pixmap.GetPixels()))
                {
                    using (Graphics graphics = Graphics.FromImage(target))
                    {
                        // Clearing first leaves any area the source does not cover transparent
                        // instead of holding old memory contents.
                        graphics.Clear(Color.Transparent);
                        graphics.DrawImageUnscaled(bitmap, 0, 0);
                        return;
                    }
                }
            }

            // Otherwise convert to image and use the image copier
            using (SKImage image = bitmap.ToSkImage())
            {
                // ReadPixels converts from the image's platform format to whatever color type the
                // pixmap has.
                image.ReadPixels(pixmap, 0, 0);
            }
        }

        public static SKBitmap IconToSkBitmap(this Icon icon)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                icon.Save(stream);
                // Save leaves the stream position at its end, so it is rewound before decoding the
                // saved ICO data.
                stream.Seek(0, SeekOrigin.Begin);

                return SKBitmap.Decode(stream);
            }
        }
    }
}
