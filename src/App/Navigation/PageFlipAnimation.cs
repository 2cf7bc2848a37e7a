/*
 * Plays an SVG splash animation and delivers each rendered frame as a Bitmap to the callback given
 * to the constructor. LoadSvg must run first. It loads the SVG from a data file, places the logo
 * bitmap and rotates the two page leaves away from their drawn position around an anchor point. It
 * also hides the logo and replaces four text placeholders with path elements whose command lists
 * are saved in mStringItems. Play then runs a storyboard that rotates the leaves back and reveals
 * each text path command by command. Driven by the right leaf's progress, it also fades the logo
 * in and reshapes a clip polygon, and every storyboard tick re-renders and delivers a frame.
 */
using Dialogs;
using AiChat;
using Welnora;
using Welnora.SVGraphics;
using App.Charts.Bars;
using Newtonsoft.Json;
using SkiaSharp;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;

namespace App.Navigation
{
    partial class PageFlipAnimation
    {
        const string Left_Page = "Left_Page";
        const string Right_Page = "Right_Page";
        const string Anchor_Point = "Anchor_Point";
        const string Logo = "Logo";
        const string clip_elem = "clip_elem";
        const string textbox_1 = "textbox_1";
        const string textbox_2 = "textbox_2";
        const string textbox_3 = "textbox_3";
        const string textbox_4 = "textbox_4";
        const string splashfile = "splash.svg";
        const string twofile = "two.svg";
        const string threefile = "three.svg";
        const string zerofile = "zero.svg";


        /// <summary>
        /// LoadSvg turns the left leaf by +scale_Amount and the right by -scale_Amount, and Play
        /// rotates them by the opposite amounts.
        /// </summary>
        int scale_Amount = 75;

        /// <summary>
        /// Duration of each leaf rotation in Play; fade_Time is the duration of each text reveal,
        /// both in the storyboard's time units.
        /// </summary>
        int scale_Time = 2000;
        int fade_Time = 2000;
        

        /// <summary>
        /// Only its width and height are used, as the render size of every frame.
        /// </summary>
        Rectangle panimatefaram;
        SKRect mIconRect;
        /// <summary>
        /// Left leaf width measured after the LoadSvg rotation; runradson uses it as the length of
        /// the clip polygon's slanted sides.
        /// </summary>
        float mDXProportionate;
        /// <summary>
        /// Centre of the anchor element, which is the pivot of both leaf rotations and the first
        /// vertex of the clip polygon.
        /// </summary>
        SKPoint mDefaultPoint;
        SvgDocument mSvg;
        SvgElement mLeftLeaf;
        SvgElement mRightLeaf;
        int mLayerWidth;
        int mLayerHeight;
        SvgStoryboard mStoryboard;
        System.Drawing.Bitmap logobmp;

