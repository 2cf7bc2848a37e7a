/*
 * Keeps a chart of the equations the user has selected, building it lazily on the first
 * RefreshPlots and redrawing every series from the selection list on each add, on each removal
 * that leaves items, and on each refresh. The chart starts docked in the host panel, and a switch
 * button moves it into its own owned window and back; the host's resizer callback runs whenever
 * the panel gains or loses the chart. Each equation is drawn as a function curve, a constant level
 * or an implicit contour, depending on which variable it can be solved for, with parameter values
 * taken from the shared variable dictionary. Removing the last equation or closing the window
 * disposes the chart, so the next refresh builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App;
using Dialogs;
using Admissions;
using App.Navigation;
using App.Editors;
using App.Charts.Bars;
using App.Charts.Functions;
using MathEquality = Welnora.Mathsolver.MathEquality;
using GraphShadeDirection = Welnora.Graph.GraphShadeDirection;
using SVGContentAlignment = Welnora.SVGraphics.SVGContentAlignment;
using ModalSize = NiceViews.ModalSize;

namespace AiChat
{
    internal class EquationPanel
    {
        // Canvas UI
        private Form gameCanvas;
        /// <summary>
        /// Owner of the pop-out window, whose icon the window reuses.
        /// </summary>
        private Form gameFloat;
        /// <summary>
        /// Docking host; the chart counts as docked exactly while it is one of this panel's
        /// controls.
        /// </summary>
        private Panel floatPanel;
        private ChartControl miniGraph;
        private IconButton miniSwitch;
        /// <summary>
        /// Called after the chart enters or leaves the docked panel, and on refreshes while docked,
        /// so the host can relayout.
        /// </summary>
        private Action miniResizer;
        private const string RIGHT_ICON = "M9,5v2h6.59L4,18.59L5.41,20L17,8.41V15h2V5H9z";
        private const string BACK_LEFT_ICON = "M19,9h-2v6.59L5.41,4L4,5.41L15.59,17H9v2h10V9z";
        private const string CLOSE_ICON = "M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z";

        public string XVariableName { set; get; } = StringTable.GetString199();
        public string YVariableName { set; get; } = StringTable.GetString39();

        /// <summary>
        /// Elements currently plotted, without duplicates; palette colors follow their order.
        /// </summary>
        private List<AnimatedText> curElist = new List<AnimatedText>();
        /// <summary>
        /// Parameter values supplied by the caller. Plots copy it when they are built, so later
        /// changes appear only after RefreshPlots.
        /// </summary>
        private Dictionary<string, double> variable = new Dictionary<string, double>();

        /// <summary>
        /// Matches the theme the chart is created with, so ApplyTheme can skip calls that change
        /// nothing.
        /// </summary>
        private bool nightMode = true;
        /// <summary>
        /// Stores references only; no UI is built until the first RefreshPlots.
        /// </summary>
        public EquationPanel(Form mainForm, Panel mainPanel, Action miniResizer, Dictionary<string, double> variable)
        {
            this.gameFloat = mainForm;
            this.floatPanel = mainPanel;
            this.miniResizer = miniResizer;
            this.variable = variable;
        }

        // UI methods;
        /// <summary>
        /// Show mini graph canvas;
        /// </summary>
        private void showGraphCanvas()
        {
            // Does nothing while a visible chart exists, so RefreshPlots can call this every time.
            if (IsShown())
            {
                return;
            }

            // The pop-out window is created together with the chart but stays hidden; the chart
            // goes into the docked panel first.
            this.gameCanvas = new Form()
            {
                Text = StringTable.GetMiniGraphTitle(),
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = false,
                ShowIcon = false,
                Icon = gameFloat.Icon,
                MinimumSize = new Size(500, 400),
                MaximumSize = new Size(1000, 800),
                Width = 600,
                Height = 500,
                StartPosition = FormStartPosition.CenterParent,
            };

            // Mini graph setting;
            this.miniGraph = new ChartControl()
            {
                Top = 10,
                Left = 10,
                Width = 200,
                Height = 200,
                Padding = new Padding(0, 0, 16, 0)
            };
            miniGraph.Font = FontSet.LargeFont;
            miniGraph.SetLabelFont(FontSet.LargeBoldFont);
            miniGraph.GetGraph().ApplyTheme(true);

            // The code treats EndHandle as the vertical axis (-6..6) and StartHandle as the
            // horizontal one (-10..10), the same way openGraphAttrible reads them as y and x.
            miniGraph.GetGraph().EndHandle().SetRange(new AxisScale(StringTable.GetString3(), -6.0F, +6.0F, +2.00F));
            miniGraph.GetGraph().StartHandle().SetRange(new AxisScale(StringTable.GetString3(), -10.0F, +10.0F, +2.00F));

            miniGraph.GetGraph().EndHandle().ShowMajorTicks(false);
            miniGraph.GetGraph().StartHandle().ShowMajorTicks(false);

            miniGraph.GetGraph().Legend().IsVisible(false);
            miniGraph.GetGraph().Legend().Alignment(SVGContentAlignment.TopRight);

            miniGraph.SetDrawLabels(true);
            miniGraph.GetGraph().Plot().IsEnabled(false);

            miniGraph.SettingsClicked += miniGraph_Click;


            // Mini switch button;
            this.miniSwitch = new IconButton()
            {
                ImagePath = StringTable.GetPopOutIconPath(),
                OnClick = miniSwitch_Click,
                ToolTipText = StringTable.GetPopOutToolTip()
            };
            // Both buttons are inserted at index 0, so the close button, inserted second, ends up
            // before the switch.
            miniGraph.GetButtons().Insert(0, miniSwitch);

            // Close button;
            miniGraph.GetButtons().Insert(0, new IconButton()
            {
                ImagePath = StringTable.GetCloseIconPath(),
                OnClick = closeButton_Click,
                ToolTipText = StringTable.GetString10()
            });

            floatPanel.Controls.Add(miniGraph);



            gameCanvas.Resize += new EventHandler(gameCanvas_Resize);
            gameCanvas.FormClosed += new FormClosedEventHandler(gameCanvas_FormClosed);
            AttachContextMenu(miniGraph);
            // Because nightMode starts true, this call returns at once; the graph theme was
            // already applied directly above.
            ApplyTheme(true);
            updateFloatPanel();
        }

        private void miniSwitch_Click()
        {
            if (IsDocked())
            {
                // Move the graph into its own window;
                miniSwitch.ImagePath = StringTable.GetDockIconPath();
                miniSwitch.ToolTipText = StringTable.GetDockToolTip();

                floatPanel.Controls.Remove(miniGraph);
                gameCanvas.Controls.Add(miniGraph);
                // The panel has just lost the chart, so the host relayouts before the window
                // appears.
                miniResizer?.Invoke();

                gameCanvas.Show(gameFloat);
            }
            else
            {
                // Hidden rather than closed, because closing would fire FormClosed and dispose the
                // chart through resetMini; the window is kept for the next pop-out.
                gameCanvas.Hide();
                miniSwitch.ImagePath = StringTable.GetPopOutIconPath();
                miniSwitch.ToolTipText = StringTable.GetPopOutToolTip();

                gameCanvas.Controls.Remove(miniGraph);
                floatPanel.Controls.Add(miniGraph);
            }
            updateFloatPanel();
        }

        public bool IsDocked()
        {
            // Returns false when no chart exists, so a torn-down chart takes the same branches as
            // a popped-out one.
            return miniGraph != null && floatPanel.Controls.Contains(miniGraph);
        }
        private void resetMini()
        {
            // Shared teardown for both closing paths. A docked chart is removed here together with
            // the hidden window, while a popped-out chart arrives through FormClosed, whose window
            // is already closing. Clearing the list means the next AddItem starts a fresh set of
            // plots.
            curElist.Clear();

            if (IsDocked())
            {
                floatPanel.Controls.Remove(miniGraph);
                miniResizer?.Invoke();
                gameCanvas.Dispose();
            }
            if (miniGraph != null)
            {
                miniGraph.Dispose();
            }
            miniGraph = null;

        }
        /// <summary>
        /// Docked sizing is left to the host's resizer. In the pop-out window the chart fills the
        /// client area, and this runs again on each resize.
        /// </summary>
        private void updateFloatPanel()
        {
            if (IsDocked())
            {
                miniResizer?.Invoke();
                return;
            }

            miniGraph.Left = 0;
            miniGraph.Top = 0;
            miniGraph.Size = new Size(gameCanvas.ClientSize.Width, gameCanvas.ClientSize.Height);
        }
        /// <summary>
        /// Both branches end in resetMini: directly when docked, or through the window's FormClosed
        /// handler otherwise.
        /// </summary>
        public void CloseWindow()
        {
            if (IsDocked())
            {
                resetMini();
                return;
            }

            gameCanvas.Close();
        }

        /// <summary>
        /// Adds an element that is not yet listed, and removes one that is.
        /// </summary>
        public void ToggleItem(AnimatedText element)
        {
            if (!curElist.Contains(element))
            {
                AddItem(element);
                return;
            }

            RemoveItem(element);
        }
        public void AddItem(AnimatedText element)
        {
            // Duplicates are ignored, but the plot is still refreshed, which also creates the
            // chart when none exists.
            if (!curElist.Contains(element))
            {
                curElist.Add(element);
            }
            RefreshPlots();
        }
        public void RemoveItem(AnimatedText element)
        {
            if (curElist.Contains(element))
            {
                curElist.Remove(element);

                // Removing the last element tears the chart down instead of drawing an empty one.
                if (curElist.Count == 0)
                {
                    CloseWindow();
                    return;
                }
                RefreshPlots();
            }
        }
        /// <summary>
        /// Needs both an existing chart and WinForms visibility, and that visibility also depends
        /// on the chart's parent being visible.
        /// </summary>
        public bool IsShown() { return miniGraph != null && miniGraph.Visible; }
        public void ApplyTheme(bool night)
        {
            // Skipped when there is no chart or the theme is unchanged; otherwise the window
            // background follows the graph's primary color for the new theme.
            if ((miniGraph == null) || (night == nightMode))
            {
                return;
            }
            nightMode = night;
            miniGraph.GetGraph().ApplyTheme(night);
            Color color = SvgHelpers.ToDrawingColor(miniGraph.GetGraph().PrimaryColor());
            gameCanvas.BackColor = color;
            miniGraph.Redraw();
        }
        public void RefreshPlots()
        {
            // Makes sure the chart exists, then rebuilds every series from curElist.
            showGraphCanvas();
            miniGraph.GetGraph().Elements().Clear();
            // The palette index advances only for elements that actually get plotted, so colors
            // stay consecutive: a function, then a relation that cannot be drawn, then another
            // function use colors 0 and 1.
            int mm = -1;
            foreach (AnimatedText e in curElist)
            {
                Expression2 f = null;
                Equation func = e.PendingChanges.GetEquation();
                // Cases are tried in order. A function solvable for x draws its left side as a
                // curve. A relation is solved for the name YVariableName defaults to and passed to
                // paintFormula, otherwise solved for the name XVariableName defaults to and drawn
                // as a curve, otherwise drawn as an implicit contour. Anything else is skipped.
                if (e.PendingChanges.IsFunction() && func.CanSolveForX())
                {
                    mm++;
                    f = func.GetLeft();
                    paintMatrix(f, mm, func.GetRelation());
                }
                else
                    if (e.PendingChanges.IsRelation())
                    {
                        if (func.CanSolveForY())
                        {
                            mm++;
                            f = func.SolveFor(StringTable.GetString39());
                            paintFormula(StringTable.GetString39(), f, mm);
                        }
                        else if (func.CanSolveForX())
                        {
                            mm++;
                            f = func.SolveFor(StringTable.GetString199());
                            paintMatrix(f, mm, func.GetRelation());
                        }
                        else if (func.IsImplicit())
                        {
                            mm++;
                            paintTransform(func, mm);
                        }
                    }
            }
            miniGraph.Redraw();
        }
        private void paintFormula(string name, Expression2 formula, int index)
        {
            // if Y variable has value;
            List<string> varialbes = formula.GetVariables();
            // A constant level is drawn only when the formula does not use the solved name itself
            // and every variable it does use has a dictionary value; a formula with no variables
            // is always drawn this way. Example: with a = 3 in the dictionary, a formula 2*a gives
            // a threshold series at 6.
            bool createY = true;
            if (varialbes.Count > 0)
            {
                if (varialbes.Contains(name))
                {
                    createY = false;
                }
                else
                {
                    foreach (string a in varialbes)
                    {
                        if (!variable.ContainsKey(a))
                        {
                            createY = false;
                            break;
                        }
                    }
                }
            }

            if (createY)
            {
                ThresholdShadeSeries qf = new ThresholdShadeSeries((float)formula.Evaluate(variable));
                qf.LineColor(PaletteLookup.GetColor(index));
                qf.LineWidth(2f);
                qf.ShowMarkers(false);
                miniGraph.GetGraph().Elements().Add(qf);
                qf.Text(name + StringTable.GetString153() + formula.ToString());
                return;
            }
            // Otherwise a function series with only color and label is added; no Function is
            // assigned to it here.
            FunctionSeries qfm = new FunctionSeries();
            qfm.LineColor(PaletteLookup.GetColor(index));
            miniGraph.GetGraph().Elements().Add(qfm);
            qfm.Text(name + StringTable.GetString153() + formula.ToString());
            return;
        }
        private void paintMatrix(Expression2 matrix, int index, MathEquality logic)
        {
            // Chooses the free argument. With one variable, that variable is used. With several,
            // the argument is the name YVariableName defaults to, which must be present, and every
            // other variable must have a dictionary value.
            string name = StringTable.GetString3();
            List<string> varialbes = matrix.GetVariables();
            bool createY = true;
            if (varialbes.Count == 1)
            {
                name = varialbes[0];
            }
            else if (varialbes.Count > 1)
            {
                name = StringTable.GetString39();
                if (!varialbes.Contains(name))
                {
                    createY = false;
                }
                else
                {
                    foreach (string a in varialbes)
                    {
                        if (!a.Equals(name) && !variable.ContainsKey(a))
                        {
                            createY = false;
                            break;
                        }
                    }
                }
            }
            // The expression must also be numeric before a function is attached; if it is not, the
            // series is added without one.
            createY = createY && matrix.IsNumeric();
            FunctionSeries qfm = new FunctionSeries();
            if (createY)
            {
                // The lambda writes each x into a copy of the dictionary taken now, so the shared
                // dictionary is never modified and later parameter changes need another
                // RefreshPlots.
                Dictionary<string, double> values = new Dictionary<string, double>(variable);
                qfm.Function = x =>
                {
                    values[name] = x;
                    return (float)matrix.Evaluate(values);
                };
            }
            qfm.LineColor(PaletteLookup.GetColor(index));
            qfm.LineWidth(2f);
            qfm.ShowMarkers(false);
            // Strict inequalities are drawn dashed (6 on, 6 off), any inequality sets the shading
            // side, and equality gets neither.
            if (logic.Equals(MathEquality.GreaterThan) || logic.Equals(MathEquality.LessThan))
            {
                qfm.DashPattern(new float[] { 6, 6 });
            }
            if (logic.Equals(MathEquality.GreaterThan) || logic.Equals(MathEquality.GreaterThanOrEqual))
            {
                qfm.ShadeDirection(GraphShadeDirection.GreaterThan);
            }
            else if (logic.Equals(MathEquality.LessThan) || logic.Equals(MathEquality.LessThanOrEqual))
            {
                qfm.ShadeDirection(GraphShadeDirection.LessThan);
            }
            miniGraph.GetGraph().Elements().Add(qfm);
            qfm.Text(StringTable.GetFunctionPrefix() + matrix.ToString());
        }
        private void paintTransform(Equation gf, int index)
        {
            // A function is attached only if both axis names appear, every other variable has a
            // dictionary value and both sides are numeric.
            string xName = StringTable.GetString39();
            string yName = StringTable.GetString199();
            List<string> varialbes = gf.GetVariables();
            bool createY = true;
            if (!(varialbes.Contains(xName) && varialbes.Contains(yName)))
            {
                createY = false;
            }

            foreach (string a in varialbes)
            {
                if (!a.Equals(xName) && !a.Equals(yName) && !variable.ContainsKey(a))
                {
                    createY = false;
                }
            }

            createY = createY && gf.GetLeft().IsNumeric()
                        && gf.GetRight().IsNumeric();

            ContourShader qfm = new ContourShader();
            if (createY)
            {
                Dictionary<string, double> gvar = new Dictionary<string, double>(variable);
                // The contour value is the left side minus the right side evaluated at the point,
                // so the equation holds where it is zero. Both coordinates are written into a copy
                // of the dictionary.
                qfm.Function = (x, y) =>
                {
                    gvar[xName] = x;
                    gvar[yName] = y;
                    return (float)(gf.GetLeft().Evaluate(gvar) - gf.GetRight().Evaluate(gvar));
                };
            }
            qfm.LineColor(PaletteLookup.GetColor(index));
            qfm.LineWidth(2f);
            qfm.ShowMarkers(false);
            MathEquality logic = gf.GetRelation();
            if (logic.Equals(MathEquality.GreaterThan) || logic.Equals(MathEquality.LessThan))
            {
                qfm.DashPattern(new float[] { 6, 6 });
            }
            if (logic.Equals(MathEquality.GreaterThan) || logic.Equals(MathEquality.GreaterThanOrEqual))
            {
                qfm.ShadeDirection(GraphShadeDirection.GreaterThan);
            }
            else if (logic.Equals(MathEquality.LessThan) || logic.Equals(MathEquality.LessThanOrEqual))
            {
                qfm.ShadeDirection(GraphShadeDirection.LessThan);
            }
            miniGraph.GetGraph().Elements().Add(qfm);
            qfm.Text(gf.ToString());
        }

        private void openGraphAttrible()
        {
            // A single validator is shared by the four range fields.
            FieldValidator rangeValidator = new FieldValidator(StringTable.GetRangeFieldName(), false, true);
            AxisScale xLim = miniGraph.GetGraph().StartHandle().GetRange();
            AxisScale yLim = miniGraph.GetGraph().EndHandle().GetRange();
            rangeValidator.AddRule(new RangeRule(double.MinValue, double.MaxValue, StringTable.GetString3()));

            ModalDialog editMiniAttribleForm = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.LARGE);

            // Every field is prefilled from the graph's current settings, with x read from
            // StartHandle and y from EndHandle.
            TextInputPanel lineWidth = editMiniAttribleForm.AddTextField(StringTable.GetString108(), 1f, miniGraph.GetGraph().Plot().StrokeWidth().ToString(), false, StringTable.GetString3(), null);
            TextInputPanel xStep = editMiniAttribleForm.AddTextField(StringTable.GetXStepLabel(), 0.5f, miniGraph.GetGraph().StartHandle().TickInterval().ToString(), false, StringTable.GetString3(), null);
            TextInputPanel yStep = editMiniAttribleForm.AddTextField(StringTable.GetYStepLabel(), 0.5f, miniGraph.GetGraph().EndHandle().TickInterval().ToString(), false, StringTable.GetString3(), null);

            editMiniAttribleForm.AddControl(ControlFactory.CreateTextBox(StringTable.GetXRangeTitle(), 100, 0, 0), 1f, false, StringTable.GetString3());
            TextInputPanel xRangeMin = editMiniAttribleForm.AddTextField(StringTable.GetMinXLabel(), 0.5f, NumberFormatter.Format(xLim.Minimum(), 5), false, StringTable.GetString3(), rangeValidator);
            TextInputPanel xRangeMax = editMiniAttribleForm.AddTextField(StringTable.GetMaxXLabel(), 0.5f, NumberFormatter.Format(xLim.Maximum(), 5), false, StringTable.GetString3(), rangeValidator);
            editMiniAttribleForm.AddControl(ControlFactory.CreateTextBox(StringTable.GetYRangeTitle(), 100, 0, 0), 1f, false, StringTable.GetString3());
            TextInputPanel yRangeMin = editMiniAttribleForm.AddTextField(StringTable.GetMinYLabel(), 0.5f, NumberFormatter.Format(yLim.Minimum(), 5), false, StringTable.GetString3(), rangeValidator);
            TextInputPanel yRangeMax = editMiniAttribleForm.AddTextField(StringTable.GetMaxYLabel(), 0.5f, NumberFormatter.Format(yLim.Maximum(), 5), false, StringTable.GetString3(), rangeValidator);

            CheckBox gridBox = ControlFactory.CreateCheckBox(StringTable.GetGridLabel(), 30, 0, 0, miniGraph.GetGraph().StartHandle().ShowGridLines());
            editMiniAttribleForm.AddControl(gridBox, 0.5f, false, StringTable.GetString3());
            CheckBox ticksBox = ControlFactory.CreateCheckBox(StringTable.GetTicksLabel(), 30, 0, 0, miniGraph.GetGraph().StartHandle().ShowMajorTicks());
            editMiniAttribleForm.AddControl(ticksBox, 0.5f, false, StringTable.GetString3());
            CheckBox tagVisibleBox = ControlFactory.CreateCheckBox(StringTable.GetString143(), 30, 0, 0, miniGraph.GetGraph().Legend().IsVisible());
            editMiniAttribleForm.AddControl(tagVisibleBox, 0.5f, true, StringTable.GetString3());

            List<string> optionList = Enum.GetValues(typeof(ContentAlignment)).Cast<ContentAlignment>().Select(v => v.ToString()).ToList();
            ComboBoxField tagLoc = editMiniAttribleForm.AddDropDown(StringTable.GetLegendPositionLabel(), optionList, 1f, miniGraph.GetGraph().Legend().Alignment().ToString(), false, StringTable.GetString3(), null);
            List<string> optionList1 = new List<string>() { StringTable.GetShadeAboveOption(), StringTable.GetShadeBelowOption() };
            // The shading dropdown stands for Plot().IsInteractive: index 0 when it is true and
            // index 1 when it is false; saving applies the same mapping in reverse.
            ComboBoxField shadeDir = editMiniAttribleForm.AddDropDown(StringTable.GetShadeDirectionLabel(), optionList1, 1f, optionList1[!miniGraph.GetGraph().Plot().IsInteractive() ? 1 : 0], false, StringTable.GetString3(), null);

            void saveAttrible(object sender, EventArgs e)
            {
                // An invalid field, or a minimum that is not below its maximum, keeps the dialog
                // open; a range error is shown on the max field.
                if (!editMiniAttribleForm.AreInputsValid())
                {
                    return;
                }
                float xMin = Convert.ToSingle(xRangeMin.GetValue());
                float xMax = Convert.ToSingle(xRangeMax.GetValue());
                float yMin = Convert.ToSingle(yRangeMin.GetValue());
                float yMax = Convert.ToSingle(yRangeMax.GetValue());

                if (xMin >= xMax)
                {
                    xRangeMax.SetHintText(StringTable.GetInvalidRangeMessage());
                    return;
                }
                if (yMin >= yMax)
                {
                    yRangeMax.SetHintText(StringTable.GetInvalidRangeMessage());
                    return;
                }

                // CreateNice supplies a scale for the range, and the bounds are then set back to
                // exactly what was typed.
                xLim = AxisScale.CreateNice(xMin, xMax, 10f, true);
                yLim = AxisScale.CreateNice(yMin, yMax, 10f, true);
                xLim.Minimum(xMin);
                xLim.Maximum(xMax);
                yLim.Minimum(yMin);
                yLim.Maximum(yMax);

                miniGraph.GetGraph().StartHandle().SetRange(xLim);
                miniGraph.GetGraph().EndHandle().SetRange(yLim);

                miniGraph.GetGraph().Plot().StrokeWidth(Convert.ToInt32(lineWidth.GetValue()));
                miniGraph.GetGraph().StartHandle().TickInterval(Convert.ToSingle(xStep.GetValue()));
                miniGraph.GetGraph().EndHandle().TickInterval(Convert.ToSingle(yStep.GetValue()));
                // The grid and tick checkboxes were prefilled from the horizontal axis only but
                // are applied to both axes.
                miniGraph.GetGraph().StartHandle().ShowGridLines(gridBox.Checked);
                miniGraph.GetGraph().EndHandle().ShowGridLines(gridBox.Checked);
                miniGraph.GetGraph().StartHandle().ShowMajorTicks(ticksBox.Checked);
                miniGraph.GetGraph().EndHandle().ShowMajorTicks(ticksBox.Checked);

                miniGraph.GetGraph().Legend().IsVisible(tagVisibleBox.Checked);
                // The options come from System.Drawing.ContentAlignment names and are parsed into
                // SVGContentAlignment by name, so the chosen name must also exist there, or
                // Enum.Parse throws.
                miniGraph.GetGraph().Legend().Alignment((SVGContentAlignment)Enum.Parse(typeof(SVGContentAlignment), tagLoc.GetValue()));
                miniGraph.GetGraph().Plot().IsInteractive(shadeDir.Selector.SelectedIndex == 0);
                editMiniAttribleForm.Dismiss();
                miniGraph.Redraw();
            }

            editMiniAttribleForm.AddLabel(StringTable.GetSettingsNote());
            editMiniAttribleForm.AddCancelButton(StringTable.GetString130());
            editMiniAttribleForm.PrependActionButton(StringTable.GetApplyText(), null, saveAttrible, StringTable.GetString3(), StringTable.GetString3());

            editMiniAttribleForm.ShowDialog();
        }

        /// <summary>
        /// Static, so it can be used with any chart. A right click opens the menu at the click
        /// point, offering to copy a captured image to the clipboard or to save the chart's size.
        /// </summary>
        public static void AttachContextMenu(ChartControl miniGraph)
        {
            // Action of click on any button;
            void lblcttclick()
            {
                Clipboard.SetImage(miniGraph.CaptureImage(2000));
            }
            void savesz() { miniGraph.SaveSizeToJson(); }

            ContextMenuBuilder pmgMagButtonList = new ContextMenuBuilder();
            pmgMagButtonList.AddItem(StringTable.GetCopyImageText(), ImageCatalog.CopyImage, lblcttclick, Keys.None);
            pmgMagButtonList.AddItem(StringTable.GetSaveSizeText(), ImageCatalog.SettingsImage, savesz, Keys.None);
            miniGraph.MouseClick += delegate(Object o, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    pmgMagButtonList.ShowAt(miniGraph, e.Location);
                }
            };
        }

        private void miniGraph_Click()
        {
            openGraphAttrible();
        }

        private void closeButton_Click()
        {
            CloseWindow();
        }

        private void gameCanvas_Resize(object sender, EventArgs e)
        {
            updateFloatPanel();
        }

        /// <summary>
        /// Runs for the pop-out window only when it is actually closed, not when the switch hides
        /// it.
        /// </summary>
        private void gameCanvas_FormClosed(object sender, FormClosedEventArgs e)
        {
            resetMini();
        }
    }
}
