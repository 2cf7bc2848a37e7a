/*
 * Holds one worked-answer block made of solution lines, an answer string and an optional WinForms
 * panel. The panel can be rendered as an image tag, a data URI or an Image. GetAll returns the
 * panel markup first and the formatted text second. When AppState.IsRegistered is false, GetText
 * keeps only part of the lines and appends a notice.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Navigation;

namespace App.Controls
{
    internal class QuestionPart
    {
		public string Prefix = StringTable.GetString497();
		public bool ShowHeader = true;
		public bool ShowFooter = true;
		public List<string> Lines;
		public string Answer;
		public bool Numbered;
		public Control Panel;

		/// <summary>
		/// The panel arrives typed as Panel but is stored in the wider Control field.
		/// </summary>
		public QuestionPart(List<string> lines, string answer, bool numbered = false, Panel panel = null)
		{
			this.Lines = lines;
			this.Answer = answer;
			this.Numbered = numbered;
			this.Panel = panel;
		}

		public bool HasPanel()
		{
			return this.Panel != null;
		}

		public bool HasLines()
		{
			return this.Lines.Count > 0;
		}

		public bool HasContent()
		{
			// Lines are not consulted here, and a null Answer makes Trim throw.
			return this.Answer.Trim().Length > 0 || this.HasPanel();
		}

		public string GetText()
		{
			if (this.Lines.Count == 0) return StringTable.GetString3();
			List<string> choices = this.Lines;
			if (!AppState.IsRegistered)
			{
				// Unregistered users see only the first third: 7 lines keep 2 (7/3), and 1 or 2
				// lines keep none, leaving only the notice. GetRange and the new list are separate
				// lists, so adding the notice leaves Lines untouched.
				int cutIndex = this.Lines.Count / 3;
				if (cutIndex == 0)
				{
					choices = new List<string>();
				}
				else
				{
					choices = this.Lines.GetRange(0, cutIndex);
				}
                string warn = MarkupBuilder.ReplaceWithValue(StringTable.GetString498(), MarkupBuilder.SubscriptMarkup);
				warn = MarkupBuilder.ReplaceWithValue(warn, MarkupBuilder.ListCloseMarkup);
				warn = MarkupBuilder.ReplaceWithValue(warn, MarkupBuilder.CellCloseMarkup);
				choices.Add(warn);
			}
			return TextFormatter2.FormatBlock(choices, this.Answer, this.Prefix, this.ShowHeader, this.Numbered, this.ShowFooter);
		}

		public string GetPanelText()
		{
			if (this.HasPanel())
			{
				return TextFormatter2.ControlToImageTag(this.Panel);
			}
			return StringTable.GetString3();
		}

		public string GetPanelSource()
		{
			if (this.HasPanel())
			{
				return TextFormatter2.ControlToDataUri(this.Panel);
			}
			return StringTable.GetString3();
		}

		public List<string> GetAll()
		{
			List<string> res = new List<string>();
			if (HasPanel())
				{
					res.Add(GetPanelText());
				}
				if (HasLines())
				{
					res.Add(GetText());
				}
			
			return res;
		}
		public Image GetImage()
		{
			if (this.HasPanel())
			{
				return ImageExtensions.CaptureControlImage(Panel);
			}
			return null;
		}
    }
}
