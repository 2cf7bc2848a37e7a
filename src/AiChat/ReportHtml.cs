/*
 * Static string helpers that assemble report HTML. WrapText builds a full page around
 * caller-supplied head content, BuildTable renders column-keyed data as a striped table, and
 * BuildLink renders a heading with a paragraph. All values are concatenated into the markup as
 * given.
 */
namespace AiChat;

using Admissions;

class ReportHtml
{
    // 辅助方法 - 包装HTML内容
    public static string WrapText(string x = "")
    {
        // x is inserted inside head after the shared scripts. The body script ignores a second
        // touchend within 300 ms and toggles striping on the first .table when .jt is clicked. It
        // also defines printrequest, which sends a GET to API_SERVER_URL plus /btp and shows an
        // alert on error, and it enables tablesorter on .table.
        return "<!DOCTYPE html> <html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\"> <head> <title>Document</title> <meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\"/> <style> a{color: SlateBlue } .table{ border-collapse: collapse; border:1px solid #f0f0f0; width: 100%; } .table caption{text-align: start; } .table th{background-color: #f0f0f0; text-align:start; padding: 3px;} .table td{ padding: 3px; border-bottom: 1px solid #f0f0f0;}" +
            " .dotted-table td{border: 1px dotted #57ACEE; }  </style> " +
            "<script src=\"https://tables.finclip.com/js/jquery-3.4.1.min.js\"></script> <script src=\"https://tables.finclip.com/js/jquery.tablesorter.min.js\"></script> <link rel=\"stylesheet\" href=\"https://tables.finclip.com/css/bootstrap.min.css\" > <script " +
            "src=\"https://tables.finclip.com/js/bootstrap.bundle.min.js\"></script> <link rel=\"shortcut icon\" href=\"http://magicleap.zendesk.com/hc/theming_assets/01HZKXQ8N4Y7MDAGYT5DK07B5Z\"> <script " +
            "src=\"https://d3js.org/d3.v6.min.js\"></script> <script src=\"https://d3js.org/d3-scale-chromatic.v2.min.js\"></script>" +
            " <script type='text/javascript' " +
            "src='https://www.gstatic.com/charts/loader.js'></script> " + x + "</head> <body> <script type=\"text/javascript\"> var lastTouchEnd = 0; document.addEventListener('touchend'," +
            " function (event) { var now = (new Date()).getTime(); if (now - lastTouchEnd <= 300) { event.preventDefault(); } lastTouchEnd = now; }, false); document.querySelector('.jt').addEventListener(" +
            "\"click\", function () { document.querySelector('.table').classList.toggle('table-striped'); }); function printrequest() { $.ajax({ type: \"GET\", url: API_SERVER_URL + \"/btp\", error: function () " +
            "{ alert(\"Your " + FontSet.FontFamilyName + " application is in the battery saver mode, please turn it off in <settings> -> <battery> and try again.\"); }, }); } $('.table').tablesorter();</script> <param id='cmd' value='1'> </body> </html> ";
    }

    // 辅助方法 - 生成多表格HTML
    public static string BuildTable(System.Collections.Generic.List<string> x, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> y, bool z = true)
    {
        // x lists column keys in output order, y maps each key to that column's cell values, and z
        // controls whether a header row is written.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("<table class=\"dotted-table mb-3 mt-3 table table-striped table-responsive\">");
        if (z)
        {
            stringBuilder.Append("<tr>");
            foreach (string text in x)
            {
                stringBuilder.Append("<th>" + text + "</th>");
            }
            stringBuilder.Append("</tr>");
        }
        // The row count comes from the first column, so x must be non-empty, every key must exist
        // in y, and each list needs at least that many values, or indexing throws. For example, x
        // [a, b] with a [1, 2] and b [3, 4] yields rows 1,3 and 2,4.
        var num = y[x[0]].Count;
        for (int i = 0; i < num; i++)
        {
            stringBuilder.Append("<tr>");
            foreach (string key in x)
            {
                string content = y[key][i];
                stringBuilder.Append("<td>" + content + "</td>");
            }
            stringBuilder.Append("</tr>");
        }
        stringBuilder.Append("</table>");
        return stringBuilder.ToString();
    }

    // 辅助方法 - 简单文本转HTML
    public static string BuildLink(string x, string y)
    {
        // y becomes the h4 heading, and x becomes the paragraph under the rule.
        return "<h4>" + y + "</h4> <hr class=\"text-danger\"/> <div class=\"text-info\"> <p>" + x + "</p></div>";
    }
}
