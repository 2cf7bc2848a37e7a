/*
 * Turns a JSON model configuration and a bitmap into the inputs and outputs of a token-sequence
 * image recognizer. LoadConfig must run first, in the constructor, because it fills the vocabulary
 * maps and InputSize that the other instance methods read. PreprocessImage measures brightness
 * with ComputeImageStats, pads the image to the configured size with FitImage, and converts it
 * with ToGrayscaleTensor into a [height][width][1] array scaled to 0..1. After inference,
 * DecodeTokens and JoinTokens map predicted ids back to text, and ArgMaxRows reduces per-step
 * score rows to ids.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace AiChat
{
	class ImageProcessor
	{
		private Dictionary<string, int> tokenToId = new Dictionary<string, int>();
		private Dictionary<int, string> idToToken = new Dictionary<int, string>();
		private List<int> inputSize = new List<int>();
		private string languageCode = App.StringTable.DefaultLanguageCode();
		private string scriptCode = App.StringTable.DefaultScriptCode();
		private string charsetCode = App.StringTable.GetString3();
		/// <summary>
		/// Pad, start and end ids are never read from the configuration, so they keep the values 0,
		/// 1 and 2 set here.
		/// </summary>
		private int padTokenId = 0;
		private int startTokenId = 1;
		private int endTokenId = 2;
		/// <summary>
		/// Default step and length limits that LoadConfig replaces with the configured values.
		/// </summary>
		private int maxDecodeSteps = 60;
		private int maxSequenceLength = 128;

		public ImageProcessor(string json)
		{
			this.LoadConfig(json);
		}

		public void LoadConfig(string json)
		{
			// Any required key missing from the JSON throws KeyNotFoundException from the
			// dictionary indexer, so a partial config fails here rather than leaving old values.
			Dictionary<string, object> config = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

			this.MaxDecodeSteps = Convert.ToInt32(config[App.StringTable.MaxDecodeStepsKey()]);
			this.MaxSequenceLength = Convert.ToInt32(config[App.StringTable.MaxSequenceLengthKey()]);
			// Vocabulary ids arrive as JSON numbers, so they are read as doubles and truncated to
			// int below.
			Dictionary<string, double> vocabulary = JsonConvert.DeserializeObject<Dictionary<string, double>>(config[App.StringTable.VocabularyKey()].ToString());
			this.TokenToId = vocabulary.ToDictionary(pair => pair.Key, pair => (int)pair.Value); // Initialize tokenToId
			// The reverse map needs unique ids; two tokens with the same id make ToDictionary
			// throw ArgumentException.
			this.IdToToken = vocabulary.ToDictionary(pair => (int)pair.Value, pair => pair.Key); // Initialize idToToken
			// InputSize is read as [height, width]: PreprocessImage takes index 0 as the height
			// and index 1 as the width.
			this.InputSize = JsonConvert.DeserializeObject<List<double>>(config[App.StringTable.InputSizeKey()].ToString()).Select(value => (int)value).ToList(); // Initialize inputSize
		}

		public string JoinTokens(int[] tokenIds, string separator)
		{
			return string.Join(separator, this.DecodeTokens(tokenIds));
		}

		/// <summary>
		/// Drops start and pad ids and stops at the first end id, so [1, 5, 7, 2, 9] yields only
		/// the tokens for 5 and 7; an id missing from IdToToken throws KeyNotFoundException.
		/// </summary>
		public List<string> DecodeTokens(int[] tokenIds)
		{
			List<string> tokens = new List<string>();
			HashSet<int> specialTokens = new HashSet<int> { startTokenId, endTokenId, padTokenId };
			foreach (int tokenId in tokenIds)
			{
				if (tokenId == endTokenId)
				{
					break;
				}
				else if (!specialTokens.Contains(tokenId))
				{
					tokens.Add(this.IdToToken[tokenId]);
				}
			}
			return tokens;
		}
		/// <summary>
		/// Takes each row's highest score, using the first index on ties, and stops at the first
		/// row whose winner is the end id, which is left out of the result; an empty row makes Max
		/// throw.
		/// </summary>
		public int[] ArgMaxRows(float[][] rows)
		{
			List<int> indices = new List<int>();
			foreach (var row in rows)
			{
				float maxValue = row.Max();
				int index = Array.IndexOf(row, maxValue);
				if (index == endTokenId)
				{
					break;
				}
				else
				{
					indices.Add(index);
				}
			}
			return indices.ToArray();
		}
		public float[][][] PreprocessImage(Bitmap image)
		{
			int width = image.Width;
			int height = image.Height;
			int targetWidth = InputSize[1];
			int targetHeight = InputSize[0];

			// A normalized mean above 0.4 marks a light image, which gets a white fill and is
			// inverted, so the background ends near 0 and darker strokes near 1.
			bool isBright = ComputeImageStats(image)[App.StringTable.NormalizedBrightnessKey()] > 0.4;
			// An image already at the target size skips FitImage and is only converted.
			if (width == targetWidth && height == targetHeight)
				return ToGrayscaleTensor(image, isBright);
			image = FitImage(image, targetWidth, targetHeight, isBright ? Color.White : Color.Black);
			return ToGrayscaleTensor(image, isBright);
		}
		/// <summary>
		/// Only shrinks, never enlarges, and keeps the aspect ratio, drawing at the top-left corner
		/// with the rest filled by the background color. Example: a 256x32 source into 128x32 gives
		/// scale min(0.5, 1) = 0.5, so a 128x16 image is drawn and the bottom 16 rows stay
		/// background; a 64x16 source is drawn at its own size.
		/// </summary>
		public static Bitmap FitImage(Bitmap image, int width, int height, Color background)
		{
			int sourceWidth = image.Width;
			int sourceHeight = image.Height;
			float scaleX = (float)width / sourceWidth;
			float scaleY = (float)height / sourceHeight;
			float scale = Math.Min(scaleX, scaleY);
			int drawWidth = sourceWidth;
			int drawHeight = sourceHeight;
			if (scale < 1)
			{
				drawWidth = (int)(sourceWidth * scale);
				drawHeight = (int)(sourceHeight * scale);
				image = new Bitmap(image, new Size(drawWidth, drawHeight));
			}
			Bitmap result = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(result))
			{
				graphics.Clear(background);
				int left = 0;
				int top = 0;
				graphics.DrawImage(image, left, top, drawWidth, drawHeight);
			}
			return result;
		}
		/// <summary>
		/// Scales up or down to fit by the smaller ratio, capped at maxScale, and centers on white.
		/// Example: a 50x50 source into 100x50 gives scale min(2, 1) = 1, a 50x50 image drawn at
		/// left 25, top 0.
		/// </summary>
		public static Bitmap ResizeAndCenter(Bitmap image, int width, int height, float maxScale = 100f)
		{
			int sourceWidth = image.Width;
			int sourceHeight = image.Height;
			float scaleX = (float)width / sourceWidth;
			float scaleY = (float)height / sourceHeight;
			float scale = Math.Min(Math.Min(scaleX, scaleY), maxScale);
			int drawWidth = (int)(sourceWidth * scale);
			int drawHeight = (int)(sourceHeight * scale);
			Bitmap resized = new Bitmap(image, new Size(drawWidth, drawHeight));
			Bitmap result = new Bitmap(width, height);
			using (Graphics graphics = Graphics.FromImage(result))
			{
				graphics.Clear(Color.White);
				int left = (width - drawWidth) / 2;
				int top = (height - drawHeight) / 2;
				graphics.DrawImage(resized, left, top, drawWidth, drawHeight);
			}
			return result;
		}
		public static float[][][] ToGrayscaleTensor(Bitmap image, bool invert)
		{
			int width = image.Width;
			int height = image.Height;
			float[][][] tensor = new float[height][][];
			float minValue = 1f;
			float maxValue = 0f;
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			// Locking as 24bpp makes GDI+ deliver three bytes per pixel in blue, green, red order
			// whatever the source format, which the reads below rely on.
			BitmapData data = image.LockBits
			(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			int bytesPerPixel = Image.GetPixelFormatSize(PixelFormat.Format24bppRgb) / 8;
			int stride = data.Stride;
			int byteCount = Math.Abs(stride) * height;
			byte[] pixels = new byte[byteCount];
			// The pixels are copied into a managed array so the bitmap can be unlocked before the
			// loops run.
			Marshal.Copy(data.Scan0, pixels, 0, byteCount);
			image.UnlockBits(data);
			float range;
			for (int row = 0; row < height; row++)
			{
				int rowOffset = row * stride;
				tensor[row] = new float[width][];
				for (int col = 0; col < width; col++)
				{
					tensor[row][col] = new float[1];
					int offset = rowOffset + col * bytesPerPixel;
					byte blue = pixels[offset];
					byte green = pixels[offset + 1];
					byte red = pixels[offset + 2];
					// Luma weights turn each pixel into a gray level in 0..1; the first pass also
					// tracks the darkest and lightest levels for stretching.
					float gray =
						(0.299f * red + 0.587f * green + 0.114f * blue) / 255f;
					tensor[row][col][0] = gray;
					minValue = Math.Min(minValue, gray);
					maxValue = Math.Max(maxValue, gray);
				}
			}
			range = maxValue - minValue;
			for (int row = 0; row < height; row++)
			{
				for (int col = 0; col < width; col++)
				{
					float value = tensor[row][col][0];
					// Stretches the levels so the darkest pixel becomes 0 and the lightest 1; for
					// levels from 0.2 to 0.6, 0.4 becomes 0.5. A uniform image has range 0 and
					// keeps its raw levels.
					if (range != 0)
					{
						value = (value - minValue) / range;
					}
					if (invert)
					{
						value = 1 - value;
					}
					tensor[row][col][0] = value;
				}
			}
			return tensor;
		}
		/// <summary>
		/// Reads the first channel of each cell as a gray level; values outside 0..1 give
		/// components outside 0..255, which Color.FromArgb rejects with ArgumentException.
		/// </summary>
		public static Bitmap TensorToBitmap(float[][][] tensor)
		{
			int height = tensor.Length;
			int width = tensor[0].Length;
			Bitmap bitmap = new Bitmap(width, height);
			for (int row = 0; row < height; row++)
			{
				for (int col = 0; col < width; col++)
				{
					int gray = (int)(tensor[row][col][0] * 255);
					Color color = Color.FromArgb(gray, gray, gray);
					bitmap.SetPixel(col, row, color);
				}
			}
			return bitmap;
		}
		/// <summary>
		/// Limits an int to the byte range 0..255.
		/// </summary>
		private static int Clamp(int value)
		{
			if (value < 0) return 0;
			if (value > 255) return 255;
			return value;
		}
		/// <summary>
		/// Per-pixel GetPixel/SetPixel conversion with 0.3/0.59/0.11 weights, returning a new
		/// bitmap with equal red, green and blue.
		/// </summary>
		private static Bitmap ToGrayscale(Bitmap image)
		{
			Bitmap result = new Bitmap(image.Width, image.Height);
			for (int row = 0; row < image.Height; row++)
			{
				for (int col = 0; col < image.Width; col++)
				{
					Color pixel = image.GetPixel(col, row);
					int gray = (int)((pixel.R * 0.3) + (pixel.G * 0.59) + (pixel.B * 0.11));
					Color grayColor = Color.FromArgb(gray, gray, gray);
					result.SetPixel(col, row, grayColor);
				}
			}
			return result;
		}
		public Dictionary<string, int> TokenToId
		{
			get { return this.tokenToId; }
			private set { this.tokenToId = value; }
		}
		public Dictionary<int, string> IdToToken
		{
			get { return this.idToToken; }
			private set { this.idToToken = value; }
		}
		/// <summary>
		/// Configured model input size as [height, width].
		/// </summary>
		public List<int> InputSize
		{
			get { return this.inputSize; }
			private set { this.inputSize = value; }
		}
		public string LanguageCode
		{
			get { return this.languageCode; }
			private set { this.languageCode = value; }
		}
		public string ScriptCode
		{
			get { return this.scriptCode; }
			private set { this.scriptCode = value; }
		}
		public string CharsetCode
		{
			get { return this.charsetCode; }
			private set { this.charsetCode = value; }
		}
		public int PadTokenId
		{
			get { return this.padTokenId; }
			private set { this.padTokenId = value; }
		}
		public int StartTokenId
		{
			get { return this.startTokenId; }
			private set { this.startTokenId = value; }
		}
		public int EndTokenId
		{
			get { return this.endTokenId; }
			private set { this.endTokenId = value; }
		}
		public int MaxDecodeSteps
		{
			get { return this.maxDecodeSteps; }
			private set { this.maxDecodeSteps = value; }
		}
		public int MaxSequenceLength
		{
			get { return this.maxSequenceLength; }
			private set { this.maxSequenceLength = value; }
		}
		/// <summary>
		/// Returns the mean, normalized mean, minimum and maximum gray levels in 0..1, computed
		/// with the same luma weights as ToGrayscaleTensor.
		/// </summary>
		public static Dictionary<string, double> ComputeImageStats(Bitmap image)
		{
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			BitmapData data = image.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			int bytesPerPixel = Image.GetPixelFormatSize(PixelFormat.Format24bppRgb) / 8;
			int height = image.Height;
			int width = image.Width;
			int stride = data.Stride;
			int byteCount = Math.Abs(stride) * height;
			byte[] pixels = new byte[byteCount];
			Marshal.Copy(data.Scan0, pixels, 0, byteCount);
			image.UnlockBits(data);

			double minGray = 1;
			double maxGray = 0;
			double total = 0;
			for (int row = 0; row < height; row++)
			{
				int rowOffset = row * stride;
				for (int col = 0; col < width; col++)
				{
					int offset = rowOffset + col * bytesPerPixel;
					byte blue = pixels[offset];
					byte green = pixels[offset + 1];
					byte red = pixels[offset + 2];
					double g = (0.299 * red + 0.587 * green + 0.114 * blue) / 255.0;
					minGray = Math.Min(minGray, g);
					maxGray = Math.Max(maxGray, g);
					total += g;
				}
			}
			double mean = total / (width * height);
			double normalized = mean;
			double range = maxGray - minGray;
			// The normalized mean places the mean between the darkest and lightest pixel: min 0.1,
			// max 0.9 and mean 0.5 give 0.5. For a near-uniform image the raw mean is used,
			// avoiding division by about zero.
			if (range > 1e-5)
			{
				normalized = (mean - minGray) / range;
			}
			Dictionary<string, double> brightnessData = new Dictionary<string, double>
			{
				{ App.StringTable.MeanBrightnessKey(), mean },  // mean gray
				{ App.StringTable.NormalizedBrightnessKey(), normalized },  // normalized mean gray
				{ App.StringTable.GetString264(), minGray },  // min gray
				{ App.StringTable.MaxBrightnessKey(), maxGray },  // max gray
			};
			return brightnessData;
		}
	}
}
