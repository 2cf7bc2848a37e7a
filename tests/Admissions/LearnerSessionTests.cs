/*
 * Checks that a LearnerSession opened on a folder reads an encrypted workspace file holding one
 * lecture folder with one entry, and that it reads nothing under another key. The test builds the
 * folder and entry as dictionaries keyed by StringTable's names and serializes them to JSON. It
 * writes the encrypted JSON into a fresh temporary directory and then queries one session opened
 * with the right key and one opened with a wrong key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Admissions;
using App;
using Dialogs;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Admissions
{
    public class LearnerSessionTests
    {
        [Fact]
        public void A_lecture_workspace_loads_its_folders_and_entries_only_with_its_key()
        {
            string content = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(content);
            var entry = new Dictionary<string, object>
            {
                [StringTable.IdKey()] = "e1", [StringTable.NameKey()] = "Intro", [StringTable.TypeKey()] = "pdf",
                [StringTable.CategoryKey()] = "Maths", [StringTable.AuthorKey()] = "Ada",
                [StringTable.FileKey()] = new Dictionary<string, object>(), [StringTable.TestKey()] = new Dictionary<string, object>(),
                [StringTable.DescriptionKey()] = "sum"
            };
            var folder = new Dictionary<string, object>
            {
                [StringTable.FolderNameKey()] = "Algebra", [StringTable.EntryCountKey()] = 1, [StringTable.EntriesKey()] = new[] { entry },
                [StringTable.DescriptionKey()] = "Lines", [StringTable.FolderPathKey()] = "algebra", [StringTable.CustomNameKey()] = "Algebra I"
            };
            string workspace = JsonConvert.SerializeObject(new[] { folder });
            // Hasher.Encrypt yields Base64 text, so the file holds the decoded raw bytes under the
            // name the session looks for.
            File.WriteAllBytes(Path.Combine(content, LearnerSession.WorkspaceFileName), Convert.FromBase64String(Hasher.Encrypt(workspace, "session-key")));

            LearnerSession session = new LearnerSession(content, "session-key");

            // Asked in upper case, the lookup still finds the folder written as Algebra.
            LectureFolder algebra = session.FindFolder("ALGEBRA");
            Assert.NotNull(algebra);
            // The entry's title comes out as its id value, e1, not its name.
            Assert.Equal("e1", Assert.Single(algebra.Entries).Title);
            Assert.Equal(new List<string> { "Algebra" }, session.GetMaterialNames());
            // A wrong key gives an empty session rather than an exception.
            Assert.Equal(0, new LearnerSession(content, "other-key").GetCount());
        }
    }
}
