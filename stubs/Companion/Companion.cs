// Stand-in for the companion program that the main program's companion-app tile starts
// (Admissions.AppLauncher: the file named StringTable.vug() beside App.exe). That program is not
// this product's; the build copies this one there under that name. It is a small window, titled
// with its file name, that shows the arguments it was started with, one a line.
using System;
using System.Windows.Forms;

static class Companion
{
    [STAThread]
    static void Main(string[] args)
    {
        Form window = new Form { Text = AppDomain.CurrentDomain.FriendlyName };
        window.Controls.Add(new Label { Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine, args) });
        Application.Run(window);
    }
}
