/*
 * Models three things: one exam section for display (ExamEntry), one scheduled portion of a
 * lecture item (ResumeInfo), and a clickable WinForms card for such a portion
 * (ActivityRecordPanel). ResumeInfo is saved and loaded through a string-keyed dictionary. Its
 * Evaluate rewrites Note from the item's kind and the StartFraction to EndFraction span, then sets
 * IsComplete by comparing a completion table's level with EndFraction taken as a percentage.
 * ActivityRecordPanel reads a record's Quantity, Note, IsComplete, Name and Title to lay out
 * badges and labels, and it reports a click on any part of the card with that same record.
 */
using App;
using App.Controls;
using Dialogs;
using AiChat;
using Admissions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia;

namespace App.Navigation
{
    /// <summary>
    /// Display model for one ExamSection: Title and Subtitle come from the section at construction,
    /// and Description is rebuilt whenever Count changes value.
    /// </summary>
    internal class ExamEntry
    {
        private ExamSection section;
        private int count;

        public ExamSection Source => section;
        public string Title
        {
            get => title;
            set
            {
                if (title != value)
                {
                    title = value;
                }
            }
        }
        public string Subtitle
        {
            get => subtitle;
            set
            {
                if (subtitle != value)
                {
                    subtitle = value;
                }
            }
        }
        /// <summary>
        /// Reads the resource property on every access instead of keeping an Image in a field.
        /// </summary>
        public Image Image => LoadImage();
        /// <summary>
        /// Joins Title and Subtitle with a separator text from StringTable.
        /// </summary>
        public string Caption => Title + StringTable.swl() + Subtitle;
        public string FormattedCode => string.Format(StringTable.xff(), section.TotalQuestions);
        public int Count
        {
            get => count;
            set
            {
                if (count != value)
                {
                    count = value;
                    // The unit text depends only on count > 1, so 0 and 1 both take the GetString3
                    // text and 2 or more take the GetString72 text.
                    string unit = count > 1 ? StringTable.GetString72() : StringTable.GetString3();
                    Description = string.Format(StringTable.xfg(), count, unit);
                }
            }
        }
        public string Description
        {
            get => description;
            set
            {
                if (description != value)
                {
                    description = value;
                }
            }
        }

        private Image LoadImage() => ZenteVia.Properties.Resources.school;

        /// <summary>
        /// Field initializers run before the constructor body, so Description starts as the xfh
        /// text and keeps it until Count first changes.
        /// </summary>
        private string title = StringTable.GetString3();
        private string subtitle = StringTable.GetString3();
        private string description = StringTable.xfh();

        public ExamEntry(ExamSection examSection)
        {
            section = examSection;
            Title = examSection.Config.ContentName;
            // The subtitle text is chosen by the section's IsReadOnly flag.
            Subtitle = examSection.IsReadOnly ? StringTable.wrc() : StringTable.wrb();
            // count already defaults to 0, so this assignment fails the change check and
            // Description is not reformatted here; it changes only once Count is set to a nonzero
            // value.
            Count = 0;
        }
    }

