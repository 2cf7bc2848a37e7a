/*
 * Defines a crash report window and the start-up splash window. The splash constructor checks
 * prerequisites and starts background work whose callback sets one completion flag. The Load
 * handler then sets the other flag, either at once on 64-bit or through a splash image's callback.
 * Show_Next_Form runs its body only after both flags are set, then opens the home page or an
 * activation flow. Closing the home page closes the splash form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Cursor = System.Windows.Forms.Cursor;
using Controls2;
using GameCore;
using Localization;
using d;
using Resources2;
using App.Banners;
using ZenteVia.Properties;


// all non crucial stuffs will go intoto this

namespace ZenteVia
{
    public class CrashForm : Form
    {
        private IContainer components = null;
        private Label label1;
        private Button button1;
        private Button button2;

        private string errorMessage = Strings.emptyErrorMessage();
        /// <summary>
        /// The report is built before the controls are created, so the details window shows this
        /// exception's report instead of the default message.
        /// </summary>
        public CrashForm(Exception error)
        {
            ExceptionFormatter api = new ExceptionFormatter();
            errorMessage = api.GetExceptionReport(error);
            this.InitializeComponent();
        }

        private void CrashForm_Load(object sender, EventArgs e)
        {
            // do nothing

        }

        private void button1_Click(object sender, EventArgs e)
        {
            // exit current app
            Application.Exit();
        }

        private void CrashForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // for safety, exit current app
            Application.Exit();
        }

        // a new form containing message

        private void button2_Click(object sender, EventArgs e)
        {
            // Opens a non-modal window owned by the crash form, showing the full report in a
            // read-only, scrollable multiline text box that fills it.
            Form xx = new Form()
            {
                Width = 600,
                Height = 400,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                ShowIcon = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                Text = Strings.error_message_info()
            };

            TextBox tb = new TextBox();
            tb.WordWrap = true;
            tb.ReadOnly = true;
            tb.ScrollBars = ScrollBars.Vertical;
            tb.Text = errorMessage;
            tb.Multiline = true;

            xx.Controls.Add(tb);
            tb.Dock = DockStyle.Fill;

            xx.Show(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            button1 = new Button();
            button2 = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.BackColor = Color.FromArgb(128, 64, 64);
            label1.Font = new Font(Strings.default_font_name(), 10.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = Color.White;
            label1.Location = new Point(20, 25);
            label1.Margin = new Padding(2);
            label1.Name = Strings.crash_label_name();
            label1.Padding = new Padding(8);
            label1.RightToLeft = RightToLeft.No;
            label1.Size = new Size(423, 127);
            label1.TabIndex = 0;
            label1.Text = Strings.crash_label_text();
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            button1.Font = new Font(Strings.default_font_name(), 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            button1.Location = new Point(320, 180);
            button1.Margin = new Padding(2);
            button1.Name = Strings.exit_button_name();
            button1.Size = new Size(123, 32);
            button1.TabIndex = 2;
            button1.Text = Strings.exit_text();
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.Font = new Font(Strings.default_font_name(), 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            button2.Location = new Point(26, 180);
            button2.Margin = new Padding(2);
            button2.Name = Strings.details_button_name();
            button2.Size = new Size(125, 32);
            button2.TabIndex = 3;
            button2.Text = Strings.details_button_text();
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // CrashForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(64, 64, 64);
            ClientSize = new Size(466, 223);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = Strings.crash_form_name();
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.crash_form_title();
            FormClosed += new FormClosedEventHandler(CrashForm_FormClosed);
            Load += new EventHandler(CrashForm_Load);
            ResumeLayout(false);
        }
    }


    public class SplashForm : Form
    {
        private CardPanel cardPanel;

        public SplashForm()
        {
            InitializeComponent();
            // DrawSplashScreen later lays out its canvas from these dimensions.
            this.Width = ScreenMetrics.ScreenWidth() / 2;
            this.Height = ScreenMetrics.ScreenHeight() * 2 / 3;

            // cannot find sql library, exit immediately
            if (!LicenseValidator.SQLite_Dll_Check())
            {
                // Returning from the constructor cannot cancel the form, so is_exit makes
                // SplashForm_Load close it.
                MessageBox.Show(Strings.sqlitelibraryerror());
                is_exit = true;
                return;
            }


            AppSession.SQLite_Registration();
            Icon = AppAssets.appIcon;
            AlertDialog.Configure(AppAssets.appLogo);
            AlertDialog.Configure(AppFonts.small_font.FontFamily);

            // if not 64 bit OS, then restart this program as 32 bit mode only
            if (!AppSession.Is_64_Bit && !UpdateChecker.isMono())
            {
                // ok, restart this program
                Process.Start(Application.ExecutablePath, Strings.Linux32_Argument());
                // Application.Exit does not stop the constructor, so the flag makes the Load
                // handler close the form instead.
                Application.Exit();
                is_exit = true;
                return;
            }

            AppSession.SetMainControl(this);

            // delay starting up, so the splash screen can appear

            TaskRunner.Run(() =>
            {
                // This work is handed to TaskRunner.Run together with RemDone, which sets
                // RemainingWorkdone, one of the two flags Show_Next_Form waits for.
                LaunchCounter.AssignQueryWindow();
                // Try to run any query in SQlite tables
                RegistrationService.GetDbInstance();
                LaunchCounter.Increment();
                AppSession.LoadSettings();
                UpdateChecker.CheckForUpdates();
            }, RemDone);
        }

        private void SplashForm_Load(object sender, EventArgs e)
        {
            // The flag was set when the constructor stopped start-up early, so the form closes
            // before anything else runs.
            if (is_exit)
            {
                Close();
                return;
            }

            formLoaded = true;

            // On 64-bit no splash image is drawn and the splash flag is set at once.
            // Show_Next_Form still waits until RemDone has also run.
            if (AppSession.Is_64_Bit)
            {
                DownloadRunDone = true;
                Show_Next_Form();
                return;
            }

            DrawSplashScreen(OnSplashReady);
        }

        private void SplashForm_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        // ******************************

        // files used for creating splash screen

        // splash screen window
        private Bitmap titleCanvas;

        // the splash screen image
        private Bitmap refreshedImage;

        // placement for image in screen
        private Rectangle refreshedPlace;

        private bool formLoaded = false;

        // is this done?
        private bool DownloadRunDone = false, RemainingWorkdone = false;

        private bool finalDone = false;
        private bool is_exit = false;

        private async void DrawSplashScreen(Action<SplashResult> onReady)
        {
            Color tint = ControlPaint.Light(Palette.Primary, 0.1f);
            Bitmap canvas = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(canvas);
            Image background = CustomGraphics.Tint(Resources.splash_educational, tint);
            Bitmap border = CustomGraphics.CreateBorderBackImage(ClientSize, Palette.Primary, Color.White, 2, 20, background);
            g.DrawImage(border, new PointF(0, 0));

            float textRatio = 0.7f;
            int textTop = (int)(Height * textRatio);
            TextFormatFlags centered = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            Rectangle titlePlace = new Rectangle(0, textTop, Width, 50);
            Font titleFont = new Font(AppFonts.title_family, 20f, FontStyle.Bold);
            TextRenderer.DrawText(g, AppAssets.appTitle, titleFont, titlePlace, Palette.SplashText, Color.Transparent, centered);

            Rectangle firstLine = new Rectangle(0, titlePlace.Bottom, Width, 30);
            TextRenderer.DrawText(g, Strings.splash_line_one(), AppFonts.small_font, firstLine, Palette.SplashText, Color.Transparent, centered);

            Rectangle secondLine = new Rectangle(0, firstLine.Bottom, Width, 30);
            TextRenderer.DrawText(g, Strings.splash_line_two(), AppFonts.small_font, secondLine, Palette.SplashText, Color.Transparent, centered);

            titleCanvas = canvas;
            // Only the canvas is kept; the border bitmap and the Graphics used to draw it are
            // released.
            border.Dispose();
            g.Dispose();

            int margin = 30;
            refreshedPlace = new Rectangle(margin, margin, Width - 2 * margin, textTop - margin);

            try
            {
                // SplashResult receives the target rectangle, its own copy of the logo bitmap and
                // ReDrawTilte, which stores a given bitmap and repaints the form.
                SplashResult result = new SplashResult(refreshedPlace, new Bitmap(AppAssets.appLogo), ReDrawTilte);
                result.Run();
                onReady?.Invoke(result);
            }
            catch
            {
                onReady?.Invoke(null);
            }
        }

        // even though we have 
        // not used screen, can draw on it

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Nothing is painted until both the canvas and a refreshed image exist. The refreshed
            // image is drawn over the canvas at refreshedPlace.
            if (titleCanvas == null || refreshedImage == null)
            {
                return;
            }

            Graphics g = e.Graphics;
            g.DrawImage(titleCanvas, new PointF(0, 0));
            g.DrawImage(refreshedImage, refreshedPlace.Location);
        }

        // makes the magic happen

        private IContainer components = null;

        // cleaning ressources

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The background colour is also the TransparencyKey, so areas left in that colour show
        /// through the borderless window. Double buffering smooths the repeated repaints that
        /// ReDrawTilte triggers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            SuspendLayout();
            // 
            // SplashForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(19F, 37F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.PaleTurquoise;
            ClientSize = new Size(2217, 1424);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Icon = ((Icon)(resources.GetObject(Strings.system_icon_address())));
            Margin = new Padding(10, 9, 10, 9);
            Name = Strings.splash_name();
            StartPosition = FormStartPosition.CenterScreen;
            TransparencyKey = Color.PaleTurquoise;
            FormClosing += new FormClosingEventHandler(SplashForm_FormClosing);
            Load += new EventHandler(SplashForm_Load);
            ResumeLayout(false);

        }


        private void RemDone()
        {
            RemainingWorkdone = true;
            Show_Next_Form();
        }

        private void OnSplashReady(SplashResult result)
        {
            // A non-null result is run with Done, which sets the splash flag. A null result means
            // drawing failed, so the flag is set here directly.
            if (result != null)
            {
                result.Run(Done);
                return;
            }

            DownloadRunDone = true;
            Show_Next_Form();
        }

        private void Done()
        {
            DownloadRunDone = true;
            Show_Next_Form();
        }

        private void Show_Next_Form()
        {
            // Both callbacks call this. Whichever arrives first returns here, the later one
            // passes, and finalDone stops the body from running a second time.
            if (!DownloadRunDone || !RemainingWorkdone || finalDone)
            {
                return;
            }

            finalDone = true;

            this.Hide();

            // dispose off my artistic stroke!
            // show the main form here

            if (titleCanvas != null)
            {
                titleCanvas.Dispose();
            }

            if (refreshedImage != null)
            {
                refreshedImage.Dispose();
            }

            // see if username, pass exists
            if (RegistrationService.GetDbInstance().RegistrationDone())
            {
                ShowHomePage();
                return;
            }

            // lastly;
            // see if this computer is already registered anyway or not
            ActivationFlow system_register = new ActivationFlow(true);
            if (AppAssets.is_activated())
            {
                system_register.LinkActivatedSystem();
            }

            if (AppAssets.is_computer_activated())
            {
                system_register.LinkActivatedComputer();
            }

            system_register.RegisterThisSystem(false, ()=> { ShowHomePage(); },
                () =>
                {
                    // you cannot log in
                    Close();
                });
            
        }

        /// <summary>
        /// The home page is stored in FormsHolder, and its Closed handler closes this hidden splash
        /// form.
        /// </summary>
        private void ShowHomePage()
        {
            // finally, show mainHomePage
            FormsHolder.HomePageFormHandle = new HomePage();
            FormsHolder.HomePageFormHandle.Closed += new EventHandler(mainhomepage_Closed);
            FormsHolder.HomePageFormHandle.Show();
        }

        private void mainhomepage_Closed(object sender, EventArgs e)
        {
            // our bond is done
            Close();
        }

        /// <summary>
        /// The previous bitmap is disposed before the new one is stored, and Invalidate schedules
        /// OnPaint to draw it.
        /// </summary>
        private void ReDrawTilte(Bitmap refres)
        {
            if (refreshedImage != null)
            {
                refreshedImage.Dispose();
            }

            refreshedImage = refres;
            // force clear memory
            GC.Collect();
            Invalidate();
        }

    }
}
