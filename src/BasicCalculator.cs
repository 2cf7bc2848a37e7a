using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Basic calculator to evaluate math equations
/// </summary>
public class BasicCalculator
{
    /// <summary><c>fontStyle</c>: Button font</summary>
    private static Font fontStyle = new Font(Localization.Strings.sfv(), 12, FontStyle.Bold);
    /// <summary><c>calcStyle</c>: Equation font</summary>
    private static Font calcStyle = new Font(Localization.Strings.sfv(), 12, FontStyle.Regular);
    /// <summary><c>resStyle</c>: Result font</summary>
    private static Font resStyle = new Font(Localization.Strings.sfv(), 12, FontStyle.Bold);
    /// <summary><c>menuStyle</c>: Menu font</summary>
    private static Font menuStyle = new Font(Localization.Strings.sfv(), 12, FontStyle.Regular);

    /// <summary><c>menuColor</c>: Menu color</summary>
    public static Color menuColor = ColorTranslator.FromHtml(Localization.Strings.sfw());
    /// <summary><c>delDiv</c>: division string</summary>
    private static string delDiv = Localization.Strings.sfx();
    /// <summary><c>delMult</c>: multiplier string</summary>
    private static string delMult = Localization.Strings.sfy();
    /// <summary><c>delAdd</c>: add string</summary>
    private static string delAdd = Localization.Strings.sfu();
    /// <summary><c>delSub</c>: subtractor string</summary>
    private static string delSub = Localization.Strings.sfz();
    /// <summary><c>delClear</c>: clear string</summary>
    private static string delClear = Localization.Strings.sga();
    /// <summary><c>delDel</c>: delete string</summary>
    private static string delDel = Localization.Strings.sgb();
    /// <summary><c>delEquals</c>: equals string</summary>
    private static string delEquals = Localization.Strings.sfs();
    /// <summary><c>delSqrt</c>: square root string</summary>
    private static string delSqrt = Localization.Strings.sgc();
    /// <summary><c>delDec</c>: decimal point string</summary>
    private static string delDec = Localization.Strings.sfo();

    /// <summary><c>noIgnoreChars</c>: stores special operators</summary>
    private static string[] noIgnoreChars = new string[] {delAdd, delSub, delSub, delMult, delDiv};
    /// <summary><c>resFront</c>: result text message when program starts or when clearing text</summary>
    private static string resFront = Localization.Strings.sfh();
    /// <summary><c>noIgnoreCharsMap</c>: Maps <c>noIgnoreChars</c> to their matching mathematical operators for <c>evaluateMathString</c> input</summary>
    private static Dictionary<string, string> noIgnoreCharsMap = new Dictionary<string, string>();
    /// <summary><c>initialized</c>: Whether <c>noIgnoreCharsMap</c> has been initialized</summary>
    private static bool initialized = false;
    /// <summary><c>performingOperation</c>: Whether calculator is currently performing an operation</summary>
    private static bool performingOperation = false;

    /// <summary><c>mloop</c>: regex pattern for multiplication or division (unused)</summary>
    private static string mloop = Localization.Strings.sgd();
    /// <summary><c>postProc</c>: regex pattern for division</summary>
    private static string postProc = Localization.Strings.sge();
    /// <summary><c>pProc</c>: regex pattern for multiplication</summary>
    private static string pProc = Localization.Strings.sgf();
    /// <summary><c>tProc</c>: regex pattern for addition</summary>
    private static string tProc = Localization.Strings.sgg();
    /// <summary><c>nProc</c>: regex pattern for subtraction</summary>
    private static string nProc = Localization.Strings.sgh();
    /// <summary><c>numProc</c>: regex pattern to find numerical values</summary>
    private static string numProc = Localization.Strings.sgi();

    /// <summary><c>sigfigs</c>: number of significant figures to round results to</summary>
    private static int sigfigs = 8;

