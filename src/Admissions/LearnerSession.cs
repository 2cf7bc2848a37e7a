namespace Admissions;

using System;
using System.Collections.Generic;
using System.IO;
using App;
using Dialogs;
using Newtonsoft.Json;

/// <summary>
/// The lecture workspace of a content package: its LectureFolders, read from the package's
/// protected workspace file, and the folder in use. Shipped files sit under the content path;
/// local copies sit under DataFolder.
/// </summary>
class LearnerSession
{
    public const string WorkspaceFileName = "workspace.dat";

    private readonly string _contentPath;
    private string _workspacePath;
    private LectureFolder _currentFolder;

    public string DataFolder { get; set; }

    public string DefaultKey { get; }

    public List<LectureFolder> Folders = new List<LectureFolder>();

    public LearnerSession(string contentPath, string defaultKey)
    {
        _contentPath = contentPath;
        DataFolder = contentPath;
        DefaultKey = defaultKey;
        InitConnectionFromDb(StringTable.GetString3());
    }

    /// <summary>
    /// Reloads the folders from the workspace file at path; an empty path means the package's own
    /// workspace file. A missing or unreadable file leaves the workspace empty.
    /// </summary>
    public void InitConnectionFromDb(string path)
    {
        _workspacePath = string.IsNullOrEmpty(path) ? Path.Combine(_contentPath, WorkspaceFileName) : path;
        _currentFolder = null;
        Folders.Clear();
        string json = Hasher.ReadProtectedText(_workspacePath, DefaultKey, null);
        if (json == null) return;

        List<Dictionary<string, object>> items = ListConverter.ToTypedList<Dictionary<string, object>>(JsonConvert.DeserializeObject(json));
        foreach (Dictionary<string, object> item in items)
        {
            LectureFolder folder = new LectureFolder(item[StringTable.FolderNameKey()].ToString(), this);
            if (folder.LoadFromDictionary(item))
            {
                Folders.Add(folder);
            }
        }
    }

    public string PathOfWorkspace()
    {
        return _workspacePath;
    }

    public string GetRootPath()
    {
        return DataFolder;
    }

    public string GetDataPath()
    {
        return _contentPath;
    }

    public int GetCount()
    {
        return Folders.Count;
    }

    public List<Dictionary<string, object>> GetSummary()
    {
        List<Dictionary<string, object>> RESULT = new List<Dictionary<string, object>>();
        foreach (var folder in Folders)
        {
            RESULT.Add(folder.ToDictionary());
        }
        return RESULT;
    }

    public List<string> GetMaterialNames()
    {
        List<string> RESULT = new List<string>();
        foreach (var folder in Folders)
        {
            RESULT.Add(folder.Name);
        }
        return RESULT;
    }

    /// <summary>
    /// Case-insensitive; null when no folder has that name.
    /// </summary>
    public LectureFolder FindFolder(string name)
    {
        foreach (var folder in Folders)
        {
            if (folder.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return folder;
            }
        }
        return null;
    }

    public LectureFolder CurrentFolder()
    {
        return _currentFolder;
    }

    public LectureEntry CurrentEntry()
    {
        if (_currentFolder == null) return null;
        return _currentFolder.CurrentEntry();
    }

    /// <summary>
    /// Makes the folder the one in use, listing it first if it is not in the workspace yet.
    /// </summary>
    public void SaveFolder(LectureFolder folder)
    {
        if (!Folders.Contains(folder))
        {
            Folders.Add(folder);
        }
        _currentFolder = folder;
    }

    public void RemoveFolder(LectureFolder folder)
    {
        Folders.Remove(folder);
        if (_currentFolder == folder)
        {
            _currentFolder = null;
        }
    }
}
