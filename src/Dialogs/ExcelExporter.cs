/*
 * Writes a list of row dictionaries to a spreadsheet or CSV file with MiniExcel, and converts the
 * same row shape into a DataTable of string columns. Both take one dictionary per row, with column
 * names as keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MiniExcelLibs;
using MiniExcelLibs.Csv;
using MiniExcelLibs.OpenXml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dialogs
{
    class ExcelExporter
    {
        public static bool SaveToExcel(string efile, List<Dictionary<string, object>> datacapture, string Sheetname = "Sheet1")
        {
            try
            {
                // Names ending with the string-table suffix are written as comma-separated text;
                // every other name is written as an OpenXml workbook without table styles.
                if (efile.EndsWith(App.StringTable.tli()))
                {
                    CsvConfiguration configuration = new CsvConfiguration
                    {
                        Seperator = ','
                    };
                    MiniExcel.SaveAs(efile, datacapture, true, App.StringTable.tlj(), ExcelType.UNKNOWN, configuration);
                }
                else
                {
                    OpenXmlConfiguration configuration = new OpenXmlConfiguration
                    {
                        TableStyles = TableStyles.None,
                    };
                    MiniExcel.SaveAs(efile, datacapture, true, Sheetname, ExcelType.UNKNOWN, configuration);
                }
                // Any exception, including one from a null file name, makes the method return
                // false instead of throwing.
                return true;
            }
            catch { }
            return false;
        }
        public static DataTable ToDataTable(List<Dictionary<string, object>> data)
        {
            DataTable table = new DataTable();
            if (data.Count == 0) { return table; }

            // Columns come only from the first row's keys: extra keys in later rows are ignored,
            // and a missing one throws KeyNotFoundException.
            string[] keys = data[0].Keys.ToArray();
            int count = keys.Length;
            Type[] types = new Type[count];
            for (int i = 0; i < count; i++)
            {
                types[i] = typeof(string);
                var dataColumn = table.Columns.Add(keys[i], typeof(string));
                // ReadOnly still lets values be set on new rows before Rows.Add.
                dataColumn.ReadOnly = true;
            }

            int datacount = data.Count;
            for (int i = 0; i < datacount; i++)
            {
                var newrow = table.NewRow();
                for (int k = 0; k < count; k++)
                {
                    newrow[k] = data[i][keys[k]];
                }
                table.Rows.Add(newrow);
            }
            return table;
        }
    }
}