    /// <summary><c>cPCtrl</c>: control the calculator is drawn onto</summary>
    private Control cPCtrl;
    /// <summary><c>calcTextBox</c>: equation textbox</summary>
    private TextBox calcTextBox;
    /// <summary><c>resTextBox</c>: result textbox</summary>
    private TextBox resTextBox;
    /// <summary><c>unitLength</c>: button width in pixels</summary>
    private int unitLength;
    /// <summary><c>calcShows</c>: non-calculator controls</summary>
    private Control[] calcShows;

    /// <summary>Whether the calculator is visible</summary>
    public bool Visible
    {
        // Reflects the panel's own Visible flag as set through CloseCalc.
        get { return calculatorLayout.Visible; }
    }

    /// <summary><c>calculatorLayout</c>: panel holding the whole calculator</summary>
    private FlowLayoutPanel calculatorLayout = new FlowLayoutPanel();
    private Color numColor = Color.White;
    private Color buttonBG = ColorTranslator.FromHtml(Localization.Strings.sew());
    private Color operColor = ColorTranslator.FromHtml(Localization.Strings.sex());
    private Color screenColor = ColorTranslator.FromHtml(Localization.Strings.sey());
    private Color buttonFG = Color.Black;
    private Color opFG = Color.White;
    private Color menuFront = Color.White;
    private int marginLength = 4;
    private int buttonLength = 20;
    private ToolTip TTView = new ToolTip();
    private SystemSound errorSound = SystemSounds.Beep;
    /// <summary>
    /// Equation and last character start at resFront, the same state clearFields restores.
    /// </summary>
    private string calcTxt = resFront;
    private string readableTxt = resFront;
    private string compTxt = Localization.Strings.sez();
    private string lastChar = resFront;

    /// <summary>calculator constructor</summary>
    /// <param name="parentCtrl">Control of form to draw calculator onto</param>
    /// <param name="calcShws">Array of controls (besides instruction labels) to show on calculator close event</param>
    /// <param name="buttonHeight">Button height in pixels</param>
    public BasicCalculator(Control parentCtrl, Control[] calcShws, int buttonHeight)
    {
        Initialize();
        buttonLength = buttonHeight;
        cPCtrl = parentCtrl;
        // Buttons are 1.5 times as wide as they are tall, using integer division. A height of 20
        // gives 30 px and a height of 25 gives 37 px.
        unitLength = 3 * buttonLength / 2;
        calcShows = calcShws;
        // black font color for white background, white font color for black background
        buttonFG = CalculateFontColor(numColor);
        // The operator font colour is chosen against the operator background so the text stays
        // readable.
        opFG = CalculateFontColor(buttonBG);
        // The equals text colour is chosen against its operator colour, with explicit white and
        // black choices.
        menuFront = CalculateFontColor(operColor, Color.White, Color.Black);
        // generate calculator
        generateCalculator();
        // attach custom close event for calculator
        attachCustomCloseEvent();
    }

    /// <summary>set font family of calculator</summary>
    /// <param name="fontFamily">font family name</param>
    public static void SetFontFamily(FontFamily fontFamily)
    {
        // The fonts are copied into controls when they are created, so only calculators built
        // after this call use the new family. The button font is not changed here.
        calcStyle = new Font(fontFamily, calcStyle.Size, calcStyle.Style);
        resStyle = new Font(fontFamily, resStyle.Size, resStyle.Style);
        menuStyle = new Font(fontFamily, menuStyle.Size, menuStyle.Style);
    }

    /// <summary>Initialize mapping of operator buttons to mathematical operators</summary>
    public static void Initialize()
    {
        // The map is static and shared, so later constructor calls return here without rewriting
        // it.
        if (initialized) return;
        noIgnoreCharsMap[delAdd] = delAdd;
        noIgnoreCharsMap[delSub] = delSub;
        // The multiplication and division button strings map to different operator strings, while
        // addition and subtraction map to themselves.
        noIgnoreCharsMap[delMult] = Localization.Strings.sfa();
        noIgnoreCharsMap[delDiv] = Localization.Strings.sfb();
        // set initialized to true
        initialized = true;
    }

