using App.Pages;

namespace Chat
{
    partial class ClassManagerPanel
    {
        /// <summary>
        /// Field shared by every file of the ClassManagerPanel partial class.
        /// </summary>
        private ActivityListProvider activityList;
    }
}
