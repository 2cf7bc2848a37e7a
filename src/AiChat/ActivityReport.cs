/*
 * Builds an HTML activity report for one subject's lecture entries and shows it in a modal dialog
 * with a web browser and a print button. ShowReportDialog creates the dialog and calls LoadReport.
 * LoadReport asks ActivityRepository for activity records and, in the callback, renders a
 * materials table and a tests table. Each record is paired with the lecture entry at the same
 * index in the constructor's list, and that entry's kind decides which table and which extra cell
 * the record gets.
 */
namespace AiChat;

using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using App;
using App.Controls;
using Admissions;
using App.Navigation;
using NiceViews;
using ZenteVia;

class ActivityReport
{
    private List<LectureEntry> _items = [];
    private string _title;
    private string _subject;

    /// <summary>
    /// x becomes the entry list that LoadReport indexes in step with the activity records, y the
    /// subject and z the title. Both strings are HTML-encoded wherever they reach the page.
    /// </summary>
    public ActivityReport(List<LectureEntry> x, string y, string z)
    {
        _items = x;
        _subject = y;
        _title = z;
    }

    public void ShowReportDialog(Form x)
    {
        // The browser is added at full relative size, so the report fills the modal. The prepended
        // print button prints whatever the browser holds when it is clicked.
        var y = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.ALMOST_FULL);
        var wb = ControlFactory.CreateWebBrowser(0, 0, 100, 50);
        wb.IsWebBrowserContextMenuEnabled = false;
        wb.ScrollBarsEnabled = true;
        y.Title = StringTable.GetReportTitle();
        y.AddSizedControl(wb, 1f, 1f, false, "");
        y.AddCancelButton(StringTable.GetString10());
        y.PrependActionButton(StringTable.GetString51(), null, (_, _) => wb.ShowPrintDialog(), "", "");
        // Loading starts before ShowDialog, which blocks until the dialog closes, so the
        // callback's document replaces the empty browser content.
        LoadReport(wb);

