/*
 * Abstract base for an operation applied to a Left Expression2 and an optional Right one, with
 * subclasses supplying Evaluate. The base forwards binding, value setting, precision and zero-term
 * removal to each operand, skipping Right whenever it is null. The angle unit is process-wide
 * static state shared by every instance. EvaluateWith pushes values into the operands before the
 * subclass computes and then rounds the result. Several virtual hooks return null here until a
 * subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiniExcelLibs;
using static App.Controls.ChartRenderer;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Compression;
using RestSharp;
using System.Collections.Concurrent;
using System.Net.Http;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using SkiaSharp;
using System.Security.Policy;
using System.CodeDom;

namespace App.Controls
{
internal abstract
class Operation
{

    public enum AngleUnit
    {
        DEGREE,
        RADIAN
    }

    /// <summary>
    /// LastAngleUnit copies the default only at type initialization; after that, SetAngleUnit is
    /// what keeps the two in step.
    /// </summary>
    public static AngleUnit DefaultAngleUnit = AngleUnit.RADIAN;
    public static AngleUnit LastAngleUnit = DefaultAngleUnit;

    public
    Expression2 Left = null;
    public
    Expression2 Right = null;

    protected
    string Prefix = StringTable.GetString3();
    public
    bool IsUnary = true;

    public static
      Expression3.TermItemType[] FunctionKinds = {Expression3.TermItemType.SIN, Expression3.TermItemType.COS,
      Expression3.TermItemType.TAN, Expression3.TermItemType.SINA, Expression3.TermItemType.COSA,
      Expression3.TermItemType.TANA, Expression3.TermItemType.EXP, Expression3.TermItemType.LOG,
      Expression3.TermItemType.SQR, Expression3.TermItemType.SQR3};

    /// <summary>
    /// Built once at type initialization from the two enum names joined by a StringTable separator.
    /// </summary>
    public static
    string UnitPairText = Operation.AngleUnit.DEGREE.ToString() + StringTable.GetString68() + Operation.AngleUnit.RADIAN.ToString();

    /// <summary>
    /// Only Left and Prefix are set here; Right stays null and IsUnary stays true unless they are
    /// set afterwards.
    /// </summary>
    public
    Operation(Expression2 x, string y)
    {
        Left = x;
        Prefix = y;
    }

    public abstract
    double Evaluate();

    public static
    AngleUnit GetAngleUnit()
    {
        return DefaultAngleUnit;
    }

    public static
    void SetAngleUnit(AngleUnit x)
    {
        DefaultAngleUnit = x;
        LastAngleUnit = x;
    }

    public override
    string ToString()
    {
        // The right operand is appended only for binary operations whose Right exists and is a
        // single constant. Otherwise the text holds just the prefix, Left and the close tag.
        var x = Prefix + Left.ToString() + MathHelpers.CloseTag;
        var q1 = ReferenceEquals(Right, null) == false && Right.IsSingleConstant();
        var q2 = IsUnary == false;
        if(q1 && q2)
        {
            x += MarkupBuilder.ReplaceWithValue(Right.ToString(), MarkupBuilder.CellSpacerMarkupAlt);
        }

        return x;
    }

    public
    bool IsConstant()
    {
        // A missing Right counts as constant, so a unary operation is constant exactly when Left
        // has no variable names.
        var y = Left.GetVariableNames().Count == 0;
        bool x = false;
        if(ReferenceEquals(Right, null) == false)
        {
            x = Right.GetVariableNames().Count == 0;
        }
        else
        {
            x = true;
        }

        return y && x;
    }

    public
    bool IsResolved()
    {
        var y = Left.IsSingleConstant();
        bool x = false;
        if(ReferenceEquals(Right, null) == false)
        {
            x = Right.IsSingleConstant();
        }
        else
        {
            x = true;
        }

        return y && x;
    }

    public
    double EvaluateWith(Dictionary<string, double> x)
    {
        // Values are pushed into the operands first. The subclass Evaluate then runs, and its
        // result is rounded to MathHelpers.Precision decimal places.
        Left.Evaluate(x);
        if(ReferenceEquals(Right, null) == false)
        {
            Right.Evaluate(x);
        }

        return Math.Round(Evaluate(), MathHelpers.Precision);
    }

    public virtual
    Expression2 ResolveVariable(string x, ref List<string> y)
    {
        return null;
    }

    public virtual
    Expression2 GetOperand()
    {
        return null;
    }

    public virtual
    Expression3 GetTerm()
    {
        return null;
    }

    public
    bool HasFreeVariables()
    {
        var y = Left.HasNonNumericTerm();
        bool x = false;
        if(ReferenceEquals(Right, null) == false)
        {
            x = (y || Right.HasNonNumericTerm());
        }
        else
        {
            x = y;
        }

        return x;
    }

    public
    void SubstituteTerms(Dictionary<string, Expression2> x, string y = "")
    {
        // A null map leaves both operands untouched.
        if(ReferenceEquals(x, null))
        {
            return;
        }

        Left.BindVariables(x, y);
        if(ReferenceEquals(Right, null) == false)
        {
            Right.BindVariables(x, y);
        }
    }

    public
    void SetValues(Dictionary<string, double> x)
    {
        Left.ApplyValues(x);
        if(ReferenceEquals(Right, null) == false)
        {
            Right.ApplyValues(x);
        }
    }

    public
    List<string> ListVariables()
    {
        var msg = new List<string>();

        msg.AddRange(Left.GetVariableNames());

        if(ReferenceEquals(Right, null) == false)
        {
            msg.AddRange(Right.GetVariableNames());
        }

        // Distinct drops names that both operands share and keeps first-seen order.
        msg = msg.Distinct().ToList();

        return msg;
    }

    /// <summary>
    /// Without a callback, TermExpander.ExpandAny is used. Each Left expansion is wrapped in Prefix
    /// and a closing StringTable text. When Right exists, its expansions are spacer-wrapped and
    /// combined with the left list by TermExpander.CrossConcat.
    /// </summary>
    public
    List<string> ExpandTerms(TermExpander.ExpansionCallback x = null, object y = null)
    {
        var msg = new List<string>();
        var msgc = new List<string>();

        if(ReferenceEquals(x, null))
        {
            x = TermExpander.ExpandAny;
        }

        x(Left, y).ForEach((z) => {
            msg.Add(Prefix + z + StringTable.GetString164());
        });

        if(Right != null)
        {
            x(Right, y).ForEach((z) => {
                msgc.Add(MarkupBuilder.ReplaceWithValue(z, MarkupBuilder.CellSpacerMarkupAlt));
            });

            msg = TermExpander.CrossConcat(msg, msgc);
        }

        return msg;
    }

    public override
    bool Equals(object x)
    {
        if(x is Operation == false)
        {
            return false;
        }

        var y = (Operation) x;
        return IsSameAs(y);
    }

    public
    bool IsSameAs(Operation x)
    {
        // Equality needs a matching Prefix, Left matching by Equals and Right matching by
        // Expression2.ObjectsEqual.
        var c1 = Prefix == x.Prefix;
        var c2 = Left.Equals(x.Left);
        var c3 = Expression2.ObjectsEqual(Right, x.Right);

        if(c1 && c2 && c3)
        {
            return true;
        }

        return false;
    }

    public override
    int GetHashCode()
    {
        return base.GetHashCode();
    }

    public
    void Normalize()
    {
        Left.RemoveZeroTerms();
        if(ReferenceEquals(Right, null) == false)
        {
            Right.RemoveZeroTerms();
        }
    }

    public
    bool ContainsText(string x)
    {
        // Only Left is searched; Right is not consulted.
        var p = Left.ContainsVariable(x);

        return p;
    }

    public virtual
    Equation BuildEquation(Expression2 x, string y = "=")
    {
        return null;
    }

    public
    void SetPrecision(int x)
    {
        Left.SetPrecision(x);
        if(Right != null)
        {
            Right.SetPrecision(x);
        }
    }
}
}
