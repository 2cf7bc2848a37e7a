namespace Admissions;

using System;
using System.Linq;
using System.Reflection;
using App;

/// <summary>
/// The file behind a file-kind LectureEntry, as stored with the entry; the kind checks go by the
/// file extension, ignoring case.
/// </summary>
class LectureFileAttribute
{
    private static readonly string[] AudioExtensions = { ".mp3", ".wav", ".wma", ".m4a", ".ogg", ".aac" };
    private static readonly string[] VideoExtensions = { ".mp4", ".avi", ".wmv", ".mkv", ".mov", ".webm" };
    private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
    private static readonly string[] HtmlExtensions = { ".html", ".htm" };
    private static readonly string[] TextExtensions = { ".txt", ".md" };
    private static readonly string[] SpreadsheetExtensions = { ".xlsx", ".xls", ".csv" };

    public string Filename { get; set; } = StringTable.GetString3();
    public string FileExtension { get; set; } = StringTable.GetString3();
    public string FileType { get; set; } = StringTable.GetString3();
    public long FileSize { get; set; }
    public double Duration { get; set; }
    public int PageCount { get; set; }
    public string Key { get; set; } = StringTable.GetString3();

    /// <summary>
    /// A shallow copy of the public properties, as LectureTestAttribute.Clone does.
    /// </summary>
    public LectureFileAttribute Clone()
    {
        LectureFileAttribute RESULT = new LectureFileAttribute();
        foreach (PropertyInfo prop in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            prop.SetValue(RESULT, prop.GetValue(this, null), null);
        }
        return RESULT;
    }

    private bool HasExtension(params string[] extensions)
    {
        return extensions.Contains(FileExtension ?? StringTable.GetString3(), StringComparer.OrdinalIgnoreCase);
    }

    public bool IsAudio() { return HasExtension(AudioExtensions); }

    public bool IsVideo() { return HasExtension(VideoExtensions); }

    public bool IsImage() { return HasExtension(ImageExtensions); }

    public bool IsPDF() { return HasExtension(".pdf"); }

    public bool IsHTML() { return HasExtension(HtmlExtensions); }

    public bool IsRichText() { return HasExtension(".rtf"); }

    public bool IsText() { return HasExtension(TextExtensions); }

    public bool IsZip() { return HasExtension(".zip"); }

    public bool IsSpreadsheet() { return HasExtension(SpreadsheetExtensions); }

    public bool IsMedia() { return IsAudio() || IsVideo(); }

    /// <summary>
    /// A file named by an absolute web address is fetched; any other name is a local file.
    /// </summary>
    public bool IsLocalSource() { return !Uri.IsWellFormedUriString(Filename, UriKind.Absolute); }
}
