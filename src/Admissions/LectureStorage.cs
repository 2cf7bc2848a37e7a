namespace Admissions;

using System.IO;

/// <summary>
/// The scratch folder for files opened from lectures.
/// </summary>
static class LectureStorage
{
    public const string TempFolderName = "lectures";

    public static string TempFolder()
    {
        return Path.Combine(Path.GetTempPath(), TempFolderName);
    }
}
