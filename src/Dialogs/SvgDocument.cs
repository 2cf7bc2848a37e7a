/*
 * Parses SVG text into an element tree and draws it with SkiaSharp, scaled and placed inside a
 * target area according to an SVGContentAlignment. SvgDocument holds the root element, one
 * antialiased paint and an ElementRegistry that maps ids to elements. Each canvas render
 * temporarily appends viewbox and scale matrices to the registry's root element, draws the tree
 * and then any extra and overlay elements, and finally restores the saved transform and refreshes
 * the tree. Hit testing and point conversion rebuild the same alignment matrix, so canvas
 * coordinates map back onto the tree. The static helpers render plain lists of elements fitted to
 * their combined outline bounds.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Welnora.SVGraphics;

namespace Dialogs
{
    #region SVGRAPHICX

    internal class SvgDocument
    {
        /// <summary>
        /// Extra elements drawn after the tree on every instance render, with the same scale
        /// matrix; the render methods skip a null list.
        /// </summary>
        private List<SvgElement> overlays = new List<SvgElement>();
        public bool IsRendering() { return rendering; }
        /// <summary>
        /// Keeps this flag and the registry's copy in step, so code that only holds the registry
        /// can tell whether a render is in progress.
        /// </summary>
        public void SetRendering(bool x)
        {
            this.rendering = x;
            registry.SetRenderingActive(x);
        }
        public bool IsCached() { return this.cached; }
        public void SetCached(bool x) { this.cached = x; }
        public void SetOverlays(List<SvgElement> x) { this.overlays = x; }
        public List<SvgElement> GetOverlays() { return this.overlays; }
        /// <summary>
        /// The text goes through three regular-expression substitutions, with patterns and
        /// replacements read from the application string table, before it is parsed.
        /// XDocument.Parse throws if the text is not well-formed XML. The registry is created
        /// before the element tree because CreateElement receives it.
        /// </summary>
        public SvgDocument(string x)
        {
            var r1 = new Regex(App.StringTable.GetPattern1(), RegexOptions.IgnoreCase);
            x = r1.Replace(x, App.StringTable.GetString49());
            x = Regex.Replace(x, App.StringTable.GetPattern2(), App.StringTable.GetString3());
            x = Regex.Replace(x, App.StringTable.GetPattern3(), App.StringTable.GetReplacement3());
            var xml = XDocument.Parse(x).Root;
            this.registry = new ElementRegistry();
            this.root = SvgElement.CreateElement(this.registry, xml, null, 0);

            this.paint = new SKPaint();
            this.paint.IsAntialias = true;
        }


        /// <summary>
        /// Returns the registry's root element, which is the one whose transform the render and
        /// alignment methods change; the private root field holds the element returned by
        /// CreateElement.
        /// </summary>
        public SvgElement GetRootElement() { return registry.RootElement; }


        /// <summary>
        /// Uses the registry dictionary's indexer, so an unknown id throws KeyNotFoundException
        /// rather than returning null.
        /// </summary>
        public SvgElement GetElementById(string x) { return this.registry.GetElement(x); }



        public SKRect GetContentBounds()
        {
            return this.root.GetBounds();
        }
        /// <summary>
        /// The content size is the root element's own width and height. The alignment code in this
        /// class divides by these values, so a zero size gives infinite or NaN scales.
        /// </summary>
        public float GetContentWidth() { return this.root.Properties.Width; }
        public float GetContentHeight() { return this.root.Properties.Height; }





        #region 隶属于根Canvas(x,y,viewalign)



        /// <summary>
        /// Fits the content size into an x by y area. A zero or negative area dimension falls back
        /// to the content size in ComputeAlignedRect.
        /// </summary>
        public SKRect GetAlignedRect(float x, float y, SVGContentAlignment z)
        {
            var xw = this.root.Properties.Width;
            var yw = this.root.Properties.Height;
            var t = SvgHelpers.ComputeAlignedRect(xw, yw, x, y, z);
            return t;
        }


        /// <summary>
        /// Replaces the root element's transform rather than appending to it.
        /// </summary>
        public void ApplyAlignment(float x, float y, SVGContentAlignment z)
        {
            this.registry.RootElement.Properties.Transform = this.GetAlignmentMatrix(x, y, z);

        }
        /// <summary>
        /// With a 0 by 0 area, ComputeAlignedRect uses the content size as the area. The aligned
        /// rectangle then starts at the origin with the content's own size, so the scale is 1.
        /// </summary>
        public void ResetAlignment()
        {
            this.ApplyAlignment(0, 0, SVGContentAlignment.TopLeft);
        }
        /// <summary>
        /// Uses one uniform scale taken from the width ratio, then passes the rectangle's left and
        /// top to MatrixHelper.Translate. Example: content 100 by 50 in a 300 by 300 area with
        /// MiddleCenter gives scale 3, a 300 by 150 rectangle and top (300-150)/2 = 75, so scale 3
        /// and offset (0, 75).
        /// </summary>
        public SKMatrix GetAlignmentMatrix(float x, float y, SVGContentAlignment z)
        {
            var t = this.GetAlignedRect(x, y, z);
            var xw = this.root.Properties.Width;
            var ss = t.Width / xw;
            var m = SKMatrix.CreateScale(ss, ss);
            return MatrixHelper.Translate(m, t.Left, t.Top);
        }

        #endregion

        #region MMM(int,int,viewalign)
        public SKBitmap RenderToBitmap(int x, int y)
        {
            return this.RenderToBitmapAligned(x, y, SVGContentAlignment.TopLeft);
        }
        public SKBitmap RenderToBitmapAligned(int x, int y, SVGContentAlignment z)
        {
            return this.RenderScaledBitmap(x, y, z, null, SKMatrix.CreateIdentity());
        }
        /// <summary>
        /// The bitmap takes the aligned rectangle's size truncated to whole pixels, not x by y, so
        /// the alignment offset is not part of the image. The canvas is disposed here and the
        /// bitmap is returned without being kept.
        /// </summary>
        public SKBitmap RenderScaledBitmap(int x, int y, SVGContentAlignment z, List<SvgElement> x2, SKMatrix y2)
        {
            var c1 = this.GetAlignedRect(x, y, z);
            var u1 = c1.Width;
            var v1 = c1.Height;
            var b1 = new SKBitmap((int)u1, (int)v1);
            var cv = new SKCanvas(b1);
            this.RenderToCanvasScaled(cv, x, y, z, x2, y2);
            cv.Dispose();
            return b1;
        }



        /// <summary>
        /// Scales the content from its own size to the aligned rectangle, post-concatenates mat,
        /// and shifts by the negated root X and Y. No alignment offset is added, so the content
        /// starts at the canvas origin, which matches the bitmap made by RenderScaledBitmap.
        /// </summary>
        public void RenderToCanvasScaled(SKCanvas x,
            int ws,
            int hs,
            SVGContentAlignment z,
            List<SvgElement> ch,
            SKMatrix mat)
        {
            this.SetRendering(true);
            var cvl = this.GetAlignedRect(ws, hs, z);
            var p1l = root.Properties.Width;
            var p2l = root.Properties.Height;
            var wc = cvl.Width / p1l;
            var hc = cvl.Height / p2l;
            var vbox = root.Properties.ViewBox;
            // The transform is saved because the AppendTransform calls below change it. Restoring
            // it afterwards stops repeated renders from compounding the scale.
            var itemp = registry.RootElement.Properties.Transform;
            var m = SKMatrix.CreateScale(wc, hc);
            m = m.PostConcat(mat);
            if (root.Properties.X != 0 || root.Properties.Y != 0)
            {
                m = MatrixHelper.Translate(m, -root.Properties.X, -root.Properties.Y);
            }
            // The viewbox fit matrix is computed for the content width and height and appended
            // before m.
            if (vbox != null) registry.RootElement.Properties.AppendTransform(vbox.GetFitMatrix(p1l, p2l));
            registry.RootElement.Properties.AppendTransform(m);
            var cv = x;
            root.Render(cv, paint);
            // Extra elements and then overlays are drawn after the tree, so they end up on top.
            // Each gets m appended but not the viewbox fit matrix.
            if (ch != null)
            {
                this.DrawElements(ch, cv, m); // 在根画布绘制子组件
            }
            if (overlays != null)
            {
                this.DrawElements(overlays, cv, m);
            }
            // Putting back the saved transform and calling UpdateTree leaves the tree as it was
            // before the render.
            registry.RootElement.Properties.Transform = itemp;
            root.UpdateTree();
            this.SetRendering(false);
        }

        #endregion



        #region MMM(int,int,viewport)

     
        public SKBitmap RenderBitmap(int x, int y, SVGContentAlignment z)
        {
            return this.RenderBitmapSized(x, y, z, null, SKMatrix.CreateIdentity());
        }
        /// <summary>
        /// Unlike RenderScaledBitmap, the bitmap covers the whole x by y area and the alignment
        /// offset is drawn into it.
        /// </summary>
        public SKBitmap RenderBitmapSized(int x, int y, SVGContentAlignment z, List<SvgElement> x2, SKMatrix y2)
        {
            var b1 = new SKBitmap(x, y);
            var cv = new SKCanvas(b1);
            this.RenderToCanvas(cv, x, y, z, x2, y2);
            cv.Dispose();
            return b1;
        }
        /// <summary>
        /// Follows the same sequence as RenderToCanvasScaled, except that m also carries the
        /// aligned rectangle's left and top and the root X and Y are not subtracted. Example:
        /// content 100 by 50 in a 300 by 300 area with BottomCenter gives scale 3 and offset (0,
        /// 150).
        /// </summary>
        public void RenderToCanvas(SKCanvas x, int ws, int hs, SVGContentAlignment z, List<SvgElement> ch, SKMatrix mat)
        {
            this.SetRendering(true);
            var cvl = this.GetAlignedRect(ws, hs, z);
            var vbox = this.root.Properties.Width;
            var vboy = this.root.Properties.Height;
            var wc = cvl.Width / vbox;
            var hc = cvl.Height / vboy;
            var vboxrect = root.Properties.ViewBox;
            var itemp = registry.RootElement.Properties.Transform;
            var m = SKMatrix.CreateScale(wc, hc);
            m = MatrixHelper.Translate(m, cvl.Left, cvl.Top);
            m = m.PostConcat(mat); 
            if (vboxrect != null) registry.RootElement.Properties.AppendTransform(vboxrect.GetFitMatrix(vbox, vboy));
            registry.RootElement.Properties.AppendTransform(m);
            var cv = x;
            root.Render(cv, paint);
            if (ch != null)
            {
                this.DrawElements(ch, cv, m); // 在根画布绘制子组件
            }
            if (overlays != null)
            {
                this.DrawElements(overlays, cv, m);
            }
            registry.RootElement.Properties.Transform = itemp;
            root.UpdateTree();
            this.SetRendering(false);
        }
        #endregion

        /// <summary>
        /// Inverts the alignment matrix combined with mat, so a point in canvas pixels maps back
        /// into document coordinates. The tree is refreshed first.
        /// </summary>
        public SKPoint ToLocalPoint(SKPoint absp, float x, float y, SVGContentAlignment z, SKMatrix mat)
        {
            registry.RootElement.UpdateTree();
            var tr = this.GetAlignmentMatrix(x, y, z);
            tr = tr.PostConcat(mat);
            tr = tr.Invert();
            return tr.MapPoint(absp);
        }
        /// <summary>
        /// x and y are the canvas point, and x2 and y2 the area size. The root transform is swapped
        /// for the alignment matrix during the search and restored afterwards. When w1 is true
        /// invisible elements cannot match; when h1 is true only elements with an id can. Elements
        /// that are not renderable or not displayed are skipped together with their whole subtree.
        /// </summary>
        public SvgElement HitTest(float x, float y, float x2, float y2, SVGContentAlignment z, SKMatrix mat, bool w1, bool h1)
        {
            SvgElement re = null;
            var stack = new List<SvgElement>();
            var tr = this.GetAlignmentMatrix(x2, y2, z);
            if (!mat.IsIdentity) tr = tr.PostConcat(mat);
            var itemp = root.Properties.Transform;
            root.Properties.Transform = tr;
            root.UpdateTree();
            stack.Add(registry.RootElement);
            // Depth-first search with the list used as a stack. Children are pushed in order, so
            // the last child, which is drawn last, is examined first. A match clears the pending
            // siblings but still pushes its own children, so the result is the deepest match along
            // that branch.
            while (stack.Count > 0)
            {
                var current = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                if (current == null) continue;

                if (current.GetRenderable() && current.IsDisplayed())
                {
                    if (current.GetVisible() || !w1)
                    {
                        if (current.HasId() || !h1)
                        {
                            if (current.ContainsPoint(x, y))
                            {
                                re = current;
                                stack.Clear();
                            }
                        }
                    }
                    stack.AddRange(current.Children);
                }
            }
            root.Properties.Transform = itemp;
            root.UpdateTree();

            return re;
        }

        /// <summary>
        /// Combines the outline paths of the renderable elements only; an empty list gives an empty
        /// path.
        /// </summary>
        public static SKPath BuildPath(List<SvgElement> x)
        {
            SKPath p = new SKPath();
            foreach (var item in x)
            {
                if (item.GetRenderable())
                    p.AddPath(item.GetOutlinePath());
            }

            return p;
        }
        /// <summary>
        /// Tight bounds of the combined outline, which the static render methods use as the content
        /// box.
        /// </summary>
        public static SKRect GetTightBounds(List<SvgElement> x)
        {
            var s = SvgDocument.BuildPath(x);
            var q = new SKRect();
            s.GetTightBounds(out q);
            return q;
        }
        /// <summary>
        /// The bitmap takes the aligned rectangle's size truncated to int. SKBlendMode.Src writes
        /// backcolor with its alpha instead of blending it over the existing pixels.
        /// </summary>
        public static SKBitmap RenderElementsToBitmap(List<SvgElement> x, int ws, int hs, SVGContentAlignment viewalign, SKMatrix z, SKColor backcolor)
        {
            var n1 = SvgDocument.GetTightBounds(x);
            var wc = SvgHelpers.ComputeAlignedRect(n1.Width, n1.Height, ws, hs, viewalign);
            float wysc = wc.Width;
            float hysc = wc.Height;
            var b1 = new SKBitmap((int)wysc, (int)hysc);
            var cv = new SKCanvas(b1);
            cv.DrawColor(backcolor, SKBlendMode.Src);
            SvgDocument.RenderElementsToCanvas(x, cv, ws, hs, viewalign, z);
            return b1;
        }
        /// <summary>
        /// Moves the corner of the outline bounds to the origin, scales by the aligned rectangle
        /// over the bounds size, then applies mat. Example: bounds (10,20)-(60,70) in a 100 by 200
        /// area with TopLeft gives scale min(2,4) = 2 and a 100 by 100 rectangle, so wc = hc = 2.
        /// </summary>
        public static void RenderElementsToCanvas(List<SvgElement> x, SKCanvas y, int ws, int hs, SVGContentAlignment z, SKMatrix mat)
        {
           
            var vbox = GetTightBounds(x);
            var cvl = SvgHelpers.ComputeAlignedRect(vbox.Width, vbox.Height, ws, hs, z);
            var p1l = vbox.Width;
            var p2l = vbox.Height;
            var wc = cvl.Width / p1l;
            var hc = cvl.Height / p2l;
            var m = SKMatrix.CreateTranslation(-vbox.Left, -vbox.Top);
            m = MatrixHelper.Scale(m, wc, hc);
            if (!mat.IsIdentity) m = m.PostConcat(mat);
    
            var pa = new SKPaint();
            pa.IsAntialias = true;
            // Each element gets m appended, is refreshed and drawn, then has its saved transform
            // put back and is refreshed again, so the list is left as it was. A fresh paint is
            // used because there is no document here.
            foreach (var item in x)
            {
                var og = item.Properties.Transform;
                item.Properties.AppendTransform(m);
                item.UpdateTree();
                item.Render(y, pa);
                item.Properties.Transform = og;
                item.UpdateTree();
            }
        }

        /// <summary>
        /// Draws each element with m appended and then restores its transform. Unlike
        /// RenderElementsToCanvas it does not call UpdateTree, and it uses the document's shared
        /// paint.
        /// </summary>
        void DrawElements(List<SvgElement> y, SKCanvas cv, SKMatrix m)
        {
            foreach (var item in y)
            {
                var og = item.Properties.Transform;
                item.Properties.AppendTransform(m);
                item.Render(cv, paint);
                item.Properties.Transform = og;
            }
        }

        /// <summary>
        /// Sets the root element's transform to identity, which drops any alignment set by
        /// ApplyAlignment.
        /// </summary>
        public void ResetMatrix()
        {
            registry.RootElement.Properties.Transform = SKMatrix.CreateIdentity(); // 初始化矩阵
        }

        private SvgElement root;  // 根节点
        public ElementRegistry registry;
        private SKPaint paint;              // 画笔
        /// <summary>
        /// Set to true at the start of the two instance canvas render methods and back to false at
        /// their end.
        /// </summary>
        private bool rendering;
        private bool cached;
    }
    #endregion

    /// <summary>
    /// Maps ids to elements in the tree, and holds the root and hovered elements plus a copy of the
    /// document's rendering flag.
    /// </summary>
    internal class ElementRegistry
    {
        private Dictionary<string, SvgElement> elements;

        public SvgElement HoveredElement;
        public SvgElement RootElement;
        public Dictionary<string, SvgElement> GetElementsById() { return this.elements; }
        private bool renderingActive;
        public bool IsRenderingActive() { return this.renderingActive; }
        public void SetRenderingActive(bool x) { this.renderingActive = x; }

        public ElementRegistry() { this.elements = new Dictionary<string, SvgElement>(); }
        /// <summary>
        /// Dictionary.Add throws on a duplicate id and on a null id.
        /// </summary>
        public void AddElement(string x, SvgElement y) { this.elements.Add(x, y); }
        /// <summary>
        /// Throws KeyNotFoundException for an unknown id.
        /// </summary>
        public SvgElement GetElement(string x) { return this.elements[x]; }

        /// <summary>
        /// Ids that are not registered are ignored.
        /// </summary>
        public void RemoveElement(string x)
        {
            if (this.elements.ContainsKey(x))
            {
                this.elements.Remove(x);
            }
        }
    }
}