        Action<Bitmap> runact;
        /// <summary>
        /// Only stores its arguments; nothing is loaded or rendered until LoadSvg.
        /// </summary>
        public PageFlipAnimation(Rectangle size,Bitmap bitmap, Action<Bitmap> act ) {
            this.panimatefaram = size;
            this.logobmp = bitmap;
            this.runact = act;
        }
        public void LoadSvg()
        {
            //Init data
            string splashpath = AppState.ReadDataFile(StringTable.GetSplashSvgName());
            mSvg =  new SvgDocument(splashpath);
            mSvg.GetRootElement();
            // Refreshes the tree so the element lookups and bounds below reflect the loaded
            // document.
            mSvg.GetRootElement().UpdateTree();
            mLogoImage = (SvgImageElement)mSvg.GetElementById(StringTable.GetLogoElementId());
            mLogoImage.SetImage(BitmapConverter.ToSKBitmap(logobmp));
            mClipShape = (PolygonElement)mSvg.GetElementById(StringTable.GetClipElementId());
            mLayerWidth = panimatefaram.Width;
            mLayerHeight = panimatefaram.Height;

            SvgElement anchor = mSvg.GetElementById(StringTable.GetAnchorElementId());
            // Read before the leaves are rotated; both leaves and the clip polygon share this same
            // point.
            mDefaultPoint = anchor.GetCenter();

            mLeftLeaf = mSvg.GetElementById(StringTable.GetLeftPageElementId());
            mRightLeaf = mSvg.GetElementById(StringTable.GetRightPageElementId());

            mLeftLeaf.Rotate(scale_Amount, mDefaultPoint, true, true);
            mRightLeaf.Rotate(-scale_Amount, mDefaultPoint, true, true);

            // Measured after rotation, so the value depends on scale_Amount.
            mDXProportionate = mLeftLeaf.GetBounds().Width;
            mIconRect = mLogoImage.GetBounds();
            // The logo starts fully transparent; runradson raises its opacity with the right
            // leaf's progress.
            mLogoImage.SetProperty(StringTable.GetOpacityKey(), 0);
            anchor.SetDisplayed(true);

            // Text paths must exist before the first frame is rendered and delivered.
            ProcTextLayer();
            ProcSplashImageLayer();
        }
        /// <summary>
        /// Renders one frame and discards it. Any exception yields false, so a caller can test
        /// whether the loaded document renders at all.
        /// </summary>
        public bool TryRenderFrame()
        {
            try {
                BitmapConverter.ToBitmap(mSvg.RenderBitmap(mLayerWidth, mLayerHeight, SVGContentAlignment.MiddleCenter));
                return true;
            } catch {
                return false;
            }
        }
        void ProcSplashImageLayer()
        {
            // With a null callback, the null-conditional call skips evaluating its argument, so
            // nothing is rendered.
            this.runact?.Invoke(BitmapConverter.ToBitmap(mSvg.RenderBitmap(mLayerWidth, mLayerHeight, SVGContentAlignment.MiddleCenter)));
        }
        private void ProcTextLayer()
        {
            string textLeftPath = AppState.ReadDataFile(StringTable.GetTextBox1Name());
            string textMiddlePath = AppState.ReadDataFile(StringTable.GetTextBox2Name());
            string textRightPath = AppState.ReadDataFile(StringTable.GetTextBox3Name());
            // The middle text appears twice. Index i+1 pairs the entries with placeholders 1 to 4,
            // so placeholders 1 and 3 get the middle text, 2 the left and 4 the right.
            string[] textpath = { textMiddlePath, textLeftPath, textMiddlePath, textRightPath };
            this.mStringItems = new Dictionary<SvgPathElement, List<KeyValuePair<string, float[]>>>();
            for (int i = 0, j = textpath.Length; i < j; i++)
            {
                SvgPathElement itemSVGText = textp1(textpath[i], i + 1);
                // A new list of the full commands is kept so Play can clear the path and rebuild
                // it piece by piece.
                mStringItems.Add(itemSVGText, new List<KeyValuePair<string, float[]>>(itemSVGText.GetCommands()));
            }
        }
        /// <summary>
        /// Adds the path under the root, then sets its fill from StringTable and a stroke width of
        /// 2. It refreshes the tree so the placeholder with id prefix plus i can be found and
        /// measured. The path is fitted centred into the placeholder's bounds, and then the
        /// placeholder is hidden.
        /// </summary>
        private SvgPathElement textp1(string path,int i) {
            SvgPathElement itemSVGText = (SvgPathElement)mSvg.GetRootElement().AddChild(path);
            itemSVGText.SetProperty(StringTable.GetFillKey(), StringTable.GetWhiteColorValue());
            itemSVGText.SetProperty(StringTable.GetStrokeWidthKey(), 2);
            mSvg.GetRootElement().UpdateTree();
            SvgElement textobj = mSvg.GetElementById(StringTable.GetTextBoxIdPrefix() + i.ToString());
            itemSVGText.Fit(textobj.GetBounds(), SVGContentAlignment.MiddleCenter, true);
            textobj.SetDisplayed(false);
            return itemSVGText;
        }
        public void Play(Action run){
            mStoryboard = new SvgStoryboard();
            mStoryboard.SetInterval(100);
            // Every tick re-renders and delivers a frame; the finished handler runs the caller's
            // action.
            mStoryboard.SetProgressHandler((current, total) => ProcSplashImageLayer());
            mStoryboard.SetFinishedHandler(() => run?.Invoke());

            // Only the right leaf's query, direction 1, drives the logo fade and the clip polygon.
            ElementQuery leftQuery = getleafquery(mLeftLeaf, -1);
            ElementQuery rightQuery = getleafquery(mRightLeaf, 1);
            mStoryboard.Add(leftQuery);
            mStoryboard.Add(rightQuery);
            
            foreach (SvgPathElement textitem in mStringItems.Keys)
            {
                List<KeyValuePair<string, float[]>> container = mStringItems[textitem];
                // startOffset is 0, so the early return never fires and elapsed equals current.
                int startOffset = 0;
                ElementQuery query = textitem.CreateQuery();
                query.SetProgressHandler((current, total) =>
                {
                    if (current < startOffset)
                    {
                        return;
                    }
                    int elapsed = current - startOffset;
                    int duration = total - startOffset;
                    // The number of commands shown grows with progress, at least 1 and at most
                    // all. Example: 40 commands at current 500 of total 2000 gives 500*40/2000 =
                    // 10.
                    int count = Math.Min(container.Count, Math.Max(elapsed * container.Count / duration, 1));
                    // Rebuilt from the saved list on each tick, so the path always shows a prefix
                    // of its original commands.
                    textitem.GetCommands().Clear();
                    textitem.GetCommands().AddRange(container.GetRange(0, count));
                    textitem.UpdateTree();
                });
                query.SetFinishedHandler(() =>
                {
                    // At the end, the path's text property is set to the final text from
                    // StringTable.
                    string text = StringTable.GetFinalText();
                    textitem.SetProperty(StringTable.GetTextKey(), text);
                    textitem.UpdateTree();
                });
                EasingCurve easing = EasingCurve.EaseIn();
                // The scale factors are 1 on both axes, so this query mainly paces the progress
                // and finished handlers over fade_Time.
                query.Scale(1f, 1f, startOffset, fade_Time, easing);
                mStoryboard.Add(query);
                // Cleared after the query is set up, so each text starts empty while mStringItems
                // still holds the full commands.
                textitem.GetCommands().Clear();
            }
            // When the left leaf finishes, one more query on it is added to the already running
            // storyboard.
            leftQuery.SetFinishedHandler(() =>
            {
                ElementQuery finishQuery = mLeftLeaf.CreateQuery();
                finishQuery.Scale(1f, 1f, 0, 2000, EasingCurve.EaseIn());
                mStoryboard.Add(finishQuery);
            });

            // Delivers the starting frame before the first tick.
            ProcSplashImageLayer();
            mStoryboard.Play();
        }

