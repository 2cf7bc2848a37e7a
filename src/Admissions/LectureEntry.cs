/*
 * Models one item in a folder: a test, a file or a flashcard, identified by Path plus Title joined
 * with the separator from StringTable.GetString180(). File-kind entries own an encrypted blob that
 * may sit in the workspace root's files folder (local) or the data path's files folder (archive).
 * The path helpers build both locations, and the Open*, Content, ExportTo and cache methods
 * decrypt with EncryptionKey(). Text content is read lazily once, cached in _content and written
 * back by ToDictionary. Position helpers such as Index, IsFirst and IsLast read the owning
 * folder's Entries list on each call, so they reflect any reordering.
 */
namespace Admissions;

using System;
using System.Collections.Generic;
using System.IO;
using App;
using App.Controls;
using Dialogs;
using ZenteVia;
using Newtonsoft.Json.Linq;

class LectureEntry
{
    public const string KindTest = "TEST";
    public const string KindFile = "FILE";
    public const string KindFlashcard = "FLASHCARD";

    /// <summary>
    /// Optional override returned by Identifier() when non-empty. Only LoadFromDictionary sets it
    /// from stored data, and ToDictionary does not write it back.
    /// </summary>
    public string CustomName = StringTable.GetString3();

    public string Title { get; set; } = StringTable.GetString3();
    public string Path { get; set; } = StringTable.GetString3();
    public string Kind { get; set; } = StringTable.GetString3();
    public string Category { get; set; } = StringTable.GetString3();
    public string Author { get; set; } = StringTable.GetString3();
    public LectureFileAttribute File { get; set; } = new();
    public LectureTestAttribute Test { get; set; } = new();
    public string Checksum { get; set; } = StringTable.GetString3();
    public List<string> Tags = new();
    public List<string> Labels { get; set; } = new();
    /// <summary>
    /// Cache filled by Content(). Whether it holds decrypted text is marked by _contentLoaded, not
    /// by its value, and ToDictionary writes it only when that flag is set.
    /// </summary>
    private string _content = StringTable.GetString3();
    private bool _contentLoaded;

    private LectureFolder _folder;

    public LectureFolder Folder
    {
        get
        {
            return _folder;
        }
    }

    public LectureEntry(string title, string path, string kind, LectureFolder folder)
    {
        Title = title;
        Path = path;
        Kind = kind;
        _folder = folder;
    }

    /// <summary>
    /// Returns -1 once the entry has been removed from its folder, which makes DisplayNumber 0 and
    /// IsFirst false.
    /// </summary>
    public int Index() { return Folder.Entries.IndexOf(this); }

    public int DisplayNumber() { return Index() + 1; }

    /// <summary>
    /// Example: Path "Math" and Title "Quiz1" give "Math", the separator, then "Quiz1".
    /// FindByFullName, MatchesPrefix and EntriesByName all key on this string.
    /// </summary>
    public string FullName() { return Path + StringTable.GetString180() + Title; }

    public void ResetTest(string subject, string season)
    {
        Test = new LectureTestAttribute();
        Test.Subject = subject;
        Test.Season = season;
    }

    /// <summary>
    /// Kind checks compare against the StringTable values ignoring case.
    /// </summary>
    public bool IsTestKind() { return Kind.Equals(StringTable.TestKind(), StringComparison.OrdinalIgnoreCase); }

    public bool IsFileKind() { return Kind.Equals(StringTable.FileKind(), StringComparison.OrdinalIgnoreCase); }

    public bool IsLocalFile() { return IsFileKind() && File.IsLocalSource(); }

    public bool IsFlashcardKind() { return Kind.Equals(StringTable.FlashcardKind(), StringComparison.OrdinalIgnoreCase); }

    /// <summary>
    /// For file kinds the local cache file is deleted before the entry leaves the folder, so an
    /// exception from File.Delete keeps the entry listed; the archive copy is not touched.
    /// ClampSelection then pulls the selection back into range.
    /// </summary>
    public void DeleteEntry()
    {
        if (IsFileKind())
        {
            System.IO.File.Delete(LocalFilePath());
        }

        Folder.Remove(this);
        Folder.ClampSelection();
    }

    /// <summary>
    /// True for the entry itself or anything below containerId as a path prefix. The appended
    /// separator stops "Math" from matching "Mathematics". The exact check ignores case, while
    /// StartsWith uses its default comparison.
    /// </summary>
    public bool MatchesPrefix(string containerId)
    {
        if (containerId.Equals(FullName(), StringComparison.OrdinalIgnoreCase)) return true;

        return FullName().StartsWith(containerId + StringTable.GetString180());
    }

