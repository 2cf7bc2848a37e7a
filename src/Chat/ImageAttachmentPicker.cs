/*
 * Turns a button into an image attach menu with four sources: a file, a full-screen snip, a region
 * snip or a drawing dialog. Every source ends in PreviewImage, a modal that shows the picture and
 * asks for a name. Its Paste action hands the image to UploadImage. UploadImage shrinks large
 * images, posts them as Base64 and saves a local copy under the returned file id. It then passes
 * the listener a two-item list holding the file URL and the chosen name.
 */
using App;
using Admissions;
using AiChat;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;
using NiceViews;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Chat
{
	internal class ImageAttachmentPicker
	{
		/// <summary>
		/// The menu opens beside this button; BuildMenu wires its Click event, and GetHost returns
		/// it.
		/// </summary>
		private Control attachButton;

		private ContextMenuBuilder contextMenu;

		/// <summary>
		/// Called only after a successful upload, with the file URL at index 0 and the title at
		/// index 1.
		/// </summary>
		private Action<List<string>> resultListener;

		/// <summary>
		/// Created once in BuildMenu, so every file pick reuses the same dialog.
		/// </summary>
		private OpenFileDialog openFileDialog;

		public const int MaxImageDimension = 512;

		public Control GetHost()
		{
			return attachButton;
		}

		public ImageAttachmentPicker(Control btnPaste, Action<List<string>> resultListener)
		{
			attachButton = btnPaste;
			this.resultListener = resultListener;
			BuildMenu();
		}

		private void BuildMenu()
		{
			contextMenu = new ContextMenuBuilder();
			contextMenu.AddItem(StringTable.ChooseImage(), ZenteVia.Properties.Resources.image_file, PickImageFile, Keys.None);
			contextMenu.AddItem(StringTable.FullscreenMode(), ZenteVia.Properties.Resources.snip, CaptureFullscreen, Keys.None);
			contextMenu.AddItem(StringTable.SquareMode(), ZenteVia.Properties.Resources.snip, CaptureRegion, Keys.None);
			contextMenu.AddItem(StringTable.Draw(), ZenteVia.Properties.Resources.draw, OpenDrawingTool, Keys.None);
			attachButton.Click += AttachButton_Click;
			openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = StringTable.ImageFileFilter();
			openFileDialog.Title = StringTable.ChooseImageFile();
		}

		private void PickImageFile()
		{
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				string photoPath = openFileDialog.FileName;
				LoadImageFile(photoPath, StringTable.GetString3());
			}
		}

		private void CaptureFullscreen()
		{
			// The owning form is hidden before the overlay opens so it is not in the full-screen
			// capture; the second callback makes it visible again.
			Form formToHide = attachButton.FindForm();
			ScreenSelector snipTool = new ScreenSelector(delegate(Bitmap result)
			{
				AsyncInvoker.RunDelayedAsync(delegate
				{
					PreviewImage(result, StringTable.GetString3());
				}, 500);
			}, delegate
			{
				formToHide.Visible = true;
			});
			snipTool.Overlay.Icon = AppState.AppIcon;
			formToHide.Visible = false;
			snipTool.ShowAsync(false);
		}

		private void CaptureRegion()
		{
			ScreenSelector snipTool = new ScreenSelector(OnBitmapCaptured, null);
			snipTool.Overlay.Icon = AppState.AppIcon;
			snipTool.ShowAsync(true);
		}

		private void OpenDrawingTool()
		{
			// Drawing is refused with a message while AppState2.HasSession is true.
			if (AppState2.HasSession)
			{
				ControlFactory.ShowMessageDialog(StringTable.Ok(), StringTable.DrawingNotSupported(), StringTable.GetString3(), null, null);
				return;
			}
			ThemeDialog DrawingTool = new ThemeDialog();
			// Each bitmap the drawing dialog reports goes to the preview, then the drawing dialog
			// closes.
			DrawingTool.ColorSelected += delegate(Bitmap result)
			{
				PreviewImage(result, StringTable.GetString3());
				DrawingTool.CloseDialog();
			};
			DrawingTool.Show(Form.ActiveForm, true);
			DrawingTool.PreviewPanel.Visible = true;
		}

		public void LoadImageFile(string tempImageFilePath, string fileName)
		{
			try
			{
				// Any exception from loading the file or from the Bitmap constructor lands in the
				// catch and shows the invalid-image dialog; no preview opens then.
				Image image = new Bitmap(ImageExtensions.LoadImageFromFile(tempImageFilePath));
				PreviewImage(image, fileName);
			}
			catch
			{
				ControlFactory.ShowMessageDialog(StringTable.InvalidPasteImageFileTitle(), StringTable.InvalidPasteImageFile(), StringTable.GetString3(), null, null);
			}
		}

		public void PreviewImage(Image imageFile, string fileName)
		{
			ModalDialog imageChildForm = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.LARGE);
			// The picture is zoomed to fit a box half the screen's working height less 50; for
			// example, 1040 pixels gives 470.
			PictureBox pictureBox = new PictureBox
			{
				SizeMode = PictureBoxSizeMode.Zoom,
				Image = imageFile,
				Height = UiMetrics.ScreenWorkingHeight() / 2 - 50
			};
			FieldValidator dataLabel = new FieldValidator(StringTable.ScreenShotSpecMessage(), false, true);
			// The name must hold 3 to 10000 characters; Paste does nothing until AreInputsValid
			// accepts it.
			dataLabel.AddRule(new LengthRule(3, 10000, StringTable.GetString3()));
			imageChildForm.AddControl(pictureBox, 1f, false, StringTable.GetString3());
			TextInputPanel pasteTextbox = imageChildForm.AddTextField(StringTable.ScreenShotSpecMessage(), 1f, StringTable.GetString3(), false, StringTable.GetString3(), dataLabel);
			pasteTextbox.GetTextBox().Text = fileName;
			imageChildForm.Title = StringTable.FileNameForSave();
			imageChildForm.AddCancelButton(StringTable.GetString130());
			imageChildForm.SetEnterEnabled(false);
			imageChildForm.PrependActionButton(StringTable.Paste(), null, delegate
			{
				if (imageChildForm.AreInputsValid())
				{
					// The name is read before Dismiss, and the upload starts only once the modal
					// is closed.
					string photoPath = pasteTextbox.GetValue();
					imageChildForm.Dismiss();
					UploadImage(imageFile, photoPath);
				}
			}, StringTable.GetString3(), StringTable.GetString3());
			pasteTextbox.GetTextBox().Focus();
			imageChildForm.ShowDialog();
		}

		private void UploadImage(Image image, string photoTitle)
		{
			// The image is resized only when either side is over 512; it goes to ResizeImage with
			// a 512 by 512 target. For example, 1024 by 300 is resized, while 500 by 500 is sent
			// as it is.
			if (image.Width > 512 || image.Height > 512)
			{
				image = ImageExtensions.ResizeImage(image, new Size(512, 512), true);
			}
			string questionFilePath = ImageExtensions.ImageToBase64(image, false);
			string tempFileTitle = StringTable.GetString101();
			ApiClient client = new ApiClient();
			// On failure the server message is shown; on success the file id is read from the
			// response's data dictionary, the image is saved under that id and the listener is
			// notified.
			client.PostTokenAccount(questionFilePath, tempFileTitle, delegate(ApiResponse response)
			{
				if (!response.IsSuccess())
				{
					ControlFactory.ShowMessageDialog(response.GetMessage(), StringTable.InvalidPasteImageFile(), StringTable.GetString3(), null, null);
				}
				else
				{
					string text = response.GetValue<Dictionary<string, object>>(StringTable.Data())[StringTable.FileId()].ToString();
					MarkupRenderer.SaveImage(image, text);
					List<string> list = new List<string>();
					list.Add(MarkupRenderer.ToFileUrl(text));
					list.Add(photoTitle);
					resultListener?.Invoke(list);
				}
			});
		}

		private void AttachButton_Click(object sender, EventArgs e)
		{
			contextMenu.ShowBeside(attachButton, true);
		}

		private void OnBitmapCaptured(Bitmap image)
		{
			// Same 500 ms delay as the full-screen capture before the preview opens.
			AsyncInvoker.RunDelayedAsync(delegate
			{
				PreviewImage(image, StringTable.GetString3());
			}, 500);
		}
	}
}
