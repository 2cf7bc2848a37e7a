/*
 * Holds a complex value as two public doubles and offers component-wise arithmetic. Add,
 * AddScalar, Subtract and SubtractScalar return new instances, while Negate flips both signs in
 * place and returns the same object. ToString builds text from the components and a suffix from
 * StringTable, and Equals compares both components exactly.
 */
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
internal
class ComplexNumber
{
    public
    double Real = 0;
    public
    double Imaginary = 0;

    private
    string imaginarySuffix = StringTable.GetString188();

    public
    ComplexNumber(double x, double y = 0)
    {
        Real = x;
        Imaginary = y;
    }

    /// <summary>
    /// Real is written only when nonzero. A positive imaginary part gets a StringTable separator
    /// only when a real part comes before it, while a negative one relies on its own minus sign.
    /// Example: Real 3 and Imaginary -2 give 3, then -2 plus the suffix.
    /// </summary>
    public override
    string ToString()
    {
        var x = StringTable.GetString3();
        if(Real != 0)
        {
            x = (Real).ToString();
        }
        if(Imaginary > 0 && Real != 0)
        {
            x += StringTable.GetString24() + (Imaginary).ToString() + imaginarySuffix;
        }
        else if(Imaginary > 0)
        {
            x += (Imaginary).ToString() + imaginarySuffix;
        }
        else if(Imaginary < 0)
        {
            x += (Imaginary).ToString() + imaginarySuffix;
        }
        // The text is still unchanged here only when both parts are zero, and in that case another
        // StringTable text is returned instead.
        if(x == StringTable.GetString3())
        {
            x = StringTable.GetString11();
        }

        return x;
    }

    public override
    bool Equals(object x)
    {
        if(x is ComplexNumber == false)
        {
            return false;
        }

        var y = (ComplexNumber) x;
        return IsEqualTo(y);
    }

    public
    bool IsEqualTo(ComplexNumber x)
    {
        // Exact double comparison with no tolerance, so values that differ only by rounding are
        // not equal.
        var m1 = Real == x.Real;
        var m2 = Imaginary == x.Imaginary;
        if(m1 && m2)
        {
            return true;
        }

        return false;
    }

    public
    ComplexNumber Add(ComplexNumber x)
    {
        var p = Real + x.Real;
        var complexSum = Imaginary + x.Imaginary;

        var msg = new ComplexNumber(p, complexSum);

        return msg;
    }

    public
    ComplexNumber AddScalar(double x)
    {
        var msg = new ComplexNumber(Real + x, Imaginary);

        return msg;
    }

    public
    ComplexNumber Subtract(ComplexNumber x)
    {
        // subtracting two complex numbers
        var p = Real - x.Real;
        var complexProduct = Imaginary - x.Imaginary;

        var msg = new ComplexNumber(p, complexProduct);

        return msg;
    }

    public
    ComplexNumber SubtractScalar(double x)
    {
        var msg = new ComplexNumber(Real - x, Imaginary);

        return msg;
    }

    public
    ComplexNumber Negate()
    {
        // Mutates this instance, so every reference to it sees the negated value.
        Real *= -1;
        Imaginary *= -1;

        return this;
    }
}
}