        y.ShowDialog(x);
    }

    string BuildHeader()
    {
        // Returns style and script markup followed by a plain text line: the encoded title, the
        // word report, the font family name and the word version. It has no closing head tag, and
        // LoadReport places it after the StringTable body start.
        return "<!DOCTYPE html> <html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\"> <head> <title>Document</title> <meta content=\"text/html; charset=utf-8\" http-equiv=\"Content-Type\"/> <style> a{color: SlateBlue } .table{ border-collapse: collapse; border:1px solid #f0f0f0; width: 100%; } .table caption{text-align: start; } .table th{background-color: #f0f0f0; text-align:start; padding: 3px;} .table td{ padding: 3px; border-bottom: 1px solid #f0f0f0;}" +
            " .dotted-table td{border: 1px dotted #57ACEE; }  </style> " +
            "<script src=\"https://tables.finclip.com/js/jquery-3.4.1.min.js\"></script> <script src=\"https://tables.finclip.com/js/jquery.tablesorter.min.js\"></script> <link rel=\"stylesheet\" href=\"https://tables.finclip.com/css/bootstrap.min.css\" > <script " +
            "src=\"https://tables.finclip.com/js/bootstrap.bundle.min.js\"></script> <link rel=\"shortcut icon\" href=\"http://magicleap.zendesk.com/hc/theming_assets/01HZKXQ8N4Y7MDAGYT5DK07B5Z\"> <script " +
            "src=\"https://d3js.org/d3.v6.min.js\"></script> <script src=\"https://d3js.org/d3-scale-chromatic.v2.min.js\"></script>" +
            " <script type='text/javascript' " +
            "src='https://www.gstatic.com/charts/loader.js'></script> " + WebUtility.HtmlEncode(_title) + " " + "report" + " " + FontSet.FontFamilyName + " " + "version" + ".";
    }

    void LoadReport(WebBrowser x)
    {
        // All rendering happens inside the callback, and DocumentText is set once, after both
        // tables are built.
        ActivityRepository.LoadMaterialActivity(_subject, _items, materialDataList =>
        {
            // 学习资料表格
            var subTitle = "<caption class=\"caption\" >" + AppState.BuildBaseUrl() + "<b>" + WebUtility.HtmlEncode(_subject) + "</b>" + " " + " " + WebUtility.HtmlEncode(_title) + "</caption>";
            var text = subTitle + "<tr align=\"left\">";
            var rows = "<th>" + "study_sequence_number" + "</th>" +
                    "<th>" + "title" + "</th>" +
                    "<th>" + "file_type" + "</th>" +
                    "<th>" + "finished_percent" + "</th>" +
                    "<th>" + "study_count" + "</th>" +
                    "<th>" + "learn_duration" + "</th>";

            // num numbers the rows shown in this table, while n tracks the position in _items. The
            // record at index n is always classified by _items[n], so the callback's list must not
            // be longer than _items.
            var num = 0;
            var n = 0;
            foreach (var materialActivityData in materialDataList)
            {
                var result = _items[n];
                n++;
                if (result.IsTestKind())
                {
                    continue;
                }

                num++;
                // An unset or empty FileType falls back to MaterialType; for example, FileType ""
                // with MaterialType "quiz" prints quiz.
                var type = string.IsNullOrEmpty(materialActivityData.FileType) ? materialActivityData.MaterialType : materialActivityData.FileType;
                var tr = $"<td>{num}</td><td>{WebUtility.HtmlEncode(materialActivityData.Topic)}</td><td>{WebUtility.HtmlEncode(type)}</td><td>{materialActivityData.CompletionLevel}%</td><td>{materialActivityData.ViewCount}</td><td>{FormatHelper.ToClockText(materialActivityData.ViewTimeSpent)}</td>";
                // The trailing cell depends on the entry. Audio and video show WatchTime as a
                // short duration, PDFs and flashcards show a page count, and anything else shows a
                // dash.
                if (result.File.IsAudio())
                {
                    tr += "<td>" + FormatHelper.ToShortDuration(materialActivityData.WatchTime) + "</td>";
                }
                else if (result.File.IsVideo())
                {
                    tr += "<td>" + FormatHelper.ToShortDuration(materialActivityData.WatchTime) + "</td>";
                }
                else if (result.File.IsPDF())
                {
                    // The plural is used only above one: 1 gives "1 page", 3 gives "3 pages" and 0
                    // gives "0 page".
                    var suffix = materialActivityData.PageViewCount > 1 ? "s" : "";
                    tr += $"<td>{materialActivityData.PageViewCount} page{suffix}</td>";
                }
                else if (result.IsFlashcardKind())
                {
                    var suffix = materialActivityData.PageViewCount > 1 ? "s" : "";
                    tr += $"<td>{materialActivityData.PageViewCount} page{suffix}</td>";
                }
                else
                {
                    tr += "<td>-</td>";
                }

                rows += "<tr>" + tr + "</tr>";
            }

            var html = text + "<table class=\"dotted-table mb-3 mt-3 table table-striped table-responsive\">" + rows + "</table>" + "<table></table>";

            // 测试表格
            var text2 = "<th>" + "test_sequence_number" + "</th>" +
                     "<th>" + "title" + "</th>" +
                     "<th>" + "score" + "</th>" +
                     "<th>" + "forst_test_score" + "</th>" +
                     "<th>" + "forst_test_time" + "</th>" +
                     "<th>" + "best_test_score" + "</th>" +
                     "<th>" + "best_test_time" + "</th>" +
                     "<th>" + "total_test_times" + "</th>" +
                     "<th>" + "latest_test_time" + "</th>";
            // Both counters restart, so test rows are numbered from 1 and keep the same index
            // pairing with _items. With kinds [material, test, test], the first pass numbers one
            // row and this pass numbers two.
            num = 0;
            n = 0;
            foreach (var materialActivityData in materialDataList)
            {
                var result = _items[n];
                n++;
                if (!result.IsTestKind())
                {
                    continue;
                }

                num++;
                var tr = $"<td>{num}</td><td>{WebUtility.HtmlEncode(materialActivityData.Topic)}</td><td>{materialActivityData.CompletionLevel}%</td>";

                tr += $"<td>{materialActivityData.FirstTestScore}%</td><td>{FormatHelper.ToClockText(materialActivityData.FirstTestTime)}</td>";

                tr += $"<td>{materialActivityData.BestTestScore}%</td><td>{FormatHelper.ToClockText(materialActivityData.BestTestTime)}</td><td>{materialActivityData.TestAttemptCount}</td>";

                // A positive value is read as Unix seconds and formatted with the StringTable date
                // pattern. Zero or a negative value shows a dash.
                if (materialActivityData.LastTestAttemptDate > 0)
                {
                    tr += $"<td>{FormatHelper.FromUnixSeconds(materialActivityData.LastTestAttemptDate).ToString(StringTable.GetDateTimeFormat())}</td>";    
                }
                else
                {
                    tr += "<td>-</td>";
                }
                
                text2 += "<tr>"+tr+"</tr>";
            }

            var html2 = StringTable.GetTestTableStart() + text2 + "</table>" + "<table></table>";

            // The final order is body start, header, a rule, the materials section, the tests
            // section, then body end.
            var html3 = StringTable.GetReportBodyStart() + BuildHeader() + "<hr class=\"text-danger\"/>" + html + html2 + StringTable.GetReportBodyEnd();

            x.DocumentText = html3;
        });
    }
}