    public void ReplaceInPath(string findValue, string replaceWith)
    {
        Path = MathHelpers.ReplaceFirst(Path, findValue, replaceWith);
    }

    /// <summary>
    /// An entry already detached from its folder can always be removed; otherwise removal is
    /// allowed only when the folder itself is no longer in the workspace.
    /// </summary>
    public bool CanRemove()
    {
        if (!Folder.Contains(this)) return true;
        return Folder.IsUnlisted();
    }

    /// <summary>
    /// Folder name first, then every non-empty piece of FullName. For example, folder "F" and
    /// FullName "A", separator, "B" yield ["F","A","B"].
    /// </summary>
    public List<string> PathSegments()
    {
        List<string> x = new List<string>() { Folder.Name };
        x.AddRange(FullName().Split(new string[] { StringTable.GetString180() }, StringSplitOptions.RemoveEmptyEntries));
        return x;
    }

    /// <summary>
    /// Same pieces as PathSegments, rejoined with StringTable.PathSeparator() and prefixed by the
    /// folder name; ResourceKeyByPath leaves out the Title.
    /// </summary>
    public string ResourceKey()
    {
        string RESULT = FullName();
        RESULT = RESULT.Replace(StringTable.GetString180(), StringTable.PathSeparator());
        return $"{Folder.Name}{StringTable.PathSeparator()}{RESULT}";
    }

    public string ResourceKeyByPath()
    {
        string containerId = Path;
        containerId = containerId.Replace(StringTable.GetString180(), StringTable.PathSeparator());
        return $"{Folder.Name}{StringTable.PathSeparator()}{containerId}";
    }

    public string FlatName() { return FullName().Replace(StringTable.GetString180(), StringTable.PathSeparator()); }

    public bool IsFirst() { return Index() == 0; }

    public bool IsLast() { return Index() == Folder.EntryCount - 1; }

    /// <summary>
    /// LocalFilePath and LocalFileName drop only the last extension, while ArchivePath and
    /// ExportPath cut at the first dot: for "notes.v2.pdf" they give "notes.v2" and "notes" before
    /// the cache extension.
    /// </summary>
    public string LocalFilePath() { return System.IO.Path.Combine(Folder.LocalFilesPath(), System.IO.Path.GetFileNameWithoutExtension(File.Filename) + StringTable.CacheFileExtension()); }

    public string FileNameWithExtension() { return System.IO.Path.GetFileNameWithoutExtension(File.Filename) + File.FileExtension; }

    public string LocalFileName() { return System.IO.Path.GetFileNameWithoutExtension(File.Filename) + StringTable.CacheFileExtension(); }

    public string ArchivePath() { return System.IO.Path.Combine(Folder.ArchiveFilesPath(), File.Filename.Split('.')[0] + StringTable.CacheFileExtension()); }

    /// <summary>
    /// Prefers the archive copy whenever it exists with non-zero length, otherwise falls back to
    /// the local path even if that file is absent too.
    /// </summary>
    public string PreferredPath()
    {
        if (!IsRemoteMissing()) return ArchivePath();
        return LocalFilePath();
    }

    public string ExportPath()
    {
        // Relative path inside the files folder, used as the key in LectureFolder.DownloadLinks.
        return System.IO.Path.Combine(StringTable.FilesFolderName(), File.Filename.Split('.')[0] + StringTable.CacheFileExtension());
    }

    /// <summary>
    /// Loaded text content is written back to the local cache first, encrypted as Content() reads
    /// it, and the saved FileSize is its decrypted length. Content that was never loaded is left
    /// untouched. flushContent is not read.
    /// </summary>
    public Dictionary<string, object> ToDictionary(bool flushContent = false)
    {
        if (IsFileKind() && File.IsText() && _contentLoaded)
        {
            System.IO.File.WriteAllBytes(LocalFilePath(), Convert.FromBase64String(Hasher.Encrypt(_content, EncryptionKey())));

            File.FileSize = System.Text.Encoding.UTF8.GetByteCount(_content);
        }

        // File and Test are stored as objects, not flattened; LoadFromDictionary reads them back
        // through JToken.ToObject.
        return new Dictionary<string, object>
        {
            [StringTable.IdKey()] = Title,
            [StringTable.NameKey()] = Path,
            [StringTable.TypeKey()] = Kind,
            [StringTable.CategoryKey()] = Category,
            [StringTable.AuthorKey()] = Author,
            [StringTable.FileKey()] = File,
            [StringTable.TestKey()] = Test,
            [StringTable.DescriptionKey()] = Checksum,
            [StringTable.TagsKey()] = Tags,
            [StringTable.LabelsKey()] = Labels,
        };
    }

