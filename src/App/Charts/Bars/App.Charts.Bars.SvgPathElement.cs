/*
 * Parses path data into a list of command letters with fixed-size argument groups when
 * constructed, then replays that list into a Skia path. Parsing normalises numbers, splits the
 * text into commands, splits argument text into values and breaks long argument runs into one
 * entry per group. CreatePath walks the entries while tracking the absolute pen, the subpath start
 * and the last control point, so that relative, smooth and arc commands can be resolved. It also
 * records the pen position that GetCurrentPoint and GetMappedCurrentPoint report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App;
using Dialogs;
using SkiaSharp;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace App.Charts.Bars
{
    /// <summary>
    /// 路径
    /// </summary>
    internal class SvgPathElement : SvgElement
    {
        /// <summary>
        /// Each entry pairs a command letter with its arguments. After parsing, an entry with
        /// arguments holds exactly the count GetArgumentCount gives for its letter, and an
        /// argument-less entry holds an empty array.
        /// </summary>
        private List<KeyValuePair<string, float[]>> commands;
        /// <summary>
        /// Written only by CreatePath, so it reads as (0,0) until a path has been built.
        /// </summary>
        private SKPoint currentPoint;

        public SvgPathElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.GetString293();
            // Parsing at construction fills commands, which CreatePath relies on.
            ParsePathData(null);
        }

        public List<KeyValuePair<string, float[]>> GetCommands()
        {
            return commands;
        }

        public void ParsePathData(string pathData = null)
        {
            // A non-empty argument goes through SetProperty first; with null or empty, the
            // PathData already on Properties is parsed.
            if (!string.IsNullOrEmpty(pathData))
            {
                SetProperty(StringTable.tbz(), (object)pathData);
            }

            // Every number in the text is run through Convert.ToSingle and formatted again before
            // tokenising, so later splitting always sees one numeric form. Path numbers use a dot
            // whatever the culture.
            Properties.PathData = Regex.Replace(Properties.PathData, StringTable.xjp(), (Match x) => Convert.ToSingle(x.Value, CultureInfo.InvariantCulture).ToString(StringTable.xut(), CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);
            commands = new List<KeyValuePair<string, float[]>>();
            Regex commandRegex = new Regex(StringTable.xjq(), RegexOptions.IgnoreCase);
            foreach (Match match in commandRegex.Matches(Properties.PathData.Replace(StringTable.GetString29(), StringTable.GetString94()).Replace(StringTable.GetString24(), StringTable.xjr())))
            {
                string command = match.Groups[1].Value;
                string arguments = match.Groups[2].Value.Trim();
                // Commands with no argument text get an empty array and skip SplitCommand.
                if (arguments.Length == 0)
                {
                    commands.Add(new KeyValuePair<string, float[]>(command, new float[0]));
                    continue;
                }

                List<float> values = new List<float>();
                try
                {
                    // Values are read with the invariant culture, and a conversion error is
                    // rethrown as a plain Exception with a table message, losing the original
                    // exception.
                    values = SplitValues(arguments).Select(x => Convert.ToSingle(x, CultureInfo.InvariantCulture)).ToList();
                }
                catch (Exception)
                {
                    throw new Exception(StringTable.xjs());
                }

                // SplitCommand may turn one command with many values into several entries.
                commands.AddRange(SplitCommand(command, values));
            }
        }

        /// <summary>
        /// 获取坐标的值数组
        /// </summary>
        private string[] SplitValues(string arguments)
        {
            // Commas and spaces both separate values, and RemoveEmptyEntries keeps runs of
            // separators from producing empty parts.
            string[] parts = arguments.Split(new char[2] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>();
            Regex multiDecimalRegex = new Regex(StringTable.GetString89());
            foreach (string part in parts)
            {
                if (part.Length == 0)
                {
                    continue;
                }

                // A part the table pattern matches is split at every dot. The first value joins
                // pieces 0 and 1 with the table string, and each later piece becomes its own value
                // behind that string, so a part with pieces a, b and c yields two values.
                if (multiDecimalRegex.IsMatch(part))
                {
                    string[] pieces = part.Split(new char[] { '.' });
                    for (int pieceIndex = 1; pieceIndex < pieces.Length; pieceIndex++)
                    {
                        if (pieceIndex == 1)
                        {
                            result.Add(pieces[0] + StringTable.GetString18() + pieces[1]);
                        }
                        else
                        {
                            result.Add(StringTable.GetString18() + pieces[pieceIndex]);
                        }
                    }
                }
                else
                {
                    result.Add(part);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 获取命令所需的参数个数
        /// </summary>
        private int GetArgumentCount(string command)
        {
            // Lower-casing makes absolute and relative letters share a count, and any letter not
            // listed gives 0.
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
                case "c":
                    return 6;
                case "s":
                    return 4;
                case "q":
                    return 4;
                case "t":
                    return 2;
                case "a":
                    return 7;
                default:
                    return 0;
            }
        }

        private List<KeyValuePair<string, float[]>> SplitCommand(string command, List<float> values)
        {
            List<KeyValuePair<string, float[]>> result = new List<KeyValuePair<string, float[]>>();

            int argumentCount = GetArgumentCount(command);

            int valueCount = values.Count;
            // An uppercase first character marks the command as absolute, which selects the
            // replacement letter below.
            var isAbsolute = !char.IsLower(command[0]);

            // For the command named by the table entry, when it carries more values than one
            // group, the first group stays under the original letter. The remaining values are
            // regrouped in pairs under one of two table letters chosen by case.
            if (command.ToLower().Equals(StringTable.GetString90()) && valueCount > argumentCount)
            {
                result.Add(new KeyValuePair<string, float[]>(command, values.GetRange(0, argumentCount).ToArray()));
                values = values.GetRange(argumentCount, valueCount - argumentCount);
                command = isAbsolute ? StringTable.GetString92() : StringTable.GetString91();
                valueCount = values.Count;
                argumentCount = 2;
            }

            // Integer division drops values that don't fill a group: a command needing 2 with 5
            // values yields 2 entries, and the last value is ignored.
            for (int groupIndex = 0; groupIndex < valueCount / argumentCount; groupIndex++)
            {
                float[] group = values.GetRange(groupIndex * argumentCount, argumentCount).ToArray();
                result.Add(new KeyValuePair<string, float[]>(command, group));
            }


            return result;
        }

        /// <summary>
        /// 渲染为矢量路径
        /// </summary>
        public override SKPath CreatePath()
        {
            SKPath path = new SKPath();
            // The pen is tracked in absolute coordinates even for relative commands, so that
            // smooth control reflection and arcs can use it. startX and startY hold the current
            // subpath start that Z and z return to.
            float currentX = 0;//x
            float currentY = 0;//y
            float startX = 0;//old x
            float startY = 0;//old y

            // control2X and control2Y keep the last cubic second control or quadratic control,
            // which S, s, T and t reflect through the pen; the other variables hold the last
            // decoded segment.
            float endX = 0, endY = 0, control1X = 0, control1Y = 0, control2X = 0, control2Y = 0, sweep = 0, rotation = 0, largeArc = 0, radiusX = 0, radiusY = 0;
            string lastCommand = StringTable.GetString3();

            foreach (KeyValuePair<string, float[]> entry in commands)
            {
                string command = entry.Key;
                // S and s may only reflect a previous cubic control, and T and t only a previous
                // quadratic one. After any other letter the control is reset to the pen, so the
                // reflected control equals the pen.
                string smoothPrevious = (command == "S" || command == "s") ? "CcSs" : ((command == "T" || command == "t") ? "QqTt" : null);
                if (smoothPrevious != null && (lastCommand.Length != 1 || smoothPrevious.IndexOf(lastCommand[0]) < 0))
                {
                    control2X = currentX;
                    control2Y = currentY;
                }
                lastCommand = command;

                float[] values = entry.Value;

                //开始点
                currentPoint = new SKPoint(currentX, currentY);
                switch (command)
                {
                    case "M":
                        startX = values[0];
                        startY = values[1];
                        currentX = startX;
                        currentY = startY;
                        path.MoveTo(values[0], values[1]);
                        break;
                    case "m":
                        // A relative move adds to the tracked pen while RMoveTo does the same
                        // inside Skia, which keeps the two in step.
                        startX = values[0] + currentX;
                        startY = values[1] + currentY;
                        currentX = startX;
                        currentY = startY;
                        path.RMoveTo(values[0], values[1]);
                        break;
                    case "Z":
                        // Closing returns the tracked pen to the subpath start, so following
                        // relative commands are measured from there.
                        currentX = startX;
                        currentY = startY;
                        path.Close();
                        break;
                    case "z":
                        currentX = startX;
                        currentY = startY;
                        path.Close();
                        break;
                    case "L":
                        endX = values[0];
                        endY = values[1];
                        currentX = endX;
                        currentY = endY;
                        path.LineTo(values[0], values[1]);
                        break;
                    case "l":
                        endX = values[0] + currentX;
                        endY = values[1] + currentY;
                        currentX = endX;
                        currentY = endY;
                        path.RLineTo(values[0], values[1]);
                        break;
                    case "H":
                        endX = values[0];
                        currentX = endX;
                        path.LineTo(values[0], currentY);
                        break;
                    case "h":
                        endX = values[0] + currentX;
                        currentX = endX;
                        path.RLineTo(values[0], 0);
                        break;
                    case "V":
                        endY = values[0];
                        currentY = endY;
                        path.LineTo(currentX, values[0]);
                        break;
                    case "v":
                        endY = values[0] + currentY;
                        currentY = endY;
                        path.RLineTo(0, values[0]);
                        break;
                    case "Q":
                        control1X = values[0];
                        control1Y = values[1];
                        // The quadratic control is stored as the reflection source for a following
                        // T or t.
                        control2X = control1X;
                        control2Y = control1Y;
                        endX = values[2];
                        endY = values[3];
                        currentX = endX;
                        currentY = endY;
                        path.QuadTo(values[0], values[1], values[2], values[3]);
                        break;
                    case "q":
                        control1X = values[0] + currentX;
                        control1Y = values[1] + currentY;
                        control2X = control1X;
                        control2Y = control1Y;
                        endX = values[2] + currentX;
                        endY = values[3] + currentY;
                        currentX = endX;
                        currentY = endY;
                        path.RQuadTo(values[0], values[1], values[2], values[3]);
                        break;
                    case "C":
                        control1X = values[0];
                        control1Y = values[1];
                        control2X = values[2];
                        control2Y = values[3];
                        endX = values[4];
                        endY = values[5];
                        currentX = endX;
                        currentY = endY;
                        path.CubicTo(values[0], values[1], values[2], values[3], values[4], values[5]);
                        break;
                    case "c":
                        control1X = values[0] + currentX;
                        control1Y = values[1] + currentY;
                        control2X = values[2] + currentX;
                        control2Y = values[3] + currentY;
                        endX = values[4] + currentX;
                        endY = values[5] + currentY;
                        currentX = endX;
                        currentY = endY;
                        path.RCubicTo(values[0], values[1], values[2], values[3], values[4], values[5]);
                        break;
                    case "S":
                        // The first control reflects the previous second control through the pen:
                        // pen (10,10) and previous control (6,4) give (14,16).
                        control1X = currentX * 2 - control2X;
                        control1Y = currentY * 2 - control2Y;
                        control2X = values[0];
                        control2Y = values[1];
                        endX = values[2];
                        endY = values[3];
                        currentX = endX;
                        currentY = endY;
                        path.CubicTo(control1X, control1Y, values[0], values[1], values[2], values[3]);
                        break;
                    case "s":
                        control1X = currentX * 2 - control2X;
                        control1Y = currentY * 2 - control2Y;
                        // Relative values are made absolute with the pen from before this command.
                        control2X = values[0] + currentX;
                        control2Y = values[1] + currentY;
                        endX = values[2] + currentX;
                        endY = values[3] + currentY;
                        // RCubicTo wants offsets from the old pen, so the reflected absolute
                        // control is made relative, and the pen is advanced only afterwards.
                        path.RCubicTo(control1X - currentX, control1Y - currentY, values[0], values[1], values[2], values[3]);
                        currentX = endX;
                        currentY = endY;
                        break;
                    case "T":
                        control1X = currentX * 2 - control2X;
                        control1Y = currentY * 2 - control2Y;
                        // The reflected control becomes the source for the next T, so a chain of T
                        // commands keeps reflecting.
                        control2X = control1X;
                        control2Y = control1Y;
                        endX = values[0];
                        endY = values[1];
                        currentX = endX;
                        currentY = endY;
                        path.QuadTo(control1X, control1Y, values[0], values[1]);
                        break;
                    case "t":
                        control1X = currentX * 2 - control2X;
                        control1Y = currentY * 2 - control2Y;
                        control2X = control1X;
                        control2Y = control1Y;
                        endX = values[0] + currentX;
                        endY = values[1] + currentY;
                        path.RQuadTo(control1X - currentX, control1Y - currentY, values[0], values[1]);
                        currentX = endX;
                        currentY = endY;
                        break;
                    case "A":
                        // The arc flags stay floats and are compared with 0 and 1 in ComputeArc,
                        // and the pen before the command is the arc start.
                        radiusX = values[0];
                        radiusY = values[1];
                        rotation = values[2];
                        largeArc = values[3];
                        sweep = values[4];
                        endX = values[5];
                        endY = values[6];
                        AddArc(path, currentX, currentY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
                        currentX = endX;
                        currentY = endY;
                        break;
                    case "a":
                        radiusX = values[0];
                        radiusY = values[1];
                        rotation = values[2];
                        largeArc = values[3];
                        sweep = values[4];
                        // Only the end point is relative; radii, rotation and flags are used as
                        // given.
                        endX = values[5] + currentX;
                        endY = values[6] + currentY;
                        AddArc(path, currentX, currentY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
                        currentX = endX;
                        currentY = endY;
                        break;
                }
            }

            //最后点
            if (!lastCommand.Equals(StringTable.xjt(), StringComparison.OrdinalIgnoreCase))
            {
                // currentPoint was set to the pen before each command. When the last command is
                // not the table letter, it becomes the final pen; otherwise it keeps the pen from
                // before that last command.
                currentPoint = new SKPoint(currentX, currentY);
            }

            // FillType changes only when a fill rule is present; otherwise the path keeps Skia's
            // default.
            if (Properties.HasFillRule())
            {
                path.FillType = Properties.GetFillType();
            }

            return path;
        }

        private void AddArc(SKPath path, float startX, float startY, float endX, float endY, float radiusX, float radiusY, float rotation, float largeArc, float sweep)
        {
            // ComputeArc returns the centre, the start angle and sweep in degrees, and radii that
            // may have been enlarged so the ellipse reaches both ends.
            float[] arc = ComputeArc(startX, startY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
            float centerX = arc[0];
            float centerY = arc[1];
            float startAngle = arc[2];
            float sweepAngle = arc[3];

            radiusX = arc[4];
            radiusY = arc[5];

            // The oval is the unrotated bounding box of the ellipse around the computed centre.
            var oval = new SKRect(centerX - radiusX, centerY - radiusY, radiusX + centerX, radiusY + centerY);

            if (rotation == 0)
            {
                // With forceMoveTo false, the pen is joined to the arc start by a line instead of
                // a new contour being started. Rotation is compared exactly with zero.
                path.ArcTo(oval, startAngle, sweepAngle, false);
			}
            else
            {
                // A rotated arc is built on its own, rotated about the oval centre, and then added
                // to the current contour, its first point joined to the pen with a line.
                SKPath arcPath = new SKPath();
                arcPath.ArcTo(oval, startAngle, sweepAngle, false);

                // The rotation is in degrees about the oval centre, the same angle used to compute
                // the centre.
                SKMatrix rotationMatrix = SKMatrix.CreateRotationDegrees((float)rotation, oval.Left + oval.Width / 2, oval.Top + oval.Height / 2);
                arcPath.Transform(rotationMatrix);
                path.AddPath(arcPath, SKPathAddMode.Extend);
            }
        }

        /// <summary>
        /// Converts an arc given by endpoints, radii, rotation and two flags into centre form. The
        /// half difference of the endpoints is rotated into the ellipse frame as x1Prime, y1Prime,
        /// and radii too small to span it are scaled up. The centre is solved in that frame with
        /// its side picked by the flags, then rotated back and moved to the midpoint. Angles are
        /// measured on the unit circle of the scaled frame.
        /// </summary>
        private static float[] ComputeArc(float x1, float y1, float x2, float y2, float radiusX, float radiusY, float angle, float largeArc, float sweep)
        {
            double radians = Math.PI * angle / 180;
            double x1Prime = (x1 - x2) * 0.5f * Math.Cos(radians) + (y1 - y2) * 0.5f * Math.Sin(radians);
            double y1Prime = -(x1 - x2) * 0.5f * Math.Sin(radians) + (y1 - y2) * 0.5f * Math.Cos(radians);
            // A lambda above 1 means the radii can't reach both ends, and multiplying each radius
            // by sqrt(lambda) brings lambda to 1. Radii 5 with ends 20 apart give x1Prime -10,
            // lambda 4 and radii 10.
            double lambda = x1Prime * x1Prime / (radiusX * radiusX) + y1Prime * y1Prime / (radiusY * radiusY);

            if (lambda > 1)
            {
                radiusX = (float)(Math.Sqrt(lambda) * radiusX);
                radiusY = (float)(Math.Sqrt(lambda) * radiusY);
            }

            // The quotient is floored at 1e-7 before the square root, so a value that rounding
            // drives just below zero yields a tiny positive factor instead of NaN. From (0,0) to
            // (10,0) with radii 5 the quotient is 0, and the centre lands at about (5,0).
            double factor = Math.Sqrt(Math.Max(0.0000001, (radiusX * radiusX * radiusY * radiusY - radiusX * radiusX * y1Prime * y1Prime - radiusY * radiusY * x1Prime * x1Prime) / (radiusX * radiusX * y1Prime * y1Prime + radiusY * radiusY * x1Prime * x1Prime)));
            double centerXPrime = factor * radiusX * y1Prime / radiusY;
            double centerYPrime = -factor * radiusY * x1Prime / radiusX;

            // Equal flags put the centre on the opposite side, choosing which of the two candidate
            // ellipses is used.
            if (largeArc == sweep)
            {
                centerXPrime = -centerXPrime;
                centerYPrime = -centerYPrime;
            }

            double centerX = centerXPrime * Math.Cos(radians) - centerYPrime * Math.Sin(radians) + (x1 + x2) * 0.5;
            double centerY = centerXPrime * Math.Sin(radians) + centerYPrime * Math.Cos(radians) + (y1 + y2) * 0.5;

            double startAngle = VectorAngle(new double[] { 1, 0 }, new double[] { (x1Prime - centerXPrime) / radiusX, (y1Prime - centerYPrime) / radiusY });
            double sweepAngle = VectorAngle(new double[] { (x1Prime - centerXPrime) / radiusX, (y1Prime - centerYPrime) / radiusY }, new double[] { (-x1Prime - centerXPrime) / radiusX, (-y1Prime - centerYPrime) / radiusY });

            // The sweep is forced into the direction the flag asks for: flag 0 gives a negative
            // sweep and flag 1 a positive one, by adding or removing a full turn.
            if (sweep == 0 && sweepAngle > 0)
            {
                sweepAngle -= Math.PI * 2;
            }
            else if (sweep == 1 && sweepAngle < 0)
            {
                sweepAngle += Math.PI * 2;
            }

            // Angles leave in degrees for Skia's ArcTo, and the radii are returned because they
            // may have been enlarged.
            return new float[] { (float)centerX, (float)centerY, (float)(startAngle * 180 / Math.PI), (float)(sweepAngle * 180 / Math.PI), radiusX, radiusY };
        }

        private static double VectorAngle(double[] first, double[] second)
        {
            double firstX = first[0];
            double firstY = first[1];
            double secondX = second[0];
            double secondY = second[1];

            double firstLength = Math.Sqrt(firstX * firstX + firstY * firstY);
            double secondLength = Math.Sqrt(secondX * secondX + secondY * secondY);
            double dot = firstX * secondX + firstY * secondY;

            // The cosine is clamped to [-1, 1] so that rounding can't make Acos return NaN, and
            // the sign of the cross product gives the angle its direction.
            return Math.Sign(firstX * secondY - firstY * secondX) * Math.Acos(Math.Max(-1, Math.Min(1, dot / (firstLength * secondLength))));
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {
            DrawShape(canvas, paint);
        }

        /// <summary>
        /// 获取终点坐标
        /// </summary>
        public SKPoint GetCurrentPoint()
        {
            return currentPoint;
        }

        /// <summary>
        /// 获取旋转后的终点坐标
        /// </summary>
        public SKPoint GetMappedCurrentPoint()
        {
            // Without computed properties, or with an identity transform, the raw point is
            // returned; otherwise it is mapped through the computed transform. Both cases reflect
            // the last CreatePath call.
            if (ComputedProperties == null || ComputedProperties.Transform.IsIdentity)
            {
                return currentPoint;
            }

            return ComputedProperties.Transform.MapPoint(currentPoint);
        }
    }
}
