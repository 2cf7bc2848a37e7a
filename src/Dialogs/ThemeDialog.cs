/*
 * Lazily builds a modeless form with a row of icon buttons above a SketchPanel. Show builds the
 * form only when no live one exists, and Resize events re-run ResizeLayout. ApplyTheme recolors
 * the form and panel. The confirm button renders the sketch to a bitmap and hands it to
 * ColorSelected. Every control field is set only by BuildDialog, so ResizeLayout, CloseDialog and
 * the click handlers require Show to have run first; only ApplyTheme guards with IsOpen.
 */
using App;
using App.Controls;
using AiChat;
using Admissions;
using App.Navigation;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    class ThemeDialog
    {
        /// <summary>
        /// Parsed from HTML color strings once, when the type initializes.
        /// </summary>
        public static Color LightThemeColor = ColorTranslator.FromHtml(StringTable.tgw());
        public static Color DarkThemeColor = ColorTranslator.FromHtml(StringTable.tut());
        int margin = 10;
        Form dialog;
        IconButton drawButton;
        IconButton clearButton;
        IconButton undoButton;
        IconButton confirmButton;
        ToolTip toolTip;
        SketchPanel sketchPanel;

        public Form Dialog => dialog;

        /// <summary>
        /// Exposes the confirm button, and is null until the dialog is first built.
        /// </summary>
        public IconButton PreviewPanel => confirmButton;

        public Action<Bitmap> ColorSelected { get; set; }

        public ThemeDialog()
        {
        }

        /// <summary>
        /// Each button's position is taken from the previous button's Right, so creation order
        /// matters. The confirm button starts beside the undo button and is moved to the right edge
        /// by ResizeLayout.
        /// </summary>
        void BuildDialog(bool showConfirm)
        {
            dialog = new()
            {
                ShowIcon = false,
                ShowInTaskbar = false,
                MaximizeBox = false,
                MinimizeBox = false,
                StartPosition = FormStartPosition.CenterScreen,
                MinimumSize = new Size(600, 400),
            };

            int buttonSize = 32;

            drawButton = ControlFactory.CreateClickableLabel(
                StringTable.GetString3(),
                buttonSize,
                buttonSize,
                margin,
                margin,
                Theme.HoverColor,
                ImageCatalog.EraserImage);
            dialog.Controls.Add(drawButton);
            drawButton.Click += OnDrawToggleClick;

            undoButton = ControlFactory.CreateClickableLabel(
                StringTable.GetString3(),
                buttonSize,
                buttonSize,
                drawButton.Right + (2 * margin),
                margin,
                Theme.HoverColor,
                ImageCatalog.UndoImage);
            dialog.Controls.Add(undoButton);
            undoButton.Click += OnUndoClick;

            clearButton = ControlFactory.CreateClickableLabel(
                StringTable.GetString3(),
                buttonSize,
                buttonSize,
                margin + undoButton.Right,
                margin,
                Theme.HoverColor,
                ImageCatalog.ClearImage);
            dialog.Controls.Add(clearButton);
            clearButton.Click += OnClearClick;

            confirmButton = ControlFactory.CreateClickableLabel(
                StringTable.tup(),
                100,
                buttonSize,
                margin + undoButton.Right,
                margin,
                Theme.SelectionColor,
                null);
            dialog.Controls.Add(confirmButton);
            confirmButton.Click += OnConfirmClick;
            // The confirm button's visibility is fixed here at build time. A later Show call with
            // a different flag has no effect until the form is rebuilt.
            confirmButton.Visible = showConfirm;

            sketchPanel = new SketchPanel
            {
                Left = margin,
                Top = margin + clearButton.Bottom,
            };
            dialog.Controls.Add(sketchPanel);

            dialog.Resize += OnDialogResize;

            sketchPanel.IsClosed = true;

            toolTip = new ToolTip
            {
                IsBalloon = true,
            };
            toolTip.SetToolTip(drawButton, StringTable.tuq());
            toolTip.SetToolTip(undoButton, StringTable.tur());
            toolTip.SetToolTip(clearButton, StringTable.tus());
        }

        /// <summary>
        /// The panel fills the client area, with equal side margins and a bottom margin. The
        /// confirm button is right-aligned: a client width of 800 and a button width of 100 give
        /// Left 690.
        /// </summary>
        public void ResizeLayout()
        {
            sketchPanel.Width = dialog.ClientSize.Width - (sketchPanel.Left * 2);
            sketchPanel.Height = dialog.ClientSize.Height - sketchPanel.Top - margin;

            confirmButton.Left = dialog.ClientSize.Width - confirmButton.Width - margin;
        }

        /// <summary>
        /// Returns false before the first Show and once the form is disposed. Closing a modeless
        /// WinForms form disposes it, so the next Show rebuilds everything from scratch.
        /// </summary>
        public bool IsOpen()
        {
            if (dialog == null ||
                    dialog.IsDisposed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing while no live form exists. The panel's fill and stroke swap between the
        /// same two DisplayModes colors depending on the theme.
        /// </summary>
        public void ApplyTheme(bool light)
        {
            if (!IsOpen())
            {
                return;
            }

            Color backColor = light ? LightThemeColor : DarkThemeColor;
            dialog.BackColor = backColor;
            sketchPanel.FillColor = light ? DisplayModes.DefaultAccentColor : DisplayModes.DefaultFillColor;
            sketchPanel.StrokeColor = light ? DisplayModes.DefaultFillColor : DisplayModes.DefaultAccentColor;
            sketchPanel.Redraw(true);
        }

        public void Show(Form owner, bool showConfirm = false)
        {
            if (!IsOpen())
            {
                BuildDialog(showConfirm);
                ResizeLayout();
            }

            // Skips Show when the form is already visible, so repeated calls leave the existing
            // window as it is.
            if (!dialog.Visible)
            {
                dialog.Show(owner);
            }
        }

        /// <summary>
        /// Must only be called after Show has built the form, because dialog is not checked for
        /// null here.
        /// </summary>
        public void CloseDialog()
        {
            dialog.Close();
        }

        /// <summary>
        /// The image is chosen from the state before the flip. After a click into draw mode the
        /// button shows the eraser image, and after a click into erase mode it shows the draw
        /// image, tinted with the button's fore color.
        /// </summary>
        void OnDrawToggleClick(object sender, EventArgs e)
        {
            drawButton.Image = ImageExtensions.ApplyColorOverlay(sketchPanel.IsErasing ? ImageCatalog.EraserImage : ImageCatalog.DrawImage, drawButton.ForeColor);
            sketchPanel.IsErasing = !sketchPanel.IsErasing;
            sketchPanel.Redraw(true);
        }

        void OnUndoClick(object sender, EventArgs e)
        {
            sketchPanel.Undo();
        }

        void OnClearClick(object sender, EventArgs e)
        {
            sketchPanel.ClearSketch();
        }

        /// <summary>
        /// Does nothing when no handler is attached, and leaves the dialog open either way.
        /// </summary>
        void OnConfirmClick(object sender, EventArgs e)
        {
            ColorSelected?.Invoke(sketchPanel.RenderDefaultBitmap());
        }

        void OnDialogResize(object sender, EventArgs e)
        {
            ResizeLayout();
        }
    }
}
