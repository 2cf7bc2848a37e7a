/*
 * Application entry point. It applies WinForms settings and handles one optional command-line
 * command. It then allows only one running instance per executable path and user before showing
 * the splash form. One command only prompts for a cache reset and exits. Another marks a session,
 * which lets a second instance start. A third deletes a given file and then starts normally.
 */
using System;
using System.Windows.Forms;
using Dialogs;

namespace App.Navigation
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args = null)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // ThrowException lets UI-thread exceptions propagate out of Application.Run instead of
            // going to the default dialog, so the catch around the splash form can show them.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            if (args != null && args.Length > 0)
            {
                string command = args[0];
                if (command != null)
                {
                    if (command.Equals(StringTable.ResetCacheArgument()))
                    {
                        AppState2.PromptCacheReset();
                        return;
                    }
                    else if (command.Equals(StringTable.SessionArgument()))
                    {
                        AppState2.HasSession = true;
                    }
                    else if (command.Equals(StringTable.DeleteFileArgument()))
                    {
                        // Delete needs exactly one path after the command; a missing file or a
                        // failed deletion is ignored and startup continues.
                        if (args.Length == 2)
                        {
                            string path = args[1];
                            if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                            {
                                try
                                {
                                    System.IO.File.Delete(path);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            // The name is derived from the executable path and the user name, so copies in other
            // folders or run by other users don't block each other; the hash is cut to 30
            // characters.
            string mutexName = Hasher.HashText(Application.ExecutablePath + StringTable.GetString155() + Environment.UserName).Substring(0, 30);
            // createdNew false means another process already holds the name. The using block keeps
            // this mutex, and so the claim, alive until the message loop ends.
            using (var mutex = new System.Threading.Mutex(true, mutexName, out bool createdNew))
            {
                if (!createdNew && !AppState2.HasSession)
                {
                    AppState2.ShowStartupError();
                    Application.Exit();
                    return;
                }
                try
                {
                    Application.Run(new SplashForm());
                }
                catch (Exception error)
                {
                    // When the splash form's loop ends with an exception, a second message loop
                    // shows the error form.
                    Application.Run(new ErrorForm(error));
                }
            }
        }
    }
}
