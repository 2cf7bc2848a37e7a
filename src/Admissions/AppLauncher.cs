using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Admissions;

namespace Admissions
{
    class AppLauncher
    {
        private static AppLauncher instance;
        /// <summary>
        /// SW_RESTORE: restores the window even if it is minimized
        /// </summary>
        private const int SW_RESTORE = 9;
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        /// <summary>
        /// reference to the process object for the executable.
        /// </summary>
        private Process process = null;
        /// <summary>
        /// target name for the executable.
        /// </summary>
        private string executableName = App.StringTable.vug();

        public string ExecutableName
        {
            get { return executableName; }
        }
        public bool ExecutableExists
        {
            get { return File.Exists(Path.Combine(Application.StartupPath, executableName)); }
        }

        public AppLauncher() { }

        /// <summary>
        /// checks application.exe file exists in the base directory of the application.
        /// </summary>
        /// <returns>true if it exists else false.</returns>
        public bool CheckExecutableExists()
        {
            return File.Exists(Path.Combine(Application.StartupPath, ExecutableName));
        }

        /// <summary>
        /// start the Executable if it hasn't been started yet or has been closed.
        /// if this process is opened and it is minimized brings up the window.
        /// </summary>
        public void LaunchOrActivate()
        {
            // A process that has exited is started again; the old Process object is replaced by
            // the new one.
            if (process != null && !process.HasExited)
            {
                BringWindowToFront(process);
            }
            else
            {
                // StartProcess returns null when the file is missing, so the next call tries to
                // start it again.
                process = StartProcess(executableName, App.StringTable.vuh());
            }
        }

        /// <summary>
        /// starts an application that is already existing in the directory.
        /// </summary>
        /// <param name="app">the app name to be started.</param>
        /// <param name="header">the name shown in the notice.</param>
        /// <returns>The process object for the executable.</returns>
        public Process StartProcess(string app, string header)
        {
            string path = Path.Combine(Application.StartupPath, app);
            // Returning before Process.Start keeps the notice from being shown when nothing was
            // started.
            if (!File.Exists(path)) return null;  //if app.exe isn't there no point going further 
            Process started = Process.Start(path);
            // The notice is shown only after Process.Start returns, so it appears once the program
            // has been launched.
            NoticeDialog.ShowNotice(header + App.StringTable.vui(), App.StringTable.vuj() + header + App.StringTable.vuk());
            return started;
        }

        public Dictionary<string, Action> BuildMenuActions()
        {
            Dictionary<string, Action> actions = new Dictionary<string, Action>();
            // The menu entry is added only when the file is present; with no file the dictionary
            // is empty.
            if (ExecutableExists)
            {
                actions[App.StringTable.vuh()] = () => LaunchFromMenu();
            }
            return actions;
        }

        /// <summary>
        /// When minimized, Windows doesn't allow a process to bring itself up without either having opened a related window (e.g:Word), 
        /// and a controlled process has to release control.
        /// </summary>
        /// <param name="target">process</param>
        private void BringWindowToFront(Process target)
        {
            IntPtr handle = target.MainWindowHandle;
            // MainWindowHandle is zero while the program has no main window yet, for example just
            // after start, so nothing is restored then.
            if (handle == IntPtr.Zero) return;
            // Restore comes before SetForegroundWindow so a minimized window is shown before it is
            // activated.
            ShowWindowAsync(handle, SW_RESTORE);
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// close app. this can then be open again.
        /// </summary>
        public void Stop()
        {
            if (process != null && !process.HasExited)
            {
                // CloseMainWindow only asks the program to close; WaitForExit then waits at most
                // 2000 ms and the result is ignored, so the reference is cleared even if the
                // program is still running.
                _ = process.CloseMainWindow();
                _ = process.WaitForExit(2000);
                process = null;
            }
        }
        /// <summary>
        /// Lazily created single instance, so every tile click shares the same tracked process.
        /// There is no locking, so it should be called from the UI thread only.
        /// </summary>
        public static AppLauncher GetInstance()
        {
            if (instance != null) return instance;
            instance = new AppLauncher();
            return instance;
        }
        private void LaunchFromMenu()
        {
            LaunchOrActivate();
        }
    }
}
