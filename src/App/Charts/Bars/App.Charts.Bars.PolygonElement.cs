/*
 * Builds a closed outline from the flat Points list by pairing values into coordinates, moving to
 * the first point and drawing lines through the rest. Drawing goes through the shared DrawShape.
 */
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;

namespace App.Charts.Bars
{
    /// <summary>
    /// 多边形
    /// </summary>
    internal class PolygonElement : SvgElement
    {
        public PolygonElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.tzt();
        }

        /// <summary>
        /// 获取坐标点数组
        /// </summary>
        public SKPoint[] GetPoints()
        {
            int count = Properties.Points.Length;
            // Values pair as x, y, and an odd trailing value is dropped: five values give two
            // points, and the loop bound is recomputed from the point count.
            SKPoint[] points = new SKPoint[count / 2];

            int pointIndex = 0;

            count = points.Length * 2;
            for (int valueIndex = 0; valueIndex < count; valueIndex += 2)
            {
                points[pointIndex] = new SKPoint(Properties.Points[valueIndex], Properties.Points[valueIndex + 1]);
                pointIndex++;
            }
            
            return points;
        }

        /// <summary>
        /// 渲染为矢量路径
        /// </summary>
        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            SKPoint[] points = GetPoints();

            // With fewer than two values there are no points, and an empty path is returned.
            if (points.Length == 0)
            {
                return path;
            }

            path.MoveTo(points[0].X, points[0].Y);
            for (int index = 1; index < points.Length; index++)
            {
                var point = points[index];
                path.LineTo(point.X, point.Y);
            }
            // Close adds the segment from the last point back to the first.
            path.Close();

            return path;
        }
        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }
    }
}
