/*
 * Keeps a lazily created shared bar of toast items keyed by string IDs. AddItem and RemoveItem
 * keep the ID map and the layout panel in step and then call UpdateBar. UpdateBar hides the panel
 * while no toast exists and shows it in the busy colour once one does.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Admissions;
using App.Controls;
using App.Editors;
using Dialogs;

namespace App.Navigation
{
    class SidebarManager
    {
        /// <summary>
        /// dy is passed as the item gap and roundRadius as the icon size; DefaultHeight is what
        /// GetItemWidth returns and what the panel is built with.
        /// </summary>
        const int dy = 24;
        const int roundRadius = 16;
        const int DefaultHeight = 28;
        const string ReadyText = "Ready";
        const string BusyText = "Busy";
        private static SidebarManager instance;
        ItemLayoutPanel atoastype;
        Dictionary<string, ItemBase> mToasts;
        public int GetItemWidth() { return DefaultHeight; }
        public ItemLayoutPanel GetPanel() { return atoastype; }
        Color readyColor = Theme.BackgroundColor;
        Color busyColor = Theme.ButtonColor;
        public SidebarManager()
        {

            // Starts hidden, because UpdateBar sees an empty map.
            atoastype = new ItemLayoutPanel(readyColor, GetItemWidth(), 4);

            mToasts = new Dictionary<string, ItemBase>();
            UpdateBar();
        }

        /// <summary>
        /// Applies the small font, the dy gap and the roundRadius icon size to a new toast item.
        /// </summary>
        private void updateHeight(ItemBase horizontalScrollShow)
        {
            horizontalScrollShow.SetCaptionFont(FontSet.SmallFont);
            horizontalScrollShow.SetGap(dy);
            horizontalScrollShow.IconSize = roundRadius;
        }


        private static string GetRandomFileName()
        {

            // Supplies an ID when the caller gives none; the result is a random string and is not
            // used as a path.
            return System.IO.Path.GetRandomFileName();
        }
        /// <summary>
        /// Returns null rather than throwing for an unknown ID.
        /// </summary>
        public ItemBase GetItem(string toastID)
        {
            if (!mToasts.ContainsKey(toastID))
                return null;

            return mToasts[toastID];
        }
        /// <summary>
        /// Returns the toast's ID. An existing ID returns at once without changing that toast's
        /// text or icon, and a null or empty ID is replaced by a random one. Any icon is first
        /// recoloured with a white overlay.
        /// </summary>
        public string AddItem(string toastText, Image icon = null, Lib.ItemAlignment alignment = Lib.ItemAlignment.Center, string toastID = null)
        {
            if (icon != null)
            {
                icon = ImageExtensions.ApplyColorOverlay(icon, Color.White);
            }
            if (string.IsNullOrEmpty(toastID))
                toastID = GetRandomFileName();
            else if (mToasts.ContainsKey(toastID))
                return toastID;

            RightImageMenuItemControl item = ControlFactory.CreateRightImageMenuItem(toastText, icon, alignment, StringTable.GetString3(), 26, 36);
            updateHeight(item);

            mToasts[toastID] = item;
            atoastype.AddItem(item);
            UpdateBar();
            return toastID;
        }

        /// <summary>
        /// Unknown IDs are ignored. Otherwise the item leaves both panel and map, and the bar is
        /// refreshed, hiding it if this was the last toast.
        /// </summary>
        public void RemoveItem(string toastID)
        {
            if (!mToasts.ContainsKey(toastID))
                return;
            atoastype.RemoveItem(mToasts[toastID]);
            mToasts.Remove(toastID);
            UpdateBar();
        }

        private void UpdateBar()
        {
            if (mToasts.Count == 0)
            {
                atoastype.BackgroundColor = readyColor;
                atoastype.GetRootControl().Visible = false;
            }
            else
            {
                atoastype.BackgroundColor = busyColor;
                atoastype.GetRootControl().Visible = true;
            }
            atoastype.RefreshItems();
        }

        /// <summary>
        /// Get a singleton
        /// </summary>
        /// <returns></returns>
        public static SidebarManager Instance()
        {
            // Created on the first call and reused afterwards.
            if (instance == null)
                instance = new SidebarManager();
            return instance;
        }
    }
}
