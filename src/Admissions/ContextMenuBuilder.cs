/*
 * Wraps a WinForms ContextMenuStrip so callers can add items, submenus and separators, then pop
 * the menu up next to a control. Each item gets the shared medium font. Each supplied icon is
 * tinted with the theme background colour and resized to 20 by 20 pixels. Items appear in the
 * order the Add methods are called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using App.Navigation;

namespace Admissions
{
    class ContextMenuBuilder
    {
        /// <summary>
        /// Holds any object a caller wants to attach to the menu; nothing in this class reads it.
        /// </summary>
        object tag;
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        ContextMenuStrip menu;
        public ContextMenuStrip Menu
        { get { return menu; } }

        public ContextMenuBuilder()
        {
            // The hand cursor and medium font apply to the whole strip; each item also sets the
            // same font itself.
            menu = new ContextMenuStrip() { Cursor = Cursors.Hand, Font = FontSet.MediumFont };
        }

        public ToolStripMenuItem AddItem(string text, Image image, Action onClick, Keys shortcut = Keys.None)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text) { Font = FontSet.MediumFont };
            if (image != null)
            {
                // The icon is tinted first and then resized to 20x20, so every menu icon has the
                // same colour and size whatever the source image.
                item.Image = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(image, Theme.BackgroundColor), new Size(20, 20), true);
            }
            menu.Items.Add(item);
            // Turning scaling off keeps the pre-sized 20x20 icon from being stretched to the
            // strip's own image size.
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Click += (sender, e) =>
            {
                // A null onClick gives an item that does nothing when clicked.
                onClick?.Invoke();
            };
            return item;
        }
        public ToolStripMenuItem AddSubmenu(string text, Image image, Dictionary<string, Image> items, Action<string> onItemClick)
        {
            int iconSize = 20;
            ToolStripMenuItem parent = new ToolStripMenuItem(text) { Font = FontSet.MediumFont };
            if (image != null)
            {
                parent.Image = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(image, Theme.BackgroundColor), new Size(iconSize, iconSize), true);
            }
            // Children follow the dictionary's enumeration order, and each key is both the child's
            // text and the value passed back to onItemClick.
            foreach (string key in items.Keys)
            {
                Image itemImage = items[key];
                ToolStripMenuItem child = new ToolStripMenuItem(key);
                if (itemImage != null)
                {
                    child.Image = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(itemImage, Theme.BackgroundColor), new Size(iconSize, iconSize), true);
                }
                parent.DropDownItems.Add(child);
                child.ImageScaling = ToolStripItemImageScaling.None;
                child.Click += (sender, e) =>
                {
                    // The lambda captures this iteration's key, so each child reports its own key.
                    onItemClick.Invoke(key);
                };
            }
            menu.Items.Add(parent);
            parent.ImageScaling = ToolStripItemImageScaling.None;
            return parent;
        }
        public void AddSeparator()
        {
            menu.Items.Add(new ToolStripSeparator());
        }
        public void ShowAt(Control control, Point location)
        {
            menu.Show(control, location);
        }
        public void ShowBeside(Control control, bool alignLeft)
        {
            Point location = new Point();
            if (alignLeft)
            {
                location = new Point(0, control.Height);
            }
            else
            {
                // With alignLeft false, the menu's right edge lines up with the control's right
                // edge: a 100-pixel control and a 180-pixel menu give x = -80, just below the
                // control.
                location = new Point(-menu.Width + control.Width, control.Height);
            }
            menu.Show(control, location);
        }
    }
}
