using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Welnora.SVGraphics;

namespace Dialogs
{
    /// <summary>
    /// The presentation attributes of one element. Every attribute is kept as given, and the ones
    /// the elements read are also parsed into the fields below. Attribute names are the program's
    /// own keys where the string table has one, and the plain SVG names otherwise.
    /// </summary>
    internal class ElementStyle
    {
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        private ElementRegistry registry;

        public string Id;

        public string Name;

        public string Fill;

        public string Stroke;

        public string Display;

        public string Href;

        public string PathData = App.StringTable.GetString3();

        public string ImageData;

        public string GradientUnits;

        public string FontFamily;

        public float X;

        public float Y;

        public float X1;

        public float Y1;

        public float X2;

        public float Y2;

        public float Width;

        public float Height;

        public float R;

        public float Cx;

        public float Cy;

        public float Rx;

        public float Ry;

        public float Offset;

        public int ZIndex;

        /// <summary>
        /// Negative means unset.
        /// </summary>
        public float FillOpacity = -1f;

        /// <summary>
        /// Negative means unset.
        /// </summary>
        public float Opacity = -1f;

        public float[] Points = new float[0];

        public float[] StrokeDashArray;

        public float[] StrokeDashOffset;

        public SKMatrix Transform = SKMatrix.CreateIdentity();

        public SKMatrix GradientTransform = SKMatrix.CreateIdentity();

        public ViewBox ViewBox;

        public List<string> ClipPaths = new List<string>();

        // The stroke and font values below are inherited when unset, so they keep a null backing.
        private float? strokeWidth;

        private float? strokeMiter;

        private double? fontSize;

        public float StrokeWidth
        {
            get { return strokeWidth ?? 1f; }
            set { strokeWidth = value; }
        }

        public float StrokeMiter
        {
            get { return strokeMiter ?? 0f; }
            set { strokeMiter = value; }
        }

        public double FontSize
        {
            get { return fontSize ?? 12d; }
            set { fontSize = value; }
        }

        public ElementStyle()
        {
        }

        /// <summary>
        /// Reads every attribute of the element by its local name, so a prefixed reference such
        /// as xlink:href is read as href. A null element gives an empty style.
        /// </summary>
        public ElementStyle(XElement element)
        {
            if (element == null)
            {
                return;
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                SetAttribute(attribute.Name.LocalName, attribute.Value, true);
            }
        }

        public void Attach(ElementRegistry registry)
        {
            this.registry = registry;
        }

        /// <summary>
        /// Stores the attribute and parses the ones that have a field. Without overwrite, an
        /// attribute that is already set keeps its value.
        /// </summary>
        public void SetAttribute(string name, string value, bool overwrite)
        {
            if (!overwrite && attributes.ContainsKey(name))
            {
                return;
            }
            attributes[name] = value;
            if (Named(name, "id")) Id = value;
            else if (Named(name, "name")) Name = value;
            else if (Named(name, App.StringTable.StyleAttributeName(), "style")) ParseStyle(value);
            else if (Named(name, App.StringTable.GetFillKey(), App.StringTable.FillColorAttribute(), "fill")) Fill = value;
            else if (Named(name, App.StringTable.StrokeColorAttribute(), "stroke")) Stroke = value;
            else if (Named(name, App.StringTable.GetStrokeWidthKey(), App.StringTable.StrokeWidthAttribute(), "stroke-width")) strokeWidth = ParseNumber(value);
            else if (Named(name, App.StringTable.GetOpacityKey(), "opacity")) Opacity = ParseNumber(value);
            else if (Named(name, App.StringTable.GetWidthName(), App.StringTable.WidthAttribute(), "width")) Width = ParseNumber(value);
            else if (Named(name, App.StringTable.GetHeightName(), App.StringTable.HeightAttribute(), "height")) Height = ParseNumber(value);
            else if (Named(name, App.StringTable.GetString39(), "x")) X = ParseNumber(value);
            else if (Named(name, App.StringTable.GetString199(), "y")) Y = ParseNumber(value);
            else if (Named(name, App.StringTable.tws(), "cx")) Cx = ParseNumber(value);
            else if (Named(name, App.StringTable.twt(), "cy")) Cy = ParseNumber(value);
            else if (Named(name, App.StringTable.txk(), "offset")) Offset = ParseNumber(value);
            else if (Named(name, App.StringTable.tbz(), "d")) PathData = value;
            else if (Named(name, "r")) R = ParseNumber(value);
            else if (Named(name, "rx")) Rx = ParseNumber(value);
            else if (Named(name, "ry")) Ry = ParseNumber(value);
            else if (Named(name, "x1")) X1 = ParseNumber(value);
            else if (Named(name, "y1")) Y1 = ParseNumber(value);
            else if (Named(name, "x2")) X2 = ParseNumber(value);
            else if (Named(name, "y2")) Y2 = ParseNumber(value);
            else if (Named(name, "points")) Points = ParseNumbers(value);
            else if (Named(name, "transform")) Transform = ParseTransform(value);
            else if (Named(name, "gradientTransform")) GradientTransform = ParseTransform(value);
            else if (Named(name, "viewBox")) ViewBox = ViewBox.Parse(value);
            else if (Named(name, "href")) Href = value;
            else if (Named(name, "display")) Display = value;
            else if (Named(name, "clip-path")) ClipPaths = new List<string> { value.Replace("url(", string.Empty).Replace(")", string.Empty).Trim() };
            else if (Named(name, "stroke-miterlimit")) strokeMiter = ParseNumber(value);
            else if (Named(name, "stroke-dasharray")) StrokeDashArray = ParseNumbers(value);
            else if (Named(name, "stroke-dashoffset")) StrokeDashOffset = ParseNumbers(value);
            else if (Named(name, "fill-opacity")) FillOpacity = ParseNumber(value);
            else if (Named(name, "font-size")) fontSize = ParseNumber(value);
            else if (Named(name, "font-family")) FontFamily = value;
            else if (Named(name, "gradientUnits")) GradientUnits = value;
            else if (Named(name, "z-index")) ZIndex = (int)ParseNumber(value);
        }

