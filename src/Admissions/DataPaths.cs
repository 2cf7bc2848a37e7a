namespace Admissions;

using System.Text.RegularExpressions;

/// <summary>
/// Where decrypted lecture files are written, and the pattern of image file names embedded in a
/// lecture's text.
/// </summary>
static class DataPaths
{
    public static readonly Regex EmbeddedImagePattern = new Regex(@"[\w\-]+\.(png|jpe?g|gif|bmp|svg)\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// The lecture temp folder, which LectureWindow deletes when it closes.
    /// </summary>
    public static string GetExportFolder()
    {
        return LectureStorage.TempFolder();
    }
}
