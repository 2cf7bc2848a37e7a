/*
 * Shows a borderless splash window while startup work runs on a background worker, and for users
 * without a session also draws a splash picture and plays a page-flip animation over it. The
 * worker's completion sets initializationDone and the animation path sets animationDone.
 * TryProceed moves on only when both are set, then opens either registration or the main form.
 * When startup cannot go on, the constructor sets closeOnLoad and Load closes the form. Cancelling
 * registration or closing the main form closes the splash as well.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using Chat;
using Dialogs;
using ZenteVia.Properties;

namespace App.Navigation
{
    public class SplashForm : Form
    {
        private RoundedPanel roundedPanel;

        /// <summary>
        /// Full-size picture built once by RenderSplash and painted under every animation frame.
        /// </summary>
        private Bitmap splashBackground;

        /// <summary>
        /// Latest frame handed over by the animation; the form owns it and disposes the previous
        /// one on each replacement.
        /// </summary>
        private Bitmap animationFrame;

        private Rectangle animationBounds;

        private bool loaded;

        private bool initializationDone;

        private bool animationDone;

        /// <summary>
        /// Both completion paths call TryProceed, so this makes the hand-off happen once.
        /// </summary>
        private bool proceeded;

        private bool closeOnLoad;

        private IContainer components;

        private BackgroundWorker initWorker;

        public SplashForm()
        {
            this.InitializeComponent();
            // Half the working width and two thirds of the height, e.g. a 1920x1040 working area
            // gives 960x693.
            base.Width = UiMetrics.ScreenWorkingWidth() / 2;
            base.Height = UiMetrics.ScreenWorkingHeight() * 2 / 3;
            if (!DeviceInfo.HasUserName())
            {
                MessageBox.Show(StringTable.wyn());
                this.closeOnLoad = true;
                return;
            }
            AppState2.LoadFullConfig();
            base.Icon = AppState.AppIcon;
            PopupDialog.SetBackgroundImage(AppState.LogoImage);
            PopupDialog.SetFontFamily(FontSet.MediumFont.FontFamily);
            // When there is no session and Skia is unavailable, the app starts a fresh copy of
            // itself with an argument and exits. Application.Exit does not stop this constructor,
            // so it returns here and closing is put off to Load.
            if (!AppState2.HasSession && !AppServices.IsSkiaAvailable())
            {
                Process.Start(Application.ExecutablePath, StringTable.wnj());
                Application.Exit();
                this.closeOnLoad = true;
                return;
            }
            // Started only on the normal path; its completion sets initializationDone on the UI
            // thread.
            this.initWorker.RunWorkerAsync();
            AppState2.ApplyFontRecursive(this);
        }

        private void SplashForm_Load(object sender, EventArgs e)
        {
            if (this.closeOnLoad)
            {
                base.Close();
                return;
            }
            this.loaded = true;
            // With a session there is no animation, so animationDone is set at once and TryProceed
            // waits only for the worker.
            if (!AppState2.HasSession)
            {
                this.RenderSplash(new Action<PageFlipAnimation>(this.OnAnimationReady));
                return;
            }
            this.animationDone = true;
            this.TryProceed();
        }

        private void TryProceed()
        {
            // The two flags can arrive in either order; whichever arrives second triggers the
            // hand-off.
            if (!this.animationDone || !this.initializationDone || this.proceeded)
            {
                return;
            }
            this.proceeded = true;
            // Hidden rather than closed, because the splash stays alive until registration is
            // cancelled or the main form closes.
            base.Hide();
            if (this.splashBackground != null)
            {
                this.splashBackground.Dispose();
            }
            if (this.animationFrame != null)
            {
                this.animationFrame.Dispose();
            }
            // An unfinished registration opens RegistrationForm first, with extra fields by
            // region; completing it shows the main form and cancelling closes the splash.
            if (!UserRepository.GetCurrentUser().RegistrationDone())
            {
                RegistrationForm app = new RegistrationForm(true);
                if (AppState.IsAnyRegion())
                {
                    app.BuildSchoolField();
                }
                if (AppState.IsRegionAOrB())
                {
                    app.BuildSubjectsField();
                }
                app.ShowModal(false, new Action(this.OnRegistrationCompleted), new Action(this.OnRegistrationCancelled));
                return;
            }
            this.ShowMainForm();
        }

        private void ShowMainForm()
        {
            ActivityNames.Navigator = new MainForm();
            // Closing the main form closes this splash too.
            ActivityNames.Navigator.Closed += this.MainForm_Closed;
            ActivityNames.Navigator.Show();
        }

        private void SplashForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void InitWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread, so nothing here touches the form; return values are
            // discarded.
            KeyStore.iew();
            UserRepository.GetCurrentUser();
            KeyStore.ifk();
            AppState2.CheckActivation();
            AppServices.GetSettingsStore();
        }

        private void InitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.initializationDone = true;
            this.TryProceed();
        }

        /// <summary>
        /// Contains no await, so it runs to the end on the calling thread before Load returns.
        /// </summary>
        private async void RenderSplash(Action<PageFlipAnimation> onReady)
        {
            Color overlayColor = ControlPaint.Light(Theme.SecondaryColor, 0.1f);
            Bitmap splash = new Bitmap(base.Width, base.Height);
            Graphics graphics = Graphics.FromImage(splash);
            Image overlay = ImageExtensions.ApplyColorOverlay(Resources.splash_educational, overlayColor);
            Bitmap rounded = ImageExtensions.CreateRoundedImage(base.ClientSize, Theme.SecondaryColor, Color.White, 2, 20, overlay);
            graphics.DrawImage(rounded, new PointF(0f, 0f));
            float titleRatio = 0.7f;
            // The title band starts at 70% of the height, e.g. 693 gives 485, followed by a 50px
            // title and two 30px lines.
            int titleTop = (int)((float)base.Height * titleRatio);
            Rectangle titleRect = new Rectangle(0, titleTop, base.Width, 50);
            Font titleFont = new Font(FontSet.FontFamilyName, 20f, FontStyle.Bold);
            TextRenderer.DrawText(graphics, AppState.BaseUrl, titleFont, titleRect, Theme.BackgroundShade, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            Rectangle firstLineRect = new Rectangle(0, titleRect.Bottom, base.Width, 30);
            TextRenderer.DrawText(graphics, StringTable.xeh(), FontSet.MediumFont, firstLineRect, Theme.BackgroundShade, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            Rectangle secondLineRect = new Rectangle(0, firstLineRect.Bottom, base.Width, 30);
            TextRenderer.DrawText(graphics, StringTable.xei(), FontSet.MediumFont, secondLineRect, Theme.BackgroundShade, Color.Transparent, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            this.splashBackground = splash;
            rounded.Dispose();
            graphics.Dispose();
            int margin = 30;
            // A 30px inset on the left, top and right, ending at the title band; for 960x693 this
            // is 900 wide and 455 high.
            this.animationBounds = new Rectangle(margin, margin, base.Width - 2 * margin, titleTop - margin);
            try
            {
                PageFlipAnimation animation = new PageFlipAnimation(this.animationBounds, new Bitmap(AppState.LogoImage), new Action<Bitmap>(this.OnAnimationFrame));
                animation.LoadSvg();
                onReady?.Invoke(animation);
            }
            catch
            {
                // If the animation cannot be created or loaded, passing null makes
                // OnAnimationReady count the animation as done, so startup still proceeds.
                onReady?.Invoke(null);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Nothing custom is drawn until a first frame exists, so only the background colour
            // shows until then.
            if (this.splashBackground == null || this.animationFrame == null)
            {
                return;
            }
            Graphics graphics = e.Graphics;
            graphics.DrawImage(this.splashBackground, new PointF(0f, 0f));
            graphics.DrawImage(this.animationFrame, this.animationBounds.Location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// TransparencyKey matches BackColor, so unpainted areas of this borderless form are
        /// see-through; the size set here is replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SplashForm));
            this.initWorker = new BackgroundWorker();
            base.SuspendLayout();
            this.initWorker.DoWork += this.InitWorker_DoWork;
            this.initWorker.RunWorkerCompleted += this.InitWorker_RunWorkerCompleted;
            base.AutoScaleDimensions = new SizeF(12f, 25f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = Color.PaleTurquoise;
            base.ClientSize = new Size(1400, 962);
            base.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon)componentResourceManager.GetObject(StringTable.wyo());
            base.Margin = new Padding(6, 6, 6, 6);
            base.Name = StringTable.wyp();
            base.StartPosition = FormStartPosition.CenterScreen;
            base.TransparencyKey = Color.PaleTurquoise;
            base.FormClosing += this.SplashForm_FormClosing;
            base.Load += this.SplashForm_Load;
            base.ResumeLayout(false);
        }

        private void OnAnimationReady(PageFlipAnimation animation)
        {
            if (animation != null)
            {
                // Playing finishes through OnAnimationFinished, which sets animationDone.
                animation.Play(new Action(this.OnAnimationFinished));
                return;
            }
            this.animationDone = true;
            this.TryProceed();
        }

        private void OnAnimationFinished()
        {
            this.animationDone = true;
            this.TryProceed();
        }

        private void OnRegistrationCompleted()
        {
            this.ShowMainForm();
        }

        private void OnRegistrationCancelled()
        {
            base.Close();
        }

        private void MainForm_Closed(object sender, EventArgs e)
        {
            base.Close();
        }

        private void OnAnimationFrame(Bitmap frame)
        {
            // The old frame is disposed before it is replaced, and Invalidate then calls OnPaint
            // to draw the new one.
            if (this.animationFrame != null)
            {
                this.animationFrame.Dispose();
            }
            this.animationFrame = frame;
            GC.Collect();
            base.Invalidate();
        }
    }
}
