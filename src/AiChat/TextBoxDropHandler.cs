/*
 * TextBoxDropHandler hooks a TextBox so Ctrl+V and file drops pass images or extension-filtered
 * file paths to callbacks. Wobbler gives each drawn item a random offset, and DrawContext carries
 * shared drawing settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace AiChat
{
	class TextBoxDropHandler
	{
		public List<string> allowedExtensions = new List<string>();

		public Action<string> FileAccepted;

		public Action<Image> ImagePasted;

		public bool ProcessAllFiles;

		private TextBox textBox;

		public TextBoxDropHandler(TextBox x)
		{
			textBox = x;
			x.KeyUp += new KeyEventHandler(OnKeyUp);
			x.AllowDrop = true;
			x.DragEnter += new DragEventHandler(OnDragEnter);
			x.DragDrop += new DragEventHandler(OnDragDrop);
		}

		private void OnKeyUp(object x, KeyEventArgs y)
		{
			if (!y.Control)
			{
				return;
			}
			Keys keyCode = y.KeyCode;
			Keys keys = Keys.V;
			if (keyCode.Equals(keys))
			{
				y.Handled = HandlePaste();
			}
		}

		/// <summary>
		/// An image is taken only when ImagePasted is subscribed. A file list returns true even if
		/// no file passes the filter; with ProcessAllFiles false, the first accepted file ends the
		/// loop.
		/// </summary>
		private bool HandlePaste()
		{
			if (ImagePasted != null && Clipboard.ContainsImage())
			{
				Image image = Clipboard.GetImage();
				ImagePasted?.Invoke(image);
				return true;
			}
			if (Clipboard.ContainsFileDropList())
			{
				StringCollection fileDropList = Clipboard.GetFileDropList();
				foreach (string item in fileDropList)
				{
					if (IsAllowedFile(item))
					{
						FileAccepted?.Invoke(item);
						if (!ProcessAllFiles)
						{
							break;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts any drop with at least one path, whatever its extension; filtering happens on
		/// drop.
		/// </summary>
		private void OnDragEnter(object x, DragEventArgs y)
		{
			if (y.Data.GetDataPresent(DataFormats.FileDrop))
			{
				if (((string[])y.Data.GetData(DataFormats.FileDrop)).Length != 0)
				{
					y.Effect = DragDropEffects.Copy;
				}
				else
				{
					y.Effect = DragDropEffects.None;
				}
			}
			else
			{
				y.Effect = DragDropEffects.None;
			}
		}

		private void OnDragDrop(object x, DragEventArgs y)
		{
			string[] array = (string[])y.Data.GetData(DataFormats.FileDrop);
			string[] array2 = array;
			foreach (string x2 in array2)
			{
				if (IsAllowedFile(x2))
				{
					FileAccepted?.Invoke(x2);
					if (!ProcessAllFiles)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Path.GetExtension keeps the leading dot and the result is lowercased, so entries must
		/// look like ".png".
		/// </summary>
		public bool IsAllowedFile(string x)
		{
			string item = System.IO.Path.GetExtension(x).ToLower();
			return allowedExtensions.Contains(item);
		}
	}

	abstract class Wobbler
	{
		public static float MaxWobble = 7f;

		private static Random random = new Random();

		private float wobble;

		public abstract void Draw(int index, Graphics graphics, DrawContext context);

		public float Wobble
		{
			get
			{
				return wobble;
			}
			set
			{
				wobble = value;
			}
		}

		/// <summary>
		/// Picks a wobble in [-MaxWobble, MaxWobble) from a shared Random: with MaxWobble 7 and
		/// NextDouble 0.25 it is 0.25 × 14 − 7 = −3.5. Abs makes a negative MaxWobble give the same
		/// range.
		/// </summary>
		public Wobbler()
		{
			float num = Math.Abs(MaxWobble);
			Wobble = (float)random.NextDouble() * num * 2f - num;
		}
	}

	class DrawContext
	{
		private int size = 8;

		public int Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		private Rectangle bounds;

		private Rectangle area;

		private Color outlineColor = Color.Black;

		private Font labelFont;

		public Rectangle Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}

		public Rectangle Area
		{
			get
			{
				return area;
			}
			set
			{
				area = value;
			}
		}

		public Font LabelFont
		{
			get
			{
				return labelFont;
			}
			set
			{
				labelFont = value;
			}
		}

		public Color OutlineColor
		{
			get
			{
				return outlineColor;
			}
			set
			{
				outlineColor = value;
			}
		}
	}
}
