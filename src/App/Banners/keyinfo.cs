/*
 * Checks strings against rules and builds Skia geometry for a tree of shape nodes. Each validator
 * can trim its input, tests it, and writes a message into dxa on every call: Strings.sez() on
 * success, or on failure a text built around dxd. The shape classes derive from ShapeNode and read
 * their geometry from the style set in env. BuildPath returns an SKPath and Draw paints, with
 * container shapes combining their children's paths. PathShape parses path data into command
 * segments that BuildPath replays, tracking the pen and control points and converting endpoint
 * arcs to center form. LinearGradientFill turns its stop children into a linear gradient shader
 * placed relative to a shape's bounds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using App.Banners;
using d;
using Localization;
using SkiaSharp;

namespace App.Banners
{
	/// <summary>
	/// Tests the input against a regular expression. IsMatch succeeds when any part of the string
	/// matches, so anchors in the pattern decide whether the whole value must fit.
	/// </summary>
	internal class PatternValidator : ValidatorBase
	{
		private string pattern;

		/// <summary>
		/// Created on the first Validate and kept for every later call.
		/// </summary>
		private Regex regex;

		public PatternValidator(string pattern, string name = "") : base(name)
		{
			this.pattern = pattern;
		}

		public override bool Validate(string value)
		{
			// Trimming happens only when dxc is true. A null value throws, here or at IsMatch.
			if (this.dxc)
			{
				value = value.Trim();
			}
			// A true dxb gives a case-sensitive match, and a false one adds IgnoreCase. Because
			// the regex is cached, dxb is read only on the first call.
			if (this.regex == null)
			{
				if (this.dxb)
				{
					this.regex = new Regex(this.pattern);
				}
				else
				{
					this.regex = new Regex(this.pattern, RegexOptions.IgnoreCase);
				}
			}
			bool flag = this.regex.IsMatch(value);
			if (flag)
			{
				this.dxa = Strings.sez();
			}
			else
			{
				// The failure message places dxd between two localized fragments.
				this.dxa = Strings.xst() + this.dxd + Strings.xsu();
			}
			return flag;
		}
	}

	/// <summary>
	/// Accepts values whose length, after optional trimming, lies between minLength and maxLength.
	/// </summary>
	internal class LengthValidator : ValidatorBase
	{
		private int minLength;

		private int maxLength;

		public LengthValidator(int minLength, int maxLength, string name = "") : base(name)
		{
			this.minLength = minLength;
			this.maxLength = maxLength;
		}

		public override bool Validate(string value)
		{
			if (this.dxc)
			{
				value = value.Trim();
			}
			// Both bounds are inclusive, so with 3 and 5, lengths 3, 4 and 5 pass. Length counts
			// UTF-16 code units.
			bool flag = value.Length >= this.minLength && value.Length <= this.maxLength;
			bool result;
			if (flag)
			{
				this.dxa = Strings.sez();
				result = flag;
			}
			else
			{
				// An exact-length rule gets its own message. With 4 and 4, xsv gets dxd, 4 and
				// Strings.shq(); with 1 and 1 the third argument is Strings.sez() instead; with 2
				// and 8, xsw gets dxd, 2 and 8.
				if (this.minLength == this.maxLength)
				{
					string str = (this.maxLength > 1) ? Strings.shq() : Strings.sez();
					this.dxa = string.Format(Strings.xsv(), this.dxd, this.maxLength, str);
				}
				else
				{
					this.dxa = string.Format(Strings.xsw(), this.dxd, this.minLength, this.maxLength);
				}
				result = flag;
			}
			return result;
		}
	}

	/// <summary>
	/// Accepts a number in an inclusive range. Text that double.TryParse rejects fails with a
	/// separate message.
	/// </summary>
	internal class RangeValidator : ValidatorBase
	{
		private double minimum;

		private double maximum;

		public RangeValidator(double minimum, double maximum, string name = "") : base(name)
		{
			this.minimum = minimum;
			this.maximum = maximum;
		}

		public override bool Validate(string value)
		{
			if (this.dxc)
			{
				value = value.Trim();
			}
			bool flag = false;
			double num;
			// TryParse without a provider uses the current culture, so the decimal separator
			// depends on it. With minimum 0 and maximum 100 under a culture that uses a dot, "100"
			// passes, "100.5" fails with xsx, and "abc" fails with dxd plus xsy.
			if (double.TryParse(value, out num))
			{
				flag = (num >= this.minimum && num <= this.maximum);
				if (flag)
				{
					this.dxa = Strings.sez();
				}
				else
				{
					this.dxa = string.Format(Strings.xsx(), this.dxd, this.minimum, this.maximum);
				}
			}
			else
			{
				this.dxa = this.dxd + Strings.xsy();
			}
			return flag;
		}
	}

	/// <summary>
	/// Works like RangeValidator with only an inclusive lower bound. Unparseable text gets the same
	/// xsy message.
	/// </summary>
	internal class MinValidator : ValidatorBase
	{
		private double minimum;

		public MinValidator(double minimum, string name = "") : base(name)
		{
			this.minimum = minimum;
		}

		public override bool Validate(string value)
		{
			if (this.dxc)
			{
				value = value.Trim();
			}
			bool flag = false;
			double num;
			if (double.TryParse(value, out num))
			{
				// With minimum 5, "5" passes and "4.9" fails with xsz.
				flag = (num >= this.minimum);
				if (flag)
				{
					this.dxa = Strings.sez();
				}
				else
				{
					this.dxa = string.Format(Strings.xsz(), this.dxd, this.minimum);
				}
			}
			else
			{
				this.dxa = this.dxd + Strings.xsy();
			}
			return flag;
		}
	}

	/// <summary>
	/// The upper-bound counterpart of MinValidator. The bound is inclusive.
	/// </summary>
	internal class MaxValidator : ValidatorBase
	{
		private double maximum;

		public MaxValidator(double maximum, string name = "") : base(name)
		{
			this.maximum = maximum;
		}

		public override bool Validate(string value)
		{
			if (this.dxc)
			{
				value = value.Trim();
			}
			bool flag = false;
			double num;
			if (double.TryParse(value, out num))
			{
				flag = (num <= this.maximum);
				if (flag)
				{
					this.dxa = Strings.sez();
				}
				else
				{
					this.dxa = string.Format(Strings.xta(), this.dxd, this.maximum);
				}
			}
			else
			{
				this.dxa = this.dxd + Strings.xsy();
			}
			return flag;
		}
	}

	/// <summary>
	/// Checks that a value is in a fixed list, or, with exclude set, that it is not.
	/// </summary>
	internal class ListValidator : ValidatorBase
	{
		private string[] values;

		private bool exclude;

		public ListValidator(string[] values, string name = "", bool exclude = false) : base(name)
		{
			this.values = values;
			this.exclude = exclude;
		}

		public override bool Validate(string value)
		{
			if (this.dxc)
			{
				value = value.Trim();
			}
			bool result;
			// A null or empty list accepts every value, in exclude mode too.
			if (this.values == null || this.values.Length == 0)
			{
				this.dxa = Strings.sez();
				result = true;
			}
			else
			{
				bool flag = false;
				// A true dxb compares with the default ordinal equality, so case matters. A false
				// dxb uses OrdinalIgnoreCase.
				if (this.dxb)
				{
					flag = this.values.Contains(value);
				}
				else
				{
					flag = this.values.Contains(value, StringComparer.OrdinalIgnoreCase);
				}
				// Exclude inverts the result. With values "a" and "b" and exclude set, "a" fails
				// with xtb and "c" passes. Without exclude, "c" fails with xtc.
				if (this.exclude)
				{
					flag = !flag;
				}
				if (flag)
				{
					this.dxa = Strings.sez();
				}
				else if (this.exclude)
				{
					this.dxa = this.dxd + Strings.xtb();
				}
				else
				{
					this.dxa = this.dxd + Strings.xtc();
				}
				result = flag;
			}
			return result;
		}
	}

	internal class CircleShape : ShapeNode
	{
		public CircleShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udy();
		}

		/// <summary>
		/// A circle centered at (eix, eiy) with radius eiw.
		/// </summary>
		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			result.AddCircle(this.env.eix, this.env.eiy, this.env.eiw, SKPathDirection.Clockwise);
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			this.__n21c067dc6baf8054608a6d16(canvas, paint);
		}
	}

	/// <summary>
	/// A container whose path appends its children's paths. It draws nothing itself.
	/// </summary>
	internal class GroupShape : ShapeNode
	{
		public GroupShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udu();
			this.eoa = false;
		}

		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			// Every child contributes, with no filtering, unlike LayeredShape. Empty child paths
			// are skipped.
			foreach (ShapeNode node in this.enu)
			{
				SKPath skpath = node.eor();
				if (!skpath.IsEmpty)
				{
					result.AddPath(skpath, SKPathAddMode.Append);
				}
			}
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
		}

		public SKRegion BuildRegion()
		{
			SKRegion skregion = new SKRegion();
			SKPath path = this.eor();
			SKRect skrect;
			// The clip rectangle is the path's tight bounds cast to int, which truncates toward
			// zero, so a right edge of 10.7 becomes 10. SetPath keeps only the part of the path
			// inside that rectangle.
			path.GetTightBounds(out skrect);
			skregion.SetPath(this.eor(), new SKRegion(new SKRectI((int)skrect.Left, (int)skrect.Top, (int)skrect.Right, (int)skrect.Bottom)));
			return skregion;
		}
	}

	/// <summary>
	/// A node with empty geometry that draws nothing.
	/// </summary>
	internal class EmptyShape : ShapeNode
	{
		public EmptyShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.uds();
			this.eoa = false;
		}

		public override SKPath BuildPath()
		{
			return new SKPath();
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
		}
	}

	internal class EllipseShape : ShapeNode
	{
		public EllipseShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udz();
		}

		/// <summary>
		/// An ellipse centered at (eix, eiy) with radii eiz and eja. A center of (50, 40) with
		/// radii 20 and 10 gives the oval rectangle (30, 30, 70, 50).
		/// </summary>
		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			float left = this.env.eix - this.env.eiz;
			float top = this.env.eiy - this.env.eja;
			float width = this.env.eiz * 2f;
			float height = this.env.eja * 2f;
			SKRect oval = new SKRect(left, top, width + left, height + top);
			result.AddOval(oval, SKPathDirection.Clockwise);
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			this.__n21c067dc6baf8054608a6d16(canvas, paint);
		}

		/// <summary>
		/// Returns the same rectangle BuildPath computes, without building a path, so the two
		/// computations must stay in step.
		/// </summary>
		public SKRect GetBounds()
		{
			float left = this.env.eix - this.env.eiz;
			float top = this.env.eiy - this.env.eja;
			float width = this.env.eiz * 2f;
			float height = this.env.eja * 2f;
			return new SKRect(left, top, width + left, height + top);
		}
	}

	/// <summary>
	/// A rectangle whose drawing is handed to a callback set through SetDrawCallback.
	/// </summary>
	internal class RectShape : ShapeNode
	{
		private Action<SKCanvas, SKPaint, SKRect> drawCallback;

		public RectShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udw();
		}

		public void SetDrawCallback(Action<SKCanvas, SKPaint, SKRect> callback)
		{
			this.drawCallback = callback;
		}

		/// <summary>
		/// Left is ejb, top is ejc, width is eiu and height is eiv. ImageShape uses the same
		/// layout.
		/// </summary>
		public SKRect GetRect()
		{
			return new SKRect(this.env.ejb, this.env.ejc, this.env.eiu + this.env.ejb, this.env.eiv + this.env.ejc);
		}

		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			SKRect skrect = this.GetRect();
			result.AddRect(skrect, SKPathDirection.Clockwise);
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			// The paint is reset first, so settings left by earlier draws do not reach the
			// callback. Without a callback nothing is drawn.
			paint.Reset();
			paint.IsAntialias = true;
			if (this.drawCallback != null)
			{
				// SetMatrix replaces the canvas matrix with enw.ele() rather than concatenating
				// it. Save and Restore bring the previous matrix back afterwards.
				canvas.Save();
				canvas.SetMatrix(this.enw.ele());
				Action<SKCanvas, SKPaint, SKRect> action = this.drawCallback;
				if (action != null)
				{
					action(canvas, paint, this.GetRect());
				}
				canvas.Restore();
			}
		}
	}

	/// <summary>
	/// A container that filters its children for paths and draws them in order of env.ekn.
	/// </summary>
	internal class LayeredShape : ShapeNode
	{
		public LayeredShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udr();
		}

		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			foreach (ShapeNode node in this.enu)
			{
				// Null children, and any child for which eoj, eom, eon or eol returns true, are
				// left out of the path.
				if (node != null && !node.eoj() && !node.eom() && !node.eon() && !node.eol())
				{
					SKPath skpath = node.eor();
					if (!skpath.IsEmpty)
					{
						result.AddPath(skpath, SKPathAddMode.Append);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same filter as BuildPath, but recurses through each child's BuildFullPath
		/// instead of eor.
		/// </summary>
		public override SKPath BuildFullPath()
		{
			SKPath result = new SKPath();
			foreach (ShapeNode node in this.enu)
			{
				if (node != null && !node.eoj() && !node.eom() && !node.eon() && !node.eol())
				{
					SKPath skpath = node.BuildFullPath();
					if (!skpath.IsEmpty)
					{
						result.AddPath(skpath, SKPathAddMode.Append);
					}
				}
			}
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			// Sorting a copy leaves enu in its own order. List.Sort is not stable, so children
			// with equal ekn values can be drawn in either order. Draw applies no filter: every
			// child is passed to eor.
			List<ShapeNode> list = new List<ShapeNode>(this.enu);
			list.Sort((first, second) => first.env.ekn.CompareTo(second.env.ekn));
			foreach (ShapeNode node in list)
			{
				node.eor(canvas, paint);
			}
		}

		public override SKPath BuildClippedPath()
		{
			SKPath result = new SKPath();
			foreach (ShapeNode node in this.enu)
			{
				if (node != null && !node.eoj() && !node.eom() && !node.eon() && !node.eol())
				{
					SKPath skpath = node.BuildFullPath();
					if (!skpath.IsEmpty)
					{
						// The clip comes from eod(enw.ejo) and is fetched again for each child.
						// When it is null, the child's path is added unclipped.
						SKPath clip = this.eod(this.enw.ejo);
						if (clip != null)
						{
							skpath = skpath.Op(clip, SKPathOp.Intersect);
						}
						result.AddPath(skpath, SKPathAddMode.Append);
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Draws a bitmap decoded from base64 text in env.eko, fitted into the shape's rectangle. The
	/// decoded bitmap is cached in bitmap.
	/// </summary>
	internal class ImageShape : ShapeNode
	{
		private SKBitmap bitmap;

		public ImageShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.sig();
		}

		/// <summary>
		/// Clearing the cache makes the next GetBitmap decode the new data.
		/// </summary>
		public void SetSourceData(string data)
		{
			this.env.eko = data;
			this.bitmap = null;
		}

		public void SetBitmap(SKBitmap image)
		{
			this.bitmap = image;
		}

		public SKRect GetRect()
		{
			return new SKRect(this.env.ejb, this.env.ejc, this.env.eiu + this.env.ejb, this.env.eiv + this.env.ejc);
		}

		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			SKRect skrect = this.GetRect();
			result.AddRect(skrect, SKPathDirection.Clockwise);
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			paint.Reset();
			paint.IsAntialias = true;
			if (this.enw.ekf >= 0f)
			{
				SKRegion region = new SKRegion();
				paint.ImageFilter = SKImageFilter.CreateAlphaThreshold(region, 0f, this.enw.ekf);
			}
			SKRect skrect = this.GetRect();
			SKBitmap skbitmap = this.GetBitmap();
			// Using the smaller ratio for both axes keeps the aspect ratio and fits the bitmap
			// inside the rectangle. A 200 x 100 rectangle with a 400 x 100 bitmap gives ratios 0.5
			// and 1, so the bitmap is drawn at 200 x 50.
			float scaleX = skrect.Width / (float)skbitmap.Width;
			float scaleY = skrect.Height / (float)skbitmap.Height;
			float scale = Math.Min(scaleX, scaleY);
			SKMatrix matrix = SKMatrix.CreateScale(scale, scale);
			// The scale matrix goes through MatrixHelper.eec with the rectangle's top-left corner,
			// then enw.ele() is applied after it. The bitmap is drawn at the origin, and the
			// matrix alone places it.
			matrix = MatrixHelper.eec(matrix, skrect.Left, skrect.Top);
			matrix = matrix.PostConcat(this.enw.ele());
			canvas.Save();
			canvas.SetMatrix(matrix);
			canvas.DrawBitmap(skbitmap, new SKPoint(0f, 0f), paint);
			canvas.Restore();
		}

		/// <summary>
		/// Returns the cached bitmap, or else decodes env.eko. Any decoding exception is swallowed.
		/// A failed or null decode yields a blank bitmap the size of the rectangle, truncated to
		/// int. The blank bitmap is not cached, so each later call tries decoding again.
		/// </summary>
		public SKBitmap GetBitmap()
		{
			if (this.bitmap != null)
			{
				return this.bitmap;
			}
			try
			{
				byte[] array = Convert.FromBase64String(this.env.eko);
				this.bitmap = SKBitmap.Decode(array);
				if (this.bitmap != null)
				{
					return this.bitmap;
				}
			}
			catch (Exception)
			{
			}
			SKRect skrect = this.GetRect();
			return new SKBitmap((int)skrect.Width, (int)skrect.Height, false);
		}

		/// <summary>
		/// Drops the cached bitmap so it is decoded again on next use.
		/// </summary>
		public override void ResetCache()
		{
			this.bitmap = null;
		}
	}

	internal class LineShape : ShapeNode
	{
		public LineShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.udx();
		}

		/// <summary>
		/// A single segment from (ejf, ejg) to (ejh, eji).
		/// </summary>
		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			result.MoveTo(this.env.ejf, this.env.ejg);
			result.LineTo(this.env.ejh, this.env.eji);
			return result;
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			this.__n21c067dc6baf8054608a6d16(canvas, paint);
		}
	}
}
namespace App.Charting
{
	/// <summary>
	/// Builds a linear gradient shader from GradientStop children, and can take stops and style
	/// from another node named by env.ejs.
	/// </summary>
	internal class LinearGradientFill : FillBase
	{
		public LinearGradientFill(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.uee();
		}

		public override SKShader CreateShader(SKRect bounds, ShapeNode shape)
		{
			SKRect shapeBounds = shape.__n2c40b6fe0743c77103277e46();
			List<ShapeNode> list = new List<ShapeNode>();
			// The reference has its first character dropped before the lookup through enr.emr. The
			// referenced node's stops come first, then this node's. The merged style replaces
			// this.env, so later calls start from the merged style.
			if (!string.IsNullOrEmpty(this.env.ejs))
			{
				ShapeNode referenced = this.enr.emr(this.env.ejs.Substring(1));
				list.AddRange(referenced.enu);
				list.AddRange(this.enu);
				StyleSet style = referenced.env.ekx();
				style.ekw(this.env);
				this.env = style;
			}
			else
			{
				list = this.enu;
			}
			SKRect skrect = shapeBounds;
			// Coordinates are relative to the shape's own bounds unless ekl equals Strings.ygf();
			// in that case the bounds passed in are used.
			if (!string.IsNullOrEmpty(this.env.ekl) && this.env.ekl.Equals(Strings.ygf()))
			{
				skrect = bounds;
			}
			// Each coordinate is a percentage of the box size when env.ekw reports its flag, and
			// an offset otherwise. With left 10, width 200 and ejf 25, a percentage gives 60 and
			// an offset gives 35.
			float startX = skrect.Left + (this.env.ekw(Strings.ube()) ? (skrect.Width * this.env.ejf / 100f) : this.env.ejf);
			float startY = skrect.Top + (this.env.ekw(Strings.ubg()) ? (skrect.Height * this.env.ejg / 100f) : this.env.ejg);
			float x = skrect.Left + (this.env.ekw(Strings.ubf()) ? (skrect.Width * this.env.ejh / 100f) : this.env.ejh);
			float y = skrect.Top + (this.env.ekw(Strings.ubh()) ? (skrect.Height * this.env.eji / 100f) : this.env.eji);
			int count = list.Count;
			SKColor[] colors = new SKColor[count];
			float[] positions = new float[count];
			// Each child must be a GradientStop, or the cast throws. The first stop is forced to 0
			// and the last to 1, while inner stops use their ejt. A single stop gets position 0.
			for (int i = 0; i < count; i++)
			{
				GradientStop stop = (GradientStop)list[i];
				colors[i] = stop.eqv(shape.enw);
				positions[i] = ((i == 0) ? 0f : ((i == count - 1) ? 1f : stop.env.ejt));
			}
			// ejr is applied to the gradient coordinates first, then the shape's ejo. Identity
			// matrices are skipped.
			SKMatrix matrix = SKMatrix.CreateIdentity();
			if (!shape.enw.ejo.IsIdentity)
			{
				matrix = matrix.PostConcat(shape.enw.ejo);
			}
			if (!this.env.ejr.IsIdentity)
			{
				matrix = matrix.PreConcat(this.env.ejr);
			}
			// The tile mode comes from env.elj().
			return SKShader.CreateLinearGradient(new SKPoint(startX, startY), new SKPoint(x, y), colors, positions, this.env.elj(), matrix);
		}
	}
}
namespace App.Banners
{
	/// <summary>
	/// A path parsed from SVG-style data into command segments, each a letter with its numbers,
	/// which BuildPath replays into an SKPath.
	/// </summary>
	internal class PathShape : ShapeNode
	{
		/// <summary>
		/// Holds one entry per command repetition: the command letter and exactly its argument
		/// count of numbers, or none.
		/// </summary>
		private List<KeyValuePair<string, float[]>> segments;

		/// <summary>
		/// The pen before the last segment, or after it when the last command is not xtt.
		/// GetCurrentPoint and GetTransformedPoint read it.
		/// </summary>
		private SKPoint currentPoint;

		public PathShape(DocumentContext context, XElement element, ShapeNode parent, int index) : base(context, element, parent, index)
		{
			this.enq = Strings.sqd();
			// Parses the path data already held in env.ekp.
			this.ParseData(null);
		}

		public List<KeyValuePair<string, float[]>> GetSegments()
		{
			return this.segments;
		}

		/// <summary>
		/// New data, if given, is stored through eod with Strings.tgg() before parsing; otherwise
		/// the existing env.ekp is parsed again. The segments are rebuilt from scratch each time.
		/// </summary>
		public void ParseData(string data = null)
		{
			if (!string.IsNullOrEmpty(data))
			{
				this.eod(Strings.tgg(), data);
			}
			// Every number in the path data is reparsed and rewritten with the format ygg before
			// tokenizing, so the later regex sees numbers in one form. Path numbers use a dot
			// whatever the culture.
			this.env.ekp = Regex.Replace(this.env.ekp, Strings.xtp(), number => Convert.ToSingle(number.Value, CultureInfo.InvariantCulture).ToString(Strings.ygg(), CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);
			this.segments = new List<KeyValuePair<string, float[]>>();
			// Group 1 of each match is the command letter and group 2 its argument text. The data
			// goes through two string replacements before matching.
			Regex regex = new Regex(Strings.xtq(), RegexOptions.IgnoreCase);
			foreach (Match match in regex.Matches(this.env.ekp.Replace(Strings.sfz(), Strings.sim()).Replace(Strings.sfu(), Strings.xtr())))
			{
				string command = match.Groups[1].Value;
				string text = match.Groups[2].Value.Trim();
				// A command with no numbers becomes a segment with an empty array.
				if (text.Length == 0)
				{
					this.segments.Add(new KeyValuePair<string, float[]>(command, new float[0]));
				}
				else
				{
					List<float> list = new List<float>();
					try
					{
						// A number that fails to convert ends the parse with an exception carrying
						// Strings.xts(). The original exception is dropped, and segments keeps the
						// entries parsed so far.
						list = this.SplitNumbers(text).Select(value => Convert.ToSingle(value, CultureInfo.InvariantCulture)).ToList();
					}
					catch (Exception)
					{
						throw new Exception(Strings.xts());
					}
					this.segments.AddRange(this.ExpandSegments(command, list));
				}
			}
		}

		/// <summary>
		/// Splits argument text on commas and spaces, dropping empty pieces. Tokens that match the
		/// regex sih are cut at every dot and rebuilt into several numbers: a token with parts a, b
		/// and c yields a+sfo()+b and sfo()+c. Other tokens pass through unchanged.
		/// </summary>
		private string[] SplitNumbers(string text)
		{
			string[] array = text.Split(new char[]
			{
				',',
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			List<string> list = new List<string>();
			Regex regex = new Regex(Strings.sih());
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string token = array2[i];
				if (token.Length != 0)
				{
					if (regex.IsMatch(token))
					{
						string[] parts = token.Split(new char[]
						{
							'.'
						});
						for (int j = 1; j < parts.Length; j++)
						{
							if (j == 1)
							{
								list.Add(parts[0] + Strings.sfo() + parts[1]);
							}
							else
							{
								list.Add(Strings.sfo() + parts[j]);
							}
						}
					}
					else
					{
						list.Add(token);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gives the numbers needed per repetition of a command, ignoring case. An unknown letter
		/// gives 0.
		/// </summary>
		private int GetArgumentCount(string command)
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
		/// Cuts the flat number list into consecutive groups of the command's argument count.
		/// Numbers that do not fill a group are ignored, so L with 5 numbers gives two L segments.
		/// </summary>
		private List<KeyValuePair<string, float[]>> ExpandSegments(string command, List<float> values)
		{
			List<KeyValuePair<string, float[]>> list = new List<KeyValuePair<string, float[]>>();
			int num = this.GetArgumentCount(command);
			int count = values.Count;
			// flag is true for an uppercase command.
			bool flag = !char.IsLower(command[0]);
			// When the lowercased command equals sii() and more numbers follow its first group,
			// that group stays with the command. The rest continue as sik() if uppercase or sij()
			// if lowercase, two numbers each. Six numbers give one segment with the first two,
			// then two follow-on segments.
			if (command.ToLower().Equals(Strings.sii()))
			{
				if (count > num)
				{
					list.Add(new KeyValuePair<string, float[]>(command, values.GetRange(0, num).ToArray()));
					values = values.GetRange(num, count - num);
					command = (flag ? Strings.sik() : Strings.sij());
					count = values.Count;
					num = 2;
				}
			}
			// This is integer division, so 7 numbers at 2 per group give 3 segments.
			int num2 = count / num;
			for (int i = 0; i < num2; i++)
			{
				float[] value = values.GetRange(i * num, num).ToArray();
				list.Add(new KeyValuePair<string, float[]>(command, value));
			}
			return list;
		}

		/// <summary>
		/// Replays the segments while tracking the pen (currentX, currentY), the subpath start used
		/// by closing, and the last second control point for smooth curves. Uppercase commands use
		/// absolute coordinates and lowercase ones use offsets from the pen.
		/// </summary>
		public override SKPath BuildPath()
		{
			SKPath result = new SKPath();
			float currentX = 0f;
			float currentY = 0f;
			float startX = 0f;
			float startY = 0f;
			float endX = 0f;
			float endY = 0f;
			float control1X = 0f;
			float control1Y = 0f;
			float control2X = 0f;
			float control2Y = 0f;
			float radiusX = 0f;
			float radiusY = 0f;
			float rotation = 0f;
			float largeArc = 0f;
			float sweep = 0f;
			string lastCommand = Strings.sez();
			foreach (KeyValuePair<string, float[]> segment in this.segments)
			{
				string command = segment.Key;
				// smoothPrevious lists the commands after which S or s, or T or t, may reflect the
				// stored control point.
				string smoothPrevious = (command == "S" || command == "s") ? "CcSs" : ((command == "T" || command == "t") ? "QqTt" : null);
				// Only the segment just before counts. When it is not in the list, control2 is
				// reset here.
				if (smoothPrevious != null && (lastCommand.Length != 1 || smoothPrevious.IndexOf(lastCommand[0]) < 0))
				{
					control2X = currentX;
					control2Y = currentY;
				}
				lastCommand = command;
				float[] value = segment.Value;
				// currentPoint records the pen before this segment, on every pass.
				this.currentPoint = new SKPoint(currentX, currentY);
				switch (command)
				{
				case "M":
					startX = value[0];
					startY = value[1];
					currentX = startX;
					currentY = startY;
					result.MoveTo(value[0], value[1]);
					break;
				case "m":
					startX = value[0] + currentX;
					startY = value[1] + currentY;
					currentX = startX;
					currentY = startY;
					result.RMoveTo(value[0], value[1]);
					break;
				// Closing returns the pen to the subpath start set by the last M or m.
				case "Z":
					currentX = startX;
					currentY = startY;
					result.Close();
					break;
				case "z":
					currentX = startX;
					currentY = startY;
					result.Close();
					break;
				case "L":
					endX = value[0];
					endY = value[1];
					currentX = endX;
					currentY = endY;
					result.LineTo(value[0], value[1]);
					break;
				case "l":
					endX = value[0] + currentX;
					endY = value[1] + currentY;
					currentX = endX;
					currentY = endY;
					result.RLineTo(value[0], value[1]);
					break;
				case "H":
					endX = value[0];
					currentX = endX;
					// Horizontal and vertical lines keep the pen's other coordinate.
					result.LineTo(value[0], currentY);
					break;
				case "h":
					endX = value[0] + currentX;
					currentX = endX;
					result.RLineTo(value[0], 0f);
					break;
				case "V":
					endY = value[0];
					currentY = endY;
					result.LineTo(currentX, value[0]);
					break;
				case "v":
					endY = value[0] + currentY;
					currentY = endY;
					result.RLineTo(0f, value[0]);
					break;
				// Q also stores its control point in control2, so a following T or t reflects it.
				case "Q":
					control1X = value[0];
					control1Y = value[1];
					control2X = control1X;
					control2Y = control1Y;
					endX = value[2];
					endY = value[3];
					currentX = endX;
					currentY = endY;
					result.QuadTo(value[0], value[1], value[2], value[3]);
					break;
				case "q":
					control1X = value[0] + currentX;
					control1Y = value[1] + currentY;
					control2X = control1X;
					control2Y = control1Y;
					endX = value[2] + currentX;
					endY = value[3] + currentY;
					currentX = endX;
					currentY = endY;
					result.RQuadTo(value[0], value[1], value[2], value[3]);
					break;
				case "C":
					control1X = value[0];
					control1Y = value[1];
					control2X = value[2];
					control2Y = value[3];
					endX = value[4];
					endY = value[5];
					currentX = endX;
					currentY = endY;
					result.CubicTo(value[0], value[1], value[2], value[3], value[4], value[5]);
					break;
				case "c":
					control1X = value[0] + currentX;
					control1Y = value[1] + currentY;
					control2X = value[2] + currentX;
					control2Y = value[3] + currentY;
					endX = value[4] + currentX;
					endY = value[5] + currentY;
					currentX = endX;
					currentY = endY;
					result.RCubicTo(value[0], value[1], value[2], value[3], value[4], value[5]);
					break;
				case "S":
					// Smooth curves reflect the previous second control point about the current
					// point. Example: current (10,10) and last control (8,6) give (12,14). After a
					// command that is not a cubic curve, control2 is first set to the current
					// point, so the reflection is the current point.
					control1X = currentX * 2f - control2X;
					control1Y = currentY * 2f - control2Y;
					control2X = value[0];
					control2Y = value[1];
					endX = value[2];
					endY = value[3];
					currentX = endX;
					currentY = endY;
					result.CubicTo(control1X, control1Y, value[0], value[1], value[2], value[3]);
					break;
				case "s":
					control1X = currentX * 2f - control2X;
					control1Y = currentY * 2f - control2Y;
					control2X = value[0] + currentX;
					control2Y = value[1] + currentY;
					endX = value[2] + currentX;
					endY = value[3] + currentY;
					// The relative call needs the control offset from the pen before the pen
					// moves, so currentX and currentY are updated only after RCubicTo.
					result.RCubicTo(control1X - currentX, control1Y - currentY, value[0], value[1], value[2], value[3]);
					currentX = endX;
					currentY = endY;
					break;
				case "T":
					// For T and t, the reflected point is stored as control2 too, so a following T
					// or t reflects this quadratic's control point.
					control1X = currentX * 2f - control2X;
					control1Y = currentY * 2f - control2Y;
					control2X = control1X;
					control2Y = control1Y;
					endX = value[0];
					endY = value[1];
					currentX = endX;
					currentY = endY;
					result.QuadTo(control1X, control1Y, value[0], value[1]);
					break;
				case "t":
					control1X = currentX * 2f - control2X;
					control1Y = currentY * 2f - control2Y;
					control2X = control1X;
					control2Y = control1Y;
					endX = value[0] + currentX;
					endY = value[1] + currentY;
					// This uses the same ordering as s: the offset is taken before the pen moves.
					result.RQuadTo(control1X - currentX, control1Y - currentY, value[0], value[1]);
					currentX = endX;
					currentY = endY;
					break;
				case "A":
					radiusX = value[0];
					radiusY = value[1];
					rotation = value[2];
					largeArc = value[3];
					sweep = value[4];
					endX = value[5];
					endY = value[6];
					this.AddArc(result, currentX, currentY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
					currentX = endX;
					currentY = endY;
					break;
				case "a":
					radiusX = value[0];
					radiusY = value[1];
					rotation = value[2];
					largeArc = value[3];
					sweep = value[4];
					// Only the endpoint is made absolute. Radii, rotation and flags are used as
					// given.
					endX = value[5] + currentX;
					endY = value[6] + currentY;
					this.AddArc(result, currentX, currentY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
					currentX = endX;
					currentY = endY;
					break;
				}
			}
			// After the loop, currentPoint becomes the final pen unless the last command equals
			// xtt, ignoring case. In that case it keeps the pen from before that segment.
			if (!lastCommand.Equals(Strings.xtt(), StringComparison.OrdinalIgnoreCase))
			{
				this.currentPoint = new SKPoint(currentX, currentY);
			}
			// The fill type is set only when env.elh() is true; otherwise SKPath keeps its
			// default.
			if (this.env.elh())
			{
				result.FillType = this.env.eli();
			}
			return result;
		}

		private void AddArc(SKPath path, float startX, float startY, float endX, float endY, float radiusX, float radiusY, float rotation, float largeArc, float sweep)
		{
			float[] array = PathShape.ComputeArc(startX, startY, endX, endY, radiusX, radiusY, rotation, largeArc, sweep);
			float centerX = array[0];
			float centerY = array[1];
			float startAngle = array[2];
			float sweepAngle = array[3];
			radiusX = array[4];
			radiusY = array[5];
			// The oval rectangle uses the center and radii returned by ComputeArc. These radii can
			// be larger than the ones requested.
			SKRect rect = new SKRect(centerX - radiusX, centerY - radiusY, radiusX + centerX, radiusY + centerY);
			// ArcTo only draws axis-aligned ovals. With a rotation, the arc is built in a separate
			// path, rotated about the oval center, and added to the current contour, its first point
			// joined to the pen with a line.
			if (rotation == 0f)
			{
				// forceMoveTo false joins the arc to the pen with a straight line when they
				// differ.
				path.ArcTo(rect, startAngle, sweepAngle, false);
				return;
			}
			SKPath arc = new SKPath();
			arc.ArcTo(rect, startAngle, sweepAngle, false);
			SKMatrix matrix = SKMatrix.CreateRotationDegrees(rotation, rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f);
			arc.Transform(matrix);
			path.AddPath(arc, SKPathAddMode.Extend);
		}

		/// <summary>
		/// Converts an endpoint arc to center form. It returns center x, center y, the start angle
		/// and sweep in degrees, and the possibly enlarged radii.
		/// </summary>
		private static float[] ComputeArc(float startX, float startY, float endX, float endY, float radiusX, float radiusY, float rotation, float largeArc, float sweep)
		{
			double angle = 3.141592653589793 * rotation / 180.0;
			// x1 and y1 are half the vector from end to start, rotated by minus the rotation into
			// the ellipse's own axes.
			double x1 = (startX - endX) * 0.5f * Math.Cos(angle) + (startY - endY) * 0.5f * Math.Sin(angle);
			double y1 = -(startX - endX) * 0.5f * Math.Sin(angle) + (startY - endY) * 0.5f * Math.Cos(angle);
			// A lambda above 1 means the radii cannot reach both points, so both are scaled by
			// sqrt(lambda). Start (0,0), end (10,0), radii 2 and rotation 0 give x1 = -5, y1 = 0
			// and lambda 6.25, so the radii become 5.
			double lambda = x1 * x1 / (radiusX * radiusX) + y1 * y1 / (radiusY * radiusY);
			if (lambda > 1.0)
			{
				radiusX = (float)(Math.Sqrt(lambda) * radiusX);
				radiusY = (float)(Math.Sqrt(lambda) * radiusY);
			}
			// The 1E-07 floor keeps the square root argument positive when rounding makes it zero
			// or negative. In the example the numerator is 625 - 0 - 625 = 0, so the coefficient
			// is about 0.0003 and the center lands near (5, 0).
			double coefficient = Math.Sqrt(Math.Max(1E-07, (radiusX * radiusX * radiusY * radiusY - radiusX * radiusX * y1 * y1 - radiusY * radiusY * x1 * x1) / (radiusX * radiusX * y1 * y1 + radiusY * radiusY * x1 * x1)));
			double centerXp = coefficient * radiusX * y1 / radiusY;
			double centerYp = -coefficient * radiusY * x1 / radiusX;
			// Equal flags put the center on the other side of the chord.
			if (largeArc == sweep)
			{
				centerXp = -centerXp;
				centerYp = -centerYp;
			}
			double centerX = centerXp * Math.Cos(angle) - centerYp * Math.Sin(angle) + (startX + endX) * 0.5;
			double centerY = centerXp * Math.Sin(angle) + centerYp * Math.Cos(angle) + (startY + endY) * 0.5;
			// The start angle runs from the x axis to the start point's direction in unit-circle
			// space. The sweep runs from there to the end point's direction.
			double startAngle = PathShape.VectorAngle(new double[]
			{
				1.0,
				0.0
			}, new double[]
			{
				(x1 - centerXp) / radiusX,
				(y1 - centerYp) / radiusY
			});
			double sweepAngle = PathShape.VectorAngle(new double[]
			{
				(x1 - centerXp) / radiusX,
				(y1 - centerYp) / radiusY
			}, new double[]
			{
				(-x1 - centerXp) / radiusX,
				(-y1 - centerYp) / radiusY
			});
			// VectorAngle gives the parametric angle on the ellipse, which is what SKPath.ArcTo
			// measures, since it maps a unit circle onto its oval rectangle.
			// The sweep sign must follow the sweep flag. A flag of 0 forces a negative
			// (counter-clockwise) sweep and a flag of 1 a positive one, by adding or subtracting a
			// full turn.
			if (sweep == 0f && sweepAngle > 0.0)
			{
				sweepAngle -= 6.283185307179586;
			}
			else if (sweep == 1f && sweepAngle < 0.0)
			{
				sweepAngle += 6.283185307179586;
			}
			return new float[]
			{
				(float)centerX,
				(float)centerY,
				(float)(startAngle * 180.0 / 3.141592653589793),
				(float)(sweepAngle * 180.0 / 3.141592653589793),
				radiusX,
				radiusY
			};
		}

		/// <summary>
		/// Returns a signed angle in radians from first to second. The sign comes from the 2D cross
		/// product and the size from acos of the cosine, clamped to [-1, 1] so rounding stays
		/// inside acos's domain. (1, 0) to (0, 1) gives +pi/2.
		/// </summary>
		private static double VectorAngle(double[] first, double[] second)
		{
			double ux = first[0];
			double uy = first[1];
			double vx = second[0];
			double vy = second[1];
			double lengthU = Math.Sqrt(ux * ux + uy * uy);
			double lengthV = Math.Sqrt(vx * vx + vy * vy);
			double dot = ux * vx + uy * vy;
			return Math.Sign(ux * vy - uy * vx) * Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / (lengthU * lengthV))));
		}

		public override void Draw(SKCanvas canvas, SKPaint paint)
		{
			this.__n21c067dc6baf8054608a6d16(canvas, paint);
		}

		/// <summary>
		/// Returns the point recorded by the last BuildPath call, or (0, 0) before any call.
		/// </summary>
		public SKPoint GetCurrentPoint()
		{
			return this.currentPoint;
		}

		/// <summary>
		/// Maps currentPoint through enw.ejo. A null enw or an identity matrix returns it
		/// unchanged.
		/// </summary>
		public SKPoint GetTransformedPoint()
		{
			if (this.enw == null || this.enw.ejo.IsIdentity)
			{
				return this.currentPoint;
			}
			return this.enw.ejo.MapPoint(this.currentPoint);
		}
	}
}
