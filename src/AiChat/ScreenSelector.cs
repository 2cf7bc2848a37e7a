/*
 * Lets the user pick a rectangle of the primary screen and returns that part of a screenshot as a
 * bitmap. ShowAsync hides the active form, captures the screen and shows a borderless, maximized
 * dialog whose picture box displays the darkened screenshot. Mouse events on the picture box go
 * through a GestureDetector: a press sets the start corner, a drag redraws the image with the
 * selected area left bright, and a release crops the selection, passes it to OnCaptured and closes
 * the dialog. The busy, pendingUpdate and closing fields keep background redraws in step with
 * release and closing. Escape, losing focus or a double tap close the dialog without capturing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AiChat
{
    internal class ScreenSelector
    {
        public Bitmap Screenshot { get; set; }
        public Action<Bitmap> OnCaptured { get; set; }
        public Action OnClosed { get; set; }
        /// <summary>
        /// Taken from Form.ActiveForm at construction. ShowAsync with its default argument hides
        /// and later reshows it, so an active form must exist at that point.
        /// </summary>
        private Form ownerForm;
        private Form overlayForm;
        private PictureBox pictureBox;
        private Bitmap screenImage;
        private Bitmap dimmedImage;
        private GestureDetector gesture;
        private PointF startPoint;
        private PointF endPoint;
        /// <summary>
        /// Black at alpha 100 of 255, painted over every part of the screenshot that is not
        /// selected.
        /// </summary>
        private SolidBrush dimBrush = new SolidBrush(Color.FromArgb(100, 0, 0, 0));
        /// <summary>
        /// Smallest width and height, in picture box pixels, that count as a selection; anything
        /// smaller leaves the whole image dimmed.
        /// </summary>
        private int minSize = 4;
        /// <summary>
        /// True while a redraw runs. ResetOverlay also sets it when there is nothing to draw, which
        /// makes later updates queue instead of running.
        /// </summary>
        private bool busy;
        private bool closing;
        /// <summary>
        /// Holds at most one deferred redraw; a newer request replaces an older one, so only the
        /// latest cursor position gets drawn.
        /// </summary>
        private Action pendingUpdate;
        public Form Overlay => this.overlayForm;

        /// <summary>
        /// The first argument receives the cropped bitmap; the second runs after the overlay has
        /// closed.
        /// </summary>
        public ScreenSelector(Action<Bitmap> x, Action y = null)
        {
            this.ownerForm = Form.ActiveForm;
            this.OnCaptured = x;
            this.OnClosed = y;
            this.InitializeOverlay();
        }

        private void InitializeOverlay()
        {
            this.overlayForm = new Form()
            {
                StartPosition = FormStartPosition.CenterScreen,
                WindowState = FormWindowState.Maximized,
                FormBorderStyle = FormBorderStyle.None,
                Text = App.StringTable.udd(),
                ShowIcon = false,
                ShowInTaskbar = false
            };
            // Every route that ends the selection, including Escape, a double tap, focus loss and
            // a successful capture, passes through these closing handlers.
            this.overlayForm.FormClosing += new FormClosingEventHandler(this.OverlayFormClosing);
            this.overlayForm.Deactivate += new EventHandler(this.OverlayDeactivate);
            this.overlayForm.FormClosed += new FormClosedEventHandler(this.OverlayFormClosed);
            this.pictureBox = new PictureBox();
            this.pictureBox.Dock = DockStyle.Fill;
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.overlayForm.KeyDown += new KeyEventHandler(this.OverlayKeyDown);
            this.gesture = new GestureDetector();
            this.gesture.Enabled = false;
            this.gesture.Pressed += new Action<float, float>(this.OnPressed);
            this.gesture.DoubleTapped += new Action<float, float>(this.OnDoubleTapped);
            this.gesture.Dragged += new Action<float, float>(this.OnDragged);
            this.gesture.Released += new Action<float, float>(this.OnReleased);
            this.pictureBox.MouseDown += new MouseEventHandler(this.PictureBoxMouseDown);
            this.pictureBox.MouseUp += new MouseEventHandler(this.PictureBoxMouseUp);
            this.pictureBox.MouseMove += new MouseEventHandler(this.PictureBoxMouseMove);
            this.overlayForm.Controls.Add(this.pictureBox);
        }

        /// <summary>
        /// Setting closing first stops queued redraws and the release wait. The brush and bitmaps
        /// are only released if a capture actually took place.
        /// </summary>
        private void OverlayFormClosing(object x, FormClosingEventArgs y)
        {
            this.closing = true;
            if (this.screenImage == null)
                return;
            this.dimBrush.Dispose();
            this.screenImage.Dispose();
            this.dimmedImage.Dispose();
        }

        /// <summary>
        /// When the argument is true, the owner form and its own owner are hidden during the
        /// selection and shown again afterwards.
        /// </summary>
        public async void ShowAsync(bool x = true)
        {
            if (x)
            {
                this.ownerForm.Hide();
                if (this.ownerForm.Owner != null)
                    this.ownerForm.Owner.Hide();
            }
            // The wait runs between hiding the windows and copying the screen, so the hidden
            // windows have time to leave the screen before capture.
            await Task.Run(() => Thread.Sleep(200));
            this.CaptureScreen();
            this.pictureBox.Image = this.dimmedImage;
            // ShowDialog blocks here until the overlay closes, so the windows are restored only
            // after the selection has finished.
            this.overlayForm.ShowDialog();
            if (!x)
                return;
            this.ownerForm.Show();
            if (this.ownerForm.Owner == null)
                return;
            this.ownerForm.Owner.Show();
        }

        private void OverlayKeyDown(object x, KeyEventArgs y)
        {
            if (y.KeyCode != Keys.Escape)
                return;
            this.overlayForm.Close();
        }

        private void CloseOverlay(object x, EventArgs y) => this.overlayForm.Close();

        private void CaptureScreen()
        {
            this.screenImage = ScreenSelector.CaptureScreenImage();
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            // The capture is taken at twice the screen size and then trimmed. Here it is scaled
            // back to the primary screen's size so that its pixels line up with the maximized
            // picture box.
            this.screenImage = new Bitmap(this.screenImage, bounds.Size);
            this.ResetOverlay();
        }

        /// <summary>
        /// Builds a rectangle from the two corners in whichever direction the user dragged. For
        /// example, a start of (50,80) and an end of (10,20) give x 10, y 20, width 40 and height
        /// 60.
        /// </summary>
        private Rectangle GetSelection()
        {
            int x = (int)Math.Min(this.startPoint.X, this.endPoint.X);
            int y = (int)Math.Max(this.startPoint.X, this.endPoint.X);
            int z = (int)Math.Min(this.startPoint.Y, this.endPoint.Y);
            int ai = (int)Math.Max(this.startPoint.Y, this.endPoint.Y);
            return new Rectangle(x, z, y - x, ai - z);
        }

        /// <summary>
        /// Copies exactly the selected pixels of the undimmed screenshot into a new bitmap of the
        /// same size.
        /// </summary>
        private Bitmap CropSelection()
        {
            Rectangle rectangle = this.GetSelection();
            Bitmap bitmap = new Bitmap(rectangle.Width, rectangle.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(this.screenImage, new Rectangle(0, 0, bitmap.Width, bitmap.Height), rectangle, GraphicsUnit.Pixel);
            }
            return bitmap;
        }

        /// <summary>
        /// Redraws the full screenshot darkened, with no selection, and disposes the image it
        /// replaces.
        /// </summary>
        private void ResetOverlay()
        {
            if (this.screenImage == null || this.overlayForm.IsDisposed)
            {
                this.busy = true;
            }
            else
            {
                this.dimmedImage = new Bitmap(this.screenImage);
                using (Graphics graphics = Graphics.FromImage(this.dimmedImage))
                    graphics.FillRectangle(this.dimBrush, new RectangleF(0.0f, 0.0f, this.dimmedImage.Width, this.dimmedImage.Height));
                if (this.pictureBox.Image != null)
                    this.pictureBox.Image.Dispose();
                this.pictureBox.Image = this.dimmedImage;
                this.busy = false;
            }
        }

        /// <summary>
        /// Runs on every drag. It reads the cursor itself and does not use the drag coordinates.
        /// </summary>
        private async Task UpdateSelectionAsync()
        {
            if (this.closing)
            {
                this.busy = false;
            }
            else
            {
                // A drag that arrives during a redraw is stored rather than dropped. The stored
                // action clears itself before it runs again, so it fires only once.
                if (this.busy)
                {
                    this.pendingUpdate = () =>
                    {
                        this.pendingUpdate = null;
                        this.UpdateSelectionAsync();
                    };
                }
                else
                {
                    this.busy = true;
                    this.endPoint = this.pictureBox.PointToClient(Cursor.Position);
                    Rectangle selection = this.GetSelection();
                    if (selection.Width < this.minSize || selection.Height < this.minSize)
                    {
                        this.ResetOverlay();
                        this.pendingUpdate?.Invoke();
                    }
                    else
                    {
                        // The composite is built on the thread pool. The code after the await
                        // resumes on the UI thread, where the picture box is updated.
                        Bitmap bitmap = await Task.Run(() => this.BuildDimmedImage(selection));
                        this.dimmedImage = bitmap;
                        if (this.pictureBox.Image != null)
                            this.pictureBox.Image.Dispose();
                        this.pictureBox.Image = this.dimmedImage;
                        this.busy = false;
                        // Runs any drag that arrived during this redraw, now that busy is false.
                        this.pendingUpdate?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the whole screenshot, then clips the selection out before darkening, so only the
        /// selection keeps its original brightness.
        /// </summary>
        private Bitmap BuildDimmedImage(Rectangle selection)
        {
            Bitmap bitmap = new Bitmap(this.screenImage.Width, this.screenImage.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(this.screenImage, new Point(0, 0));
                graphics.SetClip(selection, CombineMode.Exclude);
                graphics.FillRectangle(this.dimBrush, new RectangleF(0.0f, 0.0f, this.screenImage.Width, this.screenImage.Height));
            }
            return bitmap;
        }

        /// <summary>
        /// Copies a region twice the primary screen's size from the top-left origin onto a
        /// transparent bitmap. TrimTransparent then cuts it down to the part that stayed
        /// non-transparent. For a 1920×1080 screen, the bitmap is 3840×2160.
        /// </summary>
        private static Bitmap CaptureScreenImage()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            float num1 = 2f;
            int width = (int)(bounds.Width * num1);
            int height = (int)(bounds.Height * num1);
            Bitmap x = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(x))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.Clear(Color.Transparent);
                graphics.CopyFromScreen(0, 0, 0, 0, new Size(width, height));
            }
            return ScreenSelector.TrimTransparent(x);
        }

        /// <summary>
        /// Uses binary search to find where the image turns transparent. The width is found along
        /// the row at a quarter of the height, and the height along the column at a quarter of the
        /// width. This assumes pixels are opaque up to that edge and transparent after it. For
        /// example, with width 3840, the low bound starts at 960 and the high bound at 3840; the
        /// first probe is 2400, and if that pixel is transparent the high bound becomes 2400 and
        /// the next probe is 1680.
        /// </summary>
        private static Bitmap TrimTransparent(Bitmap x)
        {
            int num1 = x.Width;
            int num2 = x.Height;
            int num3 = num1 / 4;
            int num4 = num2 / 4;
            int num5 = num3;
            int num6 = num4;
            int width1 = num1;
            int height = num2;
            int num7 = num5;
            int num8 = num6;
            while (num5 < width1 && num6 < height)
            {
                int x1 = num7;
                int x2 = num8;
                num7 = (width1 + num5) / 2;
                num8 = (height + num6) / 2;
                if (x.GetPixel(num7, num4).A == 0)
                    width1 = num7;
                else
                    num5 = num7;
                if (x.GetPixel(num3, num8).A == 0)
                    height = num8;
                else
                    num6 = num8;
                // The loop ends only when neither probe moves between rounds, which means both
                // searches have converged.
                if (x1 == num7 && x2 == num8)
                    break;
            }
            if (num7 == num1 && num8 == num2)
                return x;
            // Keeps the top-left region up to the last probes and disposes the input bitmap.
            Rectangle rectangle = new Rectangle(0, 0, num7, num8);
            Bitmap bitmap = new Bitmap(rectangle.Width, rectangle.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.DrawImage(x, new Rectangle(0, 0, bitmap.Width, bitmap.Height), rectangle, GraphicsUnit.Pixel);
            }
            x.Dispose();
            return bitmap;
        }

        private void OverlayDeactivate(object x, EventArgs y) => this.overlayForm.Close();

        private void OverlayFormClosed(object x, FormClosedEventArgs y) => this.OnClosed?.Invoke();

        private void OnPressed(float x, float y) => this.startPoint = new PointF(x, y);

        private void OnDoubleTapped(float x, float y) => this.CloseOverlay(null, null);

        private void OnDragged(float x, float y) => this.UpdateSelectionAsync();

        private async void OnReleased(float x, float y)
        {
            // The rectangle is taken before the wait, so it reflects the corners as they are at
            // release time.
            Rectangle rectangle = this.GetSelection();
            // Waits without blocking the UI thread until a running redraw finishes before the selection is checked.
            while (this.busy && !this.closing)
                await Task.Delay(100);
            if (this.closing)
                return;
            // A click or a tiny drag is not a capture: the overlay is cleared and stays open for
            // another try.
            if (rectangle.Width < this.minSize || rectangle.Height < this.minSize)
            {
                this.ResetOverlay();
            }
            else
            {
                this.OnCaptured?.Invoke(this.CropSelection());
                this.overlayForm.Close();
            }
        }

        /// <summary>
        /// All three mouse handlers pass raw picture box events to the gesture detector, which
        /// raises Pressed, Dragged, Released and DoubleTapped.
        /// </summary>
        private void PictureBoxMouseDown(object x, MouseEventArgs y) => this.gesture.ProcessMotion(y, GestureDetector.MotionEventAction.Down);

        private void PictureBoxMouseUp(object x, MouseEventArgs y) => this.gesture.ProcessMotion(y, GestureDetector.MotionEventAction.Up);

        private void PictureBoxMouseMove(object x, MouseEventArgs y) => this.gesture.ProcessMotion(y, GestureDetector.MotionEventAction.Move);
    }
}
