/*
 * Stores question bookmarks in the SQLite database through ZenteViaContext and shapes each
 * bookmark for display. Loading and saving go through Dialogs.AsyncInvoker.RunThenAsync with a
 * callback, while deleting and clearing run on the caller's thread. Each operation opens and
 * disposes its own context, so calls share no tracked entities. Bookmarks are matched by Hash,
 * which callers set before saving, for example from GenerateHash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AiChat
{
    internal class BookmarkRepository
    {
        public static void LoadBookmarks(Action<List<ZenteVia.BookmarkTable>> x)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    // ToList runs the query inside the using block, so the list handed to x no
                    // longer needs the disposed context; the newest EntryDate comes first.
                    return context.BookmarkTable.OrderByDescending(b => b.EntryDate).ToList();
                }
            }, x);
        }

        public static void SaveBookmark(ZenteVia.BookmarkTable x, Action y)
        {
            Dialogs.AsyncInvoker.RunThenAsync(() =>
            {
                using (ZenteViaContext context = new ZenteViaContext())
                {
                    // SingleOrDefault throws if two rows share the Hash; when one already exists
                    // nothing is written, but y is still passed to RunThenAsync.
                    var existing = context.BookmarkTable.SingleOrDefault(b => b.Hash.Equals(x.Hash));
                    if (existing == null)
                    {
                        context.BookmarkTable.Add(x);
                        context.SaveChanges();
                    }
                }
            }, y);
        }

        public static void DeleteBookmark(string x)
        {
            using (ZenteViaContext y = new ZenteViaContext())
            {
                var bookmark = y.BookmarkTable.SingleOrDefault(b => b.Hash.Equals(x));
                if (bookmark != null)
                {
                    y.BookmarkTable.Remove(bookmark);
                    y.SaveChanges();
                }
            }
        }

        public static void ClearBookmarks()
        {
            using (ZenteViaContext x = new ZenteViaContext())
            {
                // Every row is loaded first so that RemoveRange can mark each one deleted before a
                // single SaveChanges.
                x.BookmarkTable.RemoveRange(x.BookmarkTable.ToList());
                x.SaveChanges();
            }
        }


    }
}
namespace ZenteVia
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    internal class BookmarkTable
    {
        public int Id
        {
            get;
            set;
        }

        public string Hash
        {
            get;
            set;
        }

        public string ContentName
        {
            get;
            set;
        }

        public string ExamType
        {
            get;
            set;
        }

        public string Subject
        {
            get;
            set;
        }

        public string Season
        {
            get;
            set;
        }

        public string QuestionID
        {
            get;
            set;
        }

        public string QuestionNo
        {
            get;
            set;
        }

        public long EntryDate
        {
            get;
            set;
        }


        public string GenerateHash()
        {
            // QuestionNo and EntryDate are not part of the input, so two bookmarks that differ
            // only there get the same 16-character hash; lowercasing makes the key ignore letter
            // case.
            return Dialogs.Hasher.ComputeHash((ContentName + ExamType + Subject + Season + QuestionID).ToLower()).Substring(0, 16);
        }

        public string FormattedEntryDate()
        {
            // UnixSecondsToFileTime turns EntryDate into a file time, and FromFileTime reads that
            // as local time before it is formatted.
            return DateTime.FromFileTime(App.Controls.StringHelpers.UnixSecondsToFileTime(EntryDate)).ToString(App.StringTable.EntryDateFormat());
        }

        public string GetTitle()
        {
            return string.Format(App.StringTable.BookmarkTitleFormat(), ContentName, ExamType, Subject, Season, QuestionNo);
        }

        public void FixSeasonProblem()
        {
            // Example: QuestionID "a>b>c>d>e" gives Season "c", and QuestionNo becomes "d" and "e"
            // joined by the table's separator; with exactly three segments only Season changes.
            if (Season.Equals(Subject) && QuestionID.Contains(App.StringTable.GetString180()))
            {
                var x = QuestionID.Split(new char[] { '>' });
                Season = x[2];
                if (x.Length > 3)
                {
                    QuestionNo = string.Join(App.StringTable.GetString59(), x.Skip(3).Take(x.Length - 3));
                }
            }
        }


    }
}
