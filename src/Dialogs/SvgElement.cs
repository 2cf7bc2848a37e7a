/*
 * Builds a tree of SVG elements from XML, registers each element that has an id in a shared
 * ElementRegistry, and draws the tree on a SkiaSharp canvas. CreateElement picks a subclass for
 * each tag name, and the constructor recurses into the child XML elements, so one call on the root
 * builds and registers the whole tree. Rendering the root first runs UpdateTree. That pass walks
 * top-down, so each element merges its parent's computed style and accumulated clip path before
 * its children read them. Render then clips each element around its DrawContent. The transform
 * helpers rewrite the element's own transform, either expressed in the parent's computed space
 * (then refreshing the subtree) or appended locally. The query helpers search the tree by name,
 * class or tag.
 */
using App.Charts.Bars;
using App.Charts.Functions;
using Welnora.SVGraphics;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
namespace Dialogs
{
    /// <summary>
    /// Subclasses supply CreatePath (untransformed geometry) and DrawContent. Most queries here
    /// read ComputedProperties without a null check, so UpdateTree or ComputeProperties must have
    /// run first.
    /// </summary>
    internal abstract class SvgElement
    {
        public abstract SKPath CreatePath();

        public abstract void DrawContent(SKCanvas canvas, SKPaint paint);

        public bool GetVisible()
        {
            return this.visible;
        }

        public void SetVisible(bool value)
        {
            this.visible = value;
        }

        public bool GetRenderable()
        {
            return this.IsRenderable;
        }

        public bool IsRoot()
        {
            return this.Depth == 0;
        }

        public int GetDepth()
        {
            return this.Depth;
        }

        public bool IsGradientTag()
        {
            return this.TagName.Equals(App.StringTable.GetGradientTagName());
        }

        public bool IsStopTag()
        {
            return this.TagName.Equals(App.StringTable.GetStopTagName());
        }

        public bool IsDefsTag()
        {
            return this.TagName.Equals(App.StringTable.GetDefsTagName());
        }

        public bool IsSymbolTag()
        {
            return this.TagName.Equals(App.StringTable.GetSymbolTagName());
        }

        public bool GetResource()
        {
            return this.IsResource;
        }

        public bool IsSvgTag()
        {
            return this.TagName.Equals(App.StringTable.GetSvgTagName());
        }

        public bool IsClipPathTag()
        {
            return this.TagName.Equals(App.StringTable.GetClipPathTagName());
        }

        public bool IsPatternTag()
        {
            return this.TagName.Equals(App.StringTable.GetPatternTagName());
        }

        public bool IsTspanTag()
        {
            return this.TagName.Equals(App.StringTable.GetTspanTagName());
        }

        public bool IsDisplayed()
        {
            // A null or empty display value counts as displayed; only an exact, case-sensitive
            // match with the hidden value hides the element.
            return string.IsNullOrEmpty(this.Properties.Display) || !this.Properties.Display.Equals(App.StringTable.GetHiddenDisplayValue());
        }

        public void SetDisplayed(bool displayed)
        {
            if (displayed)
            {
                this.Properties.Display = App.StringTable.GetString3();
                return;
            }
            this.Properties.Display = App.StringTable.GetHiddenDisplayValue();
        }

        public bool CanRenderFill()
        {
            return this.IsRenderable;
        }

        public bool CanRenderStroke()
        {
            // The line tag is the one renderable tag for which this returns false.
            return this.IsRenderable && !this.TagName.Equals(App.StringTable.GetLineTagName());
        }

        public SvgElement(ElementRegistry registry, XElement element, SvgElement parent, int depth)
        {
            this.Initialize(registry, element, parent, depth);
        }

        public void Initialize(ElementRegistry registry, XElement element, SvgElement parent, int depth)
        {
            this.Document = registry;
            if (element != null)
            {
                this.TagName = element.Name.ToString();
            }
            this.Parent = parent;
            // The depth argument only counts for an element without a parent; with a parent the
            // depth is always parent.Depth + 1, so a root built with 0 gives children 1 and
            // grandchildren 2.
            this.Depth = (parent != null) ? parent.Depth + 1 : depth;
            this.Properties = new ElementStyle(element);
            // Any depth-0 element becomes the registry's root, replacing an earlier one; GetRoot,
            // Align(alignment) and CreatePaintShader read it from there.
            if (this.IsRoot())
            {
                registry.RootElement = this;
            }
            // Every svg-tagged element is stored in this registry slot, so with nested svg tags
            // the last one constructed is kept.
            if (this.IsSvgTag())
            {
                registry.HoveredElement = this;
            }
            this.Id = this.Properties.Id;
            // Registered by id so clip-path and paint references can later be resolved through
            // Document.GetElement.
            if (this.HasId())
            {
                registry.AddElement(this.Id, this);
            }
            this.Properties.Attach(registry);
            this.Children = new List<SvgElement>();
            if (element == null)
            {
                return;
            }
            // Children are built depth-first during construction, so the constructor returns with
            // the whole subtree registered. CreateElement can return null here, which is why the
            // tree walks below skip null children.
            foreach (XElement childElement in element.Elements())
            {
                this.Children.Add(SvgElement.CreateElement(registry, childElement, this, depth + 1));
            }
        }

