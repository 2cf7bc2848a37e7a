/*
 * Keeps an ordered list of LectureEntry items for one folder of a LearnerSession workspace,
 * together with the selected index, description and display name. It resolves the workspace's root
 * and data paths into local files, archive files, media and cover locations, and copies files into
 * them. It also loads, saves, reorders, filters and zips its entries. The selection is stored as a
 * raw index that ClampSelection keeps inside the list. Methods that reorder entries record the
 * current entry first and look it up again afterwards, so the selection follows the item rather
 * than the position.
 */
namespace Admissions;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using App;
using App.Controls;
using Dialogs;

class LectureFolder
{
    public const string IconFileName = "icon.png";
    public const string PngExtension = ".png";


    public string Name { get; set; } = StringTable.GetString3();
    public string Path { get; set; } = StringTable.GetString14();
    private string _displayName = StringTable.GetString3();

    private LearnerSession _workspace;

    public List<LectureEntry> Entries = new List<LectureEntry>();

    private string _description = StringTable.GetString3();
    private int _selectedIndex;

    /// <summary>
    /// The first read while empty copies Name in and keeps it, so a later Rename does not change a
    /// display name filled this way.
    /// </summary>
    public string DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(_displayName))
            {
                _displayName = Name;
            }
            return _displayName;
        }
        set
        {
            _displayName = value;
        }
    }

    public LearnerSession Workspace
    {
        get
        {
            return _workspace;
        }
    }

    public string Description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    public int EntryCount
    {
        get
        {
            return Entries.Count;
        }
    }

    /// <summary>
    /// The getter clamps on every read, but the setter caps only the upper end. A negative value
    /// such as -1 from IndexOf is stored and turned into 0 on the next read when the list is
    /// non-empty.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            ClampSelection();
            return _selectedIndex;
        }
        set
        {
            if (value >= Entries.Count)
            {
                _selectedIndex = Entries.Count - 1;
                return;
            }

            _selectedIndex = value;
        }
    }

    public LectureFolder(string name, LearnerSession workspace)
    {
        Name = name;
        _workspace = workspace;
    }

    /// <summary>
    /// The arguments become the entry's Title, Path and Kind in that order; no duplicate check is
    /// made.
    /// </summary>
    public LectureEntry AddEntry(string id, string name, string type)
    {
        LectureEntry result = new LectureEntry(id, name, type, this);
        Entries.Add(result);
        return result;
    }

    public string FolderName()
    {
        return FolderNaming.ToFolderName(Name);
    }

    public string RootPath()
    {
        return Workspace.GetRootPath();
    }

    public string DataPath()
    {
        return Workspace.GetDataPath();
    }

    public string LocalFilesPath()
    {
        return System.IO.Path.Combine(RootPath(),
            StringTable.FilesFolderName());
    }

    public string ArchiveFilesPath()
    {
        return System.IO.Path.Combine(DataPath(),
            StringTable.FilesFolderName());
    }

    public List<string> ListLocalFiles()
    {
        return Directory.GetFiles(LocalFilesPath()).ToList();
    }

    /// <summary>
    /// Copies each file into the local files folder under its own name, overwriting existing files.
    /// The first failing copy throws and stops the rest.
    /// </summary>
    public void ImportFiles(List<string> paths)
    {
        string lectureFolder = LocalFilesPath();

        foreach (string path in paths)
        {
            FileInfo file = new FileInfo(path);
            string https_send = System.IO.Path.Combine(lectureFolder, System.IO.Path.GetFileName(path));

            file.CopyTo(https_send, true);
        }
    }

    public string MediaPath()
    {
        return System.IO.Path.Combine(RootPath(),
            StringTable.MediaFolderName());
    }

    public List<string> ListMediaFiles()
    {
        return Directory.GetFiles(MediaPath()).ToList();
    }

    public void ImportMedia(List<string> paths)
    {
        string mediaFolder = MediaPath();
        foreach (string path in paths)
        {
            FileInfo file = new FileInfo(path);
            string newPath = System.IO.Path.Combine(mediaFolder, System.IO.Path.GetFileName(path));

            file.CopyTo(newPath, true);
        }
    }

    /// <summary>
    /// Overwrites any existing media file of that name and reports any failure as false instead of
    /// throwing.
    /// </summary>
    public bool TryImportMedia(string fullpath, string filename)
    {
        try
        {
            string newPath = System.IO.Path.Combine(MediaPath(), filename);
            FileInfo file = new FileInfo(fullpath);
            file.CopyTo(newPath, true);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool Contains(LectureEntry item)
    {
        return Entries.Contains(item);
    }

    /// <summary>
    /// True once the folder has been taken out of Workspace.Folders, as DeleteFolder does.
    /// </summary>
    public bool IsUnlisted()
    {
        return !Workspace.Folders.Contains(this);
    }

    public bool TryImportFile(string fullpath, string filename)
    {
        try
        {
            string newPath = System.IO.Path.Combine(LocalFilesPath(), filename);

            FileInfo file = new FileInfo(fullpath);
            file.CopyTo(newPath, true);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public void ForEach(Action<LectureEntry> action)
    {
        foreach (var item in Entries)
        {
            action?.Invoke(item);
        }
    }

    public void Remove(LectureEntry toRemove)
    {
        Entries.Remove(toRemove);
    }

    /// <summary>
    /// Returns the first entry whose FullName matches ignoring case, or null.
    /// </summary>
    public LectureEntry FindByFullName(string id)
    {
        foreach (var item in Entries)
        {
            if (id.Equals(item.FullName(), StringComparison.OrdinalIgnoreCase))
            {
                return item;
            }
        }

        return null;
    }

    public List<LectureEntry> FindByPrefix(string fullName)
    {
        List<LectureEntry> collector = new List<LectureEntry>();
        foreach (var item in Entries)
        {
            if (item.MatchesPrefix(fullName))
            {
                collector.Add(item);
            }
        }

        return collector;
    }

    /// <summary>
    /// A name equal ignoring case is a no-op, so a change of letter case alone is not applied. The
    /// directory is moved only when the root path differs after the name change. If Directory.Move
    /// throws, Name has already been updated.
    /// </summary>
    public void Rename(string newName)
    {
        string oldPath = RootPath();
        if (Name.Equals(newName, StringComparison.OrdinalIgnoreCase)) return;

        Name = newName;
        string newPath = RootPath();

        if (!oldPath.Equals(newPath))
        {
            Directory.Move(oldPath, newPath);
        }
    }

    /// <summary>
    /// Example with three entries: -4 becomes 0 and 5 becomes 2, while an empty list always gives
    /// -1.
    /// </summary>
    public void ClampSelection()
    {
        if (Entries.Count == 0)
        {
            _selectedIndex = -1;
            return;
        }

        if (_selectedIndex < 0)
        {
            _selectedIndex = 0;
            return;
        }

        if (_selectedIndex >= Entries.Count)
        {
            _selectedIndex = Entries.Count - 1;
        }
    }

    /// <summary>
    /// Returns null only for an empty list, since the getter clamps any other index into range.
    /// </summary>
    public LectureEntry CurrentEntry()
    {
        int activeIndex = SelectedIndex;
        if (activeIndex < 0) return null;
        return Entries[activeIndex];
    }

    /// <summary>
    /// The folder leaves the workspace before its cover is deleted, so a failed delete still
    /// leaves it unlisted. The root is shared by every folder, so only this folder's cover goes.
    /// </summary>
    public void DeleteFolder()
    {
        Workspace.RemoveFolder(this);

        string coverPath = CoverImagePath();
        if (File.Exists(coverPath))
        {
            File.Delete(coverPath);
        }
    }

    /// <summary>
    /// FindByPrefix returns a separate list, so entries can be removed from Entries while this loop
    /// walks it.
    /// </summary>
    public void DeleteMatching(string containerId)
    {
        foreach (LectureEntry item in FindByPrefix(containerId))
        {
            item.DeleteEntry();
        }
    }

    public void SelectEntry(LectureEntry target)
    {
        SelectedIndex = Entries.IndexOf(target);
    }

    /// <summary>
    /// Entries sharing a FullName collapse to the last one.
    /// </summary>
    public Dictionary<string, LectureEntry> EntriesByName()
    {
        int count = EntryCount;
        Dictionary<string, LectureEntry> map = new Dictionary<string, LectureEntry>();

        for (int i = 0; i < count; i++)
        {
            LectureEntry item = Entries[i];
            map[item.FullName()] = item;
        }

        return map;
    }

    /// <summary>
    /// Entries whose names are not in matchId are dropped and unknown names are skipped. A name
    /// listed twice adds the same entry twice. If the previously current entry was dropped, IndexOf
    /// yields -1, and the next SelectedIndex read clamps it to 0.
    /// </summary>
    public void ApplyOrder(List<string> matchId)
    {
        // Active file
        LectureEntry activeFile = CurrentEntry();

        Dictionary<string, LectureEntry> questionMap = EntriesByName();

        // Init and reconstruct
        List<LectureEntry> newQuestionList = new List<LectureEntry>();
        foreach (string okie in matchId)
        {
            if (!questionMap.ContainsKey(okie)) continue;
            newQuestionList.Add(questionMap[okie]);
        }

        Entries.Clear();
        Entries.AddRange(newQuestionList);

        if (activeFile != null)
        {
            _selectedIndex = Entries.IndexOf(activeFile);
        }
    }

    public List<string> EntryNames()
    {
        List<string> RESULT = new List<string>();
        foreach(var item in Entries)
        {
            RESULT.Add(item.FullName());
        }
        return RESULT;
    }

    /// <summary>
    /// An offset of -1 moves the entry up one place and +1 moves it down; moves past either end are
    /// ignored by MoveTo.
    /// </summary>
    public void MoveBy(LectureEntry q, int offset)
    {
        int indexOf = Entries.IndexOf(q);
        if (indexOf < 0) return;

        int targetIndex = indexOf + offset;
        MoveTo(q, targetIndex);
    }

    /// <summary>
    /// Remove-then-insert places q exactly at targetIndex: [A,B,C] with A moved to 2 gives [B,C,A].
    /// Out-of-range targets, the same index, absent entries and lists of one or zero items leave
    /// everything unchanged.
    /// </summary>
    public void MoveTo(LectureEntry q, int targetIndex)
    {
        int count = EntryCount;
        if(count <= 1)
        {
            return;
        }

        int currentIndex = Entries.IndexOf(q);

        if (currentIndex < 0)
        {
            return;
        }

        LectureEntry active = CurrentEntry();

        if (targetIndex < 0 || targetIndex >= count || targetIndex == currentIndex)
        {
            return;
        }

        Entries.RemoveAt(currentIndex);
        Entries.Insert(targetIndex, q);

        if (active != null)
        {
            _selectedIndex = Entries.IndexOf(active);
        }
    }

    public void MoveToEnd(LectureEntry q)
    {
        MoveTo(q, EntryCount - 1);
    }

    public string GetName()
    {
        return Name;
    }

    public string CoverImagePath()
    {
        return System.IO.Path.Combine(RootPath(),
                StringTable.CoverFolderName(),
                FolderName() + StringTable.GetString101());
    }

    public bool HasCover()
    {
        return File.Exists(CoverImagePath());
    }

    public Image LoadCover()
    {
        if (!HasCover()) return null;
        return ImageExtensions.LoadImageFromFile(CoverImagePath());
    }

    /// <summary>
    /// Counts file-kind entries, while CountRemote counts all others, so the two add up to
    /// EntryCount.
    /// </summary>
    public int CountLocal()
    {
        int count = 0;
        foreach(var item in Entries)
        {
            if (item.IsFileKind()) count++;
        }
        return count;
    }

    public int CountRemote()
    {
        int count = 0;
        foreach (var item in Entries)
        {
            if (!item.IsFileKind()) count++;
        }
        return count;
    }

    /// <summary>
    /// Entries are read only when the stored count is positive, and they are appended to any
    /// already present. Any exception, including a missing key, returns false and keeps the entries
    /// added before it. Description, path and display name are read only after the entries.
    /// </summary>
    public bool LoadFromDictionary(Dictionary<string, object> data)
    {
        try
        {
            if (Convert.ToInt32(data[StringTable.EntryCountKey()]) > 0)
            {
                foreach (Dictionary<string, object> item in ListConverter.ToTypedList<Dictionary<string, object>>(data[StringTable.EntriesKey()]))
                {
                    string id = item[StringTable.IdKey()].ToString();
                    string name = item[StringTable.NameKey()].ToString();
                    string type = item[StringTable.TypeKey()].ToString();

                    LectureEntry q = new LectureEntry(id, name, type, this);
                    q.LoadFromDictionary(item);

                    Entries.Add(q);
                }
            }

            Description = data[StringTable.DescriptionKey()].ToString();
            Path = data[StringTable.FolderPathKey()].ToString();
            DisplayName = data[StringTable.CustomNameKey()].ToString();

            return true;
        }
        catch
        {
            return false;
        }
    }

    public void Register()
    {
        Workspace.SaveFolder(this);
    }

    /// <summary>
    /// Distinct keeps the first occurrence of each tag and compares case-sensitively.
    /// </summary>
    public List<string> AllTags()
    {
        List<string> RESULT = new List<string>();
        foreach(var item in Entries)
        {
            RESULT.AddRange(item.Tags);
        }
        RESULT = RESULT.Distinct().ToList();

        return RESULT;
    }

    /// <summary>
    /// A null or empty tag returns every entry.
    /// </summary>
    public List<LectureEntry> EntriesWithTag(string containerId)
    {
        List<LectureEntry> RESULT = new List<LectureEntry>();
        foreach (var item in Entries)
        {
            if (string.IsNullOrEmpty(containerId) || item.Tags.Contains(containerId))
            {
                RESULT.Add(item);
            }
        }
        return RESULT;
    }

    /// <summary>
    /// An entry qualifies when neither its local file nor a non-empty archive copy exists. Non-file
    /// kinds never qualify because both checks return false for them. With includeMedia false,
    /// entries whose file is media are excluded.
    /// </summary>
    public List<LectureEntry> DownloadableEntries(bool includeMedia = true)
    {
        List<LectureEntry> RESULT = new List<LectureEntry>();
        foreach (var item in Entries)
        {
            if (item.IsLocalMissing() && item.IsRemoteMissing())
            {
                if (includeMedia || !item.File.IsMedia())
                {
                    RESULT.Add(item);
                }
            }
        }
        return RESULT;
    }

    public bool HasDownloadable(bool includeMedia = true)
    {
        foreach (var item in Entries)
        {
            if (item.IsLocalMissing() && item.IsRemoteMissing())
            {
                if (includeMedia || !item.File.IsMedia())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Keyed on ExportPath, so two entries with the same file stem keep only the later one. The
    /// value is the last Path piece, the separator, then Title.
    /// </summary>
    public Dictionary<string, string> DownloadLinks()
    {
        Dictionary<string, string> outblock = new Dictionary<string, string>();
        foreach (var item in Entries)
        {
            if (item.IsLocalMissing() && item.IsRemoteMissing())
            {
                outblock[item.ExportPath()] = item.LastSegment() + StringTable.PathSeparator() + item.Title;
            }
        }

        return outblock;
    }

    /// <summary>
    /// leaveOpen is true, so disposing the archive leaves output open. Each file entry with a copy
    /// on disk is stored undecrypted under its local cache name. On success the stream is rewound
    /// for reading, which needs a seekable output; when nothing was written it returns false
    /// without rewinding.
    /// </summary>
    public bool WriteZip(Stream output)
    {
        int count = 0;
        using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
        {
            foreach (var item in Entries)
            {
                if (item.IsFileKind() && !item.NeedsFetch())
                {
                    count++;
                    string entryName = System.IO.Path.GetFileName(item.LocalFileName());
                    using (Stream target = zip.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                    {
                        using (Stream source = item.OpenStream(false))
                        {
                            source.CopyTo(target);
                        }
                    }
                }
            }
        }

        if (count == 0) return false;

        output.Seek(0, SeekOrigin.Begin);
        return true;
    }

    /// <summary>
    /// Writes a summary rather than the full entry data: the folder name and, per entry, its flat
    /// name, kind and, for file kinds, the file type.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> RESULT = new Dictionary<string, object>();
        RESULT[StringTable.FolderNameKey()] = Name;

        List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();
        foreach (var item in Entries)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            row[StringTable.NameKey()] = item.FlatName();
            row[StringTable.EntryKindKey()] = item.Kind;
            if (item.IsFileKind())
            {
                row[StringTable.FileTypeKey()] = item.File.FileType;
            }
            items.Add(row);
        }

        RESULT[StringTable.ItemsKey()] = items;
        return RESULT;
    }
}
