/*
 * Keeps CacheEntry objects as files in one folder, one file per key, named with the key plus the
 * extension from StringTable.GetFileExtension. Each file holds the entry's encrypted JSON. Paths
 * always go through the virtual GetFolder, so a subclass that overrides it moves every read, write
 * and delete.
 */
namespace AiChat {
    internal class FileStore {
        private const string FileExtension = ".txt";
        protected string folder = App.StringTable.GetString3();
        public FileStore(string path) {
            folder = path;
        }
        public virtual string GetFolder() {
            return folder;
        }
        /// <summary>
        /// A missing or unreadable file still yields an entry that carries just the key and no
        /// value, so callers test HasValue rather than null. The entry is built with its key first
        /// because decryption depends on that key.
        /// </summary>
        public virtual CacheEntry ReadEntry(string key) {
            CacheEntry entry = new CacheEntry(key);
            string path = GetFilePath(key);
            if (!System.IO.File.Exists(path)) {
                return entry;
            }
            try {
                entry.FromJson(System.IO.File.ReadAllText(path));
            } catch {
            }
            return entry;
        }
        /// <summary>
        /// Returns one entry per key in the same order, including keys whose files are missing.
        /// </summary>
        public System.Collections.Generic.List<CacheEntry> ReadEntries(System.Collections.Generic.List<string> keys) {
            System.Collections.Generic.List<CacheEntry> entries = new System.Collections.Generic.List<CacheEntry>();
            foreach (string key in keys) {
                entries.Add(ReadEntry(key));
            }
            return entries;
        }
        public bool Exists(string key) {
            return System.IO.File.Exists(GetFilePath(key));
        }
        protected string GetFilePath(string key) {
            return System.IO.Path.Combine(GetFolder(), key + App.StringTable.GetFileExtension());
        }
        /// <summary>
        /// Deletes only the files directly inside the folder, not subfolders, and returns false
        /// when the folder does not exist.
        /// </summary>
        public bool ClearFolder() {
            string path = GetFolder();
            if (!System.IO.Directory.Exists(path)) {
                return false;
            }
            foreach (string file in System.IO.Directory.GetFiles(path)) {
                System.IO.File.Delete(file);
            }
            return true;
        }
        public bool DeleteEntry(string key) {
            string path = GetFilePath(key);
            if (System.IO.File.Exists(path)) {
                System.IO.File.Delete(path);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true whatever each individual delete found.
        /// </summary>
        public bool DeleteEntries(System.Collections.Generic.List<string> keys) {
            foreach (string key in keys) {
                DeleteEntry(key);
            }
            return true;
        }
        /// <summary>
        /// Overwrites any existing file. Any exception, such as a missing folder, gives false.
        /// </summary>
        public bool WriteEntry(CacheEntry entry) {
            try {
                string key = entry.GetKey();
                string json = entry.ToJson();
                System.IO.File.WriteAllText(GetFilePath(key), json);
                return true;
            } catch {
            }
            return false;
        }
    }
}
