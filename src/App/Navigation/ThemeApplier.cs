/*
 * Holds colour and image tables keyed by an Attribute enum and applies them to WinForms controls.
 * ApplyColor sets BackColor when the attribute's lower-case name contains the back keyword from
 * StringTable, and ForeColor otherwise. ApplyImage sets BackgroundImage only when the name
 * contains another StringTable keyword. Both skip a null control or an attribute absent from the
 * table, and the collection overloads make the same call for each control.
 */
using Welnora;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace App.Navigation
{
    class ThemeApplier
    {
        public enum Attribute
        {
            BACK,
            BACK1,
            BACK2,
            BACK3,
            FORE,
            FORE1,
            FORE2,
            FORE3,
            IMAGE,
            IMAGE2,
            IMAGE3,
            IMAGE4,
            IMAGE5,
        };

        /// <summary>
        /// Stored by reference, so later changes the caller makes to these dictionaries are seen
        /// here.
        /// </summary>
        public readonly Dictionary<Attribute, Color> colorByKey;
        public readonly Dictionary<Attribute, Image> imageByKey;
        /// <summary>
        /// The image table may be null, in which case ApplyImage does nothing.
        /// </summary>
        public ThemeApplier(Dictionary<Attribute, Color> values, Dictionary<Attribute, Image> dictionarymypic = null)
        {
            colorByKey = values;
            imageByKey = dictionarymypic;
        }
        public void ApplyColor(Control control, Attribute uIColorTitleKey)
        {
            // The key test turns an absent attribute into a no-op rather than a
            // KeyNotFoundException.
            if (colorByKey.ContainsKey(uIColorTitleKey) && control!=null)
            {
                Color color = colorByKey[uIColorTitleKey];
                if (uIColorTitleKey.ToString().ToLower().Contains(StringTable.GetBackKeyword()))
                {
                    control.BackColor = color;
                    return;
                }
                control.ForeColor = color;
            }
        }
        public void ApplyColor(IEnumerable<Control> controls, Attribute uIColorTitleKey)
        {
            // A null collection throws at the foreach.
            foreach (var control in controls)
            {
                ApplyColor(control, uIColorTitleKey);
            }
        }
        public void ApplyImage(Control control, Attribute uIColorTitleKey)
        {
            // Unlike ApplyColor, this also skips a disposed control.
            if (imageByKey != null && imageByKey.ContainsKey(uIColorTitleKey) && control!=null && !control.IsDisposed)
            {
                Image color = imageByKey[uIColorTitleKey];
                // Attributes whose name lacks the keyword are ignored even when they have an
                // image.
                if (uIColorTitleKey.ToString().ToLower().Contains(StringTable.GetString88()))
                {
                    control.BackgroundImage = color;
                }
            }
        }
        public void ApplyImage(IEnumerable<Control> controls, Attribute uIColorTitleKey)
        {
            foreach (var control in controls)
            {
                ApplyImage(control, uIColorTitleKey);
            }
        }
    }
}
