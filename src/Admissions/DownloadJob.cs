/*
 * Describes one download request: files to fetch into Folder, with each key a relative path and
 * each value a name used in failure messages, plus an optional completion callback and progress
 * sink.
 */
using System.Collections.Generic;

namespace Admissions
{
    class DownloadJob
    {

        private string folder = App.StringTable.GetString3();
        public string Folder { get => folder; set => folder = value; }

        private string name = App.StringTable.GetString3();
        public string Name { get => name; set => name = value; }

        private Dictionary<string, string> files = new Dictionary<string, string>();
        public Dictionary<string, string> Files { get => files; set => files = value; }

        public System.Action<Dialogs.ParameterBag> Callback;
        public System.IProgress<double> Progress;
    }
}
