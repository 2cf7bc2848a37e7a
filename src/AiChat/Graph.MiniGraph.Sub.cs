/*
 * Shows a small borderless window for editing one numeric parameter of an equation with a track
 * bar placed between two editable range bounds. ShowFor reads the parameter name and value from an
 * element's pending equation, centres a range of ±10 on that value and places the window near the
 * element's canvas. Each slider move or accepted bound edit recomputes the value, writes it into
 * the shared variable dictionary and raises ValueChanged with the target element. Closing writes
 * back the value read in ShowFor. Open instances are kept in a static list that the constructor
 * adds to and closing removes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App;
using App.Controls;
using Dialogs;
using Admissions;
using App.Navigation;

namespace AiChat
{
    /// <summary>
    /// A floating slider window that changes the value of one equation parameter.
    /// </summary>
    internal class ParameterSliderForm
    {
        private Form pmggForm;
        private TextBox pm_text_first_input, pm_text_last_input;
        private Label pW_text;
        private Form window;
        private TrackBar pW_trackBar;
        private AnimatedText pW_current;
        /// <summary>
        /// Value the parameter had when ShowFor ran; it is written back into the dictionary when
        /// the window closes.
        /// </summary>
        private double pW_valueDouble;
        /// <summary>
        /// Latest value computed from the slider position, exposed as CurrentValue.
        /// </summary>
        private double pW_valueChanged;

        /// <summary>
        /// Raised with the target element after each recomputation that asks for notification, and
        /// again on close.
        /// </summary>
        public event Action<AnimatedText> ValueChanged;
        public string ParameterName { get => pW_variable; }
        public AnimatedText TargetItem { get => pW_current; }
        public double CurrentValue { get => pW_valueChanged; }

        private string pW_variable = StringTable.GetString3();
        /// <summary>
        /// The constructor replaces this with the caller's dictionary, so values written here are
        /// visible to the caller.
        /// </summary>
        private Dictionary<string, double> variable = new Dictionary<string, double>();
        /// <summary>
        /// Bounds the slider position is mapped onto; ShowFor resets them to the parameter value
        /// ±10 and the two text boxes can change them.
        /// </summary>
        private double rangeMin = 1;
        private double rangeMax = 100;

        public ParameterSliderForm(Form form, Dictionary<string, double> variable)
        {
            this.window = form;
            this.variable = variable;
            createSliderForm();
            // Registered as open at once, before ShowFor, so GetOpenItems returns a null target
            // for this instance until ShowFor runs.
            openInstances.Add(this);
        }
        private void createSliderForm()
        {
            pmggForm = new Form() { ShowInTaskbar = false, Icon = window.Icon, Width = 500, Height = 80, FormBorderStyle = FormBorderStyle.None, };
            Label cttButton = new Label()
            {
                BackColor = Color.DarkRed,
                ForeColor = Color.White,
                Font = FontSet.MediumBoldFont,
                Text = StringTable.GetString28(),
                Width = 16,
                Height = 16,
                TextAlign = ContentAlignment.MiddleCenter,
                Top = 2,
                Cursor = Cursors.Hand,
                AutoSize = true
            };
            pmggForm.Controls.Add(cttButton);
            // Right-aligns the close label and reuses its top offset of 2 as the right margin.
            cttButton.Left = pmggForm.Width - cttButton.Width - cttButton.Top;
            cttButton.Click += new EventHandler(pmColorEvent);

            /// These are overriden on run time;
            this.pW_text = ControlFactory.CreateLabel(StringTable.GetSliderTitle(), 0, 0, pmggForm.Width, 32, FontSet.MediumBoldFont);
            pW_text.TextAlign = ContentAlignment.MiddleCenter;
            FormDragger dr = new FormDragger(pW_text);
            pmggForm.Controls.Add(pW_text);

            // The first box edits rangeMin and the second rangeMax; the bool argument tells the
            // shared handler which bound it owns.
            this.pm_text_first_input = createNumberBox(10, pW_text.Bottom, rangeMin.ToString(), true);
            pmggForm.Controls.Add(this.pm_text_first_input);
            this.pm_text_last_input = createNumberBox(10, pW_text.Bottom, rangeMax.ToString(), false);
            pm_text_last_input.Left = pmggForm.Width - pm_text_last_input.Width - 10;
            pmggForm.Controls.Add(this.pm_text_last_input);

            this.pW_trackBar = new TrackBar()
            {
                Width = 400,
                Height = 36,
                Minimum = 0,
                Maximum = 100,
                Value = 50,
                Top = pW_text.Bottom,
                SmallChange = 1,
                LargeChange = 5
            };
            // Places the bar between the two boxes. With the first box at 10..60 and the second at
            // 440..490, the bar starts at 56 and is 440 - 56 - 4 = 380 wide.
            pW_trackBar.Left = pm_text_first_input.Right - 4;
            pW_trackBar.Width = pm_text_last_input.Left - pW_trackBar.Left - 4;
            // Every slider move recomputes the value and notifies listeners.
            pW_trackBar.ValueChanged += new EventHandler(pm_text_last_input_TextChanged);
            pmggForm.Controls.Add(pW_trackBar);
            pmggForm.FormClosing += new FormClosingEventHandler(pm_mdForm_FormClosing);
        }
        private void pm_mdForm_FormClosing()
        {
            // Closing restores the value captured in ShowFor, not the last slider value, then
            // notifies listeners and removes this instance from the open list.
            pW_valueChanged = pW_valueDouble;
            variable[pW_variable] = pW_valueDouble;
            ValueChanged?.Invoke(pW_current);
            openInstances.Remove(this);
        }
        private void pm_text_last_input_TextChanged(object sender, EventArgs e)
        {
            pm_text_last_input_TextChanged(true);
        }
        private void pm_text_last_input_TextChanged(bool callChanged)
        {
            // Linear map of the bar position onto rangeMin..rangeMax, done in double because
            // rangeMax - rangeMin is double. Example: a parameter of 5 gives the range -5..15, and
            // the bar's initial position 50 out of 0..100 yields -5 + 20 * 50 / 100 = 5, so on the
            // first ShowFor the slider starts at the current value.
            this.pW_valueChanged = rangeMin + (rangeMax - rangeMin) * (pW_trackBar.Value - pW_trackBar.Minimum) / (pW_trackBar.Maximum - pW_trackBar.Minimum);
            this.pW_text.Text = pW_variable + StringTable.GetString153() + NumberFormatter.Format(pW_valueChanged, 5);
            variable[pW_variable] = pW_valueChanged;
            // ShowFor passes false, so opening the window alone does not notify listeners.
            if (callChanged)
            {
                ValueChanged?.Invoke(pW_current);
            }
        }
        private TextBox createNumberBox(int left, int top, string defaultValue, bool value)
        {
            TextBox box = new TextBox()
            {
                Width = 50,
                Height = 30,
                Font = FontSet.MediumBoldFont,
                Left = left,
                Top = top,
                Text = defaultValue,
                TextAlign = HorizontalAlignment.Center,
                Multiline = false
            };
            void checkIf(Object o, EventArgs e)
            {
                // WinForms reports a control as not visible while its form is hidden, so text
                // assigned before the window is shown skips range updates and notifications.
                if (!box.Visible)
                {
                    return;
                }
                double parsedDouble;
                if (double.TryParse(box.Text.Trim(), out parsedDouble))
                {
                    // A new minimum is taken only if it stays below rangeMax, and a new maximum
                    // only if it stays above rangeMin, so the range never inverts or collapses. A
                    // rejected number still recomputes and notifies from the unchanged range, and
                    // text that does not parse is ignored.
                    if (value && parsedDouble < rangeMax)
                    {
                        rangeMin = parsedDouble;
                    }
                    else
                        if (!value && parsedDouble > rangeMin)
                        {
                            rangeMax = parsedDouble;
                        }
                    pm_text_last_input_TextChanged(true);
                }
            }

            box.TextChanged += checkIf;
            return box;
        }

        // Action And self intruduced callback handler;
        public void ShowFor(AnimatedText element)
        {
            pW_current = element;

            // The left side of the equation becomes the parameter name, and the right side is
            // evaluated for the starting value.
            Equation function = element.PendingChanges.GetEquation();
            string name = function.GetLeft().ToString();
            double value = function.GetRight().Evaluate();

            pW_variable = name;
            pW_valueDouble = value;
            pW_valueChanged = pW_valueDouble;
            // Centres a range of width 20 on the value, so 5 gives -5..15.
            rangeMin = value - 10;
            rangeMax = value + 10;

            // Assigning these texts re-enters the bound handler only if the window is still
            // visible from an earlier ShowFor; otherwise the Visible guard skips it.
            this.pm_text_first_input.Text = rangeMin.ToString();
            this.pm_text_last_input.Text = rangeMax.ToString();

            pm_text_last_input_TextChanged(false);

            // Shown owned by the main window before positioning. The top-left corner sits 10
            // pixels inside the canvas's screen origin, each coordinate clamped at 0, and the
            // window is kept at least 10 pixels above the bottom of the working area.
            pmggForm.Show(window);
            Point loc = element.GetCanvas().PointToScreen(new Point(0, 0));
            int ppadding = 10;
            int boundaryHeight = UiMetrics.ScreenWorkingHeight();
            int locX = Math.Max(0, loc.X) + ppadding;
            int locY = Math.Min(boundaryHeight - pmggForm.Height - ppadding, Math.Max(0, loc.Y) + ppadding);
            pmggForm.Location = new Point(locX, locY);
        }

        // Getter and Setter;
        public void SetTheme(bool night)
        {
            if (pmggForm == null)
            {
                return;
            }
            Color color = night ? ThemeDialog.LightThemeColor : ThemeDialog.DarkThemeColor;
            pmggForm.BackColor = color;

            /// Pick a readable text color for the background;
            pW_text.ForeColor = ImageExtensions.PickContrastColor(color, null, null);
        }
        public static List<AnimatedText> GetOpenItems()
        {
            // Targets of all open sliders in opening order; the entry is null for any instance
            // opened but not yet shown.
            return openInstances.Select(form => form.TargetItem).ToList();
        }

        /// <summary>
        /// Shared by all instances: the constructor adds to it and FormClosing removes from it.
        /// </summary>
        public static List<ParameterSliderForm> openInstances = new List<ParameterSliderForm>();

        private void pmColorEvent(object sender, EventArgs e)
        {
            pmggForm.Close();
        }

        private void pm_mdForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            pm_mdForm_FormClosing();
        }
    }
}
