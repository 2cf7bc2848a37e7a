/*
 * Plain holder of display data: an item list, a title and footer that both start from the same
 * StringTable text, a free Tag object and a visibility flag that starts false.
 */
using System.Collections.Generic;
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
class DisplayState
{
    public
    List<string> Items = new List<string>();
    public
    string Title = StringTable.GetString3();
    public
    object Tag = null;
    public
    bool IsVisible = false;
    public
    string Footer = StringTable.GetString3();
}
}
