using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using App.Controls;
using App.Navigation;
using Newtonsoft.Json;

namespace App
{
    /// <summary>
    /// The program's persisted settings and key store: one JSON map of named values in the
    /// per-user folder (AppState2.UserDataDir, file AppState2.SettingsFileName), read on first use
    /// or by iew() and written back on every change. It holds the activation key only once the
    /// program's own activation has saved one.
    /// </summary>
    internal static class KeyStore
    {
        private static readonly object sync = new object();
        private static Dictionary<string, string> values;

        private static string StorePath()
        {
            return Path.Combine(AppState2.UserDataDir, AppState2.SettingsFileName);
        }

        /// <summary>
        /// Reads the store from its file; a missing file gives an empty store.
        /// </summary>
        public static void iew()
        {
            lock (sync)
            {
                string path = StorePath();
                values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : null;
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                }
            }
        }

        public static T GetValue<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                if (values == null)
                {
                    iew();
                }
                string value;
                if (!values.TryGetValue(key, out value))
                {
                    return defaultValue;
                }
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        public static void SetValue<T>(string key, T value)
        {
            lock (sync)
            {
                if (values == null)
                {
                    iew();
                }
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                Save();
            }
        }

        private static void Remove(string key)
        {
            lock (sync)
            {
                if (values == null)
                {
                    iew();
                }
                values.Remove(key);
                Save();
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(AppState2.UserDataDir);
            File.WriteAllText(StorePath(), JsonConvert.SerializeObject(values));
        }

        /// <summary>
        /// The activation key saved by ActivationKey.TryActivate; empty while none is saved.
        /// </summary>
        public static string LoadKey() => GetValue(nameof(SaveKey), "");

        public static void SaveKey(string key) => SetValue(nameof(SaveKey), key);

        public static string GetActivationKey() => LoadKey();

        public static string ifg() => LoadKey();

        /// <summary>
        /// Forgets the saved activation key, when the backend reports the install unregistered.
        /// </summary>
        public static void iff() => Remove(nameof(SaveKey));

        /// <summary>
        /// The value kept for a lecture store's name, or the given default.
        /// </summary>
        public static string Unlock(string name, string defaultValue) => GetValue(name, defaultValue);

        public static void Lock(string name, string value) => SetValue(name, value);

        public static string GetChapterSettings() => GetValue(nameof(SetChapterSettings), "");

        public static void SetChapterSettings(string json) => SetValue(nameof(SetChapterSettings), json);

        public static string GetRecentFiles() => GetValue(nameof(SetRecentFiles), "");

        public static void SetRecentFiles(string json) => SetValue(nameof(SetRecentFiles), json);

        /// <summary>
        /// The saved study plans, a JSON map by name; an empty map while none is saved, which the
        /// plan store adds its first plan to.
        /// </summary>
        public static string LoadSessions() => GetValue(nameof(StoreSessions), "{}");

        public static void StoreSessions(string json) => SetValue(nameof(StoreSessions), json);

        public static string LoadAnswerKeys() => GetValue(nameof(LoadAnswerKeys), "");

        public static string ReadNameList() => GetValue(nameof(WriteNameList), "");

        public static void WriteNameList(string json) => SetValue(nameof(WriteNameList), json);

        /// <summary>
        /// The profile's saved JSON (practice and classroom user names, guardian codes).
        /// </summary>
        public static string iex() => GetValue(nameof(iex), "");

        public static void iew(string json) => SetValue(nameof(iex), json);

        /// <summary>
        /// The classroom folders' JSON, name to list of folders.
        /// </summary>
        public static string ifa() => GetValue(nameof(ifa), "");

        /// <summary>
        /// Unix time of the last profile upload, 0 before the first; iez() records now.
        /// </summary>
        public static long iey() => GetValue(nameof(iey), 0L);

        public static void iez() => SetValue(nameof(iey), FormatHelper.NowInUnixSeconds());

        /// <summary>
        /// The last sync mark the backend returned, sent back with the next upload of pending
        /// records; iew(long) keeps a new one.
        /// </summary>
        public static long ifn() => GetValue(nameof(ifn), 0L);

        public static void iew(long mark) => SetValue(nameof(ifn), mark);

        /// <summary>
        /// A one-time counter: 0 until ifi() advances it, so work done while it is 0 runs once.
        /// </summary>
        public static long ifh() => GetValue(nameof(ifh), 0L);

        public static void ifi() => SetValue(nameof(ifh), ifh() + 1);

        /// <summary>
        /// Counts one more start of the program.
        /// </summary>
        public static void ifk() => SetValue(nameof(ifk), GetValue(nameof(ifk), 0L) + 1);

        /// <summary>
        /// This install's persistent id (AppState.InstallId), which joins the device hash in the
        /// device key.
        /// </summary>
        public static string ife() => AppState.InstallId;
    }
}
