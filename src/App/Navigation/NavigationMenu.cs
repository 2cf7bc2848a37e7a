/*
 * Builds the app's navigation bar. Six image menu items are created once and laid out in a fixed
 * order in an ItemLayoutPanel. Up to five of them are also registered in a key-to-item map, which
 * GetItem and SetVisibleItems use. The dictionary item is laid out and registered only when
 * AppState.HasImageFile is set. Clicking awords runs Refresh, which refuses to start while a
 * session is active; otherwise it disables awords and starts an async task whose callback shows a
 * BrowserWindow, and awords is re-enabled when that window closes.
 */
using Welnora;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AiChat;
using App.Controls;
using Chat;
using Dialogs;

namespace App.Navigation
{
    partial class NavigationMenu
    {

        public const string DictionaryKey = "dictionary";
        public const string BookmarkKey = "bookmark";
        public const string NotifyKey = "notify";
        public const string UserKey = @"user";
        public const string LikeUsKey = "likeus";
        public const string LeaderboardKey = "leaderboard";

        /// <summary>
        /// Owns the visual order of the items; MyReset rebuilds it from scratch.
        /// </summary>
        ItemLayoutPanel aouAdapter;
        /// <summary>
        /// Lookup for GetItem and SetVisibleItems. awords is never added to it, so neither method
        /// can reach that item.
        /// </summary>
        Dictionary<string, ItemBase> mItems;
        public ItemBase GetDictionaryItem() { return awordsearch; }

        public ItemBase GetBookmarkItem() { return anotes; }
        public ItemBase GetNotifyItem() { return aalert; }
        public ItemBase GetUserItem() { return auser; }
        public ItemBase GetLeaderboardItem() { return arank; }
        public ItemLayoutPanel GetPanel() { return aouAdapter; }
        public NavigationMenu()
        {
            Color back = Theme.SecondaryColor;

            aouAdapter = new ItemLayoutPanel(back, 36, 8);


            // The notify, user and notes items align right, while the dictionary, bookmark and
            // leaderboard items align left. The user caption is the current user's display name,
            // read here at construction.
            aalert = ControlFactory.CreateImageMenuItem(StringTable.GetString3(), ZenteVia.Properties.Resources.notification, Lib.ItemAlignment.Right, StringTable.GetNotifyTip(), 26, 36);
            auser = ControlFactory.CreateImageMenuItem(UserRepository.GetCurrentUser().DisplayName(), ZenteVia.Properties.Resources.user, Lib.ItemAlignment.Right, StringTable.GetUserTip(), 26, 36);
            awords = ControlFactory.CreateImageMenuItem(StringTable.GetNotesCaption(), ZenteVia.Properties.Resources.note, Lib.ItemAlignment.Right, StringTable.GetNotesCaption(), 26, 36);
            awordsearch = ControlFactory.CreateImageMenuItem(StringTable.GetDictionaryCaption(), ZenteVia.Properties.Resources.dictionary, Lib.ItemAlignment.Left, StringTable.GetDictionaryCaption(), 26, 36);
            anotes = ControlFactory.CreateImageMenuItem(StringTable.GetBookmarkCaption(), ZenteVia.Properties.Resources.bookmarkquestion, Lib.ItemAlignment.Left, StringTable.GetBookmarkCaption(), 26, 36);
            arank = ControlFactory.CreateImageMenuItem(StringTable.GetLeaderboardCaption(), ZenteVia.Properties.Resources.ic_leaderboard, Lib.ItemAlignment.Left, StringTable.GetLeaderboardCaption(), 26, 36);

            // The notify item's plain icon is replaced with a badge image built from the same
            // resource, and the item is made non-activatable.
            aalert.SetIcon(ImageExtensions.CreateBadgeImage(ZenteVia.Properties.Resources.notification, 0, 80, Color.White));
            aalert.SetIsActivatable(false);
            //Init the proc. items inside Adapter
            MyReset();
            // Dictionary.Add throws if two of these StringTable keys are equal.
            mItems = new Dictionary<string, ItemBase>();
            mItems.Add(StringTable.GetUserItemKey(), auser);
            mItems.Add(StringTable.GetBookmarkItemKey(), anotes);
            mItems.Add(StringTable.GetNotifyItemKey(), aalert);
            mItems.Add(StringTable.GetLeaderboardItemKey(), arank);
            // Same test as in MyReset, so the dictionary item is registered only when it is also
            // laid out.
            if (AppState.HasImageFile)
            {
                mItems.Add(StringTable.GetDictionaryItemKey(), awordsearch);
            }

            // Combines with any handler already set instead of replacing it, so the earlier
            // handler runs first.
            awords.SetClickHandler(awords.GetClickHandler() + new EventHandler(awords_Click));
        }

        public void Refresh()
        {
            // While a session is active, only a busy dialog is shown and nothing is started.
            if (AppState2.HasSession)
            {
                ControlFactory.ShowMessageDialog(StringTable.GetBusyTitle(), StringTable.GetBusyMessage(), StringTable.GetString3(), null, null);
                return;
            }
            // Disabled so it cannot be clicked again until ClearNotifyItem runs on window close.
            awords.SetIsEnabled(false);
            awords.Repaint();
            // aclick is passed as the callback that receives the BrowserWindow.
            AppServices.StartAsync(aclick);
        }

        void MyReset()
        {
            // Clears first, so calling this again does not duplicate items. The order is awords,
            // user, notify, dictionary if present, bookmark, then leaderboard. RefreshItems runs
            // last, after every item is in.
            aouAdapter.ClearItems();

            aouAdapter.AddItem(awords);
            aouAdapter.AddItem(auser);
            aouAdapter.AddItem(aalert);
            if (AppState.HasImageFile)
            {
                aouAdapter.AddItem(awordsearch);
            }

            aouAdapter.AddItem(anotes);
            aouAdapter.AddItem(arank);
            aouAdapter.RefreshItems();
        }


        public ItemBase GetItem(string name)
        {
            // The indexer throws KeyNotFoundException for an unknown key, including the dictionary
            // key when no image file was present at construction.
            return mItems[name];
        }
        /* Hides the items whose keys are given and shows all others.
         */
        public void SetVisibleItems(string[] names)
        {
            // A null array stays null, which shows every registered item.
            SetVisibleItems(names == null ? null : names.ToList());
        }
        /// <summary>
        /// Hides each registered item whose key is in names and shows the rest. Names that match no
        /// key are ignored, and null shows all. Example: a list holding only the user key hides the
        /// user item and shows bookmark, notify, leaderboard and, if registered, dictionary.
        /// </summary>
        public void SetVisibleItems(List<string> names = null)
        {

            foreach (var name in mItems.Keys)
            {
                ItemBase item = mItems[name];
                if (names != null && names.Contains(name))
                {
                    item.SetIsVisible(false);

                }
                else
                {
                    item.SetIsVisible(true);
                }
            }
        }
        private void awords_Click(object sender, System.EventArgs e)
        {
            Refresh();
        }

        private void aclick(BrowserWindow form)
        {
            // Subscribed before showing, so awords is re-enabled when the window closes. The
            // window is shown with the form holding the panel's root control as its argument.
            form.Closed += ClearNotifyItem;
            form.ShowWindow(aouAdapter.GetRootControl().FindForm());
        }

        /// <summary>
        /// Undoes the disable done in Refresh and repaints so the change is visible.
        /// </summary>
        void ClearNotifyItem()
        {
            awords.SetIsEnabled(true);
            awords.Repaint();
        }
    }
}
