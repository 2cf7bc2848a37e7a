using Admissions;
using App.Navigation;
using Chat;

namespace App
{
    /// <summary>
    /// The lecture window as its content pages see it: the open entry, its package, the learner's
    /// session and name, and the progress of the open entry.
    /// </summary>
    internal interface PageHost
    {
        LectureEntry CurrentLecture();

        ContentPackage GetContext();

        LectureSession GetLectureSet();

        string DisplayName();

        void RefreshItem(int x);

        void ReleaseEntry(LectureEntry entry);
    }
}