    /// <summary>add <c>calculatorLayout</c> panel to existing form</summary>
    private void generateCalculator()
    {
        // aggregate flow layout panels into "parent panel"
        calculatorLayout = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.White,
        };
        // Panels are added top-down in this order: menu, screen, then buttons.
        calculatorLayout.Controls.Add(initializeMenu());
        calculatorLayout.Controls.Add(initializeScreen());
        calculatorLayout.Controls.Add(initializeButtons());

        // add flow layout to combined FlowLayoutPanel
        cPCtrl.Controls.Add(calculatorLayout);
        // Draws the calculator above the parent's other child controls.
        calculatorLayout.BringToFront();

    }

    /// <summary>Initializes menu panel, including exit buttons</summary>
    /// <returns>Panel containing menu panel</returns>
    private Panel initializeMenu()
    {
        // Four button widths plus five margins match the button grid below. With unit 30 and
        // margin 4 this is 120 + 20 = 140 px.
        int mWidth = 4 * unitLength + 5 * marginLength;
        int mHeight = 35;
        Color mBorderColor = CalculateFontColor(menuColor);

        Panel menuHolder = new Panel
        {
            Width = mWidth,
            Height = mHeight,
            BackColor = menuColor,
            Margin = new Padding(0)
        };
        Label menuLabel = new Label
        {
            Text = Localization.Strings.sfc(),
            Width = mHeight,
            Height = mHeight,
            Font = menuStyle,
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = menuColor,
            ForeColor = mBorderColor,
            Dock = DockStyle.Fill,
            Cursor = Cursors.SizeAll
        };
        // Down, move and up on the title label together drag the whole calculator.
        menuLabel.MouseDown += new MouseEventHandler(MenuLabel_MouseDown);
        menuLabel.MouseUp += new MouseEventHandler(MenuLabel_MouseUp);
        menuLabel.MouseMove += new MouseEventHandler(MenuLabel_MouseMove);
        TTView.SetToolTip(menuLabel, Localization.Strings.sfd());
        Label exitLabel = new Label
        {
            Width = mHeight,
            Height = mHeight,
            Font = new Font(Localization.Strings.sfe(), 15, FontStyle.Bold),
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = Color.Maroon,
            ForeColor = Color.White,
            Text = Localization.Strings.sff(),
            Dock = DockStyle.Right,
            Cursor = Cursors.Hand
        };
        // The exit label closes the calculator and shows the form's controls again.
        exitLabel.Click += new EventHandler(handleExitBtnClick);
        TTView.SetToolTip(exitLabel, Localization.Strings.sfg());

        menuHolder.Controls.Add(menuLabel);
        menuHolder.Controls.Add(exitLabel);

        return menuHolder;
    }

    /// <summary>Initializes "screen" panel. Contains <c>calcTextBox, resTextBox</c></summary>
    /// <returns>FlowLayoutPanel containing screen controls</returns>
    private FlowLayoutPanel initializeScreen()
    {
        // screen width = 4 * unitwidth + 5 * 4
        // textboxwidth = screenWidth - 2 * innerMarginLength - 2 * 4
        int innerMarginLength = 2;
        // This simplifies to 4 * unit + margin - 2 * innerMargin. With unit 30, margin 4 and
        // innerMargin 2 it gives 120 + 4 - 4 = 120 px.
        int textWidth = 4 * unitLength + 3 * marginLength - 2 * innerMarginLength - 2 * marginLength;
        // calcTextBox: equation
        calcTextBox = new TextBox
        {
            Font = calcStyle,
            Width = textWidth,
            ReadOnly = true,
            BackColor = Color.White,
            ForeColor = Color.Black,
            BorderStyle = BorderStyle.None,
            TextAlign = HorizontalAlignment.Right,
            Margin = new Padding(marginLength, marginLength, marginLength, 0),
            Text = Localization.Strings.sez()
        };

        // resTextBox: result
        resTextBox = new TextBox
        {
            Font = resStyle,
            Width = textWidth,
            ReadOnly = true,
            BackColor = Color.White,
            ForeColor = Color.Black,
            BorderStyle = BorderStyle.None,
            TextAlign = HorizontalAlignment.Right,
            Margin = new Padding(marginLength),
            Text = resFront
        };
        FlowLayoutPanel innerHolder = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            BackColor = Color.White,
            Margin = new Padding(innerMarginLength),
        };
        innerHolder.Controls.Add(calcTextBox);
        innerHolder.Controls.Add(resTextBox);

        return new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            BackColor = screenColor,
            Margin = new Padding(marginLength),
            Controls = { innerHolder }
        };
    }
    /// <summary>Creates flow layout panel containing collection of buttons panels for calculator
    /// 
    /// init panels: init panels for each column and row of calculator. Attach each "column flow layout panel" to "initbuttons"
    /// </summary>
    private FlowLayoutPanel initializeButtons()
    {
        FlowLayoutPanel innerBtnPane = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Padding = new Padding(0),
            Margin = new Padding(0),
        };
        FlowLayoutPanel firstColumn = createButtonCol(new string[] { delClear, Localization.Strings.sfi(), Localization.Strings.sfj(), Localization.Strings.sfk(), Localization.Strings.sfh() });
        FlowLayoutPanel secondColumn = createButtonCol(new string[] { delDel, Localization.Strings.sfl(), Localization.Strings.sfm(), Localization.Strings.sfn(), Localization.Strings.sfo() });
        FlowLayoutPanel thirdColumn = createButtonCol(new string[] { delDiv, Localization.Strings.sfp(), Localization.Strings.sfq(), Localization.Strings.sfr(), delSqrt });
        // Only four entries here, because the equals button below is double height.
        FlowLayoutPanel lastColumn = createButtonCol(new string[] { delMult, delSub, delAdd, delEquals });
        // Adds a right margin so the last column is not flush with the panel edge.
        lastColumn.Margin = new Padding(marginLength, 0, marginLength, marginLength);

        innerBtnPane.Controls.Add(firstColumn);
        innerBtnPane.Controls.Add(secondColumn);
        innerBtnPane.Controls.Add(thirdColumn);
        innerBtnPane.Controls.Add(lastColumn);
        return innerBtnPane;
    }
    /// <summary>Create individual column of numbers and operations on calculator (for <c>initButtons</c> helper function)</summary>
    /// <param name="col">
    /// - Column of buttons inputted from <c>initButtons</c>, so it has which buttons in order from
    /// top to bottom
    /// </param>
    private FlowLayoutPanel createButtonCol(string[] col)
    {
        FlowLayoutPanel res = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = new Padding(marginLength, 0, 0, marginLength),
            Padding = new Padding(0),
        };
        foreach (String c in col)
        {
            Button abuild = createButton(c);
            res.Controls.Add(abuild);
        }
        return res;
    }

    /// <summary>Create individual number or operation button for calculator (for <c>createButtonCol</c> helper function)</summary>
    /// <param name="btnChar">
    /// Character of the button (used as both an identifier and <c>Button.Text</c>)
    /// </param
    private Button createButton(string btnChar)
    {
        Button res = new Button
        {
            Font = fontStyle,
            Text = btnChar,
            TextAlign = ContentAlignment.MiddleCenter,
            Margin = new Padding(0, marginLength, 0, 0),
            FlatStyle = FlatStyle.Flat,
            Width = unitLength,
            Height = buttonLength,
            Cursor = Cursors.Hand,
        };
        // btnChar must be non-empty, because ConvertToUtf32 throws on index 0 of an empty string.
        // Only the first code point is inspected.
        int asciiNum = char.ConvertToUtf32(btnChar, 0);
        // Codes 48 through 57 are the ASCII digits '0' to '9'. Digit, decimal and square root
        // buttons share the number colours.
        if ((asciiNum > 47 && asciiNum <= 57) || btnChar.Equals(delDec) || btnChar.Equals(delSqrt))
        {
            res.BackColor = numColor;
            res.ForeColor = buttonFG;
        }
        else if (btnChar.Equals(delEquals))
        {
            res.BackColor = operColor;
            res.ForeColor = menuFront;
            // The equals button spans two rows plus the gap between them, for example 2 * 20 + 4 =
            // 44 px. This lets the four-button last column match the five-button columns in
            // height.
            res.Height = 2 * buttonLength + marginLength;
        }
        else
        {
            res.BackColor = buttonBG;
            res.ForeColor = opFG;
        }
        res.Click += new EventHandler(handleClick);
        return res;
    }

    /// <summary>
    /// Handles actions to take when clicking button.
    /// Different actions based on button type:
    /// Number buttons: add contents to equation textbox
    /// Special operators (+,-,*,/): add operator to equation textbox
    /// Equals button: Call mathString evaluation function and show result
    /// </summary>
    /// <param name="sender">
    /// Sender of the event handler: should always be a calculator button
    /// </param
    /// <param name="e">
    /// Parameters of the event handler: unused here
    /// </param>
    private void handleClick(object sender, EventArgs e)
    {
        // The cast assumes the sender is a Button, as every createButton result is.
        string btnChar = (sender as Button).Text;
        // After a result is shown, a repeated equals press is ignored until some other input
        // arrives.
        if (performingOperation && btnChar.Equals(delEquals)) return;
        // After a result, a digit, decimal or other non-operator starts a new equation. An
        // operator or square root continues from the result.
        if (performingOperation && !noIgnoreCharsMap.ContainsKey(btnChar) && !delSqrt.Equals(btnChar))
        {
            // clear textbox after "performOperation"
            calcTxt = resFront;
        }

        // Don't allow special operators to follow special operators
        if (
           noIgnoreChars.Contains(btnChar)
           && noIgnoreChars.Contains(lastChar)
           ) return;
        // Don't allow decimal point to follow decimal point
        if (
              lastChar.Equals(delDec)
              && lastChar.Equals(btnChar)
            )
            return;
        // Cleared only after the rejection checks above, so a rejected press leaves the
        // post-result state unchanged.
        performingOperation = false;

        if (numCheck(btnChar))
        {
            // Replace the initial value with the first digit
            if (calcTxt.Equals(resFront))
            {
                calcTxt = Localization.Strings.sez();
            }
            // Add numerical values to equation textbox
            calcTxt += btnChar;
            lastChar = btnChar;
        }
        else if (delDec.Equals(btnChar))
        {
            // A decimal point is appended only when the number returned by findNumberBeingTyped
            // has none yet. lastChar is left unchanged here.
            if (!findNumberBeingTyped().Contains(delDec))
            {
                calcTxt += btnChar;
            }
        }
        else if (noIgnoreCharsMap.ContainsKey(btnChar))
        {
            calcTxt += btnChar;
            lastChar = btnChar;
        }
        else if (delSqrt.Equals(btnChar))
        {
            // Take square root of each number in equation
            calcTxt = sqrtProcess();
        }
        else if (btnChar.Equals(delDel))
        {
            // Delete last character in equation textbox
            deleteLast();
        }
        else if (btnChar.Equals(delClear))
        {
            // Delete all characters in equation textbox
            clearFields();
        }
        else if (btnChar.Equals(delEquals))
        {
            // Perform mathematical operations
            doMath();
        }

        updateTextboxes();
    }

    /// <summary>find color set to act as border/font for button control</summary>
    /// <param name="inputter">Input color</param>
    /// <param name="light">light color but default white</param>
    /// <param name="dark">dark color but default black</param>
    /// <returns>
    /// 'light' if perceived brightness of 'color' is low
    /// 'dark' if perceived brightness of 'color' is high
    /// </returns>
    private static Color CalculateFontColor(Color inputter, Color? light = null, Color? dark = null)
    {
        Color l = light ?? Color.White; // default to white
        Color d = dark ?? Color.Black; // default to black
        // Perceived brightness uses the 0.299/0.587/0.114 RGB weights, and the test is on darkness
        // (1 - brightness). White (255,255,255) gives darkness 0, which is below 0.45, so it
        // returns dark. Black gives 1 and returns light. Mid-grey (128,128,128) gives about 0.498
        // and returns light.
        return ((1 - (0.299 * inputter.R + 0.587 * inputter.G + 0.114 * inputter.B) / 255) < 0.45) ? d : l;
    }

    /// <summary> attach event to open calculator when clicking the original controls (that are
    /// not the calculator)
    /// </summary>
    private void attachCustomCloseEvent()
    {
        foreach (Control c in calcShows)
        {
            // Clicking any of these controls opens the calculator.
            c.Click += new EventHandler(handleCalcOpenButtonClick);
        }
    }

    /// <summary>when user opens calculator, hide all non-calculator controls</summary>
    /// <param name="sender">not used</param>
    /// <param name="e">not used</param>
    private void handleCalcOpenButtonClick(object sender, System.EventArgs e)
    {
        foreach (Control c in calcShows)
        {
            c.Visible = false;
        }

        // Passing true shows the calculator despite the method name.
        CloseCalc(true);
    }

    /// <summary>
    /// Set visibility of menu containing calculator
    /// </summary>
    /// <param name="visibility">visibility of calculator after event (true/false)</param>
    public void CloseCalc(bool visibility)
    {
        // The argument is the resulting visibility, and true shows the panel.
        calculatorLayout.Visible = visibility;
    }

    /// <summary>when user closes calculator, show all non-calculator controls</summary>
    /// <param name="sender">not used</param>
    /// <param name="e">not used</param>
    private void handleExitBtnClick(object sender, EventArgs e)
    {
        // Hides the calculator, then restores every control it hid when opened.
        CloseCalc(false);
        foreach (Control c in calcShows)
        {
            c.Visible = true;
        }
    }

    private void MenuLabel_MouseDown(object sender, MouseEventArgs e)
    {
        // Tag holds the last cursor position in screen coordinates while dragging. It is set only
        // when empty, so a second press during a drag does not reset the anchor.
        var control = sender as Label;
        if (control.Tag == null)
        {
            control.Tag = Cursor.Position;
        }
    }

    private void MenuLabel_MouseUp(object sender, MouseEventArgs e)
    {
        (sender as Control).Tag = null;
    }

    private void MenuLabel_MouseMove(object sender, MouseEventArgs e)
    {
        Control control = (Control)sender;
        if (control.Tag != null)
        {
            // Screen coordinates are used because the panel moves under the cursor, and
            // label-relative coordinates would shift with it.
            Point lastLocation = (Point)control.Tag;
            Point newPosition = Cursor.Position;
            int deltaX = newPosition.X - lastLocation.X;
            int deltaY = newPosition.Y - lastLocation.Y;
            calculatorLayout.Left += deltaX;
            calculatorLayout.Top += deltaY;
            // Storing the new position makes each move apply only the distance since the previous
            // event.
            control.Tag = newPosition;
        }
    }

    private void updateTextboxes()
    {
        // The result box shows the working equation, and the upper box shows the last completed
        // calculation.
        resTextBox.Text = calcTxt; // update result
        calcTextBox.Text = compTxt; // update equation
    }

    private void clearFields()
    {
        calcTxt = resFront;
        // The completed calculation line is cleared along with the input.
        compTxt = Localization.Strings.sez();
        lastChar = resFront;
        updateTextboxes();
    }

    private void deleteLast()
    {
        // At the initial or cleared state there is nothing to delete.
        if (calcTxt.Equals(resFront)) return;
        // clear equation if in performing operation state
        if (performingOperation) calcTxt = resFront;
        // Delete only character if equation is one character
        if (calcTxt.Length == 1)
        {
            calcTxt = resFront;
        }
        // Delete last character only if equation is two characters with negative sign (-5)
        else if (calcTxt.Length == 2 && noIgnoreChars.Contains(calcTxt.Substring(0, 1)))
        {
            // A sign followed by one digit is removed as a unit, so a lone operator is never left
            // behind.
            calcTxt = resFront;
        }
        // Delete the last character on string
        else
        {
            calcTxt = calcTxt.Substring(0, calcTxt.Length - 1);
        }
        // lastChar becomes the last remaining character. After a reset to resFront it takes that
        // value, the same as after clearing.
        lastChar = calcTxt.Substring(calcTxt.Length - 1);
        updateTextboxes();
    }

    private void doMath()
    {
        // Sets readableTxt, which the next line evaluates. It must run first.
        findNumberBeingRead(); // get text to be computed
        string res = evaluateMathString(readableTxt); // compute results
        // Show work
        compTxt = calcTxt + delEquals + res;
        calcTxt = res;
        // Marks the post-result state that handleClick uses to decide whether new input restarts
        // or continues.
        performingOperation = true; // avoid subsequent operators before numbers
        // Reset so an operator is accepted directly after a result.
        lastChar = resFront;
    }

    /// <summary>Check whether or not character is a number</summary>
    /// <param name="btnChar">character input</param>
    /// <returns>
    /// - True if 'btnChar' is a number
    /// - False if 'btnChar' is not a number
    /// </returns>
    private bool numCheck(string btnChar)
    {
        int asciiNum = char.ConvertToUtf32(btnChar, 0);
        return asciiNum >= 48 && asciiNum <= 57;
    }

    /// <summary>
    /// Builds the equation in a form that can be evaluated: drops a trailing operator and
    /// replaces the division and multiplication button symbols by their mathematical operators
    /// </summary>
    /// <returns>String containing equation that can be evaluated</returns>
    private string findNumberBeingRead()
    {
        // Ignore trailing operator
        string strToRead = calcTxt;
        // A trailing operator would leave an incomplete term, so it is dropped before evaluation.
        if (noIgnoreChars.Contains(lastChar))
        {
            strToRead = strToRead.Substring(0, strToRead.Length - 1);
        }
        // Replaces the on-screen division and multiplication symbols with the operators the
        // evaluation patterns expect, the same pairs stored in noIgnoreCharsMap.
        readableTxt = strToRead.Replace(delDiv, Localization.Strings.sfb()).Replace(delMult, Localization.Strings.sfa());
        return readableTxt;
    }

    private string sqrtProcess()
    {
        // Every match of numProc in the equation is replaced by its square root, rounded to
        // sigfigs decimal places.
        return Regex.Replace(
            calcTxt,
            numProc,
            groups => CleanDouble2String(Math.Round(Math.Sqrt(Convert.ToDouble(groups.Value)), sigfigs)
            )
        );
    }

    /// <summary>Remove decimal point if found</summary>
    /// <param name="val">value in double</param>
    /// <returns>'val' in double</returns>
    public static String CleanDouble2String(double val)
    {
        String res = val.ToString();
        // Strips a fixed two-character suffix from the formatted value when the text is longer
        // than two characters.
        if (res.Length > 2 && res.Substring(res.Length - 2).Equals(Localization.Strings.sft()))
        {
            res = res.Substring(0, res.Length - 2);
        }
        return res;
    }

    /// <summary>Finds number being typed in the equation</summary>
    /// <returns>number found in the equation, or <c>resFront</c> if none</returns>
    private string findNumberBeingTyped()
    {
        findNumberBeingRead();
        // The last match in the readable equation is the number being typed.
        MatchCollection numsBeingTyped = Regex.Matches(readableTxt, numProc);
        return numsBeingTyped.Count > 0 ? numsBeingTyped[numsBeingTyped.Count - 1].Value : resFront;
    }

    /// <summary>
    /// Evaluates input string and performs mathematical operations (without paranthesis),
    /// in the order: Division (postProc), Multiplication (pProc), Addition (tProc) and Subtraction (nProc)
    /// </summary>
    /// <param name="inputStr">string to compute</param>
    /// <returns>result of the computation</returns>
    private string evaluateMathString(string inputStr)
    {
        string lastStr;
        // Regex.Replace rewrites only non-overlapping matches in one pass, so a chain such as
        // a/b/c can need several passes. Each loop repeats until a pass leaves the string
        // unchanged. Division runs fully before multiplication, then addition, then subtraction.
        do // Do division first
        {
            lastStr = inputStr;
            inputStr = Regex.Replace(
                inputStr,
                postProc,
                groups =>
                {
                    double firstOperand = Convert.ToDouble(groups.Groups[1].Value);
                    double secondOperand = Convert.ToDouble(groups.Groups[2].Value);
                    return CleanDouble2String(Math.Round(firstOperand / secondOperand, sigfigs));
                }
            );
        } while (!inputStr.Equals(lastStr));
        do // Do multiplication next
        {
            lastStr = inputStr;
            inputStr = Regex.Replace(
                inputStr,
                pProc,
                groups =>
                {
                    double firstOperand = Convert.ToDouble(groups.Groups[1].Value);
                    double secondOperand = Convert.ToDouble(groups.Groups[2].Value);
                    return CleanDouble2String(Math.Round(firstOperand * secondOperand, sigfigs));
                }
            );
        } while (!inputStr.Equals(lastStr));
        do // Then do addition
        {
            lastStr = inputStr;
            inputStr = Regex.Replace(
                inputStr,
                tProc,
                groups =>
                {
                    double firstOperand = Convert.ToDouble(groups.Groups[1].Value);
                    double secondOperand = Convert.ToDouble(groups.Groups[2].Value);
                    string tostr = CleanDouble2String(Math.Round(firstOperand + secondOperand, sigfigs));
                    // A non-negative sum gets the plus string in front so the replaced text still
                    // carries an operator between it and any number on its left. The leading one
                    // is stripped after all passes.
                    if (!tostr.StartsWith(Localization.Strings.sfz())) tostr = Localization.Strings.sfu() + tostr; // add plus sign if not negative
                    return tostr;
                }
            );
        } while (!inputStr.Equals(lastStr));
        do // Finally do subtract
        {
            lastStr = inputStr;
            inputStr = Regex.Replace(
                inputStr,
                nProc,
                groups =>
                {
                    double firstOperand = Convert.ToDouble(groups.Groups[1].Value);
                    double secondOperand = Convert.ToDouble(groups.Groups[2].Value);
                    string tostr = CleanDouble2String(Math.Round(firstOperand - secondOperand, sigfigs));
                    // Same sign rule as the addition pass, so subtraction results keep an explicit
                    // sign while more passes run.
                    if (!tostr.StartsWith(Localization.Strings.sfz())) tostr = Localization.Strings.sfu() + tostr; // add plus sign if not negative
                    return tostr;
                }
            );
        } while (!inputStr.Equals(lastStr));
        // return result, remove leading plus sign
        if (inputStr.StartsWith(Localization.Strings.sfu()))
        {
            inputStr = inputStr.Substring(1, inputStr.Length - 1);
        }
        return inputStr;
    }
}
