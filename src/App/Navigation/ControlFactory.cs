/*
 * Builds WinForms controls and modal dialogs with the app's theme colors and fonts, through static
 * methods that each return a new control placed and sized from their arguments. Some methods are
 * built from others: CreateCollapsibleSection combines CreateWebViewOrBrowser, CreateExpanderRow
 * and CreateAudioIcon. In an expander row, the arrow stores its content control in Tag so
 * ToggleSectionVisibility can show or hide it. One static ToolTip serves every tip set here, and
 * audio buttons keep their playing state in Tag while calling the shared AudioService. Dialog
 * helpers start from CreateModal and report the user's choice through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Editors;
using Dialogs;
using Lib;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using NiceViews;
using ZenteVia.Properties;

namespace App.Navigation;

internal class ControlFactory
{
	/// <summary>
	/// Every tooltip this class assigns goes through this one shared balloon ToolTip, so a later
	/// SetToolTip on the same control replaces its earlier text.
	/// </summary>
	public static ToolTip ToolTipHelper = new ToolTip
	{
		IsBalloon = true
	};

	/// <summary>
	/// Read from StringTable when the type is first initialized and then used as the fill of every
	/// plain Button that CreateButton makes.
	/// </summary>
	private static Color ButtonBackColor = ColorTranslator.FromHtml(StringTable.GetButtonColorHex());

	/// <summary>
	/// Public default for CreateDivider when no color is passed, so other code can draw lines in
	/// the same color.
	/// </summary>
	public static Color LabelLineColor = ColorTranslator.FromHtml(StringTable.GetLineColorHex());

	/// <summary>
	/// Outer margin of every collapsible section, with 20 px on the left and right and 5 px above.
	/// Padding is a struct, so each section gets its own copy.
	/// </summary>
	private static Padding SectionMargin = new Padding(20, 5, 20, 0);

	public const int MinimumGap = 1;

	public const int ControlHeight = 20;

	public const int DefaultGap = 1;

	/// <summary>
	/// Builds a LabeledDivider, not an editable text box: a 20 px high caption in bold dark gray
	/// whose line is drawn in the background color.
	/// </summary>
	public static LabeledDivider CreateTextBox(string text, int width, int top = 0, int left = 0)
	{
		LabeledDivider divider = new LabeledDivider
		{
			Font = FontSet.MediumBoldFont,
			ForeColor = Theme.DarkGrayShade
		};
		divider.LineColor(Theme.BackgroundColor);
		divider.Text = text;
		divider.Width = width;
		divider.Height = 20;
		divider.Left = left;
		divider.Top = top;
		return divider;
	}

	/// <summary>
	/// Builds a pill-shaped IconButton. CornerRadius is half the height, so the default height of
	/// 40 gives a radius of 20. The width is never less than the text width plus 10: with width 0
	/// and text measuring 80 px, the button is 90 px wide. With no color passed, the fill falls
	/// back to Theme.LinkColor.
	/// </summary>
	public static IconButton CreateClickableLabel(string text, int width = 0, int height = 40, int left = 0, int top = 0, Color? color = null, Image icon = null)
	{
		Color buttonColor;
		if (!color.HasValue)
		{
			buttonColor = Theme.LinkColor;
		}
		else
		{
			buttonColor = color.GetValueOrDefault();
		}
		int buttonHeight = height;
		int buttonWidth = Math.Max(width, TextRenderer.MeasureText(text, FontSet.MediumFont).Width + 10);
		IconButton button = new IconButton
		{
			Left = left,
			Top = top,
			Height = buttonHeight
		};
		button.CornerRadius = buttonHeight / 2;
		button.Width = buttonWidth;
		button.Text = text;
		button.FillColor = buttonColor;
		button.Font = FontSet.MediumFont;
		// The text color is picked to contrast with the fill, so any custom color stays readable.
		button.ForeColor = ImageExtensions.PickContrastColor(buttonColor, null, null);
		button.Cursor = Cursors.Hand;
		button.TextAlign = ContentAlignment.MiddleCenter;
		button.ImageAlign = ContentAlignment.MiddleLeft;
		button.TextPadding = 6;
		button.BorderWidth = 2;
		button.BoldText(fBoldTxt: false);
		// With an icon, the text moves to the left and turns bold, and the icon is tinted in the
		// same contrast color as the text, so icon and text match on any fill.
		if (icon != null)
		{
			button.TextAlign = ContentAlignment.MiddleLeft;
			button.BoldText(fBoldTxt: true);
			button.Image = ImageExtensions.ApplyColorOverlay(icon, button.ForeColor);
			button.TextPadding = 8;
		}
		return button;
	}

	/// <summary>
	/// Builds a flat, white-on-theme Button that is never smaller than its text. Width and height
	/// act as minimums: text measuring 50x15 gives at least 68x27, while a requested width of 100
	/// stays 100.
	/// </summary>
	public static Button CreateButton(string text, int width = 0, int height = 0, int top = 0, int left = 0)
	{
		Font font = FontSet.MediumFont;
		Button button = new Button
		{
			Text = text,
			Cursor = Cursors.Hand,
			Top = top,
			Left = left,
			FlatStyle = FlatStyle.Flat,
			BackColor = ButtonBackColor,
			ForeColor = Color.White,
			Font = font
		};
		// Measuring needs a Graphics from the control, so the font has to be set on the button
		// before this call.
		SizeF textSize = button.CreateGraphics().MeasureString(text, font);
		int minWidth = Convert.ToInt32(textSize.Width) + 18;
		int minHeight = Convert.ToInt32(textSize.Height) + 12;
		width = Math.Max(width, minWidth);
		height = Math.Max(height, minHeight);
		button.Width = width;
		button.Height = height;
		return button;
	}

	/// <summary>
	/// Builds a single-line, left-aligned Label with AutoSize off, so the size set here stays
	/// fixed. A font of null becomes the medium font through ResolveFont.
	/// </summary>
	public static Label CreateLabel(string text, int top = 0, int left = 0, int width = 0, int height = 0, Font font = null)
	{
		font = ResolveFont(font);
		Label label = new Label
		{
			Text = text,
			Top = top,
			Left = left,
			ForeColor = Theme.DefaultTextColor,
			AutoSize = false,
			Font = font,
			TextAlign = ContentAlignment.MiddleLeft
		};
		// Only a dimension left at 0 is measured from the text, and an explicit one is kept. With
		// width 0, height 30 and text measuring 60x15, the label becomes 75x30.
		if (width == 0 || height == 0)
		{
			SizeF textSize = label.CreateGraphics().MeasureString(text, font);
			width = ((width == 0) ? (Convert.ToInt32(textSize.Width) + 15) : width);
			height = ((height == 0) ? (Convert.ToInt32(textSize.Height) + 4) : height);
		}
		label.Width = width;
		label.Height = height;
		return label;
	}

	/// <summary>
	/// Resizes an existing label to fit its current text and font, using the same 15 px extra as
	/// CreateLabel. The height is not changed.
	/// </summary>
	public static void AutoSizeLabelWidth(Label label)
	{
		SizeF textSize = label.CreateGraphics().MeasureString(label.Text, label.Font);
		int width = Convert.ToInt32(textSize.Width) + 15;
		label.Width = width;
	}

	/// <summary>
	/// Shared null fallback for the optional font arguments of CreateLabel and CreateComboBox.
	/// </summary>
	private static Font ResolveFont(Font font)
	{
		if (font == null)
		{
			font = FontSet.MediumFont;
		}
		return font;
	}

	/// <summary>
	/// Builds a combo box whose DropDownList style lets the user pick only from its items, never
	/// type free text.
	/// </summary>
	public static ComboBox CreateComboBox(int width, int top = 0, int left = 0, Font font = null)
	{
		font = ResolveFont(font);
		ComboBox combo = new ComboBox
		{
			Width = width,
			Top = top,
			Left = left,
			Font = font,
			DropDownStyle = ComboBoxStyle.DropDownList,
			Margin = new Padding(0),
			Cursor = Cursors.Hand
		};
		// Mono's flow layout measures a combo box at the height it was last given, not the taller
		// one its font makes it, and wraps what follows out of the panel: it is given that height.
		combo.Height = combo.PreferredHeight;
		return combo;
	}

	/// <summary>
	/// Builds a 20 px high header panel with the caption centered between two 1 px lines. Each line
	/// gets half the width left over beside the label: at a width of 300 and a label 80 px wide,
	/// each line is 110 px, the label covers 110 to 190 and the right line starts at 190.
	/// </summary>
	public static Panel CreateSectionHeader(string text, int width, int top = 0, int left = 0)
	{
		int headerHeight = 20;
		// Created with left 20 only so it can be measured first. Left and Top are overwritten
		// below once the width of the lines is known.
		Label label = CreateLabel(text, 0, 20, 0, 0, FontSet.MediumBoldFont);
		label.TextAlign = ContentAlignment.MiddleCenter;
		label.ForeColor = Theme.DarkPanelColor;
		int lineWidth = (width - label.Width) / 2;
		// Puts the lines at about the label's vertical middle, so they meet the text at
		// mid-height.
		int lineTop = label.Height / 2 - 1;
		label.Left = lineWidth;
		label.Top = 0;
		Panel panel = new Panel
		{
			Width = width,
			Height = headerHeight,
			Top = top,
			Left = left,
			Margin = new Padding(0)
		};
		Label leftLine = new Label
		{
			Height = 1,
			BackColor = Theme.DarkPanelColor,
			Width = lineWidth,
			Left = 0,
			Top = lineTop
		};
		Label rightLine = new Label
		{
			Height = 1,
			BackColor = Theme.DarkPanelColor,
			Width = lineWidth,
			Left = label.Right,
			Top = lineTop
		};
		panel.Controls.Add(label);
		panel.Controls.Add(leftLine);
		panel.Controls.Add(rightLine);
		return panel;
	}

	/// <summary>
	/// Builds a 1 px high Label used as a horizontal line. Without a color it uses LabelLineColor.
	/// </summary>
	public static Label CreateDivider(int width, int top = 0, int left = 0, Color? color = null)
	{
		Color backColor;
		Color? lineColor = color;
		if (!lineColor.HasValue)
		{
			backColor = LabelLineColor;
		}
		else
		{
			Color? resolvedColor = lineColor;
			backColor = ((!resolvedColor.HasValue) ? default(Color) : resolvedColor.GetValueOrDefault());
		}
		return new Label
		{
			Height = 1,
			BackColor = backColor,
			Width = width,
			Left = left,
			Top = top
		};
	}

	/// <summary>
	/// Builds a picker with up-down arrows instead of a calendar drop-down, shown in StringTable's
	/// time format. Its default width of 0 means callers normally pass a width.
	/// </summary>
	public static DateTimePicker CreateDatePicker(int width = 0, int top = 0, int left = 0)
	{
		return new DateTimePicker
		{
			Width = width,
			Left = left,
			Top = top,
			Font = FontSet.MediumFont,
			Format = DateTimePickerFormat.Custom,
			CustomFormat = StringTable.GetTimeFormat(),
			ShowUpDown = true,
			Text = StringTable.GetDefaultTimeText()
		};
	}

	/// <summary>
	/// Stacks a header row above a web content viewer in a panel that grows and shrinks with its
	/// content. The viewer and the header's audio icon come back as out parameters, so the caller
	/// fills the content and wires the sound. The header's arrow gets the viewer as its target, so
	/// clicking it hides or shows only the viewer, not the header.
	/// </summary>
	public static FlowLayoutPanel CreateCollapsibleSection(string title, out ContentViewer viewer, out PictureBox audioIcon, Label extraLabel = null, bool visible = true, int top = 0)
	{
		FlowLayoutPanel section = new FlowLayoutPanel
		{
			Left = 0,
			Top = top,
			FlowDirection = FlowDirection.TopDown,
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink,
			Visible = visible,
			Margin = SectionMargin
		};
		// On every resize, a layout helper adjusts the minimum width of the last child, which is
		// the viewer added below.
		section.Resize += ControlLayoutHelpers.StretchLastChildMinimumWidth;
		viewer = CreateWebViewOrBrowser();
		// The viewer is indented 20 px so the content sits to the right of the arrow column.
		viewer.GetControl().Margin = new Padding(20, 0, 0, 0);
		viewer.GetControl().Left = 0;
		FlowLayoutPanel header = CreateExpanderRow(title, viewer.GetControl(), extraLabel);
		audioIcon = CreateAudioIcon(true, StringTable.GetListenTip());
		// Added after any extraLabel, so the audio icon is always the last item in the header row.
		header.Controls.Add(audioIcon);
		section.Controls.Add(header);
		section.Controls.Add(viewer.GetControl());
		return section;
	}

	/// <summary>
	/// Builds a row with an arrow, a bold title and, if given, an extra label. The arrow toggles
	/// the visibility of content through ToggleSectionVisibility, and the row starts in the
	/// expanded state, with a down arrow and the collapse tip.
	/// </summary>
	public static FlowLayoutPanel CreateExpanderRow(string title, Control content, Label extraLabel = null)
	{
		Padding padding = new Padding(3, 10, 3, 10);
		FlowLayoutPanel row = new FlowLayoutPanel
		{
			FlowDirection = FlowDirection.LeftToRight,
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowAndShrink
		};
		PictureBox pictureBox = (new PictureBox
		{
			SizeMode = PictureBoxSizeMode.Zoom,
			Width = 20,
			Height = 20,
			Cursor = Cursors.Hand,
			Margin = padding
		});
		ToolTipHelper.SetToolTip(pictureBox, StringTable.GetCollapseTip());
		pictureBox.Image = Resources.arrow_down;
		Label label = new Label
		{
			Text = title,
			AutoSize = true,
			Font = FontSet.MediumBoldFont,
			ForeColor = Color.Black,
			Margin = padding
		};
		pictureBox.Click += ToggleSectionVisibility;
		row.Controls.Add(pictureBox);
		row.Controls.Add(label);
		// ToggleSectionVisibility reads its target from this Tag, so the Tag must stay the content
		// control for as long as the handler is attached.
		pictureBox.Tag = content;
		if (extraLabel != null)
		{
			extraLabel.Margin = padding;
			row.Controls.Add(extraLabel);
		}
		return row;
	}

	/// <summary>
	/// Click handler for expander arrows. The sender's Tag must hold a Control, and the sender must
	/// be a PictureBox. The arrow shows the new state: hidden content gets a right arrow with the
	/// expand tip, shown content gets a down arrow with the collapse tip.
	/// </summary>
	public static void ToggleSectionVisibility(object sender, EventArgs e)
	{
		Control control = ((Control)sender).Tag as Control;
		bool visible = control.Visible;
		control.Visible = !visible;
		PictureBox pictureBox = sender as PictureBox;
		// The previous visibility is tested, so false here means the content has just been shown.
		if (!visible)
		{
			pictureBox.Image = Resources.arrow_down;
			ToolTipHelper.SetToolTip(pictureBox, StringTable.GetCollapseTip());
		}
		else
		{
			pictureBox.Image = Resources.arrow_right;
			ToolTipHelper.SetToolTip(pictureBox, StringTable.GetExpandTip());
		}
	}

	/// <summary>
	/// Builds a 32x32 clickable speaker icon in its start state. With showToolTip false, the
	/// tooltip text is ignored.
	/// </summary>
	public static PictureBox CreateAudioIcon(bool showToolTip = true, string toolTip = "Listen")
	{
		PictureBox pictureBox = new PictureBox
		{
			SizeMode = PictureBoxSizeMode.Zoom,
			Width = 32,
			Height = 32,
			Image = Resources.audio_icon_start,
			Cursor = Cursors.Hand
		};
		if (showToolTip)
		{
			ToolTipHelper.SetToolTip(pictureBox, toolTip);
		}
		return pictureBox;
	}

	/// <summary>
	/// Builds a speaker icon that toggles speech on each click. A null Tag means idle. The first
	/// click switches to the stop image, sets the Tag and speaks the text textProvider returns at
	/// that moment. A click while the Tag is set resets the icon and stops the shared AudioService.
	/// </summary>
	public static PictureBox CreateAudioPlayButton(Func<string> textProvider)
	{
		PictureBox playButton = CreateAudioIcon(true, StringTable.GetListenTip());
		playButton.Tag = null;
		try
		{
			playButton.Click += (sender, e) =>
			{
				if (playButton.Tag == null)
				{
					playButton.Image = Resources.audio_icon_stop;
					playButton.Tag = StringTable.GetPlayingTag();
					// The completion callback puts the icon back into its idle state when speech
					// ends, so the next click starts speech again rather than stopping it.
					AudioService.GetInstance().Speak(textProvider(), () => ResetAudioIcon(playButton));
				}
				else
				{
					ResetAudioIcon(playButton);
					AudioService.GetInstance().Stop();
				}
			};
		}
		catch (Exception ex)
		{
			AppState2.LogException(ex);
		}
		return playButton;
	}

	/// <summary>
	/// Restores the idle state that the play button's click handler tests for: start image and null
	/// Tag.
	/// </summary>
	public static void ResetAudioIcon(PictureBox pictureBox)
	{
		pictureBox.Image = Resources.audio_icon_start;
		pictureBox.Tag = null;
	}

	public static void StopSpeech()
	{
		AudioService.GetInstance().Stop();
	}

	/// <summary>
	/// Thin wrappers over the AudioService singleton: StopSpeech above only stops playback, while
	/// this calls AudioService.Release.
	/// </summary>
	public static void ReleaseAudioSession()
	{
		AudioService.Release();
	}

	/// <summary>
	/// Base for every dialog built here: applies the theme's font, colors, app icon and title
	/// inset. Callers add the fields, buttons and title afterwards.
	/// </summary>
	public static ModalDialog CreateModal(ModalSize widthSize = ModalSize.MEDIUM, ModalSize heightSize = ModalSize.MEDIUM)
	{
		ModalDialog dialog = new ModalDialog
		{
			Font = FontSet.MediumFont
		};
		dialog.WidthSize = widthSize;
		dialog.HeightSize = heightSize;
		dialog.TextColor = Theme.SecondaryColor;
		dialog.AccentColor = Theme.ListColor;
		dialog.Icon = AppState.AppIcon;
		dialog.TitleInset = 1;
		dialog.TitleTextColor = Theme.TabColor;
		return dialog;
	}

	/// <summary>
	/// Shows a modal dialog with one read-only text field for each key of the entry's record,
	/// titled with the entry's Username. The field background is set to the dialog body color so
	/// the fields read as plain values.
	/// </summary>
	public static void ShowDetailsDialog(ScoreEntry entry, bool includeAll)
	{
		ModalDialog dialog = CreateModal(ModalSize.MEDIUM, ModalSize.LARGE);
		Dictionary<string, string> dictionary = entry.ToRecord(includeAll);
		foreach (string key in dictionary.Keys)
		{
			string val = dictionary[key];
			TextBox textBox = dialog.AddTextField(key, 0.5f, val, false, StringTable.GetString3(), null).GetTextBox();
			textBox.ReadOnly = true;
			textBox.BackColor = dialog.BodyColor;
		}
		dialog.Title = entry.Username;
		dialog.AddCancelButton(StringTable.GetString10());
		dialog.ShowDialog();
	}

	/// <summary>
	/// Builds a menu item with an image, normally on the secondary color and on the background
	/// color when selected. ApplyStyle is called after all settings so they take effect together.
	/// </summary>
	public static EventSlot CreateImageMenuItem(string text, Image image, ItemAlignment alignment, string key = "", int iconSize = 26, int itemHeight = 36)
	{
		EventSlot item = new EventSlot(text, image, 26);
		item.NormalBackColor(Theme.SecondaryColor);
		item.SelectedBackColor(Theme.BackgroundColor);
		item.NormalForeColor(Color.WhiteSmoke);
		item.SelectedForeColor(Color.White);
		item.ItemFont(FontSet.MediumBoldFont);
		item.Alignment(alignment);
		item.ItemKey(key);
		item.ItemHeight(itemHeight);
		item.IconSize = iconSize;
		item.ApplyStyle();
		return item;
	}

	/// <summary>
	/// Same as CreateImageMenuItem with the back colors swapped: background color normally and
	/// secondary color when selected.
	/// </summary>
	public static RightImageMenuItemControl CreateRightImageMenuItem(string text, Image image, ItemAlignment alignment, string key = "", int iconSize = 26, int itemHeight = 36)
	{
		RightImageMenuItemControl item = new RightImageMenuItemControl(text, image, 26);
		item.NormalBackColor(Theme.BackgroundColor);
		item.SelectedBackColor(Theme.SecondaryColor);
		item.NormalForeColor(Color.WhiteSmoke);
		item.SelectedForeColor(Color.White);
		item.ItemFont(FontSet.MediumBoldFont);
		item.Alignment(alignment);
		item.ItemKey(key);
		item.ItemHeight(itemHeight);
		item.IconSize = iconSize;
		item.ApplyStyle();
		return item;
	}

	/// <summary>
	/// Wraps target in a SplitToggleControl that is 36 px high, rounded with a radius of 10, with
	/// offset passed on as its split percent.
	/// </summary>
	public static SplitToggleControl CreateOverlayLabel(Control target, string text, int width, int offset, int left = 0)
	{
		SplitToggleControl toggle = new SplitToggleControl(target);
		toggle.SplitPercent(offset);
		toggle.Text = text;
		toggle.Font = FontSet.MediumFont;
		toggle.ForeColor = Theme.SecondaryShade;
		toggle.Width = width;
		toggle.Height = 36;
		toggle.CornerRadius(10);
		toggle.AccentColor(Theme.SecondaryColor);
		toggle.Margin = new Padding(4);
		toggle.Left = left;
		return toggle;
	}

	/// <summary>
	/// Builds a rounded badge as wide as its text plus twice the text height, which leaves room for
	/// the round ends. Text measuring 40x16 gives a 72x24 badge. The text color is chosen to
	/// contrast with the fill, which is white by default.
	/// </summary>
	public static RoundedLabel CreateTextBadge(string text, Color? color = null, Font font = null)
	{
		font = ((font == null) ? FontSet.MediumFont : font);
		Color badgeColor;
		if (!color.HasValue)
		{
			badgeColor = Color.White;
		}
		else
		{
			badgeColor = color.GetValueOrDefault();
		}
		Color foreColor = ImageExtensions.PickContrastColor(badgeColor, null, null);
		SizeF textSize = ImageExtensions.MeasureStringSize(text, font, 0, 0);
		RoundedLabel badge = new RoundedLabel
		{
			Text = text,
			ForeColor = foreColor
		};
		badge.FillColor = badgeColor;
		badge.Font = font;
		badge.Width = Convert.ToInt32(textSize.Width + textSize.Height * 2f);
		badge.Height = Convert.ToInt32(textSize.Height) + 8;
		badge.TextAlign = ContentAlignment.MiddleCenter;
		return badge;
	}

	/// <summary>
	/// Shows a modal message with a cancel button. A non-empty actionText also adds an action
	/// button that hands the dialog to onConfirm and then dismisses it. ShowDialog with an owner
	/// blocks until the dialog closes.
	/// </summary>
	public static void ShowMessageDialog(string message, string title, string actionText = "", Action<ModalDialog> onConfirm = null, Form owner = null)
	{
		ModalDialog dialog = CreateModal(ModalSize.SMALL, ModalSize.MEDIUM);
		dialog.AddLabel(message, false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString3(), null);
		dialog.AddCancelButton(StringTable.GetString10());
		if (!string.IsNullOrEmpty(actionText))
		{
			// The footer is hidden while the action button is prepended and is turned visible
			// again before the dialog is shown.
			dialog.SetFooterVisible(false);
			dialog.PrependActionButton(actionText, null, (sender, e) =>
			{
				onConfirm?.Invoke(dialog);
				dialog.Dismiss();
			}, StringTable.GetString3(), StringTable.GetString3());
		}
		dialog.Title = title;
		dialog.AutoSizeHeight(true);
		dialog.SetFooterVisible(fVisible: true);
		dialog.ShowDialog(owner);
	}

	/// <summary>
	/// Builds an 800 px wide container split at 400. Panel1 is fixed, so resizing the container
	/// changes only the width of Panel2.
	/// </summary>
	public static SplitContainer CreateSplitContainer()
	{
		return new SplitContainer
		{
			IsSplitterFixed = false,
			SplitterWidth = 8,
			Width = 800,
			Panel1 = 
			{
				BackColor = Theme.BrandColor
			},
			Panel2 = 
			{
				BackColor = Theme.BrandColor
			},
			SplitterDistance = 400,
			FixedPanel = FixedPanel.Panel1
		};
	}

	/// <summary>
	/// Builds a WebBrowser with drag-and-drop, scroll bars, browser shortcuts and its context menu
	/// turned off, and with script error dialogs suppressed.
	/// </summary>
	public static WebBrowser CreateWebBrowser(int left = 0, int top = 0, int width = 100, int height = 50)
	{
		return new WebBrowser
		{
			Left = left,
			Top = top,
			Height = height,
			Width = width,
			AllowWebBrowserDrop = false,
			ScrollBarsEnabled = false,
			ScriptErrorsSuppressed = true,
			WebBrowserShortcutsEnabled = false,
			IsWebBrowserContextMenuEnabled = false
		};
	}

	/// <summary>
	/// Builds an 84x84 tile with its caption upper-cased, the icon set 14 px in, and the white
	/// hover color drawn over the secondary color.
	/// </summary>
	public static HoverIconPanel CreateSquareTile(string text, Image icon)
	{
		int tileSize = 84;
		HoverIconPanel tile = new HoverIconPanel();
		tile.IconImage = icon;
		tile.HoverColor = Color.White;
		tile.NormalColor = Theme.SecondaryColor;
		tile.Text = text.ToUpper();
		tile.Font = FontSet.SmallBoldFont;
		tile.Width = tileSize;
		tile.Height = tileSize;
		tile.IconMargin = 14;
		tile.Cursor = Cursors.Hand;
		return tile;
	}

	/// <summary>
	/// Builds a ScriptWebBrowser whose HTML passes through AppState.InlineLinkedFiles. With
	/// loadTemplate, the rendered template is loaded right away.
	/// </summary>
	public static ScriptWebBrowser CreateStringFilter(int width = 100, int height = 30, bool autoSize = true, bool loadTemplate = true)
	{
		ScriptWebBrowser browser = new ScriptWebBrowser
		{
			Width = width,
			Height = height
		};
		browser.SetAutoSize(autoSize);
		browser.DisableBrowserUi();
		browser.SetHtmlFilter(AppState.InlineLinkedFiles);
		if (loadTemplate)
		{
			browser.SetDocumentText(AppState.RenderTemplate(StringTable.GetString3(), autoSize));
		}
		return browser;
	}

	/// <summary>
	/// Builds a WebView2-based host whose content passes through AppState.ReplaceEmbeddedFilePaths.
	/// With autoSize, it resizes on navigation, starting from the given height.
	/// </summary>
	public static WebViewHost CreateWebViewPanel(int width = 100, int height = 30, bool autoSize = true, bool loadTemplate = true)
	{
		WebViewHost webView = new WebViewHost
		{
			Width = width,
			Height = height
		};
		webView.SetContentTransform(AppState.ReplaceEmbeddedFilePaths);
		if (autoSize)
		{
			webView.ResizeOnNavigate(height);
		}
		// Initialization is asynchronous. The settings and virtual host mappings below are applied
		// only once it succeeds, and a failure leaves the host without them.
		webView.InitializeAsync((success, message) =>
		{
			if (!success)
			{
				return;
			}
			webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
			webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
			webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
			webView.DisableContextMenus();
			// Maps two virtual host names to local folders, the app data folder and the web
			// template folder, so content can load local files through those host names.
			webView.CoreWebView2.SetVirtualHostNameToFolderMapping(AppState.DataFolderName, AppState.DataFolderPath, CoreWebView2HostResourceAccessKind.Allow);
			webView.CoreWebView2.SetVirtualHostNameToFolderMapping(StringTable.GetTemplateHost(), AppState.WebTemplatePath, CoreWebView2HostResourceAccessKind.Allow);
		});
		if (loadTemplate)
		{
			webView.LoadContent(AppState.RenderTemplate(StringTable.GetString3(), autoSize));
		}
		return webView;
	}

	/// <summary>
	/// Both factories return a ContentViewer: a registered app gets the WebView2 host, and any
	/// other gets the ScriptWebBrowser.
	/// </summary>
	public static ContentViewer CreateWebViewOrBrowser(int width = 100, int height = 30, bool autoSize = true, bool loadTemplate = true)
	{
		if (AppState2.IsRegistered)
		{
			return CreateWebViewPanel(width, height, autoSize, loadTemplate);
		}
		return CreateStringFilter(width, height, autoSize, loadTemplate);
	}

	/// <summary>
	/// Unlike CreateWebViewPanel, this applies no settings or mappings. It only reports the host
	/// and whether initialization succeeded to onReady, if one is given.
	/// </summary>
	public static WebViewHost CreateWebView(Action<WebView2, bool> onReady)
	{
		WebViewHost host = new WebViewHost();
		host.InitializeAsync((success, message) => onReady?.Invoke(host, success));
		return host;
	}

	/// <summary>
	/// Builds a text-only list item with the same colors as CreateRightImageMenuItem.
	/// </summary>
	public static ListItemControl CreateListItem(string text, ItemAlignment alignment, string key = "", int itemHeight = 26)
	{
		ListItemControl item = new ListItemControl(text, itemHeight);
		item.NormalBackColor(Theme.BackgroundColor);
		item.SelectedBackColor(Theme.SecondaryColor);
		item.NormalForeColor(Color.WhiteSmoke);
		item.SelectedForeColor(Color.White);
		item.ItemFont(FontSet.MediumBoldFont);
		item.Alignment(alignment);
		item.ItemKey(key);
		item.ApplyStyle();
		return item;
	}

	/// <summary>
	/// Builds a themed check box. Its default width of 30 is narrow, so callers with a caption
	/// normally pass a width.
	/// </summary>
	public static CheckBox CreateCheckBox(string text, int width = 30, int left = 0, int top = 0, bool isChecked = false)
	{
		return new CheckBox
		{
			Text = text,
			Width = width,
			Left = left,
			Top = top,
			Font = FontSet.MediumFont,
			ForeColor = Theme.DefaultTextColor,
			Checked = isChecked
		};
	}

	public static DateTimePicker CreateBasicDatePicker(int width = 100, int left = 0, int top = 0)
	{
		return new DateTimePicker
		{
			Font = FontSet.MediumFont,
			Width = width,
			Left = left,
			Top = top
		};
	}

	/// <summary>
	/// Adds a label, a date picker and a time picker to one dialog row and returns the pickers as
	/// [date, time]. The date starts dayOffset days from the picker's initial value, so -1 gives
	/// yesterday.
	/// </summary>
	public static DateTimePicker[] CreateDateTimeRow(string label, ModalDialog dialog, int dayOffset)
	{
		DateTimePicker datePicker = CreateBasicDatePicker();
		datePicker.Value = datePicker.Value.AddDays(dayOffset);
		DateTimePicker timePicker = CreateBasicDatePicker();
		timePicker.Format = DateTimePickerFormat.Time;
		timePicker.Text = StringTable.GetDefaultTimeText();
		timePicker.ShowUpDown = true;
		dialog.AddLabel(label, false, ContentAlignment.TopLeft, 0f, 0.246f, false, StringTable.GetString3(), null);
		dialog.AddControl(datePicker, 0.5f, fill: false, StringTable.GetString3());
		dialog.AddControl(timePicker, 0.25f, fill: false, StringTable.GetString3());
		return new DateTimePicker[2] { datePicker, timePicker };
	}

	public static DateTimePicker CreateDefaultDatePicker()
	{
		return new DateTimePicker
		{
			Font = FontSet.MediumFont
		};
	}

	/// <summary>
	/// Builds, but does not show, a small dialog asking for a start and an end date. On export, the
	/// dialog is dismissed first, then onExportRequested gets the title, the start and end in Unix
	/// seconds, and the raw file times of both picked values.
	/// </summary>
	public static ModalDialog CreateDateRangeDialog(string exportTitle, Action<string, int, int, long, long> onExportRequested)
	{
		ModalDialog dialog = CreateModal(ModalSize.SMALL, ModalSize.SMALL);
		DateTimePicker startPicker = CreateDefaultDatePicker();
		DateTimePicker endPicker = CreateDefaultDatePicker();
		dialog.AddLabel(StringTable.GetStartDateLabel(), false, ContentAlignment.TopLeft, 0f, 0.3f, false, StringTable.GetString3(), null);
		dialog.AddControl(startPicker, 0.7f, fill: false, StringTable.GetString3());
		dialog.AddLabel(StringTable.GetEndDateLabel(), false, ContentAlignment.TopLeft, 0f, 0.3f, false, StringTable.GetString3(), null);
		dialog.AddControl(endPicker, 0.7f, fill: false, StringTable.GetString3());
		dialog.Title = StringTable.GetDateRangeTitle();
		dialog.AddCancelButton(StringTable.GetString130());
		dialog.PrependActionButton(StringTable.GetExportText(), null, (sender, e) =>
		{
			dialog.Dismiss();
			int startSeconds = (int)StringHelpers.FileTimeToUnixSeconds(startPicker.Value.ToFileTime());
			int endSeconds = (int)StringHelpers.FileTimeToUnixSeconds(endPicker.Value.ToFileTime());
			// The start is moved to the beginning of the picked local calendar day.
			startSeconds = (int)StringHelpers.FileTimeToUnixSeconds(startPicker.Value.Date.ToFileTime());
			// The end is moved to the last second of its local day, so the range includes the whole
			// end day. Start and end are not compared, so an end before the start is passed
			// through as it is.
			endSeconds = (int)StringHelpers.FileTimeToUnixSeconds(endPicker.Value.Date.AddDays(1).ToFileTime()) - 1;
			// The title shows the pickers' own dates in local time, matching the local day
			// boundaries used for the seconds above.
			string title = string.Concat(exportTitle, StringTable.GetRangePrefix(), startPicker.Value.ToLocalTime().ToString(StringTable.GetDateFormat()), StringTable.GetRangeSeparator(), endPicker.Value.ToLocalTime().ToString(StringTable.GetDateFormat()));
			// The last two arguments are the file times of the picked values themselves, not of
			// the day boundaries computed above.
			onExportRequested?.Invoke(title, startSeconds, endSeconds, startPicker.Value.ToFileTime(), endPicker.Value.ToFileTime());
		}, StringTable.GetString3(), StringTable.GetString3());
		return dialog;
	}

	/// <summary>
	/// Builds a read-only grid: users cannot add, delete or reorder, rows alternate white-smoke and
	/// white, columns size to all their cells, and the header stays at 32 px.
	/// </summary>
	public static DataGridView CreateDataGrid(int width = 200, int height = 400)
	{
		return new DataGridView
		{
			Width = width,
			Height = height,
			Font = FontSet.MediumFont,
			BorderStyle = BorderStyle.None,
			ColumnHeadersHeight = 32,
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
			BackgroundColor = Color.White,
			AllowUserToDeleteRows = false,
			AllowUserToAddRows = false,
			AllowUserToOrderColumns = false,
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
			ReadOnly = true,
			ForeColor = Color.Black,
			RowsDefaultCellStyle = 
			{
				BackColor = Color.WhiteSmoke
			},
			AlternatingRowsDefaultCellStyle = 
			{
				BackColor = Color.White
			},
			ColumnHeadersDefaultCellStyle = 
			{
				Font = FontSet.MediumBoldFont,
				ForeColor = Color.Black
			}
		};
	}

	/// <summary>
	/// Builds a rounded search box whose corner radius is half its height, 17 at the default of 34.
	/// Its Text is set to StringTable's search text, while hint goes to the inner TextInput.
	/// </summary>
	public static Dialogs.SearchBox CreateTextInputBox(int width = 300, int height = 34, string hint = "")
	{
		Dialogs.SearchBox searchBox = new Dialogs.SearchBox
		{
			Width = width,
			Height = height
		};
		searchBox.InputBackColor = Theme.SecondaryColor;
		searchBox.PressColor = Color.White;
		searchBox.Font = FontSet.MediumFont;
		searchBox.ForeColor = Color.White;
		searchBox.Text = StringTable.GetSearchText();
		searchBox.ButtonColor = Theme.PanelBaseColor;
		searchBox.CornerRadius = height / 2;
		searchBox.Cursor = Cursors.Hand;
		searchBox.Margin = new Padding(0);
		searchBox.TextInput.HintText = hint;
		return searchBox;
	}

	/// <summary>
	/// Builds a borderless rounded panel filled with the beige color, of the given size.
	/// </summary>
	public static RoundedPanel CreateSpacer(int width, int height)
	{
		RoundedPanel panel = new RoundedPanel();
		panel.Width = width;
		panel.Height = height;
		panel.CornerRadius = 10;
		panel.BorderWidth = 0;
		panel.FillColor = Theme.BeigeColor;
		return panel;
	}

	/// <summary>
	/// Builds a CircleCloseLabel with the same sizing and contrast rules as CreateTextBadge: text
	/// width plus twice its height, and text height plus 8.
	/// </summary>
	public static CircleCloseLabel CreateBadge(string text, Color? color = null, Font font = null)
	{
		font = ((font == null) ? FontSet.MediumFont : font);
		Color badgeColor;
		if (!color.HasValue)
		{
			badgeColor = Color.White;
		}
		else
		{
			badgeColor = color.GetValueOrDefault();
		}
		Color foreColor = ImageExtensions.PickContrastColor(badgeColor, null, null);
		SizeF textSize = ImageExtensions.MeasureStringSize(text, font, 0, 0);
		CircleCloseLabel badge = new CircleCloseLabel
		{
			Text = text,
			ForeColor = foreColor
		};
		badge.FillColor = badgeColor;
		badge.Font = font;
		badge.Width = Convert.ToInt32(textSize.Width + textSize.Height * 2f);
		badge.Height = Convert.ToInt32(textSize.Height) + 8;
		badge.TextAlign = ContentAlignment.MiddleCenter;
		return badge;
	}

	/// <summary>
	/// Attaches onClick to the control and to every descendant present at call time, so a click
	/// anywhere inside fires it. Children added later are not covered, and a second call on the
	/// same control attaches the handler again, so one click then runs it twice.
	/// </summary>
	public static void MakeClickable(Control control, Action onClick)
	{
		control.Cursor = Cursors.Hand;
		control.Click += (sender, e) => onClick?.Invoke();
		foreach (object child in control.Controls)
		{
			MakeClickable((Control)child, onClick);
		}
	}
}
