/*
 * Builds markup text for worked solutions from fixed fragments and templates that hold numbered
 * placeholders, filling those placeholders with values or style strings. The static fragment
 * fields load once from string-returning methods when the class is first used, and every builder
 * method composes its output from them. ToMarkupTable turns a DataTable into a table whose cells
 * are styled by position. BuildStepwiseWorkings splits a list of lines, in place, into numbered
 * switchable sections. The Join, Wrap and Replace helpers flatten pairs, columns and rows into
 * single strings. No method keeps state between calls; workingsFolder is fixed from the startup
 * path when the type initializes.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using App.Navigation;
using static App.StringTable;
#endregion



namespace App.Controls
{
    /// <summary>
    /// As a static class it can host the extension methods used below on object, string, DataTable
    /// and dictionaries.
    /// </summary>
    static class MarkupBuilder
    {
        #region Fields
        /// <summary>
        /// Chooses the opening and closing fragments in WrapRows; DATA and any other value share
        /// the last branch.
        /// </summary>
        public enum TableType
        {
            EXPRESSION,
            MATRIX,
            DATA,
        }
        public const string EquationPrefix = "Eqn.";
        public const string RemainingWorkingsNotice = "Please activate to view the remaining workings";
        /// <summary>
        /// Static initializers run in declaration order the first time the class is touched, so
        /// each fragment is read once and then shared; the fields are public and writable, so
        /// changing one affects all later markup.
        /// </summary>
        public static string HeaderMarkup = HeaderMarkupText();
        public static string FooterMarkup = FooterMarkupText();
        public static string RowStartMarkup = RowStartMarkupText();
        public static string RowEndMarkup = RowEndMarkupText();
        /// <summary>
        /// Root for every path from CombineWithBase and WrapWithLabels: the startup folder, then
        /// the data folder, then the workings folder name.
        /// </summary>
        static string workingsFolder = Path.Combine(Application.StartupPath, AppState.DataFolderName, WorkingsFolderName());
        public static string StepPrefix = StepPrefixText();
        public static string StepSuffix = StepSuffixText();
        public static string TitleMarkup = TitleMarkupText();
        public static string ListStartMarkup = ListStartMarkupText();
        public static string ListItemMarkup = ListItemMarkupText();
        public static string ListItemMarkupAlt = ListItemMarkupText();
        public static string ListItemMarkupAltTwo = ListItemMarkupText();
        public static string SubscriptMarkup = SubscriptMarkupText();
        public static string SuperscriptMarkup = SuperscriptMarkupText();
        public static string FractionMarkup = FractionMarkupText();
        public static string RootMarkup = RootMarkupText();
        public static string FractionCloseMarkup = TitleMarkupText();
        public static string MatrixOpenMarkup = MatrixOpenMarkupText();
        public static string MatrixCloseMarkup = MatrixCloseMarkupText();
        public static string ColumnMarkup = ColumnMarkupText();
        public static string ColumnMarkupAlt = ColumnMarkupAltText();
        public static string ColumnEndMarkup = ColumnEndMarkupText();
        public static string ColumnEndMarkupAlt = ColumnMarkupAltText();
        public static string CellMarkupAlt = MatrixCloseMarkupText();
        public static string CellMarkup = CellMarkupText();
        public static string CellOpenMarkup = CellOpenMarkupText();
        public static string CellCloseMarkup = CellCloseMarkupText();
        public static string CellSpacerMarkup = CellSpacerMarkupText();
        public static string CellSpacerMarkupAlt = CellSpacerMarkupAltText();
        public static string DataTableMarkup = DataTableMarkupText();
        public static string DataTableCloseMarkup = DataTableCloseMarkupText();
        public static string DataHeaderMarkup = DataHeaderMarkupText();
        public static string DataHeaderCloseMarkup = DataHeaderCloseMarkupText();
        public static string DataRowMarkup = DataRowMarkupText();
        public static string DataRowCloseMarkup = DataRowCloseMarkupText();
        public static string DataCellMarkup = DataCellMarkupText();
        public static string DataCellCloseMarkup = DataCellCloseMarkupText();
        public static string ExpressionMarkup = ExpressionMarkupText();
        public static string ExpressionCloseMarkup = ExpressionCloseMarkupText();
        public static string ListTemplate = ColumnsTemplate();
        public static string ListItemTemplate = ListItemTemplateText();
        public static string ListItemCloseTemplate = ListItemCloseTemplateText();
        public static string ListCloseMarkup = ListCloseMarkupText();
        public static string WorkingsMarkup = WorkingsMarkupText();
        public static string IndentUnit = IndentUnitText();
        public static string WorkingsCloseMarkup = WorkingsCloseMarkupText();
        public static string StepHeaderMarkup = StepHeaderMarkupText();
        public static string StepHeaderCloseMarkup = StepHeaderCloseMarkupText();
        public static string StepBodyMarkup = StepBodyMarkupText();
        public static string StepBodyCloseMarkup = StepBodyCloseMarkupText();
        public static string StepLabelMarkup = StepLabelMarkupText();
        public static string StepLabelCloseMarkup = StepLabelCloseMarkupText();
        public static string StepResultMarkup = StepResultMarkupText();
        public static string StepResultCloseMarkup = StepResultCloseMarkupText();
        public static string NoteMarkup = NoteMarkupText();
        public static string NoteCloseMarkup = NoteCloseMarkupText();
        public static string HintMarkup = HintMarkupText();
        public static string HintCloseMarkup = HintCloseMarkupText();
        public static string SummaryMarkup = SummaryMarkupText();
        public static string SummaryCloseMarkup = SummaryCloseMarkupText();
        public static string FooterNoticeMarkup = FooterNoticeMarkupText();
        public static string FooterNoticeCloseMarkup = FooterNoticeCloseMarkupText();
        public static string TrailerMarkup = TrailerMarkupText();
        /// <summary>
        /// Style strings put into a cell's first placeholder by ToMarkupTable: one for inner cells,
        /// one for last-column cells and one for last-row cells.
        /// </summary>
        static string innerCellStyle = InnerCellStyleText();
        static string lastColumnStyle = LastColumnStyleText();
        static string lastRowStyle = LastRowStyleText();
        public static string FinalMarkup = FinalMarkupText();
        /// <summary>
        /// The templates for the rule under a long-division row and for the statistics
        /// placeholder are not in this source. They are blank: only the first placeholder, so the
        /// value shows as it is.
        /// </summary>
        public static string DivisionLineMarkup = FirstPlaceholder();
        public static string PlaceholderMarkup = FirstPlaceholder();
        #endregion

        #region Properties
        /// <summary>
        /// A new dictionary is built on each call, so a caller can change it without affecting
        /// later calls; its entries suit ApplyReplacements.
        /// </summary>
        public static Dictionary<string, string> PrimaryReplacements()
        {
            return new Dictionary<string, string>
            {
                [GetString183()] = PrimaryReplacementA(),
                [GetString181()] = PrimaryReplacementB()
            };
        }
        /// <summary>
        /// Also rebuilt on every call, with four entries where PrimaryReplacements has two.
        /// </summary>
        public static Dictionary<string, string> SecondaryReplacements()
        {
            return new Dictionary<string, string>
            {
                [SecondaryKeyA()] = GetString180(),
                [SecondaryKeyB()] = GetString182(),
                [SecondaryKeyC()] = GetString181(),
                [SecondaryKeyD()] = GetString183()
            };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Extension on any object: every occurrence of the first placeholder becomes
        /// value.ToString(), so a template holding it twice gets the value twice; a null value
        /// throws because ToString is called on it.
        /// </summary>
        public static string ReplaceWithValue(this object value, string template)
        {
            return template.Replace(FirstPlaceholder(), value.ToString());
        }
        /// <summary>
        /// Fills the three placeholders in order, and an omitted third removes the third
        /// placeholder; because the replacements chain, a first or second value that itself
        /// contains a later placeholder's text gets that text replaced as well.
        /// </summary>
        public static string ReplaceMarkers(string first, string second, string third = "")
        {
            return MarkerTemplate().Replace(FirstPlaceholder(), first).Replace(SecondPlaceholder(), second).Replace(ThirdPlaceholder(), third);
        }

        /// <summary>
        /// Adds count copies of IndentUnit in front, and a count of zero or less returns text
        /// unchanged; for example, count 2 gives IndentUnit + IndentUnit + text.
        /// </summary>
        public static string PrependPadding(this string text, int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                text = IndentUnit + text;
            }
            return text;
        }
        /// <summary>
        /// Mirror of PrependPadding that adds the units at the end instead.
        /// </summary>
        public static string AppendPadding(this string text, int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                text += IndentUnit;
            }
            return text;
        }
        /// <summary>
        /// If fileName is rooted, Path.Combine returns it alone and ignores workingsFolder.
        /// </summary>
        public static string CombineWithBase(string fileName)
        {
            return Path.Combine(workingsFolder, fileName);
        }
        /// <summary>
        /// Formats the label template with the two labels and the full path as arguments 0, 1 and
        /// 2.
        /// </summary>
        public static string WrapWithLabels(string fileName, int first = 0, int second = 0)
        {
            string path = CombineWithBase(fileName);
            string template = LabelTemplate();
            string firstLabel = GetString3();
            string secondLabel = GetString3();
            // Only a positive number produces a label, and zero or negative keeps the default; for
            // example, first = 3 gives FirstLabelPrefix() + 3 + LabelSuffix().
            if (first > 0)
            {
                firstLabel = FirstLabelPrefix() + first.ToString() + LabelSuffix();
            }
            if (second > 0)
            {
                secondLabel = SecondLabelPrefix() + second.ToString() + LabelSuffix();
            }
            // string.Format throws a FormatException if the template refers to an argument beyond
            // the third.
            return string.Format(template, firstLabel, secondLabel, path);
        }

        /// <summary>
        /// Emits a header row of column names, then one row per data row, with each cell's first
        /// placeholder swapped for a style so borders depend on position. For 2 rows by 3 columns,
        /// body cells (0,0) and (0,1) get innerCellStyle, (0,2) gets lastColumnStyle, (1,0) and
        /// (1,1) get lastRowStyle, and the bottom-right cell (1,2) gets GetString3().
        /// </summary>
        public static string ToMarkupTable(this DataTable table, string headerAlign = "center", string bodyAlign = "center")
        {
            string markup = TableOpenTemplate();
            // The two alignment strings fill arguments 0 and 1 of the opening template, so any
            // literal braces in it would have to be escaped.
            markup = string.Format(markup, headerAlign, bodyAlign);
            markup += TableRowOpen();
            int columnCount = table.Columns.Count;
            for (int column = 0; column < columnCount; column++)
            {
                string columnName = table.Columns[column].ToString();
                string headerCell = HeaderCellOpen() + columnName + HeaderCellClose();
                // Header cells are styled by column position only; the last-row styles apply to
                // body rows alone.
                if (column < columnCount - 1)
                {
                    headerCell = headerCell.Replace(FirstPlaceholder(), innerCellStyle);
                }
                else
                {
                    headerCell = headerCell.Replace(FirstPlaceholder(), lastColumnStyle);
                }
                markup += headerCell;
            }
            markup += TableRowClose();
            // With no rows, the result is just the header row between the table's opening and
            // closing.
            int rowCount = table.Rows.Count;
            for (int row = 0; row < rowCount; row++)
            {
                object[] values = table.Rows[row].ItemArray;
                // Reset for each row from ItemArray, which for a DataTable row has one entry per
                // column.
                columnCount = values.Length;
                markup += TableRowOpen();
                for (int column = 0; column < columnCount; column++)
                {
                    string value = values[column].ToString();
                    string cell = BodyCellOpen() + value + BodyCellClose();
                    if (row < rowCount - 1)
                    {
                        if (column < columnCount - 1)
                        {
                            cell = cell.Replace(FirstPlaceholder(), innerCellStyle);
                        }
                        else
                        {
                            cell = cell.Replace(FirstPlaceholder(), lastColumnStyle);
                        }
                    }
                    else
                    {
                        // In the last row, the bottom-border style replaces the inner style; the
                        // final cell is in both the last row and the last column, so it gets
                        // GetString3() instead of either style.
                        if (column < columnCount - 1)
                        {
                            cell = cell.Replace(FirstPlaceholder(), lastRowStyle);
                        }
                        else
                        {
                            cell = cell.Replace(FirstPlaceholder(), GetString3());
                        }
                    }
                    markup += cell;
                }
                markup += TableRowClose();
            }
            markup += TableClose();
            return markup;
        }

        /// <summary>
        /// Splits the lines into numbered, switchable sections, one per entry in stepSizes, and
        /// adds a header line with the step links at the start. The step sizes must add up to no
        /// more than lines.Count. A zero size gives an empty section placed between its neighbours.
        /// With fewer than two steps the lines are left alone.
        /// </summary>
        public static void BuildStepwiseWorkings(ref List<string> lines, List<int> stepSizes)
        {
            int stepCount = stepSizes.Count;
            if (stepCount < 2) return;
            string header = StepsOpen();
            string ids = GetString3();
            string targets = GetString3();
            string template = StepTemplate();
            int start = 0;
            int end = 0;
            string leading = GetString3();
            for (int step = 0; step < stepCount; step++)
            {
                end += stepSizes[step];
                // Labels count from 1 while ids and targets count from 0, so the first step shows
                // as 1 but uses index 0.
                string label = StepNumberPrefix() + (step + 1).ToString();
                string id = StepIdPrefix() + step.ToString();
                string target = StepTargetPrefix() + step.ToString();
                string state = FirstStepState();
                string cssClass = FirstStepClass();
                // The first step gets the first-step state and class and every later step the
                // next-step ones, while ids and targets grow into lists joined by GetString68().
                if (step == 0)
                {
                    state = FirstStepState();
                    cssClass = FirstStepClass();
                    ids = id;
                    targets = target;
                }
                else
                {
                    state = NextStepState();
                    cssClass = NextStepClass();
                    ids = ids + GetString68() + id;
                    targets = targets + GetString68() + target;
                }
                header += string.Format(template, id, cssClass, target, label);
                string section = string.Format(StepSectionTemplate(), target, state);
                if (end == start)
                {
                    // A zero size gets an empty section after the line before it, or after the header.
                    if (start == 0)
                    {
                        leading += section + SectionClose();
                    }
                    else
                    {
                        lines[start - 1] += section + SectionClose();
                    }
                }
                else
                {
                    // The section opening goes before the range's first line and the closing after
                    // its last; with a size of 1, both land on the same line.
                    lines[start] = section + lines[start];
                    lines[end - 1] = lines[end - 1] + SectionClose();
                }
                start = end;
            }
            // The marker texts in the header become the full id and target lists, which are
            // complete only after the loop.
            header = header.Replace(StepIdsMarker(), ids).Replace(StepTargetsMarker(), targets);
            // Empty sections for zero-size steps at the start are placed right after the header
            // closes, before the first filled section.
            header += SectionClose() + leading;
            lines.Insert(0, header);
        }
        /// <summary>
        /// Writes key, GetString153(), then value for each entry in dictionary order, with
        /// PairSeparator() between entries; an empty dictionary returns GetString3(), and a null
        /// value throws.
        /// </summary>
        public static string JoinPairs(this Dictionary<string, object> pairs)
        {
            string result = GetString3();
            foreach (string key in pairs.Keys)
            {
                string pair = key + GetString153() + pairs[key].ToString();
                result += result == GetString3() ? pair : PairSeparator() + pair;
            }
            return result;
        }
        /// <summary>
        /// Same joining as the object overload, for Expression2 values printed through their
        /// ToString.
        /// </summary>
        public static string JoinPairs(this Dictionary<string, Expression2> pairs)
        {
            string result = GetString3();
            foreach (string key in pairs.Keys)
            {
                string pair = key + GetString153() + pairs[key].ToString();
                result += result == GetString3() ? pair : PairSeparator() + pair;
            }
            return result;
        }
        /// <summary>
        /// Puts GetString155() between the columns and formats the result into argument 0 of
        /// ColumnsTemplate(); with no columns, GetString3() fills that argument.
        /// </summary>
        public static string JoinColumns(params string[] columns)
        {
            int count = columns.Length;
            string joined = GetString3();
            for (int i = 0; i < count; i++)
            {
                string column = columns[i];
                joined += i == 0 ? column : GetString155() + column;
            }
            return string.Format(ColumnsTemplate(), joined);
        }
        /// <summary>
        /// Rows are joined with GetString3() and wrapped in the fragment pair chosen by type.
        /// </summary>
        public static string WrapRows(TableType type, params string[] rows)
        {
            string opening = GetString3();
            string closing = GetString3();
            if (type == TableType.EXPRESSION)
            {
                opening = GetString158(); closing = GetString159();
            }
            else if (type == TableType.MATRIX)
            {
                opening = GetString160(); closing = GetString161();
            }
            else
            {
                opening = GetString162(); closing = GetString163();
            }
            return opening + string.Join(GetString3(), rows) + closing;
        }
        /// <summary>
        /// Replacements run one after another in dictionary order, so a value containing a later
        /// key is replaced again and the order of entries can change the result.
        /// </summary>
        public static string ApplyReplacements(string text, Dictionary<string, string> replacements)
        {
            foreach (string key in replacements.Keys)
            {
                text = text.Replace(key, replacements[key]);
            }
            return text;
        }
        #endregion
    }
}
