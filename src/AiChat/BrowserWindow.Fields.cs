/*
 * Holds the window's theme toggle as a list item control.
 */
using Dialogs;

namespace AiChat {
   internal partial class BrowserWindow {
      private ListItemControl themeToggle;
   }
}
