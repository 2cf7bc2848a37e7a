/*
 * Builds an on-screen calculator panel inside a host control and evaluates simple expressions that
 * are clicked or typed into its text box. The constructor sizes the buttons from the given width,
 * wires the given opener controls to show the panel, and then builds the title bar, text box and
 * button grid. The field tbCalcText holds the current expression; the button and key handlers edit
 * it and copy it into the text box, and the TextChanged handler filters what the box shows and
 * writes it back. Expressions are split into number and operator lists, and only the first pair is
 * evaluated when an operator or equals arrives. NewInputStarted marks that a result is showing, so
 * the next digit or radix replaces it instead of appending.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Res = Localization.Strings;

public class Calculator
{
    private Control parent;
    private int calculatorWidth;
    private int totalMargins;
    /// <summary>
    /// Digit strings in index order; they decide which buttons get the digit handler and which
    /// characters GetPartsAsDict keeps inside a number.
    /// </summary>
    private string[] digitStrAry = new[] {Res.ZeroStr, Res.OneStr, Res.TwoStr, Res.ThreeStr, Res.FourStr, Res.FiveStr, Res.SixStr, Res.SevenStr, Res.EightStr, Res.NineStr};
    private string[] binaryOperators = new[] { Res.AddOpStr, Res.SubOpStr, Res.MulOpStr, Res.DivOpStr};
    /// <summary>
    /// Matches typed characters in KeyPress; multiplication is recognised by AltMulOpStr here,
    /// which TextChanged later maps to MulOpStr.
    /// </summary>
    private string[] typedOperatorsAry = new[] { Res.AddOpStr, Res.SubOpStr, Res.AltMulOpStr, Res.DivOpStr };
    /// <summary>
    /// Label of the square button: the base string followed by code point 178, the superscript two;
    /// ButtonPanel builds the same text, and XPowerYButton_Click compares against this field.
    /// </summary>
    private string xSqrStr = Res.YSqrBaseStr + char.ConvertFromUtf32(178);
    private const string MulOpKey = "×";
    private const string DivOpKey = "/";
    private const string AddOpKey = "+";
    private const string SubOpKey = "-";
    /// <summary>
    /// Dictionary keys under which GetPartsAsDict stores the operator and number lists that
    /// StringFromDict and the handlers read back.
    /// </summary>
    private const string OperatorsKey = "operators";
    private const string NumbersKey = "numbers";
    private const string DotKey = ".";
    private const string EqualsKey = "=";
    /// <summary>
    /// The only operation type ComputeExponentOp handles; both the square and the root buttons pass
    /// it, differing only in exponent.
    /// </summary>
    private const string SqrKey = "√";
    private const string PowerKey = "^";
    private const string ClearKey = "C";
    private const int RoundingDigits = 10;
    /// <summary>
    /// Characters the TextChanged handler accepts as they are; any other character, apart from
    /// AltMulOpStr, reverts the box to tbCalcText.
    /// </summary>
    private string[] validEntryCharsAry = new[] {
        Res.ZeroStr, Res.OneStr, Res.TwoStr, Res.ThreeStr, Res.FourStr, Res.FiveStr, Res.SixStr,
        Res.SevenStr, Res.EightStr, Res.NineStr, Res.MulOpStr, Res.AddOpStr, Res.SubOpStr, Res.DivOpStr, Res.RadixPointStr};
    private int smlHeight;
    private int smlWidth;
    /// <summary>
    /// One slot for each of the 19 labels in ButtonPanel, filled in the same order.
    /// </summary>
    private Button[] CalculatorButtons = new Button[19];
    private TextBox TbCalculator = new TextBox();
    public bool Visible { get => pnlContainer.Visible; }
    private FlowLayoutPanel pnlContainer = new FlowLayoutPanel(); 
    private int topMargin = 1; // applies to both along and across
    private int topLeftMargin = 5;
    /// <summary>
    /// Also serves as the column count: the constructor divides the usable width by it, and each
    /// button row holds five entries.
    /// </summary>
    private int totalFlowMargin = 5;
    private int buttonRows = 4;
    /// <summary>
    /// The expression of record; each handler rewrites TbCalculator.Text from this string rather
    /// than reading the box.
    /// </summary>
    private string tbCalcText = Res.EmptyInputStr;
    private int txtBoxHeight = 40;
    /// <summary>
    /// Controls whose click opens the calculator; they are hidden while it shows and made visible
    /// again when it closes.
    /// </summary>
    private Control[] showParentCalcAry;
    private Color calcCloseClr = ColorTranslator.FromHtml(Res.CalcCloseNormClr);
    private Color calcClrHover = ColorTranslator.FromHtml(Res.CalcCloseHoverClr);
    private ToolTip ttips = new ToolTip();
    private System.Media.SystemSound beepSound = System.Media.SystemSounds.Beep;
    /// <summary>
    /// Set after equals or a square/root so the next digit or radix starts a new number; cleared
    /// when an operator is added or the shown result is extended.
    /// </summary>
    private  bool NewInputStarted = false;
    public Calculator(Control parentCtrl, Control[] calcShws, int calcWd)
    {
        parent = parentCtrl;
        calculatorWidth = calcWd;
        // Width left after the outer margins and the per-button margins, shared across five
        // columns; for calcWd 200: (200 - 10 - 10) / 5 = 36, and the height is set equal, so
        // buttons are square.
        smlWidth = ((calcWd - (2*topLeftMargin)) - (2*totalFlowMargin*topMargin))/totalFlowMargin;
        smlHeight = smlWidth;
        showParentCalcAry = calcShws;
        // showParentCalcAry has to be assigned first, because this loop runs over it.
        AttachToParentClear();
        InitCalc();
    }
    private void AttachToParentClear()
    {
        foreach (Control c in showParentCalcAry)
        {
            c.Click += OnClickShowCalc;
        }
    }
    /// <summary>
    /// Hides every opener control and makes the panel visible; sender and e are not read, so Show
    /// can pass nulls.
    /// </summary>
    private void OnClickShowCalc(object sender, EventArgs e)
    {
        foreach (Control c in showParentCalcAry)
        {
            c.Visible = false;
        }
        CloseCalc(true);
    }
    public void Show()
    {
        OnClickShowCalc(null, null);
    }
    public void Hide()
    {
        // Reuses the close handler so the opener controls reappear along with the panel being
        // hidden.
        CloseCalcButton_Click(null, null);
    }
    public void Toggle()
    {
        if (Visible)
        {
            this.Hide();
        }
        else
        {
            this.Show();
        }
    }
    private void InitCalc()
    {
        pnlContainer.Width = calculatorWidth;
        pnlContainer.FlowDirection = FlowDirection.TopDown;
        pnlContainer.BorderStyle = BorderStyle.FixedSingle;
        pnlContainer.Visible = true;
        pnlContainer.AutoSize = true;
        // Red and blue are scaled by 0.9 while green is kept, giving a slightly darker, greener
        // tint of the parent colour; a parent of (200,200,200) yields (180,200,180), and Math.Min
        // keeps each channel within 255.
        double shadeOffset = 0.9;
        int clrR = Convert.ToInt32(Math.Min(255, shadeOffset * parent.BackColor.R + 0));
        int clrG = Convert.ToInt32(Math.Min(255, parent.BackColor.G + 0));
        int clrB = Convert.ToInt32(Math.Min(255, shadeOffset * parent.BackColor.B + 0));
        pnlContainer.BackColor = Color.FromArgb(clrR, clrG, clrB);
        pnlContainer.Top = topLeftMargin;
        pnlContainer.Left = topLeftMargin;
        pnlContainer.Padding = new Padding(0, 0, 0, topMargin);
        // In the top-down flow the order of adding fixes the vertical order: title bar, text box,
        // buttons.
        pnlContainer.Controls.Add(TitleBar());
        pnlContainer.Controls.Add(HistoryPane());
        pnlContainer.Controls.Add(ButtonPanel());
        parent.Controls.Add(pnlContainer);
        // Brought to front so the panel draws over the parent's other child controls.
        pnlContainer.BringToFront();
    }
    private FlowLayoutPanel TitleBar()
    {
        FlowLayoutPanel pnlTitleBar = new FlowLayoutPanel 
        { 
            AutoSize = true,
            FlowDirection = FlowDirection.LeftToRight,
            Left = 0,
            Visible = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = new Padding(0,0,0,0)
        };
        Label lblTitleText = new Label();
        lblTitleText.TextAlign = ContentAlignment.MiddleLeft;
        lblTitleText.Text = Res.CalculatorTitleBarStr;
        int marg = 2;
        lblTitleText.Margin = new Padding(marg,marg,marg,marg);
        lblTitleText.Padding = new Padding(marg,marg,marg,marg);
        lblTitleText.Font = new Font(Res.SegoeUiStr, 8, FontStyle.Regular);
        lblTitleText.AutoSize = false;
        double titleLblWidthPft = 0.8;
        // The title takes 80% of the width less four margins and the close label the rest; for
        // width 200: 0.8 * 192 rounds to 154 and 0.2 * 192 to 38, together 192.
        lblTitleText.Width = Convert.ToInt32(titleLblWidthPft * (calculatorWidth - (4*marg)));
        lblTitleText.Visible = true;
        // A null Tag means no drag is in progress; MouseDown stores the start cursor position
        // here.
        lblTitleText.Tag = null;
        lblTitleText.Cursor = Cursors.SizeAll;
        lblTitleText.MouseDown += TitleTextLabel_MouseDown;
        lblTitleText.MouseUp += TitleTextLabel_MouseUp;
        lblTitleText.MouseMove += TitleTextLabel_MouseMove;
        // now link the tooltip to the title
        ttips.SetToolTip(lblTitleText, Res.CalculatorTitleBarTtip);
        // add the close calculator button
        Label lblCloseBtn = new Label
        {
            Font = new Font(Res.SegoeUiStr, 8, FontStyle.Regular),
            AutoSize = false,
            Margin = new Padding(marg, marg, marg, marg),
            Padding = new Padding(marg, marg, marg, marg)
        };
        lblCloseBtn.Width = Convert.ToInt32((1-titleLblWidthPft) * (calculatorWidth - (4*marg)));
        lblCloseBtn.Text = Res.CancelStr;
        // Overrides the font set in the initializer, so CancelStr is drawn in the Wingdings symbol
        // font.
        lblCloseBtn.Font = new Font(Res.WingdingsStr, 10, FontStyle.Bold);
        lblCloseBtn.BackColor = calcCloseClr;
        lblCloseBtn.TextAlign = ContentAlignment.MiddleCenter;
        lblCloseBtn.ForeColor = Color.White;
        lblCloseBtn.Cursor = Cursors.Hand;
        lblCloseBtn.Click += CloseCalcButton_Click;
        lblCloseBtn.MouseEnter += CloseCalcButton_MouseEnter;
        // Hover also applies the highlight so it is kept while the pointer rests on the label.
        lblCloseBtn.MouseHover += CloseCalcButton_MouseEnter;
        lblCloseBtn.MouseLeave += CloseCalcButton_MouseLeave;
        ttips.SetToolTip(lblCloseBtn, Res.CloseCalculatorMsg);
        pnlTitleBar.Controls.Add(lblTitleText);
        pnlTitleBar.Controls.Add(lblCloseBtn);
        return pnlTitleBar;
    }
    private FlowLayoutPanel HistoryPane()
    {
        FlowLayoutPanel calcHistoryZone = new FlowLayoutPanel()
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Left = topLeftMargin,
        };
        // Replaces the instance made by the field initializer; every handler refers to this new
        // text box.
        TbCalculator = new TextBox();
        TbCalculator.Width = calculatorWidth - 2*topLeftMargin - 2*topMargin;
        TbCalculator.Font = new Font(Res.CalcFontStr, 12.0F, FontStyle.Bold);
        TbCalculator.Height = txtBoxHeight;
        TbCalculator.Margin = new Padding(topMargin, topMargin, topMargin, topMargin);
        TbCalculator.Visible = true;
        TbCalculator.MaxLength = 20;
        // Every programmatic write to Text passes through this handler, which can revert or
        // normalise it.
        TbCalculator.TextChanged += CalculateTextBox_TextChanged;
        TbCalculator.KeyUp += TbCalculator_KeyUp; 
        TbCalculator.KeyPress += TbCalculator_KeyPress; 
        calcHistoryZone.Controls.Add(TbCalculator);
        return calcHistoryZone;
    }
    private FlowLayoutPanel ButtonPanel()
    {
        FlowLayoutPanel calcButtonsPanel = new FlowLayoutPanel();
        calcButtonsPanel.FlowDirection = FlowDirection.LeftToRight;
        calcButtonsPanel.Width = (pnlContainer.Width) - (2*topLeftMargin);
        calcButtonsPanel.Left = topLeftMargin;
        // Row-major with five entries per row; the last row has four, so the equals button is made
        // double width to fill it.
        string[] calcBttnsAry = new[]
        {
            Res.SevenStr, Res.EightStr, Res.NineStr, Res.DivOpStr, Res.ClearStr,
            Res.FourStr, Res.FiveStr, Res.SixStr, Res.MulOpStr, Res.SqrOpStr,
            Res.OneStr, Res.TwoStr, Res.ThreeStr, Res.SubOpStr, Res.YSqrBaseStr + char.ConvertFromUtf32(178),
            Res.ZeroStr, Res.RadixPointStr, Res.AddOpStr, Res.EqualsStr
        };
        int ttl = calcBttnsAry.Count();
        for (int i=0;i<ttl;i++)
        {
            string bttnTxt = calcBttnsAry[i];
            Button bttn;
            // Only the final label, equals, gets widthFactor 2; its 2 * (36 + 1) = 74 plus margins
            // takes the same 76 pixels as two square buttons.
            if (i < (ttl-1))
            {
                bttn = CreateButton(bttnTxt, 0); // smlWidth by smlHeight
            }
            else
            {
                bttn = CreateButton(bttnTxt, 2); // smlWidth x 2 by smlHeight
            }
            // Handlers are chosen by comparing trimmed text with resource strings, first match
            // wins; a label matching none gets no click handler.
            if (this.digitStrAry.Contains(bttn.Text.Trim()))
            {
                bttn.Click += DigitButton_Click;
            }
            else if (binaryOperators.Contains(bttn.Text.Trim()))
            {
                bttn.Click += BinaryButton_Click;
            }
            else if (Res.EqualsStr.Equals(bttn.Text.Trim()))
            {
                bttn.Click += EqualsButton_Click;
            }
            else if (Res.RadixPointStr.Equals(bttn.Text.Trim()))
            {
                bttn.Click += RadixPointButton_Click;
            }
            else if (Res.ClearStr.Equals(bttn.Text.Trim()))
            {
                bttn.Click += ClearButton_Click;
            }
            else if (xSqrStr.Equals(bttn.Text.Trim()))
            {
                // The square and root labels share one handler, which tells them apart by the
                // sender's text.
                bttn.Click += XPowerYButton_Click;
            }
            else if (Res.SqrOpStr.Equals(bttn.Text.Trim()))
            {
                bttn.Click += XPowerYButton_Click;
            }
            // assign the button reference
            CalculatorButtons[i] = bttn;
            calcButtonsPanel.Controls.Add(bttn);
        }
        // Four rows of button height plus a margin above and below each: with smlHeight 36, 2 * 4
        // * 1 + 4 * 36 = 152.
        calcButtonsPanel.Height = (2*buttonRows*topMargin) + buttonRows*smlHeight;
        return calcButtonsPanel;
    }
    #region button_actions
    /// <summary>
    /// widthFactor 0 gives a square button, 1 a double-height one spanning two rows and their
    /// margins, anything else a double-width one; ButtonPanel uses only 0 and 2.
    /// </summary>
    private Button CreateButton(string txt, int widthFactor=0)
    {
        Button newBttn = new Button(); // initializes the button
        newBttn.Text = txt; // sets the text shown in the button
        newBttn.Margin = new Padding(topMargin, topMargin, topMargin, topMargin);
        newBttn.TextAlign = ContentAlignment.MiddleCenter;
        newBttn.Visible = true;
        newBttn.Font = new Font(Res.CalcFontStr, 12.0F, FontStyle.Bold);
        if (widthFactor==0)
        {
            newBttn.Width = smlWidth;
            newBttn.Height = smlHeight;
        }
        else if (widthFactor==1)
        {
            newBttn.Width = smlWidth;
            newBttn.Height = 2*(smlHeight + topMargin);
        }
        else
        {
            newBttn.Width = 2*(smlWidth + topMargin);
            newBttn.Height = smlHeight;
        }
        return newBttn;
    }
    private void DigitButton_Click(object sender, EventArgs e)
    {
        try
        {
            // A sender that is not a Button throws here, and the catch beeps.
            Button bttn = (Button)sender;
            // After a result, a digit starts a fresh number instead of being appended to the
            // result.
            if (NewInputStarted)
            {
                tbCalcText = Res.EmptyInputStr;
                NewInputStarted = false;
            }
            tbCalcText += bttn.Text;
            // Assigning Text raises TextChanged, which validates the new string and may put the
            // previous one back.
            TbCalculator.Text = tbCalcText;
            TbCalculator.Focus();
            // Moves the caret to the end so typing continues after the last character.
            TbCalculator.SelectionStart = TbCalculator.TextLength;
        }
        catch
        {
            beepSound.Play();
        }
    }
    private void BinaryButton_Click(object sender, EventArgs e)
    {
        try
        {
            string bttnTxt = ((Button)sender).Text;
            int strLength = tbCalcText.Length;
            // Length above one keeps a lone leading minus from being replaced by another operator.
            if (strLength > 1)
            {
                if (binaryOperators.Contains(tbCalcText[strLength-1].ToString()))
                {
                    // A trailing operator is swapped for the new one; the check below then sees an
                    // operator at the end and adds nothing more, so "5+" followed by × gives "5×".
                    tbCalcText = tbCalcText.Substring(0, strLength-1) + bttnTxt;
                }
            }
            // Otherwise the current expression is evaluated first and the operator appended, e.g.
            // "12+3" followed by × becomes "15×"; on empty text only minus passes, giving "-" to
            // start a negative number.
            if (IsEditingValidNumberPart(bttnTxt))
            {
                tbCalcText = CompleteSizedPart(tbCalcText) + bttnTxt;
            }
            TbCalculator.Text = tbCalcText;
            TbCalculator.Focus();
            TbCalculator.SelectionStart = TbCalculator.TextLength;
            // Cleared so the shown result is kept as the left operand.
            NewInputStarted = false;
        }
        catch
        {
            beepSound.Play();
        }
    }
    private void EqualsButton_Click(object sender, EventArgs e)
    {
        try
        {
            // Beeps on empty text or text that is nothing but a single operator.
            if (tbCalcText.Equals(Res.EmptyInputStr) || binaryOperators.Contains(tbCalcText))
            {
                beepSound.Play();
            }
            else
            {
                // Evaluates the first pair, e.g. "7×6" becomes "42"; a trailing operator is
                // dropped, so "42+" gives "42".
                tbCalcText = CompleteSizedPart(tbCalcText);
                TbCalculator.Text = tbCalcText;
                TbCalculator.Focus();
                TbCalculator.SelectionStart = TbCalculator.TextLength;
            }
            // Set even after a beep, so the next digit replaces whatever is shown.
            NewInputStarted = true;
        }
        catch
        {
            beepSound.Play();
        }
    }
    /// <summary>
    /// Resets the expression and the fresh-input flag without evaluating anything.
    /// </summary>
    private void ClearButton_Click(object sender, EventArgs e)
    {
        tbCalcText = Res.EmptyInputStr;
        TbCalculator.Text = tbCalcText;
        TbCalculator.Focus();
        TbCalculator.SelectionStart = TbCalculator.TextLength;
        NewInputStarted = false;
    }
    private void RadixPointButton_Click(object sender, EventArgs e)
    {
        try
        {
            if (NewInputStarted)
            {
                tbCalcText = Res.EmptyInputStr;
                NewInputStarted = false;
            }
            int strLength = this.tbCalcText.Length;
            // With at most one character the radix is simply appended, e.g. "5" becomes "5.".
            if (strLength <= 1)
            {
                tbCalcText += Res.RadixPointStr;
            }
            else
            {
                // Right after an operator the radix begins the next number.
                if (binaryOperators.Contains(tbCalcText[strLength-1].ToString()))
                {
                    tbCalcText += Res.RadixPointStr;
                }
                else 
                {
                    var partsDict = GetPartsAsDict(tbCalcText);
                    List<string> numParts = partsDict[NumbersKey];
                    strLength = numParts.Count();
                    // Only the last number is checked; "3.5+2" has last part "2", so it becomes
                    // "3.5+2.", while "3+2.5" beeps.
                    if (numParts[strLength-1].Contains(Res.RadixPointStr))
                    {
                        beepSound.Play();
                    }
                    else
                    {
                        tbCalcText += Res.RadixPointStr;
                    }
                }
            }
            TbCalculator.Text = tbCalcText;
            TbCalculator.Focus();
            TbCalculator.SelectionStart = TbCalculator.TextLength;
        }
        catch
        {
            beepSound.Play();
        }
    }
    private void XPowerYButton_Click(object sender, EventArgs e)
    {
        try
        {
        int strLength = this.tbCalcText.Length;
        // Beeps on empty text or a lone operator.
        if (tbCalcText.Equals(Res.EmptyInputStr) || binaryOperators.Contains(tbCalcText))
        {
            beepSound.Play();
        }
        else
        {
            // Proceeds only when the text ends in a digit, so nothing happens after an operator or
            // radix.
            if (!digitStrAry.Contains((tbCalcText[strLength-1]).ToString()))
            {
                beepSound.Play();
            }
            else
            {
                string bttnTxt = ((Button)sender).Text;
                var partsDict = GetPartsAsDict(tbCalcText);
                List<string> numParts = partsDict[NumbersKey];
                strLength = numParts.Count();
                // The last number part is replaced by its square or root and the text rebuilt;
                // "3+4" squared becomes "3+16", and "-4" squared becomes "16" because the leading
                // minus belongs to the number.
                string workingStrPart = numParts[strLength-1];
                string newStrPart = Res.EmptyInputStr;
                if (bttnTxt.Equals(xSqrStr))
                {
                    newStrPart = ComputeExponentOp(workingStrPart, Res.TwoStr, SqrKey);
                }
                else if (bttnTxt.Equals(Res.SqrOpStr))
                {
                    newStrPart = ComputeExponentOp(workingStrPart, Res.HalfStr, SqrKey);
                }
                numParts[strLength-1] = newStrPart;
                partsDict[NumbersKey] = numParts;
                tbCalcText = StringFromDict(partsDict);
            }
        }
        TbCalculator.Text = tbCalcText;
        TbCalculator.Focus();
        TbCalculator.SelectionStart = TbCalculator.TextLength;
        // Marks the result as fresh so the next digit replaces it.
        NewInputStarted = true;
        }
        catch
        {
            beepSound.Play();
        }
    }
    private string ComputeExponentOp(string baseVal, string exponent, string opType)
    {
        string returnVal = Res.EmptyInputStr;
        if (SqrKey.Equals(opType))
        {
            returnVal = (Math.Round((Math.Pow(Convert.ToDouble(baseVal), Convert.ToDouble(exponent))), 10)).ToString();
        }
        return returnVal;
    }

    /// <summary>
    /// Interleaves the lists: number i is followed by operator i while one exists, so numbers
    /// ["3","16"] with operators ["+"] give "3+16", and ["42"] with ["+"] give "42+".
    /// </summary>
    private string StringFromDict(Dictionary<string, List<string>> partsDict)
    {
        string retStr = Res.EmptyInputStr;
        List<string> numpiece = partsDict[NumbersKey];
        List<string> opPiece = partsDict[OperatorsKey];
        int lastidx = opPiece.Count();
        int idx = 0;
        foreach (string numStr  in numpiece)
        {
           retStr += numStr;
           if (idx < lastidx)
           {
                retStr += opPiece[idx];
           }
           idx += 1;
        }
        return retStr;
    }

    /// <summary>
    /// Reports whether an operator may be appended: on empty text only minus is allowed, otherwise
    /// the text must not already end in an operator.
    /// </summary>
    private bool IsEditingValidNumberPart(string bttnTxt)
    {
        bool isOk = true;
        if (this.tbCalcText.Equals(Res.EmptyInputStr))
        {
            if (bttnTxt.Equals(Res.SubOpStr))
            {
                return isOk;
            }
            return !isOk;
        }
        int strLength = this.tbCalcText.Length;
        string lastChr = this.tbCalcText[strLength-1].ToString();
        if (binaryOperators.Contains(lastChr))
        {
            return !isOk;
        }
        return isOk;
    }

    /// <summary>
    /// Reduces the expression to one value: empty stays empty, a single character is returned as it
    /// is, a lone number is returned unchanged, and otherwise only the first two numbers and the
    /// first operator are evaluated.
    /// </summary>
    private string CompleteSizedPart(string inputStr)
    {
        string returnVal = Res.EmptyInputStr;
        inputStr = inputStr.Trim();
        if (inputStr.Equals(Res.EmptyInputStr))
        {
            return returnVal;
        }
        if (inputStr.Length == 1)
        {
            returnVal = inputStr;
            return returnVal;
        }
        var partsDict = GetPartsAsDict(inputStr);
        List<string> opParts = partsDict[OperatorsKey];
        List<string> numParts = partsDict[NumbersKey];
        int opTotal = opParts.Count();
        int numTotal = numParts.Count();
        if (opTotal == 0 || numTotal == 1)
        {
            returnVal = numParts[0];
            return returnVal;
        }
        // Parts beyond the second number are not included in the result.
        returnVal = CalculateBinaryPart(numParts[0], numParts[1], opParts[0]);
        return returnVal;
    }
    /// <summary>
    /// Parses both operands as doubles; a part that does not parse, such as an empty string, throws
    /// and the calling click handler's catch beeps. Division by zero gives an infinite double
    /// rather than an exception. Only multiplication and division are rounded to 10 places, and an
    /// unknown operator yields the empty string.
    /// </summary>
    private string CalculateBinaryPart(string num1, string num2, string op)
    {
        string returnVal = Res.EmptyInputStr;
        if (op.Equals(Res.AddOpStr))
        {
            returnVal = (Convert.ToDouble(num1) + Convert.ToDouble(num2)).ToString();
        }
        else if (op.Equals(Res.SubOpStr))
        {
            returnVal = (Convert.ToDouble(num1) - Convert.ToDouble(num2)).ToString();
        }
        else if (op.Equals(Res.MulOpStr))
        {
            returnVal = (Math.Round((Convert.ToDouble(num1) * Convert.ToDouble(num2)), 10)).ToString();
        }
        else if (op.Equals(Res.DivOpStr))
        {
            returnVal = (Math.Round((Convert.ToDouble(num1) / Convert.ToDouble(num2)), 10)).ToString();
        }
        return returnVal;
    }
    private Dictionary<string, List<string>> GetPartsAsDict(string inputStr)
    {
        Dictionary<string, List<string>> retDict = new Dictionary<string, List<string>>();
        List<string> numParts = new List<string>();
        List<string> operPartsLst = new List<string>();
        string strPart = Res.EmptyInputStr;
        int strLength = 0;
        string strVal = Res.EmptyInputStr;
        foreach (char strChar in inputStr)
        {
            strLength += 1;
            strVal = strChar.ToString();
            // The first character always joins the number, so a leading minus stays with it:
            // "-3×4" gives numbers ["-3","4"] and operators ["×"]. Any other non-digit, non-radix
            // character closes the current number and is recorded as an operator.
            if (digitStrAry.Contains(strVal) || Res.RadixPointStr.Equals(strVal) || strLength == 1)
            {
                strPart += strVal;
            }
            else
            {
                operPartsLst.Add(strVal);
                numParts.Add(strPart);
                strPart = Res.EmptyInputStr;
            }
        }
        // A trailing operator leaves an empty part that is not added, so "5+" gives one number and
        // one operator.
        if (!strPart.Equals(Res.EmptyInputStr))
        {
            numParts.Add(strPart);
        }
        retDict[NumbersKey] = numParts;
        retDict[OperatorsKey] = operPartsLst;
        return retDict;
    }
    #endregion
    #region close_calc_events
    /// <summary>
    /// Sets panel visibility to the argument; Show passes true through OnClickShowCalc.
    /// </summary>
    public void CloseCalc(bool visibility)
    {
        pnlContainer.Visible = visibility;
    }
    private void CloseCalcButton_Click(object sender, EventArgs e)
    {
        CloseCalc(false);
        foreach (Control c in showParentCalcAry)
        {
            c.Visible = true;
        }
    }
    private void CloseCalcButton_MouseEnter(object sender, EventArgs e)
    {
        Label ctl = (Label)sender;
        ctl.BackColor = calcClrHover;
    }
    private void CloseCalcButton_MouseLeave(object sender, EventArgs e)
    {
        Label ctl = (Label)sender;
        ctl.BackColor = calcCloseClr;
    }
    private void TitleTextLabel_MouseDown(object sender, MouseEventArgs e)
    {
        Label ctl = (Label)sender;
        if (ctl.Tag == null)
        {
            // Uses screen coordinates from Cursor.Position, so moving the panel under the pointer
            // does not disturb the measured distance.
            ctl.Tag = Cursor.Position;
        }
    }
    private void TitleTextLabel_MouseUp(object sender, MouseEventArgs e)
    {
        Label ctl = (Label)sender;
        ctl.Tag = null;
    }
    private void TitleTextLabel_MouseMove(object sender, MouseEventArgs e)
    {
        Label ctl = (Label)sender;
        if (ctl.Tag != null)
        {
            Point prevPos = (Point)ctl.Tag;
            Point currPos = Cursor.Position;
            // Moves the panel by the cursor travel since the last event and stores the new
            // position; going from (100,50) to (110,45) moves it 10 right and 5 up.
            int delX = currPos.X - prevPos.X;
            int delY = currPos.Y - prevPos.Y;
            this.pnlContainer.Left += delX;
            this.pnlContainer.Top += delY;
            ctl.Tag = currPos;
        }
    }
    #endregion
    private void CalculateTextBox_TextChanged(object sender, EventArgs e)
    {
        TextBox ctl = (TextBox)sender;
        string strVal = ctl.Text;
        string retVal = Res.EmptyInputStr;
        int strLength = strVal.Length;
        for (int i=0;i<strLength;i++)
        {
            string strChar = strVal[i].ToString();
            if (this.validEntryCharsAry.Contains(strChar))
            {
                retVal += strChar;
            }
            else if (strChar.Equals(Res.AltMulOpStr))
            {
                retVal += Res.MulOpStr;
            }
            else if (strChar.Equals(Res.DivOpStr))
            {
                retVal += Res.DivOpStr;
            }
            else
            {
                // One invalid character rejects the whole edit and restores the last accepted
                // expression.
                ctl.Text = tbCalcText;
                ctl.SelectionStart = ctl.TextLength;
                return;
            }
        }
        // Rejects doubled operators or radix points and a second radix inside one number, again
        // restoring tbCalcText.
        if (!ValidReConversionExpression(retVal))
        {
            ctl.Text = tbCalcText;
            ctl.SelectionStart = ctl.TextLength;
            return;
        }
        retVal = retVal.Replace(Res.BackspaceCharStr, Res.EmptyInputStr);
        int prevStrLength = tbCalcText.Length;
        tbCalcText = retVal;
        // For example, after the result "42" typing "1" gives length 3 against the previous 2, so
        // the flag clears and later digits append.
        if (NewInputStarted && ((prevStrLength < strLength) && (prevStrLength > 0)))
        {
            // since the user made a correction to their input, we are no longer at a point of a new input
            // thereby releasing us from a 'fresh' state
            NewInputStarted = false;
        }
        ctl.Text = tbCalcText;
        ctl.SelectionStart = ctl.TextLength;
    }
    private void TbCalculator_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyData.Equals(Keys.Enter))
        {
            // A throwaway Button is only a sender; EqualsButton_Click does not read it.
            Button inBttn = new Button();
            inBttn.Text = Res.EqualsStr;
            EqualsButton_Click(inBttn, null);
        }
    }
    private void TbCalculator_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Evaluates the current expression before appending the typed operator, so typed operators
        // chain like clicked ones: "12+3" and a typed minus give "15-".
        if (typedOperatorsAry.Contains(e.KeyChar.ToString()))
        {
            Button inBttn = new Button();
            inBttn.Text = Res.EqualsStr;
            EqualsButton_Click(inBttn, null);
            tbCalcText += e.KeyChar.ToString();
            NewInputStarted = false;
            TbCalculator.Text = tbCalcText;
            TbCalculator.Focus();
            TbCalculator.SelectionStart = TbCalculator.TextLength;
        }
    }

    private bool ValidReConversionExpression(string calcStr)
    {
        bool isvalid = true;
        // strict enforcement of the syntax rules
        int strLength = calcStr.Length;
        string prevChar = Res.EmptyInputStr;
        // True once a radix has been seen in the current number; an operator starts a new number
        // and resets it.
        bool commaEncountered = false;
        for (int i=0;i<strLength;i++)
        {
            string currChar = calcStr[i].ToString();
            if (Res.RadixPointStr.Equals(prevChar) && (Res.RadixPointStr.Equals(currChar)))
            {
                return false;
            }
            if (binaryOperators.Contains(prevChar) && binaryOperators.Contains(currChar))
            {
                return false;
            }
            if (binaryOperators.Contains(prevChar))
            {
                if (i == 0 && (prevChar.Equals(Res.MulOpStr)) && (prevChar.Equals(Res.DivOpStr)))
                {
                    return false;
                }

                commaEncountered = false; // reset comma flag
            }

            // Rejects a second radix in one number: "1.2.3" fails at the second point, while
            // "1.2+3.4" passes because the plus resets the flag.
            if (Res.RadixPointStr.Equals(currChar) & commaEncountered) // second radix in a single number
            {
                return false;
            };

            if (Res.RadixPointStr.Equals(currChar))
            {
               commaEncountered = true;
            }

            prevChar = currChar;
        }
        return isvalid;
    }

}