        /// <summary>
        /// Builds the rotation query for one leaf: direction -1 for the left leaf, 1 for the right.
        /// </summary>
        ElementQuery getleafquery(SvgElement leaf, int direction)
        {
            ElementQuery query = leaf.CreateQuery();
            query.SetProgressHandler((current, total) =>
            {
                if (direction == 1)
                {
                    runradson((float)current / (float)total);
                }
            });
            EasingCurve easing = EasingCurve.EaseInOutStrong();
            // Rotates by scale_Amount times direction, from time 0 over scale_Time, about
            // mDefaultPoint, opposite to the rotation LoadSvg applied.
            query.Rotate(scale_Amount * direction, 0, scale_Time, mDefaultPoint, easing);
            return query;
        }

        public void Pause()
        {
            // Does nothing if Play has not run.
            if (mStoryboard != null)
            {
                mStoryboard.Stop();
            }
        }
        /// <summary>
        /// Takes v, the right leaf's progress current/total from 0 to 1, and sets the logo opacity
        /// to v. It then rebuilds the five-vertex clip polygon: the anchor, a point one leaf-width
        /// out along the left leaf's bounding-box diagonal up and to the left, the point at that x
        /// on the icon's top edge, its mirror on the right, and the mirror of the diagonal point.
        /// Example: bounds of 30 by 40 and a leaf width of 50 give cos 0.6 and sin 0.8, so offsets
        /// of 30 and 40.
        /// </summary>
        private void runradson(float v)
        {
            mLogoImage.SetProperty(StringTable.GetOpacityKey(), v);
            List<float> points = new List<float>();
            points.Add(mDefaultPoint.X);
            points.Add(mDefaultPoint.Y);
            SKRect leftRect = mLeftLeaf.GetOutlineBounds();
            double angle = Math.Atan2(leftRect.Height, leftRect.Width);
            float boardCenter = (float)Math.Cos(angle) * mDXProportionate;
            float boardMiddle = (float)Math.Sin(angle) * mDXProportionate;
            points.Add(mDefaultPoint.X - boardCenter);
            points.Add(mDefaultPoint.Y - boardMiddle);
            points.Add(mDefaultPoint.X - boardCenter);
            points.Add(mIconRect.Top);
            points.Add(mDefaultPoint.X + boardCenter);
            points.Add(mIconRect.Top);
            points.Add(mDefaultPoint.X + boardCenter);
            points.Add(mDefaultPoint.Y - boardMiddle);
            

            // Copied into an array because the polygon takes a flat x,y float array, ten values
            // for five vertices.
            float[] keys = new float[points.Count];
            for (int i = 0, j = points.Count; i < j; i++)
            {
                keys[i] = points[i];
            }
            mClipShape.Properties.Points = keys;
        }
    }
}
