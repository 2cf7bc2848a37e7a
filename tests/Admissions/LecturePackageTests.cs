using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Admissions;
using App;
using App.Navigation;
using App.Pages;
using Chat;
using Xunit;

namespace Tests.Admissions
{
    public class LecturePackageTests
    {
        private static LearnerSession SampleLectures()
        {
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2781(), StringTable.GetString2660());
            return new ExamCatalog(template, StringTable.GetString3(), true).FirstSection().ExtraContent;
        }

        // The lecture window as a viewer page sees it: here only the progress it reports.
        private class Window : PageHost
        {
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
            LearnerSession lectures = SampleLectures();
            foreach (var (folder, makePage) in new (string, Func<PageHost, PageBase>)[] { ("text", host => new DocumentView(host)), ("image", host => new ImagePage(host)) })
            {
                Window window = new Window();
                PageBase page = makePage(window);
                // The page reads the file off the UI thread; here it reports back from the pool.
                SynchronizationContext.SetSynchronizationContext(null);
                page.LoadMaterial(lectures.FindFolder(folder).Entries[0]);
                Assert.True(window.Progress.Task.Wait(10000), folder + " did not open");
                Assert.Equal(100, window.Progress.Task.Result);
            }
        }

        [Fact]
        public void The_sample_lecture_package_lists_its_folders_with_entries_that_open()
        {
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.GetString2781(), StringTable.GetString2660());
            ContentPackage package = new ExamCatalog(template, StringTable.GetString3(), true).FirstSection();
            LearnerSession lectures = package.ExtraContent;

            Assert.Equal(new List<string> { "pdf", "media", "html", "text", "image", "quiz", "licence", "download" }, lectures.GetMaterialNames());
            Assert.Equal(2, lectures.FindFolder("licence").EntryCount);
            List<LectureEntry> entries = lectures.Folders.SelectMany(folder => folder.Entries).ToList();
            foreach (LectureEntry entry in entries.Where(entry => entry.IsFileKind() && entry.Folder.Name != "download"))
            {
                using (Stream file = entry.OpenStream())
                    Assert.Equal(entry.File.FileSize, file.Length);
            }
            Assert.True(lectures.FindFolder("download").Entries[0].NeedsFetch());

            LectureEntry quiz = entries.Single(entry => entry.IsTestKind());
            Assert.True(quiz.Test.IsPracticeMode());
            QuizSet questions = package.ObjectiveBank.FindGroup(quiz.Test.Subject);
            questions.SetActiveTopic(quiz.Test.Season);
            Assert.Equal(2, new ExamRecord(questions, quiz.Test.ShuffleQuestion, quiz.Test.ShuffleOption).QuestionTotal);
        }
    }
}
