/*
 * Tests that a sample content package lists its folders and entries, that text and image entries
 * open in their viewer pages, that the lecture window stacks a folder's entries in its sidebar,
 * and that a text entry still opens after ToDictionary. SamplePackage builds the package each test
 * starts from, Window stands in for the page host and only records progress, and Field reads the
 * lecture window's private fields. Several tests clear the synchronization context so background
 * work continues on the thread pool instead of waiting for a message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using App.Pages;
using Chat;
using Xunit;

namespace Tests.Admissions
{
    /// <summary>
    /// Tests in the "Database" xUnit collection do not run in parallel with one another, which
    /// matters because these tests change process-wide state such as the synchronization context
    /// and the database copy.
    /// </summary>
    [Collection("Database")]
    public class LecturePackageTests
    {
        /// <summary>
        /// A test that writes passes a copied folder here, so the files next to the test binaries
        /// stay unchanged.
        /// </summary>
        private static ContentPackage SamplePackage(string dataFolder = null)
        {
            string template = Path.Combine(dataFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2781()), StringTable.GetString2660());
            return new ExamCatalog(template, StringTable.GetString3(), true).FirstSection();
        }

        // The lecture window as a viewer page sees it: here only the progress it reports.
        private class Window : PageHost
        {
            /// <summary>
            /// Only the first reported value is kept, because TrySetResult ignores any later
            /// report.
            /// </summary>
            public readonly TaskCompletionSource<int> Progress = new TaskCompletionSource<int>();
            public LectureEntry CurrentLecture() => null;
            public ContentPackage GetContext() => null;
            public LectureSession GetLectureSet() => null;
            public string DisplayName() => null;
            public void RefreshItem(int x) => Progress.TrySetResult(x);
            public void ReleaseEntry(LectureEntry entry) { }
        }

        [Fact]
        public void The_packages_text_and_image_entries_open_in_their_viewers()
        {
            LearnerSession lectures = SamplePackage().ExtraContent;
            // Each pair names a package folder and builds the page for its kind of entry over a
            // new host.
            foreach (var (folder, makePage) in new (string, Func<PageHost, PageBase>)[] { ("text", host => new DocumentView(host)), ("image", host => new ImagePage(host)) })
            {
                Window window = new Window();
                PageBase page = makePage(window);
                // The page reads the file off the UI thread; here it reports back from the pool.
                SynchronizationContext.SetSynchronizationContext(null);
                page.LoadMaterial(lectures.FindFolder(folder).Entries[0]);
                // Opening counts as finished only when the page reports 100 within ten seconds.
                Assert.True(window.Progress.Task.Wait(10000), folder + " did not open");
                Assert.Equal(100, window.Progress.Task.Result);
            }
        }

        [Fact]
        public void The_sample_lecture_package_lists_its_folders_with_entries_that_open()
        {
            ContentPackage package = SamplePackage();
            LearnerSession lectures = package.ExtraContent;

            // Assert.Equal compares lists in order, so this also fixes the order in which the
            // folders are listed.
            Assert.Equal(new List<string> { "pdf", "media", "html", "text", "image", "quiz", "licence", "download" }, lectures.GetMaterialNames());
            Assert.Equal(2, lectures.FindFolder("licence").EntryCount);
            List<LectureEntry> entries = lectures.Folders.SelectMany(folder => folder.Entries).ToList();
            // Download entries are skipped because they still need fetching, as the assertion
            // below checks; every other file must open with exactly its recorded size.
            foreach (LectureEntry entry in entries.Where(entry => entry.IsFileKind() && entry.Folder.Name != "download"))
            {
                using (Stream file = entry.OpenStream())
                    Assert.Equal(entry.File.FileSize, file.Length);
            }
            Assert.True(lectures.FindFolder("download").Entries[0].NeedsFetch());

            LectureEntry quiz = entries.Single(entry => entry.IsTestKind());
            Assert.True(quiz.Test.IsPracticeMode());
            QuizSet questions = package.ObjectiveBank.FindGroup(quiz.Test.Subject);
            // The quiz's season becomes the active topic before counting, so the total of 2 covers
            // that topic only.
            questions.SetActiveTopic(quiz.Test.Season);
            Assert.Equal(2, new ExamRecord(questions, quiz.Test.ShuffleQuestion, quiz.Test.ShuffleOption).QuestionTotal);
        }

        private static T Field<T>(LectureWindow window, string name)
        {
            // GetField returns null for an unknown name, so a renamed field makes this throw a
            // NullReferenceException.
            return (T)typeof(LectureWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }

        [Fact]
        public void The_lecture_window_lists_a_folder_s_entries_one_under_another_in_its_sidebar()
        {
            // A fresh database and a new temporary user folder keep the window's writes away from
            // other tests.
            TestDatabase.UseFreshCopy();
            AppState2.UserDataDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The list is built once the folder's activities are read; here it is built from the pool.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            LectureWindow window = new LectureWindow(SamplePackage(), "CLASS", null);
            window.LoadLecture("licence");
            SectionManager list = Field<SectionManager>(window, "mRightBox");
            // Polls at most 100 times, 100 ms apart, so it gives up after about ten seconds.
            for (int i = 0; i < 100 && (list.Sections.Count == 0 || !list.Sections[0].IsExpanded); i++)
            {
                Thread.Sleep(100);
            }
            WindowsFormsSynchronizationContext.AutoInstall = true;
            window.ShowWindow();
            Application.DoEvents();

            Control sidebar = Field<SplitContainer>(window, "splitContainer").Panel1;
            // Each rectangle goes to screen coordinates and back into the sidebar's, so every
            // position is measured against the sidebar.
            List<Rectangle> entries = list.Sections.Single().Items.Select(item => sidebar.RectangleToClient(item.GetCachedControl().RectangleToScreen(item.GetCachedControl().ClientRectangle))).ToList();
            // The header and the entries paint on the Graphics they are given and leave it usable.
            foreach (Control control in list.Sections.Single().Items.Select(item => item.GetCachedControl()).Append(list.Sections.Single().Header.GetControl()))
            {
                using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // Drawing a pixel after OnPaint throws if the paint code disposed the Graphics
                    // or left it unusable.
                    typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new PaintEventArgs(graphics, control.ClientRectangle) });
                    graphics.FillRectangle(Brushes.Red, 0, 0, 1, 1);
                }
            }
            // The form is closed before the assertions, so a failing assertion does not leave it
            // open.
            Field<Form>(window, "mForm").Close();
            Assert.Equal(2, entries.Count);
            Assert.All(entries, entry => Assert.True(entry.Width > 0 && entry.Left >= 0 && entry.Right <= sidebar.Width, entry + " is not within the sidebar, " + sidebar.Width + " wide"));
            // The second entry's top must be at or below the first's bottom.
            Assert.True(entries[1].Top >= entries[0].Bottom, "the second entry is beside the first");
        }

        [Fact]
        public void A_loaded_text_entry_is_saved_back_so_that_it_opens_again()
        {
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2781());
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                // The substring drops the data folder and its separator, so each file keeps its
                // relative path inside the copy.
                string target = Path.Combine(copy, file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            LectureEntry entry = SamplePackage(copy).ExtraContent.FindFolder("text").Entries[0];
            string content = entry.Content();

            // The package is read again from the copy afterwards, so whatever this call writes
            // must keep the entry's content unchanged.
            entry.ToDictionary();

            Assert.Equal(content, SamplePackage(copy).ExtraContent.FindFolder("text").Entries[0].Content());
        }
    }
}