    /// <summary>
    /// On a text file entry this calls Content(), so it may decrypt and cache the file. Each regex
    /// match is trimmed and resolved under the folder's media path; results are neither
    /// deduplicated nor checked for existence.
    /// </summary>
    public List<string> ReferencedFilePaths()
    {
        List<string> RESULT = new List<string>();
        if (!IsFileKind()) return RESULT;
        if (!File.IsText()) return RESULT;

        string content = Content();

        System.Text.RegularExpressions.MatchCollection mc = DataPaths.EmbeddedImagePattern.Matches(content);
        string mediaFolder = Folder.MediaPath();

        foreach (System.Text.RegularExpressions.Match m in mc)
        {
            string filename = m.Value.Trim();

            string oldPath = System.IO.Path.Combine(mediaFolder, filename);
            RESULT.Add(oldPath);
        }

        return RESULT;
    }

    /// <summary>
    /// Title, Path and Kind are not read here; LectureFolder.LoadFromDictionary passes them to the
    /// constructor first. The category, author, file, test and description keys are required and
    /// throw if absent. Custom name, tags and labels keep their defaults when missing. Returns true
    /// whenever it does not throw.
    /// </summary>
    public bool LoadFromDictionary(Dictionary<string, object> data)
    {
        if (data.ContainsKey(StringTable.CustomNameKey()))
        {
            CustomName = data[StringTable.CustomNameKey()].ToString();
        }

        Category = data[StringTable.CategoryKey()].ToString();
        Author = data[StringTable.AuthorKey()].ToString();
        File = JToken.FromObject(data[StringTable.FileKey()]).ToObject<LectureFileAttribute>();
        Test = JToken.FromObject(data[StringTable.TestKey()]).ToObject<LectureTestAttribute>();
        Checksum = data[StringTable.DescriptionKey()].ToString();

        if (data.ContainsKey(StringTable.TagsKey()))
        {
            Tags = ListConverter.ToTypedList<string>(data[StringTable.TagsKey()]);
        }

        if (data.ContainsKey(StringTable.LabelsKey()))
        {
            Labels = ListConverter.ToTypedList<string>(data[StringTable.LabelsKey()]);
        }

        return true;
    }

    /// <summary>
    /// File and Test are cloned, so later edits to either entry do not reach the other. For file
    /// kinds the local blob is copied into the target folder's media path under the target's file
    /// name, and a failed copy is ignored. Tags are replaced, while Labels are appended to the
    /// target's existing list.
    /// </summary>
    public void CopyTo(LectureEntry other)
    {
        other.Kind = Kind;
        other.Category = Category;
        other.Author = Author;

        other.File = File.Clone();
        other.Test = Test.Clone();
        other.Checksum = Checksum;

        if (IsFileKind())
        {
            other.Folder.TryImportMedia(LocalFilePath(), other.File.Filename);
        }

        other.Tags.Clear();
        other.Tags.AddRange(Tags);
        other.Labels.AddRange(Labels);
    }

    /// <summary>
    /// A key set on the entry's file wins; non-file kinds and files without a key use the workspace
    /// default.
    /// </summary>
    public string EncryptionKey()
    {
        if (!IsFileKind()) return Folder.Workspace.DefaultKey;

        if (!string.IsNullOrEmpty(File.Key)) return File.Key;
        return Folder.Workspace.DefaultKey;
    }

    /// <summary>
    /// The first call picks the local file if it exists, else the archive path, then decrypts and
    /// caches the text. Later calls return the cache even if the files change. Non-file kinds
    /// return StringTable.GetString3() without caching.
    /// </summary>
    public string Content()
    {
        if (_contentLoaded) return _content;
        if (!IsFileKind()) return StringTable.GetString3();

        string path = !IsLocalMissing() ? LocalFilePath() : ArchivePath();

        _content = Hasher.DecryptText(path, EncryptionKey());
        _contentLoaded = true;

        return _content;
    }

    /// <summary>
    /// Does not set _contentLoaded, so a later ToDictionary persists this text only if Content()
    /// had already run for this entry.
    /// </summary>
    public void SetContent(string content)
    {
        _content = content;
    }

    public bool IsLocalMissing()
    {
        if (!IsFileKind()) return false;
        return !System.IO.File.Exists(LocalFilePath());
    }

    /// <summary>
    /// A zero-length archive file counts as missing, the same as no file at all.
    /// </summary>
    public bool IsRemoteMissing()
    {
        if (!IsFileKind()) return false;

        string path = ArchivePath();
        if (!System.IO.File.Exists(path)) return true;

        System.IO.FileInfo prop = new System.IO.FileInfo(path);

        if (prop.Length == 0) return true;

        return false;
    }