    /// <summary>
    /// One scheduled portion of a lecture item. MaterialCode and the folder Name identify the item,
    /// the portion spans StartFraction to EndFraction of it (0 to 1), and Quantity holds its size
    /// in slots.
    /// </summary>
    internal class ResumeInfo
    {
        private float startFraction;
        private int quantity;
        private bool isComplete;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string MaterialCode
        {
            get
            {
                return materialCode;
            }
            set
            {
                materialCode = value;
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public float StartFraction
        {
            get
            {
                return startFraction;
            }
            set
            {
                startFraction = value;
            }
        }
        public float EndFraction
        {
            get
            {
                return endFraction;
            }
            set
            {
                endFraction = value;
            }
        }
        public int Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                quantity = value;
            }
        }
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
            }
        }
        public bool IsComplete
        {
            get
            {
                return isComplete;
            }
            set
            {
                isComplete = value;
            }
        }

        private string name = StringTable.GetString3();
        private string materialCode = StringTable.GetString3();
        private string title = StringTable.GetString3();
        /// <summary>
        /// EndFraction defaults to 1, so a new record reaches the end of the item; StartFraction,
        /// Quantity and IsComplete take the type defaults 0, 0 and false.
        /// </summary>
        private float endFraction = 1f;
        private string note = StringTable.GetString3();

        public ResumeInfo()
        {
        }

        public ResumeInfo(Dictionary<string, object> values)
        {
            Populate(values);
        }

        /// <summary>
        /// The first six keys are required, and Dictionary's indexer throws KeyNotFoundException if
        /// one is missing. The completion flag and the note are optional, and when either is absent
        /// the current IsComplete or Note is kept.
        /// </summary>
        public void Populate(Dictionary<string, object> values)
        {
            Name = values[StringTable.umv()].ToString();
            MaterialCode = values[StringTable.xfi()].ToString();
            Title = values[StringTable.stw()].ToString();
            // Convert accepts any boxed numeric type or numeric string, so values stored as double
            // or read back as text still load as float.
            StartFraction = Convert.ToSingle(values[StringTable.xfj()]);
            EndFraction = Convert.ToSingle(values[StringTable.xfk()]);
            Quantity = Convert.ToInt32(values[StringTable.xfl()]);
            if (values.ContainsKey(StringTable.xfm()))
            {
                IsComplete = Convert.ToBoolean(values[StringTable.xfm()]);
            }
            if (values.ContainsKey(StringTable.GetString131()))
            {
                Note = values[StringTable.GetString131()].ToString();
            }
        }

        /// <summary>
        /// Writes the same eight keys that Populate reads, so a record survives a ToDictionary then
        /// Populate round trip.
        /// </summary>
        public Dictionary<string, object> ToDictionary() => new Dictionary<string, object>
        {
            [StringTable.umv()] = Name,
            [StringTable.xfi()] = MaterialCode,
            [StringTable.stw()] = Title,
            [StringTable.xfj()] = StartFraction,
            [StringTable.xfk()] = EndFraction,
            [StringTable.xfl()] = Quantity,
            [StringTable.xfm()] = IsComplete,
            [StringTable.GetString131()] = Note
        };

        /// <summary>
        /// Returns 0 for an empty list.
        /// </summary>
        public static int SumQuantities(List<ResumeInfo> records)
        {
            int total = 0;
            foreach (ResumeInfo record in records)
            {
                total += record.Quantity;
            }
            return total;
        }

        /// <summary>
        /// Refreshes Note first, then compares the table's CompletionLevel with EndFraction as a
        /// whole percentage. For example, EndFraction 0.5 gives a threshold of 50, so a level of 50
        /// or more marks the record complete. With a null table, IsComplete keeps its previous
        /// value.
        /// </summary>
        public void Evaluate(LectureEntry entry, LectureActivityTable table)
        {
            UpdateNote(entry);
            int threshold = (int)Math.Round(EndFraction * 100f);
            if (table != null)
            {
                IsComplete = table.CompletionLevel >= threshold;
            }
        }

        /// <summary>
        /// Chooses Note from the entry kind. Note is left unchanged for a file whose type matches
        /// none of the checks, and for an entry that is not a test, file or flashcard kind.
        /// </summary>
        private void UpdateNote(LectureEntry entry)
        {
            // Test entries get a fixed note with no range.
            if (entry.IsTestKind())
            {
                Note = StringTable.xfn();
                return;
            }
            if (entry.IsFileKind())
            {
                if (entry.File.IsPDF())
                {
                    int pages = entry.File.PageCount;
                    // Page numbers are 1-based. With 10 pages, StartFraction 0.5 and EndFraction
                    // 1, firstPage = floor(5)+1 = 6 and lastPage = ceil(10) = 10. A span of 0 to
                    // 0.1 gives 1 and 1 and takes the single-page format.
                    int firstPage = (int)Math.Floor(pages * StartFraction) + 1;
                    int lastPage = (int)Math.Ceiling(pages * EndFraction);
                    if (firstPage == lastPage)
                    {
                        Note = string.Format(StringTable.xfo(), firstPage);
                        return;
                    }
                    Note = string.Format(StringTable.xfp(), firstPage, lastPage);
                    return;
                }
                if (entry.File.IsVideo())
                {
                    double videoDuration = entry.File.Duration;
                    // Duration is in seconds and is turned into whole minutes by rounding up: 600
                    // s with fractions 0.5 and 1 gives minutes 5 and 10.
                    int startMinute = (int)Math.Ceiling(videoDuration * StartFraction / 60.0);
                    int endMinute = (int)Math.Ceiling(videoDuration * EndFraction / 60.0);
                    Note = string.Format(StringTable.xfq(), startMinute, endMinute);
                    return;
                }
                if (entry.File.IsAudio())
                {
                    double audioDuration = entry.File.Duration;
                    // Audio uses the same rounded-up minute rule as video, with a different format
                    // text.
                    int audioStart = (int)Math.Ceiling(audioDuration * StartFraction / 60.0);
                    int audioEnd = (int)Math.Ceiling(audioDuration * EndFraction / 60.0);
                    Note = string.Format(StringTable.xfr(), audioStart, audioEnd);
                    return;
                }
                if (entry.File.IsImage())
                {
                    Note = StringTable.wxc();
                    return;
                }
                if (entry.File.IsSpreadsheet())
                {
                    Note = StringTable.xfs();
                    return;
                }
                if (entry.File.IsZip())
                {
                    Note = StringTable.xft();
                    return;
                }
                if (entry.File.IsHTML())
                {
                    Note = StringTable.xfu();
                    return;
                }
                if (entry.File.IsText())
                {
                    Note = StringTable.xfv();
                    return;
                }
            }
            else if (entry.IsFlashcardKind())
            {
                int cards = entry.Labels.Count;
                // Card numbers follow the same 1-based floor and ceiling rule as PDF pages,
                // counted over Labels.
                int firstCard = (int)Math.Floor(cards * StartFraction) + 1;
                int lastCard = (int)Math.Ceiling(cards * EndFraction);
                if (firstCard == lastCard)
                {
                    Note = string.Format(StringTable.xfw(), firstCard);
                    return;
                }
                Note = string.Format(StringTable.xfx(), firstCard, lastCard);
            }
        }
    }

    /// <summary>
    /// Builds a fixed-size card for one ResumeInfo and passes clicks on the card back to the caller
    /// with that record.
    /// </summary>
    internal class ActivityRecordPanel
    {
        private ResumeInfo record;
        private Action<ResumeInfo> onClick;

        public ActivityRecordPanel(ResumeInfo activityRecord, Action<ResumeInfo> clickHandler)
        {
            record = activityRecord;
            onClick = clickHandler;
        }

        /// <summary>
        /// isCurrent only changes the status badge's colour and text.
        /// </summary>
        public Control BuildPanel(int index, bool isCurrent)
        {
            int width = 440;
            int height = 120;
            int margin = 10;
            Panel panel = new Panel
            {
                Width = width,
                Height = height,
                BackColor = Color.WhiteSmoke
            };
            // Uses the same count > 1 unit choice as ExamEntry.Count.
            string unit = record.Quantity > 1 ? StringTable.GetString72() : StringTable.GetString3();
            RoundedLabel quantityBadge = ControlFactory.CreateTextBadge(string.Format(StringTable.xfy(), record.Quantity, unit), Theme.ProgressBaseColor, FontSet.MediumFont);
            quantityBadge.Left = margin;
            quantityBadge.Top = margin;
            panel.Controls.Add(quantityBadge);
            RoundedLabel noteBadge = ControlFactory.CreateTextBadge(record.Note, Color.White, FontSet.MediumFont);
            // Centred within the 440-pixel width using the badge's own measured width.
            noteBadge.Left = (width - noteBadge.Width) / 2;
            noteBadge.Top = margin;
            panel.Controls.Add(noteBadge);
            // Completion wins over isCurrent: a complete record gets LightestColor and the xga
            // text whatever isCurrent is. Otherwise the current record gets ProgressBaseColor and
            // ury, and any other record gets InputColor and xfz.
            Color statusColor = record.IsComplete ? Theme.LightestColor : (isCurrent ? Theme.ProgressBaseColor : Theme.InputColor);
            RoundedLabel statusBadge = ControlFactory.CreateTextBadge(record.IsComplete ? StringTable.xga() : (isCurrent ? StringTable.ury() : StringTable.xfz()), statusColor, FontSet.MediumFont);
            statusBadge.Left = width - margin - statusBadge.Width;
            statusBadge.Top = margin;
            panel.Controls.Add(statusBadge);
            // Placed half a margin below the quantity badge; the title label then stacks under it
            // at the same left edge.
            Label nameLabel = ControlFactory.CreateLabel(record.Name, margin / 2 + quantityBadge.Bottom, margin, 0, 0, FontSet.MediumBoldFont);
            panel.Controls.Add(nameLabel);
            Label titleLabel = ControlFactory.CreateLabel(record.Title, nameLabel.Bottom, nameLabel.Left, 0, 0, FontSet.MediumFont);
            titleLabel.Width = width - titleLabel.Left - margin;
            // AutoSize is turned off after Width is set, so the title keeps a fixed 50-pixel-high
            // box and long text wraps inside it instead of resizing the label.
            titleLabel.AutoSize = false;
            titleLabel.TextAlign = ContentAlignment.TopLeft;
            titleLabel.Height = 50;
            panel.Controls.Add(titleLabel);
            // Must run after every child is added, because handlers are attached only to the
            // controls in panel.Controls at that moment.
            AttachClickHandlers(panel);
            return panel;
        }

        /// <summary>
        /// A click on a child control raises the child's Click and not the panel's, so each child
        /// is wired as well; clicking anywhere on the card calls onClick once with the record.
        /// </summary>
        private void AttachClickHandlers(Panel panel)
        {
            panel.Click += OnPanelClick;
            panel.Cursor = Cursors.Hand;
            foreach (Control child in panel.Controls)
            {
                child.Click += OnChildClick;
                child.Cursor = Cursors.Hand;
            }
        }
        private void OnPanelClick(object sender, EventArgs e) => onClick?.Invoke(record);
        private void OnChildClick(object sender, EventArgs e) => onClick?.Invoke(record);
    }
}