        private static bool Named(string name, params string[] names)
        {
            return names.Contains(name);
        }

        /// <summary>
        /// Reads the leading number of a value, so units and a percent sign after it are ignored.
        /// A value without a number gives 0.
        /// </summary>
        private static float ParseNumber(string value)
        {
            Match match = Regex.Match(value ?? string.Empty, @"^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
            return match.Success ? float.Parse(match.Value.Trim(), CultureInfo.InvariantCulture) : 0f;
        }

        private static float[] ParseNumbers(string value)
        {
            return Regex.Matches(value ?? string.Empty, @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?")
                .Cast<Match>()
                .Select(match => float.Parse(match.Value, CultureInfo.InvariantCulture))
                .ToArray();
        }

        /// <summary>
        /// Reads a list of matrix, translate, scale, rotate, skewX and skewY steps. As in SVG the
        /// last step acts first on the element's coordinates.
        /// </summary>
        private static SKMatrix ParseTransform(string value)
        {
            SKMatrix result = SKMatrix.CreateIdentity();
            foreach (Match match in Regex.Matches(value ?? string.Empty, @"(\w+)\s*\(([^)]*)\)"))
            {
                float[] args = ParseNumbers(match.Groups[2].Value);
                SKMatrix step = SKMatrix.CreateIdentity();
                switch (match.Groups[1].Value)
                {
                    case "matrix":
                        if (args.Length == 6)
                        {
                            step = new SKMatrix(args[0], args[2], args[4], args[1], args[3], args[5], 0, 0, 1);
                        }
                        break;
                    case "translate":
                        if (args.Length > 0)
                        {
                            step = SKMatrix.CreateTranslation(args[0], args.Length > 1 ? args[1] : 0f);
                        }
                        break;
                    case "scale":
                        if (args.Length > 0)
                        {
                            step = SKMatrix.CreateScale(args[0], args.Length > 1 ? args[1] : args[0]);
                        }
                        break;
                    case "rotate":
                        if (args.Length > 2)
                        {
                            step = SKMatrix.CreateRotationDegrees(args[0], args[1], args[2]);
                        }
                        else if (args.Length > 0)
                        {
                            step = SKMatrix.CreateRotationDegrees(args[0]);
                        }
                        break;
                    case "skewX":
                        if (args.Length > 0)
                        {
                            step = SKMatrix.CreateSkew((float)Math.Tan(args[0] * Math.PI / 180.0), 0f);
                        }
                        break;
                    case "skewY":
                        if (args.Length > 0)
                        {
                            step = SKMatrix.CreateSkew(0f, (float)Math.Tan(args[0] * Math.PI / 180.0));
                        }
                        break;
                }
                result = result.PreConcat(step);
            }
            return result;
        }

        /// <summary>
        /// Reads "name: value" declarations separated by semicolons into attributes.
        /// </summary>
        public void ParseStyle(string declarations)
        {
            foreach (string declaration in declarations.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = declaration.IndexOf(':');
                if (colon > 0)
                {
                    SetAttribute(declaration.Substring(0, colon).Trim(), declaration.Substring(colon + 1).Trim(), true);
                }
            }
        }

        /// <summary>
        /// A copy that shares nothing that can change with this style.
        /// </summary>
        public ElementStyle Copy()
        {
            ElementStyle style = (ElementStyle)MemberwiseClone();
            style.attributes = new Dictionary<string, string>(attributes);
            style.ClipPaths = new List<string>(ClipPaths);
            return style;
        }

        /// <summary>
        /// Applies every attribute given to the other style over this one.
        /// </summary>
        public void Merge(ElementStyle other)
        {
            foreach (KeyValuePair<string, string> attribute in other.attributes)
            {
                SetAttribute(attribute.Key, attribute.Value, true);
            }
        }

        /// <summary>
        /// A copy of this style that takes the paint, stroke and font values it lacks from the
        /// parent, with the parent's transform applied after its own.
        /// </summary>
        public ElementStyle Inherit(ElementStyle parent)
        {
            ElementStyle style = Copy();
            if (parent == null)
            {
                return style;
            }
            if (style.Fill == null) style.Fill = parent.Fill;
            if (style.Stroke == null) style.Stroke = parent.Stroke;
            if (style.strokeWidth == null) style.strokeWidth = parent.strokeWidth;
            if (style.strokeMiter == null) style.strokeMiter = parent.strokeMiter;
            if (style.StrokeDashArray == null) style.StrokeDashArray = parent.StrokeDashArray;
            if (style.StrokeDashOffset == null) style.StrokeDashOffset = parent.StrokeDashOffset;
            if (style.fontSize == null) style.fontSize = parent.fontSize;
            if (style.FontFamily == null) style.FontFamily = parent.FontFamily;
            if (style.FillOpacity < 0f) style.FillOpacity = parent.FillOpacity;
            foreach (string name in new string[] { "stroke-linecap", "stroke-linejoin", "fill-rule" })
            {
                if (!style.attributes.ContainsKey(name) && parent.attributes.ContainsKey(name))
                {
                    style.attributes[name] = parent.attributes[name];
                }
            }
            style.Transform = parent.Transform.PreConcat(Transform);
            return style;
        }

        public void AppendTransform(SKMatrix matrix)
        {
            Transform = Transform.PostConcat(matrix);
        }

        public SKMatrix GetTransform()
        {
            return Transform;
        }

        public List<string> GetClasses()
        {
            string value;
            if (!attributes.TryGetValue("class", out value))
            {
                return new List<string>();
            }
            return value.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// True when the named attribute was given as a percentage.
        /// </summary>
        public bool IsPercent(string name)
        {
            string value;
            return attributes.TryGetValue(name, out value) && value.Trim().EndsWith("%");
        }

        public SKColor GetFillColor()
        {
            return SvgHelpers.ParseColor(Fill);
        }

        public SKColor GetStrokeColor()
        {
            return SvgHelpers.ParseColor(Stroke);
        }

        /// <summary>
        /// The stop colour, or the fill when no stop colour is given.
        /// </summary>
        public SKColor GetStopColor()
        {
            string value;
            return SvgHelpers.ParseColor(attributes.TryGetValue("stop-color", out value) ? value : Fill ?? string.Empty);
        }

        public SKTypeface GetTypeface()
        {
            return SKTypeface.FromFamilyName(FontFamily);
        }

        public SKStrokeCap GetStrokeCap()
        {
            return ParseEnum("stroke-linecap", SKStrokeCap.Butt);
        }

        public SKStrokeJoin GetStrokeJoin()
        {
            return ParseEnum("stroke-linejoin", SKStrokeJoin.Miter);
        }

        public bool HasFillRule()
        {
            return attributes.ContainsKey("fill-rule");
        }

        public SKPathFillType GetFillType()
        {
            return ParseEnum("fill-rule", SKPathFillType.Winding);
        }

        public SKShaderTileMode GetSpreadMode()
        {
            return ParseEnum("spreadMethod", SKShaderTileMode.Clamp);
        }

        /// <summary>
        /// Values are matched to the Skia names ignoring case; an unknown or missing value gives
        /// the default.
        /// </summary>
        private T ParseEnum<T>(string name, T defaultValue) where T : struct
        {
            string value;
            T result;
            if (attributes.TryGetValue(name, out value) && Enum.TryParse(value.Replace("-", string.Empty), true, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static bool IsPaintReference(string value)
        {
            return !string.IsNullOrEmpty(value) && value.Trim().StartsWith("url(");
        }

        /// <summary>
        /// A colour is any value the colour parser knows; empty, none and references are not.
        /// </summary>
        public static bool IsColor(string value)
        {
            return !string.IsNullOrEmpty(value) && !IsPaintReference(value) && SvgHelpers.ParseColor(value) != SKColor.Empty;
        }

        /// <summary>
        /// The id inside a url(#id) reference.
        /// </summary>
        public static string GetReferenceId(string reference)
        {
            return reference.Trim().Replace("url(", string.Empty).Replace(")", string.Empty).Trim().TrimStart('#');
        }
    }

    /// <summary>
    /// The viewBox rectangle: the part of the content coordinates that the width and height show.
    /// </summary>
    internal class ViewBox
    {
        private SKRect rect;

        public float Width
        {
            get { return rect.Width; }
        }

        public float Height
        {
            get { return rect.Height; }
        }

        /// <summary>
        /// Four numbers: left, top, width and height. Anything else gives no viewBox.
        /// </summary>
        public static ViewBox Parse(string value)
        {
            float[] numbers = Regex.Matches(value ?? string.Empty, @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?")
                .Cast<Match>()
                .Select(match => float.Parse(match.Value, CultureInfo.InvariantCulture))
                .ToArray();
            if (numbers.Length != 4)
            {
                return null;
            }
            return new ViewBox { rect = SKRect.Create(numbers[0], numbers[1], numbers[2], numbers[3]) };
        }

        /// <summary>
        /// Maps the viewBox onto a width by height area, scaled uniformly to fit.
        /// </summary>
        public SKMatrix GetFitMatrix(float width, float height)
        {
            return SvgHelpers.ComputeFitMatrix(rect, new SKRect(0, 0, width, height), SVGContentAlignment.MiddleCenter);
        }
    }
}