        public bool HasId()
        {
            if (this.Properties == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(this.Properties.Id);
        }

        public bool HasName()
        {
            if (this.Properties == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(this.Properties.Name);
        }

        public bool HasParent()
        {
            return this.Parent != null;
        }

        /// <summary>
        /// Matches the tag name by exact, case-sensitive comparison against the string table, and
        /// the first matching check wins. Any unmatched tag returns null rather than throwing.
        /// </summary>
        public static SvgElement CreateElement(ElementRegistry registry, XElement element, SvgElement parent, int depth)
        {
            string tagName = element.Name.ToString();
            if (tagName.Equals(App.StringTable.GetGroupTagName()))
            {
                return new GroupElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetSvgTagName()))
            {
                return new StyleSheetElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetStopTagName()))
            {
                return new GradientStopElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetSymbolTagName()))
            {
                return new UseElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetGradientTagName()))
            {
                return new DefsElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetDefsTagName()))
            {
                return new DefsElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetLineTagName()))
            {
                return new LineElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetCircleTagName()))
            {
                return new CircleElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetEllipseTagName()))
            {
                return new EllipseElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetPolylineTagName()))
            {
                return new PolylineElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetPolygonTagName()))
            {
                return new PolygonElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetRectTagName()))
            {
                return new RectangleElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetString293()))
            {
                return new SvgPathElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetTextTagName()))
            {
                return new TextElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetLinearGradientTagName()))
            {
                return new LinearGradientElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetRadialGradientTagName()))
            {
                return new RadialGradientElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetGradientStopTagName()))
            {
                return new GradientStopElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetClipPathTagName()))
            {
                return new ClipPathElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetPatternTagName()))
            {
                return new TextNodeElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetString88()))
            {
                return new SvgImageElement(registry, element, parent, depth);
            }
            if (tagName.Equals(App.StringTable.GetTspanTagName()))
            {
                return new TextNodeElement(registry, element, parent, depth);
            }
            return null;
        }

        public virtual ElementStyle GetProperties()
        {
            return this.Properties;
        }

        public void Render(SKCanvas canvas, SKPaint paint)
        {
            // Only the root refreshes computed styles and clip paths, once per Render call and
            // before anything is drawn.
            if (this.IsRoot())
            {
                this.UpdateTree();
            }
            // Resources such as paint servers set IsRenderable false and stop here, before any
            // clip is built.
            if (!this.IsRenderable)
            {
                return;
            }
            if (!this.IsDisplayed())
            {
                return;
            }
            bool clipped = false;
            // The clip is built in the element's computed transform. A missing or empty clip draws
            // without Save/Restore.
            SKPath clipPath = this.BuildClipPath(this.ComputedProperties.Transform);
            if (clipPath != null && !clipPath.IsEmpty)
            {
                canvas.Save();
                // Intersects with any clip already on the canvas; antialiasing of the clip edge is
                // off.
                canvas.ClipPath(clipPath, SKClipOperation.Intersect, false);
                clipped = true;
            }
            this.DrawContent(canvas, paint);
            if (clipped)
            {
                // Pairs with the Save above so this element's clip does not carry over to elements
                // drawn later on the same canvas.
                canvas.Restore();
            }
        }

        /// <summary>
        /// Draws the transformed path in up to two passes. Each pass starts from a reset paint so
        /// the shader, path effect and style of the previous pass don't carry over; the caller's
        /// paint object is modified.
        /// </summary>
        protected virtual void DrawShape(SKCanvas canvas, SKPaint paint)
        {
            SKPath path = this.GetTransformedPath();
            if (this.HasSolidStroke())
            {
                paint.Reset();
                paint.IsAntialias = true;
                paint = this.ApplyFillPaint(paint);
                canvas.DrawPath(path, paint);
            }
            if (this.HasSolidFill())
            {
                paint.Reset();
                paint.IsAntialias = true;
                paint = this.ApplyStrokePaint(paint);
                canvas.DrawPath(path, paint);
            }
        }

        public virtual void ComputeTransform()
        {
            // Roots, defs and clip paths keep their own style without inheriting, so definitions
            // don't pick up styles from where they sit in the tree.
            if (this.Parent == null || this.IsDefsTag() || this.IsClipPathTag())
            {
                this.ComputedProperties = this.Properties;
                return;
            }
            this.ComputedProperties = this.GetProperties().Inherit(this.Parent.ComputedProperties);
            SKMatrix parentTransform = this.Parent.ComputedProperties.Transform;
            // CombinedPath is the own path mapped by the parent's transform, followed by the
            // parent's combined path appended as extra contours, not a boolean union; an own rect
            // plus a parent circle gives a two-contour path.
            if (this.Parent.CombinedPath != null)
            {
                this.CombinedPath = new SKPath();
                if (this.OwnPath != null)
                {
                    this.CombinedPath.AddPath(this.OwnPath, SKPathAddMode.Append);
                    if (!parentTransform.IsIdentity)
                    {
                        this.CombinedPath.Transform(parentTransform);
                    }
                }
                this.CombinedPath.AddPath(this.Parent.CombinedPath, SKPathAddMode.Append);
                return;
            }
            // With no parent path, only an own path produces a CombinedPath; otherwise the field
            // keeps whatever it held before.
            if (this.OwnPath != null)
            {
                this.CombinedPath = new SKPath();
                this.CombinedPath.AddPath(this.OwnPath, SKPathAddMode.Append);
                if (!parentTransform.IsIdentity)
                {
                    this.CombinedPath.Transform(parentTransform);
                }
            }
        }

        /// <summary>
        /// Pre-order walk: each element is computed before its children, because ComputeTransform
        /// reads Parent.ComputedProperties.
        /// </summary>
        public virtual void UpdateTree()
        {
            this.ComputeTransform();
            foreach (SvgElement child in this.Children)
            {
                if (child != null)
                {
                    child.UpdateTree();
                }
            }
        }

        /// <summary>
        /// Always recomputes this element; the parent is only computed when it has no computed
        /// style yet.
        /// </summary>
        public virtual ElementStyle GetComputedProperties()
        {
            return this.ComputeProperties(true);
        }

        /// <summary>
        /// Same merge as ComputeTransform, but usable on any element. When the parent has no
        /// computed style it is computed first, recursing toward the root. With force false, a
        /// cached result is returned unchanged.
        /// </summary>
        public virtual ElementStyle ComputeProperties(bool force)
        {
            if (this.ComputedProperties != null && !force)
            {
                return this.ComputedProperties;
            }
            if (this.Parent == null || this.IsDefsTag() || this.IsClipPathTag())
            {
                this.ComputedProperties = this.Properties;
                return this.ComputedProperties;
            }
            if (this.Parent.ComputedProperties == null)
            {
                this.Parent.ComputeProperties(force);
            }
            ElementStyle parentStyle = this.Parent.ComputedProperties;
            this.ComputedProperties = this.GetProperties().Inherit(parentStyle);
            bool hasParentPath = this.Parent.CombinedPath != null;
            if (hasParentPath || this.OwnPath != null)
            {
                this.CombinedPath = new SKPath();
                if (this.OwnPath != null)
                {
                    this.CombinedPath.AddPath(this.OwnPath, SKPathAddMode.Append);
                    if (!parentStyle.Transform.IsIdentity)
                    {
                        this.CombinedPath.Transform(parentStyle.Transform);
                    }
                }
                if (hasParentPath)
                {
                    this.CombinedPath.AddPath(this.Parent.CombinedPath, SKPathAddMode.Append);
                }
            }
            return this.ComputedProperties;
        }

        /// <summary>
        /// Resolves a paint reference to a registered paint server and asks it for a shader sized
        /// to the root element's untransformed bounds, not this element's. A reference to an
        /// element that isn't an SvgPaintServer throws InvalidCastException at the cast.
        /// </summary>
        protected SKShader CreatePaintShader(string reference)
        {
            SvgPaintServer paintServer = (SvgPaintServer)this.Document.GetElement(ElementStyle.GetReferenceId(reference));
            return paintServer.CreateShader(this.GetRoot().GetBounds(), this);
        }

        /// <summary>
        /// Sets the paint up for stroking from the computed style. A paint reference becomes a
        /// shader and a color sets the color; any other value leaves the paint's color as it was.
        /// </summary>
        public SKPaint ApplyStrokePaint(SKPaint paint)
        {
            ElementStyle style = this.ComputedProperties;
            paint.Style = SKPaintStyle.Stroke;
            if (ElementStyle.IsPaintReference(style.Stroke))
            {
                paint.Shader = this.CreatePaintShader(style.Stroke);
            }
            else if (ElementStyle.IsColor(style.Stroke))
            {
                paint.Color = style.GetStrokeColor();
            }
            paint.StrokeWidth = style.StrokeWidth;
            paint.StrokeCap = style.GetStrokeCap();
            paint.StrokeJoin = style.GetStrokeJoin();
            // A miter of zero or less keeps the paint's existing miter limit.
            if (style.StrokeMiter > 0f)
            {
                paint.StrokeMiter = style.StrokeMiter;
            }
            if (style.StrokeDashArray != null && style.StrokeDashArray.Length != 0)
            {
                float phase = 0f;
                if (style.StrokeDashOffset != null && style.StrokeDashOffset.Length != 0)
                {
                    // Only the first dash-offset value is used as the phase.
                    phase = style.StrokeDashOffset[0];
                }
                // Skia's dash effect needs an even count of intervals, so a single length is
                // doubled: [4] becomes [4, 4], 4 on and 4 off. The doubled array is written back
                // into the computed style, so later calls see two values.
                if (style.StrokeDashArray.Length == 1)
                {
                    float dash = style.StrokeDashArray[0];
                    style.StrokeDashArray = new float[] { dash, dash };
                }
                paint.PathEffect = SKPathEffect.CreateDash(style.StrokeDashArray, phase);
            }
            return paint;
        }

        public SKPaint ApplyFillPaint(SKPaint paint)
        {
            // Fill counterpart of ApplyStrokePaint: a paint reference becomes a shader, a color
            // sets the color, and any other value leaves the paint's color unchanged.
            paint.Style = SKPaintStyle.Fill;
            if (ElementStyle.IsPaintReference(this.ComputedProperties.Fill))
            {
                paint.Shader = this.CreatePaintShader(this.ComputedProperties.Fill);
            }
            else if (ElementStyle.IsColor(this.ComputedProperties.Fill))
            {
                paint.Color = this.ComputedProperties.GetFillColor();
            }
            return paint;
        }

        public bool HasSolidFill()
        {
            if (!this.CanRenderFill())
            {
                return false;
            }
            return ElementStyle.IsColor(this.ComputedProperties.Stroke);
        }

        public bool HasSolidStroke()
        {
            if (!this.CanRenderStroke())
            {
                return false;
            }
            return ElementStyle.IsColor(this.ComputedProperties.Fill);
        }

        /// <summary>
        /// Returns the registry's root, the last depth-0 element constructed, rather than walking
        /// up the Parent chain.
        /// </summary>
        public SvgElement GetRoot()
        {
            return this.Document.RootElement;
        }

        /// <summary>
        /// Tight bounds of the untransformed path from CreatePath; an empty path gives an empty
        /// rect.
        /// </summary>
        public virtual SKRect GetBounds()
        {
            SKRect bounds = default(SKRect);
            this.CreatePath().GetTightBounds(out bounds);
            return bounds;
        }

        public SKPoint GetCenter()
        {
            SKRect bounds = this.GetBounds();
            return new SKPoint(bounds.MidX, bounds.MidY);
        }

        public SvgElement AddChild(string markup)
        {
            // An index of -1 makes InsertChild append.
            return this.InsertChild(markup, -1);
        }

        /// <summary>
        /// Parses one XML fragment and builds its subtree under this element, registering ids.
        /// Malformed markup throws from XDocument.Parse, and an index above Count throws from
        /// List.Insert. An unmapped root tag inserts a null child. The new subtree's computed
        /// values are set only on the next UpdateTree or root Render.
        /// </summary>
        public SvgElement InsertChild(string markup, int index)
        {
            XElement rootElement = XDocument.Parse(markup).Root;
            SvgElement child = SvgElement.CreateElement(this.Document, rootElement, this, this.Depth + 1);
            if (index >= 0)
            {
                this.Children.Insert(index, child);
            }
            else
            {
                this.Children.Add(child);
            }
            return child;
        }

        /// <summary>
        /// Unregisters the ids of direct children only; ids further down those subtrees stay in the
        /// registry.
        /// </summary>
        public void RemoveAllChildren()
        {
            foreach (SvgElement child in this.Children)
            {
                if (child != null && child.Id != null)
                {
                    this.Document.RemoveElement(child.Id);
                }
            }
            this.Children.Clear();
        }

        /// <summary>
        /// Applies the full computed transform, ancestors included, to a fresh path from
        /// CreatePath; ComputedProperties must already be set.
        /// </summary>
        public virtual SKPath GetTransformedPath()
        {
            SKPath path = this.CreatePath();
            if (!this.ComputedProperties.Transform.IsIdentity)
            {
                SKMatrix transform = this.ComputedProperties.Transform;
                path.Transform(transform);
            }
            return path;
        }

        public SKRect GetTransformedBounds()
        {
            SKRect bounds = default(SKRect);
            this.GetTransformedPath().GetTightBounds(out bounds);
            return bounds;
        }

        /// <summary>
        /// Uses the own transform only and ignores ancestors; the helpers below use it when
        /// useComputed is false.
        /// </summary>
        public SKPath GetSelfTransformedPath()
        {
            SKPath path = this.CreatePath();
            if (!this.Properties.Transform.IsIdentity)
            {
                SKMatrix transform = this.Properties.Transform;
                path.Transform(transform);
            }
            return path;
        }

        public SKRect GetSelfTransformedBounds()
        {
            SKRect bounds = default(SKRect);
            this.GetSelfTransformedPath().GetTightBounds(out bounds);
            return bounds;
        }

        public SKPath GetClipRegionPath()
        {
            // default(SKMatrix) equals SkiaSharp's SKMatrix.Empty, so BuildClipPath leaves the
            // referenced clip paths in their own transformed coordinates.
            return this.BuildClipPath(default(SKMatrix));
        }

        /// <summary>
        /// Intersects every clip-path reference in the computed style, optionally maps the result
        /// by transform, then intersects it with CombinedPath. Returns null when there is neither a
        /// reference nor a CombinedPath.
        /// </summary>
        public SKPath BuildClipPath(SKMatrix transform)
        {
            SKPath clipPath = null;
            if (this.ComputedProperties.ClipPaths.Count > 0)
            {
                foreach (string reference in this.ComputedProperties.ClipPaths)
                {
                    // Drops the first character of each reference before the lookup. A referenced
                    // element that isn't a ClipPathElement throws InvalidCastException.
                    SKPath path = ((ClipPathElement)this.Document.GetElement(reference.Substring(1))).GetTransformedPath();
                    if (clipPath == null)
                    {
                        clipPath = path;
                    }
                    else
                    {
                        clipPath = clipPath.Op(path, SKPathOp.Intersect);
                    }
                }
            }
            // Identity and Empty matrices both mean no extra mapping.
            if (clipPath != null && !transform.IsIdentity && transform != SKMatrix.Empty)
            {
                clipPath.Transform(transform);
            }
            // CombinedPath is intersected as stored, without the transform applied above.
            if (this.CombinedPath != null)
            {
                if (clipPath == null)
                {
                    // Returns a copy rather than CombinedPath itself, so callers that transform or
                    // combine the result leave the stored path intact.
                    clipPath = new SKPath();
                    clipPath.AddPath(this.CombinedPath, SKPathAddMode.Append);
                }
                else
                {
                    clipPath = clipPath.Op(this.CombinedPath, SKPathOp.Intersect);
                }
            }
            return clipPath;
        }

        /// <summary>
        /// The transformed shape intersected with the same clip that Render applies, giving the
        /// area the shape can cover on screen.
        /// </summary>
        public virtual SKPath GetOutlinePath()
        {
            SKPath outline = this.GetTransformedPath();
            SKPath clipPath = this.BuildClipPath(this.ComputedProperties.Transform);
            if (clipPath != null && !clipPath.IsEmpty)
            {
                outline = outline.Op(clipPath, SKPathOp.Intersect);
            }
            return outline;
        }

        /// <summary>
        /// Turns the outline into an integer region limited to its bounds. The int casts truncate
        /// toward zero, so a Right of 10.7 becomes 10.
        /// </summary>
        public SKRegion GetRegion()
        {
            SKRegion region = new SKRegion();
            SKPath outline = this.GetOutlinePath();
            SKRect bounds = default(SKRect);
            outline.GetTightBounds(out bounds);
            region.SetPath(outline, new SKRegion(new SKRectI((int)bounds.Left, (int)bounds.Top, (int)bounds.Right, (int)bounds.Bottom)));
            return region;
        }

        public SKRect GetOutlineBounds()
        {
            SKRect result = default(SKRect);
            this.GetOutlinePath().GetTightBounds(out result);
            return result;
        }

        /// <summary>
        /// Euclidean distance between (X1, Y1) and (X2, Y2) taken from the element's own,
        /// uninherited properties: (0, 0) to (3, 4) gives 5.
        /// </summary>
        public float GetDiagonalLength()
        {
            return (float)Math.Sqrt(Math.Pow((double)(this.Properties.X2 - this.Properties.X1), 2.0) + Math.Pow((double)(this.Properties.Y2 - this.Properties.Y1), 2.0));
        }

        /// <summary>
        /// Searches direct children only, not deeper descendants, and skips null children.
        /// </summary>
        public List<SvgElement> FindByClass(string className)
        {
            List<SvgElement> list = new List<SvgElement>();
            foreach (SvgElement child in this.Children)
            {
                if (child != null && child.Properties.GetClasses().Contains(className))
                {
                    list.Add(child);
                }
            }
            return list;
        }

        /// <summary>
        /// Recurses through all descendants in pre-order, excluding this element; the tag
        /// comparison is exact and case-sensitive.
        /// </summary>
        public List<SvgElement> FindByTag(string tagName)
        {
            List<SvgElement> list = new List<SvgElement>();
            foreach (SvgElement child in this.Children)
            {
                if (child == null)
                {
                    continue;
                }
                if (child.TagName.Equals(tagName))
                {
                    list.Add(child);
                }
                list.AddRange(child.FindByTag(tagName));
            }
            return list;
        }

        /// <summary>
        /// Clears the cached computed styles across the subtree so ComputeProperties(false)
        /// recomputes them; CombinedPath is left as it is.
        /// </summary>
        public void ResetComputed()
        {
            this.ComputedProperties = null;
            foreach (SvgElement child in this.Children)
            {
                if (child != null)
                {
                    child.ResetComputed();
                }
            }
        }

        /// <summary>
        /// Hit test against the clipped outline region. The coordinates are truncated to ints, so
        /// (3.9, 2.1) tests the point (3, 2).
        /// </summary>
        public bool ContainsPoint(float x, float y)
        {
            return this.GetRegion().Contains((int)x, (int)y);
        }

        public bool ContainsPoint(SKPoint point)
        {
            return this.ContainsPoint(point.X, point.Y);
        }

        /// <summary>
        /// Tests the transformed path's bounding box only, ignoring clipping and whether the point
        /// lies inside the shape itself.
        /// </summary>
        public bool BoundsContainPoint(float x, float y)
        {
            SKPath path = this.GetTransformedPath();
            SKRect bounds = default(SKRect);
            path.GetTightBounds(out bounds);
            return bounds.Contains(x, y);
        }

        public bool BoundsContainPoint(SKPoint point)
        {
            return this.BoundsContainPoint(point.X, point.Y);
        }

        public void SetProperty(string name, object value)
        {
            this.SetProperty(name, value, false);
        }

        /// <summary>
        /// Stores value.ToString() as an attribute, so value must be non-null. With recursive true,
        /// the same value is written on every non-null descendant. Computed styles are not
        /// refreshed here.
        /// </summary>
        public void SetProperty(string name, object value, bool recursive)
        {
            this.Properties.SetAttribute(name, value.ToString(), true);
            if (recursive)
            {
                foreach (SvgElement child in this.Children)
                {
                    if (child != null)
                    {
                        child.SetProperty(name, value, recursive);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for an element that isn't a direct child. Otherwise it unregisters the
        /// child's id but not the ids of the child's descendants.
        /// </summary>
        public void RemoveChild(SvgElement child)
        {
            if (!this.Children.Contains(child))
            {
                return;
            }
            this.Children.Remove(child);
            if (child.Id != null)
            {
                this.Document.RemoveElement(child.Id);
            }
        }

        /// <summary>
        /// Children are removed first, so their ids are unregistered before this element leaves its
        /// parent.
        /// </summary>
        public void Detach()
        {
            this.RemoveAllChildren();
            if (this.Parent != null)
            {
                this.Parent.RemoveChild(this);
            }
        }

        /// <summary>
        /// Builds P⁻¹·M·P·Own, where P is the parent's computed transform. A point is mapped by the
        /// own transform, taken into P's space, moved by matrix there and mapped back, so matrix is
        /// expressed in the parent's computed coordinates.
        /// </summary>
        public void ApplyTransform(SKMatrix matrix)
        {
            SKMatrix parentTransform = SKMatrix.CreateIdentity();
            if (this.HasParent())
            {
                // The parent must already have a computed style.
                parentTransform = this.Parent.ComputedProperties.GetTransform();
            }
            SKMatrix ownTransform = MatrixHelper.Copy(this.Properties.GetTransform());
            SKMatrix result = MatrixHelper.Copy(parentTransform.Invert());
            result = result.PreConcat(matrix);
            result = result.PreConcat(parentTransform);
            result = result.PreConcat(ownTransform);
            this.Properties.Transform = result;
            // Recomputes this subtree so its computed transforms and CombinedPath reflect the new
            // own transform.
            this.UpdateTree();
        }

        /// <summary>
        /// Post-concatenates matrix after the own transform in the parent's local space, with no
        /// conversion. Computed values stay stale until the next UpdateTree or root Render.
        /// </summary>
        public void AppendTransform(SKMatrix matrix)
        {
            SKMatrix result = MatrixHelper.Copy(this.Properties.GetTransform());
            result = result.PostConcat(matrix);
            this.Properties.Transform = result;
        }

        public void Translate(SKPoint offset)
        {
            this.Translate(offset.X, offset.Y, true);
        }

        /// <summary>
        /// useComputed chooses between ApplyTransform (the offset is in the parent's computed space
        /// and the tree is refreshed) and AppendTransform (the offset follows the own transform,
        /// with no refresh).
        /// </summary>
        public void Translate(float dx, float dy, bool useComputed = true)
        {
            SKMatrix matrix = SKMatrix.CreateIdentity();
            matrix = MatrixHelper.Translate(matrix, dx, dy);
            if (useComputed)
            {
                this.ApplyTransform(matrix);
                return;
            }
            this.AppendTransform(matrix);
        }

        public void Align(SKPoint point, SVGContentAlignment alignment, bool useComputed = true)
        {
            this.Align(point.X, point.Y, alignment, useComputed);
        }

        /// <summary>
        /// SvgHelpers derives the translation from the chosen bounds, the target point and the
        /// alignment. useComputed picks both the bounds and the way the translation is applied.
        /// </summary>
        public void Align(float x, float y, SVGContentAlignment alignment, bool useComputed = true)
        {
            SKPoint offset = SvgHelpers.GetAlignmentOffset(useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds(), new SKPoint(x, y), alignment);
            this.Translate(offset.X, offset.Y, useComputed);
        }

        /// <summary>
        /// Moves the point at anchor, measured from the bounds' top-left, onto target. With bounds
        /// Left 100, anchor.X 5 and target.X 40, dx = 40 − 105 = −65.
        /// </summary>
        public void Place(SKPoint anchor, SKPoint target, bool useComputed = true)
        {
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            this.Translate(target.X - (bounds.Left + anchor.X), target.Y - (bounds.Top + anchor.Y), useComputed);
        }

        public void Offset(SKPoint from, SKPoint to, bool useComputed = true)
        {
            this.Translate(to.X - from.X, to.Y - from.Y, useComputed);
        }

        /// <summary>
        /// Aligns against a point derived from the root's untransformed bounds and that alignment's
        /// offset, always using computed bounds.
        /// </summary>
        public void Align(SVGContentAlignment alignment)
        {
            SKRect rootBounds = this.Document.RootElement.GetBounds();
            SKPoint offset = SvgHelpers.GetAlignmentOffset(rootBounds, new SKPoint(rootBounds.Left, rootBounds.Top), alignment);
            this.Align(-offset.X + rootBounds.Left, -offset.Y + rootBounds.Top, alignment, true);
        }

        public void Scale(float scaleX, float scaleY, SKPoint pivot)
        {
            this.Scale(scaleX, scaleY, pivot, true);
        }

        public void Scale(float scaleX, float scaleY, SKPoint pivot, bool useComputed)
        {
            SKMatrix matrix = SKMatrix.CreateScale(scaleX, scaleY, pivot.X, pivot.Y);
            if (useComputed)
            {
                this.ApplyTransform(matrix);
                return;
            }
            this.AppendTransform(matrix);
        }

        /// <summary>
        /// The pivot is the bounds' top-left minus the offset SvgHelpers returns for the alignment.
        /// Scaling happens about that pivot, so the pivot stays in place.
        /// </summary>
        public void Scale(float scaleX, float scaleY, SVGContentAlignment alignment, bool useComputed = true)
        {
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            SKPoint offset = SvgHelpers.GetAlignmentOffset(bounds, new SKPoint(bounds.Left, bounds.Top), alignment);
            SKPoint pivot = new SKPoint(bounds.Left - offset.X, bounds.Top - offset.Y);
            this.Scale(scaleX, scaleY, pivot, useComputed);
        }

        /// <summary>
        /// Turns a size change into scale factors: width 50 with dx 10 gives 60 / 50 = 1.2. A zero
        /// width or height gives an infinite or NaN factor from float division.
        /// </summary>
        public void ResizeBy(float dx, float dy, SKPoint pivot, bool useComputed = true)
        {
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            float scaleX = (bounds.Width + dx) / bounds.Width;
            float scaleY = (bounds.Height + dy) / bounds.Height;
            this.Scale(scaleX, scaleY, pivot, useComputed);
        }

        public void ResizeBy(float dx, float dy, SVGContentAlignment alignment)
        {
            this.ResizeBy(dx, dy, alignment, true);
        }

        public void ResizeBy(float dx, float dy, SVGContentAlignment alignment, bool useComputed)
        {
            // Same factors as the overload above, but scaled about the alignment-derived pivot
            // instead of a given point.
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            float scaleX = (bounds.Width + dx) / bounds.Width;
            float scaleY = (bounds.Height + dy) / bounds.Height;
            this.Scale(scaleX, scaleY, alignment, true);
        }

        /// <summary>
        /// Scales first and aligns second, because Align measures the bounds after scaling. The
        /// rect from ComputeAlignedRect is treated as relative to target, so target's Left and Top
        /// are added.
        /// </summary>
        public void Fit(SKRect target, SVGContentAlignment alignment, bool useComputed = true)
        {
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            SKRect fitted = SvgHelpers.ComputeAlignedRect(bounds.Width, bounds.Height, target.Width, target.Height, alignment);
            float scaleX = fitted.Width / bounds.Width;
            float scaleY = fitted.Height / bounds.Height;
            float left = fitted.Left + target.Left;
            float top = fitted.Top + target.Top;
            this.Scale(scaleX, scaleY, SVGContentAlignment.TopLeft, useComputed);
            this.Align(left, top, SVGContentAlignment.TopLeft, useComputed);
        }

        public void Rotate(float angle, float centerX, float centerY, bool inDegrees = true, bool useComputed = true)
        {
            this.Rotate(angle, new SKPoint(centerX, centerY), inDegrees, useComputed);
        }

        public void Rotate(float angle, SKPoint center, bool inDegrees = true, bool useComputed = true)
        {
            // Radians are converted to degrees before building the matrix: π/2 gives 90.
            if (!inDegrees)
            {
                angle = (float)((double)(angle * 180f) / 3.141592653589793);
            }
            SKMatrix matrix = SKMatrix.CreateRotationDegrees(angle, center.X, center.Y);
            if (useComputed)
            {
                this.ApplyTransform(matrix);
                return;
            }
            this.AppendTransform(matrix);
        }

        public void Rotate(float angle, SVGContentAlignment alignment, bool inDegrees)
        {
            this.Rotate(angle, alignment, inDegrees, true);
        }

        /// <summary>
        /// The rotation center comes from the bounds and the alignment, in the same way as the
        /// pivot in Scale.
        /// </summary>
        public void Rotate(float angle, SVGContentAlignment alignment, bool inDegrees, bool useComputed)
        {
            if (!inDegrees)
            {
                angle = (float)((double)(angle * 180f) / 3.141592653589793);
            }
            SKRect bounds = useComputed ? this.GetTransformedBounds() : this.GetSelfTransformedBounds();
            SKPoint offset = SvgHelpers.GetAlignmentOffset(bounds, new SKPoint(bounds.Left, bounds.Top), alignment);
            SKPoint center = new SKPoint(bounds.Left - offset.X, bounds.Top - offset.Y);
            SKMatrix matrix = SKMatrix.CreateRotationDegrees(angle, center.X, center.Y);
            if (useComputed)
            {
                this.ApplyTransform(matrix);
                return;
            }
            this.AppendTransform(matrix);
        }

        /// <summary>
        /// Includes this element. Names compare ordinally and case-insensitively, and results come
        /// in pre-order.
        /// </summary>
        public List<SvgElement> FindByName(string name)
        {
            List<SvgElement> list = new List<SvgElement>();
            if (this.Properties.Name != null && this.Properties.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                list.Add(this);
            }
            foreach (SvgElement child in this.Children)
            {
                if (child != null)
                {
                    list.AddRange(child.FindByName(name));
                }
            }
            return list;
        }

        /// <summary>
        /// The break stops after the first match, so this element is listed only once even if names
        /// contains duplicates.
        /// </summary>
        public List<SvgElement> FindByNames(List<string> names)
        {
            List<SvgElement> list = new List<SvgElement>();
            if (this.Properties.Name != null)
            {
                foreach (string value in names)
                {
                    if (this.Properties.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        list.Add(this);
                        break;
                    }
                }
            }
            foreach (SvgElement child in this.Children)
            {
                if (child != null)
                {
                    list.AddRange(child.FindByNames(names));
                }
            }
            return list;
        }

        /// <summary>
        /// Lists all direct children first, then each child's descendants in turn. For A with
        /// children B and C, where B has child D, the result is B, C, D.
        /// </summary>
        public List<SvgElement> GetAllDescendants()
        {
            List<SvgElement> list = new List<SvgElement>();
            list.AddRange(this.Children.Where(child => child != null));
            foreach (SvgElement child in this.Children)
            {
                if (child != null)
                {
                    list.AddRange(child.GetAllDescendants());
                }
            }
            return list;
        }

        /// <summary>
        /// Writes the rect's Left, Top, Width and Height as four separate, non-recursive
        /// attributes.
        /// </summary>
        public void SetBounds(SKRect bounds)
        {
            this.SetProperty(App.StringTable.GetString39(), bounds.Left, false);
            this.SetProperty(App.StringTable.GetString199(), bounds.Top, false);
            this.SetProperty(App.StringTable.GetWidthName(), bounds.Width, false);
            this.SetProperty(App.StringTable.GetHeightName(), bounds.Height, false);
        }

        public ElementQuery CreateQuery()
        {
            return new ElementQuery(this);
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void OnLoaded()
        {
        }

        /// <summary>
        /// A scale about the source's top-left, passed to MatrixHelper.Translate with the
        /// difference of the top-left corners. With source Left 10 and width 20, and target Left 0
        /// and width 40, this gives scaleX 2 about x = 10 and dx = −10.
        /// </summary>
        public static SKMatrix ComputeFitMatrix(SKRect source, SKRect target)
        {
            float scaleX = target.Width / source.Width;
            float scaleY = target.Height / source.Height;
            float dx = target.Left - source.Left;
            float dy = target.Top - source.Top;
            return MatrixHelper.Translate(SKMatrix.CreateScale(scaleX, scaleY, source.Left, source.Top), dx, dy);
        }

        public const string GroupTag = "g";

        public const string DefsTag = "defs";

        public const string SymbolTag = "symbol";

        public const string SvgTag = "svg";

        public const string StyleTag = "style";

        public const string UseTag = "use";

        public const string LineTag = "line";

        public const string RectTag = "rect";

        public const string CircleTag = "circle";

        public const string EllipseTag = "ellipse";

        public const string PolygonTag = "polygon";

        public const string PolylineTag = "polyline";

        public const string PathTag = "path";

        public const string TextTag = "text";

        public const string LinearGradientTag = "linearGradient";

        public const string RadialGradientTag = "radialGradient";

        public const string StopTag = "stop";

        public const string PatternTag = "pattern";

        public const string ClipPathTag = "clipPath";

        public const string TspanTag = "tspan";

        public const string FrameTag = "frame";

        public const string ImageTag = "image";

        public string Id;

        public string TagName;

        /// <summary>
        /// Registry shared by every element of one tree; InsertChild and the constructor pass the
        /// same instance down.
        /// </summary>
        public ElementRegistry Document;

        /// <summary>
        /// Path this element contributes to its own CombinedPath and its descendants'; null
        /// contributes nothing.
        /// </summary>
        public SKPath OwnPath;

        /// <summary>
        /// Clip accumulated from this element and its ancestors. It is rebuilt by ComputeTransform
        /// and ComputeProperties and intersected in BuildClipPath.
        /// </summary>
        protected SKPath CombinedPath;

        public ElementStyle Properties;

        /// <summary>
        /// Null until computed. Holds the own style merged with the parent's computed style, or the
        /// own style itself for roots, defs and clip paths.
        /// </summary>
        public ElementStyle ComputedProperties;

        public SvgElement Parent;

        /// <summary>
        /// 0 for the root, otherwise the parent's depth + 1.
        /// </summary>
        protected int Depth;

        /// <summary>
        /// Can hold null entries for tags that CreateElement doesn't map.
        /// </summary>
        public List<SvgElement> Children = new List<SvgElement>();

        protected bool IsResource;

        /// <summary>
        /// When false, Render returns before clipping or drawing, and both fill and stroke checks
        /// fail.
        /// </summary>
        protected bool IsRenderable = true;

        /// <summary>
        /// Read and written only through GetVisible and SetVisible; Render checks IsRenderable and
        /// the display value instead.
        /// </summary>
        private bool visible = true;
    }
}
