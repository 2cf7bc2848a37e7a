/*
 * Writes a plain-text application log in a folder under the user's Personal folder, named from the
 * app's base URL plus a fixed suffix. GetLogPath creates the file on demand through EnsureLogFile,
 * and both compute the path the same way, so they must be changed together. WriteSessionInfo
 * appends device details at most once per distinct set of values. LogMessage and LogException
 * append dated error entries. Write failures are swallowed so logging never throws to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using App;
using Chat;
using App.Navigation;
using ZenteVia.Properties;
using DeviceInfo = Chat.DeviceInfo;

namespace Admissions
{
    class ErrorLogger
    {
        public const string LogBaseName = "Sample Center";
        public const string LogExtension = ".log";

        public ErrorLogger()
        {

        }
        //log
        public string GetLogPath()
        {
            // Must match the folder and file name built in EnsureLogFile, or the existence check
            // and the creation will target different files.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringTable.LogFolderName());
            string fileName = AppState.BuildBaseUrl() + StringTable.LogFileSuffix();
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
            {
                EnsureLogFile();
            }
            return path;
        }
        //app log
        public void EnsureLogFile()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringTable.LogFolderName());
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string fileName = AppState.BuildBaseUrl() + StringTable.LogFileSuffix();
            string path = Path.Combine(folder, fileName);
            // An existing log is never overwritten; only a missing one is seeded with initial
            // text.
            if (!File.Exists(path))
            {
                try
                {
                    File.WriteAllText(path, StringTable.GetString3());
                }
                catch { }
            }
        }

        public void WriteSessionInfo()
        {
            DeviceInfo device = DeviceInfo.GetInstance();
            string logPath = GetLogPath();
            // The selected country is added to the device info so a country change counts as a new
            // session record.
            Dictionary<string, string> info = device.GetAllInfo();
            info[StringTable.CountryInfoKey()] = AppState.SelectedCountry;
            string json = JsonConvert.SerializeObject(info);
            string existing = File.ReadAllText(logPath);
            // If this exact JSON already appears anywhere in the log, nothing is written, so
            // repeated launches on the same machine and settings add no duplicate blocks.
            if (!string.IsNullOrEmpty(existing) && existing.Contains(json))
            {
                return;
            }
            try
            {
                File.AppendAllText(logPath, StringTable.SessionHeader() + DateTime.Now.ToShortDateString());
                File.AppendAllText(logPath, StringTable.NewLine() + json);
            }
            catch { }
        }
        public void LogMessage(string message)
        {
            string logPath = GetLogPath();
            try
            {
                // Each entry is a header with the short date on one line, then the message on the
                // next.
                File.AppendAllText(logPath, StringTable.ErrorHeader() + DateTime.Now.ToShortDateString());
                File.AppendAllText(logPath, StringTable.NewLine() + message);
            }
            catch { }
        }
        public string LogException(Exception exception)
        {
            try
            {
                // Returns the same fallback string used to seed new log files, and writes nothing,
                // when there is no exception or message.
                if (exception == null || exception.Message == null)
                {
                    return StringTable.GetString3();
                }
                string text = exception.Message;
                // The text is built as message, then inner message after a separator, then the
                // stack trace on a new line; that combined string is both logged and returned.
                if (exception.InnerException != null && exception.InnerException.Message != null)
                {
                    text += StringTable.InnerErrorSeparator() + exception.InnerException.Message;
                }
                if (exception.StackTrace != null)
                {
                    text += StringTable.NewLine() + exception.StackTrace;
                }
                LogMessage(text);
                return text;
            }
            catch
            {
            }
            return StringTable.GetString3();
        }
    }
}
