using System.Drawing;
using System.Windows.Forms;
using App;

namespace Admissions
{
    /// <summary>
    /// Holds fixed pixel sizes for layout, plus the primary screen's working-area size, which is
    /// read once and then cached. Either getter fills both cached dimensions on its first call.
    /// Later changes to resolution or the taskbar are not seen for the rest of the process.
    /// </summary>
    static class UiMetrics
    {
        //size unit
        public const int Pad2 = 2;
        public const int Pad4 = 4;
        public const int Pad8 = 8;
        public const int Pad16 = 16;
        public const int Pad24 = 24;
        public const int Pad32 = 32;
        public const int Pad48 = 48;
        public const int Pad60 = 60;
        public const int Pad90 = 90;
        public const int Pad120 = 120;
        public const int Pad160 = 160;
        public const int IconSize = 32;
        public const int ThumbnailSize = 32;
        public const int TileSize = 32;
        public const int RowHeight = 40;
        public const int ColumnWidth = 40;
        public const int PanelWidth = 140;
        public const int ButtonWidth = 60;
        public const int Gap = 20;
        public const int PopupWidth = 250;
        /// <summary>
        /// -1 means not yet read; any working-area size is zero or more, so the first call always
        /// loads it.
        /// </summary>
        static int screenWidth = -1;
        static int screenHeight = -1;

        public static int ScreenWorkingWidth()
        {
            if (screenWidth < 0)
            {
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                screenWidth = area.Width;
                screenHeight = area.Height;
            }
            return screenWidth;
        }
        public static int ScreenWorkingHeight()
        {
            if (screenHeight < 0)
            {
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                screenWidth = area.Width;
                screenHeight = area.Height;
            }
            return screenHeight;
        }
    }
}
