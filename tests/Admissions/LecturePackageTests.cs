using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Admissions;
using App;
using App.Navigation;
using Xunit;

namespace Tests.Admissions
{
    public class LecturePackageTests
    {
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
            QuizSet questions = package.ObjectiveBank.FindGroup(quiz.Test.Subject);
            questions.SetActiveTopic(quiz.Test.Season);
            Assert.Equal(2, new ExamRecord(questions, quiz.Test.ShuffleQuestion, quiz.Test.ShuffleOption).QuestionTotal);
        }
    }
}