    /// <summary>
    /// True only when neither a local copy nor a non-empty archive copy exists;
    /// LectureFolder.WriteZip skips such entries.
    /// </summary>
    public bool NeedsFetch()
    {
        if (!IsFileKind()) return false;

        return IsLocalMissing() && IsRemoteMissing();
    }

    public void Register() { Folder.SelectEntry(this); }

    /// <summary>
    /// With enableDecrypt false this returns the raw encrypted bytes; either way the caller owns
    /// and must dispose the stream.
    /// </summary>
    public Stream OpenLocalStream(bool enableDecrypt = true)
    {
        string realPath = LocalFilePath();
        if (!enableDecrypt)
        {
            return new FileStream(realPath, FileMode.Open, FileAccess.Read);
        }

        return Hasher.OpenDecryptStream(realPath, EncryptionKey());
    }

    public Stream OpenArchiveStream(bool enableDecrypt = true)
    {
        string realPath = ArchivePath();

        if (!enableDecrypt)
        {
            return new FileStream(realPath, FileMode.Open, FileAccess.Read);
        }
        else
        {
            return Hasher.OpenDecryptStream(realPath, EncryptionKey());
        }
    }

    /// <summary>
    /// Uses the same preference as PreferredPath: the archive when present and non-empty, else the
    /// local file.
    /// </summary>
    public Stream OpenStream(bool enableDecrypt = true)
    {
        if (!IsRemoteMissing()) return OpenArchiveStream(enableDecrypt);
        return OpenLocalStream(enableDecrypt);
    }

    /// <summary>
    /// The target is the export folder plus the original file name. With enableCache false only the
    /// path is computed. Otherwise an existing file is reused as is, and only a missing one is
    /// decrypted from PreferredPath.
    /// </summary>
    public string ResolveCachePath(bool enableCache)
    {
        string myLocalFolder = DataPaths.GetExportFolder();
        string output = System.IO.Path.Combine(myLocalFolder, File.Filename);
        if (!enableCache) return output;

        if (System.IO.File.Exists(output)) return output;
        if (!System.IO.Directory.Exists(myLocalFolder))
        {
            System.IO.Directory.CreateDirectory(myLocalFolder);
        }

        string sharedFullpath = PreferredPath();
        Hasher.DecryptFile(sharedFullpath, output, EncryptionKey());

        return output;
    }

    /// <summary>
    /// Removes the decrypted export copy, then deletes its whole containing folder recursively
    /// unless that folder is the system temp path. Every exception is swallowed, so a failed delete
    /// leaves files behind without notice.
    /// </summary>
    public void DeleteCache()
    {
        string fullpath = ResolveCachePath(false);
        if (System.IO.File.Exists(fullpath))
        {
            try
            {
                System.IO.File.Delete(fullpath);
                if (System.IO.Path.GetDirectoryName(fullpath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) != System.IO.Path.GetTempPath().TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)) System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(fullpath), true);
            }
            catch
            {

            }
        }
    }

    public void ExportTo(string destination)
    {
        Hasher.DecryptFile(PreferredPath(), destination, EncryptionKey());
    }

    /// <summary>
    /// The fallback lowercases folder name, Path and Title concatenated without separators, then
    /// replaces every occurrence of StringTable.GetString49() with StringTable.GetString3().
    /// </summary>
    public string Identifier()
    {
        if (!string.IsNullOrEmpty(CustomName)) return CustomName;

        return (Folder.Name + Path + Title).ToLower()
            .Replace(StringTable.GetString49(), StringTable.GetString3());
    }

    public string[] PathParts()
    {
        return Path.Split(new string[] { StringTable.GetString180() },
                    StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Returns the last piece of Path, or StringTable.GetString3() when Path has none.
    /// </summary>
    public string LastSegment()
    {
        string[] pair = PathParts();
        if (pair.Length == 0) return StringTable.GetString3();
        return pair[pair.Length - 1];
    }

    /// <summary>
    /// Drops the last Path piece and joins the rest with pad: pieces ["A","B","C"] give "A &gt; B".
    /// One or zero pieces give StringTable.GetString3().
    /// </summary>
    public string JoinedPath(string pad = " > ")
    {
        string[] v = PathParts();
        if (v.Length <= 1) return StringTable.GetString3();

        string[] verticalPath = new string[v.Length - 1];
        System.Array.Copy(v, verticalPath, v.Length - 1);
        return string.Join(pad, verticalPath);
    }

    /// <summary>
    /// Every non-flashcard is top-level; a flashcard is top-level when it has no labels or its
    /// first label is empty.
    /// </summary>
    public bool IsTopLevel()
    {
        if (!IsFlashcardKind()) return true;
        if (Labels.Count == 0) return true;
        return Labels[0].Length == 0;
    }
}
