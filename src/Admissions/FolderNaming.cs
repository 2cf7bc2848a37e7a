namespace Admissions;

using System.IO;

/// <summary>
/// Turns a lecture folder's name into a name the file system accepts.
/// </summary>
static class FolderNaming
{
    public static string ToFolderName(string name)
    {
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }
        return name;
    }
}
