/*
 * Describes one field of an alert form and reads or resets the control that shows it. The
 * constructor stores the kind of field, its message, default and selected values and an optional
 * user control, and the handler fields and alignment are plain settings with no logic here. Each
 * accessor takes the live control from control and casts it to the class its input type implies,
 * so control must hold the matching control before any accessor is called.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace Alert
{
    public class AlertInput
    {

        /// <summary>
        /// Picks which accessor applies: SelectedItem answers only for COMBO and SELECT, Checked
        /// only for CHECK and RADIO, and Clear has no branch for BUTTON, IMAGE, BROWSER or
        /// USERDEFINED, so it leaves those as they are.
        /// </summary>
        public enum InputType
        {
            TEXT, 
            COMBO, 
            CHECK, 
            RADIO, 
            DATE, 
            TEXTAREA, 
            SELECT, 
            LABEL, 
            TIME, 
            PASSWORD, 
            CHECKLIST, 
            FILE, 
            BUTTON, 
            IMAGE, 
            BROWSER, 
            USERDEFINED
        }
		                                       
        public InputType inputType;
        public string defaultValue;
        public string selectedValue = "";
        public string message = string.Empty;
        public System.EventHandler clickEventHandler = null;
        public System.EventHandler checkStateChangedEventHandler = null;
        public System.EventHandler textChangedEventHandler = null;
        public System.EventHandler selectedChangedEventHandler = null;
        public System.Windows.Forms.KeyPressEventHandler keyPressEventHandler = null;
        public System.Windows.Forms.KeyEventHandler keyEventHandler = null;
        public System.Windows.Forms.ItemCheckEventHandler itemCheckEventHandler = null;
        public System.EventHandler valueChangedEventHandler = null;
        /// <summary>
        /// Held as object and cast with as in every accessor; a control of the wrong class gives
        /// null there, and the member access that follows throws.
        /// </summary>
        public object control = null;
        public System.Windows.Forms.Control userControl;
        public ContentAlignment textAlignment = ContentAlignment.TopLeft;

        public AlertInput(InputType inType, string msg = "", string defVal = "", string selVal = "", System.Windows.Forms.Control userControl = null)
        {
            inputType = inType;
            message = msg;
            defaultValue = defVal;
            selectedValue = selVal;
            this.userControl = userControl;
        }
        
        public string Text()
        {
            
            
            // Any Control works here, so this serves every input type whose control shows text.
            var c = (control as Control);
            
            return c.Text;
        }

        public string SelectedItem()
        {
            if (inputType == InputType.COMBO)
            {
                var c = control as ComboBox;
                
                // SelectedIndex is -1 when nothing is picked, so that case yields an empty string
                // instead of reading a null SelectedItem.
                return c.SelectedIndex > -1 ? c.SelectedItem.ToString() : string.Empty;
            }
            else if (inputType == InputType.SELECT)
            {
                // For SELECT the box's Text is returned, which is whatever the box currently
                // shows.
                return (control as ComboBox).Text;
            }
            return string.Empty;
        }
        
        public string[] CheckedItems()
        {
            var c = control as CheckedListBox;
            // The array is sized from the checked count, so it is empty when nothing is checked,
            // and items keep the collection's order.
            var items = new string[c.CheckedItems.Count];

            var x = 0;
            foreach (var item in c.CheckedItems)
            {
                items[x] = item.ToString();
                x++;
            }

            return items;
        }
        
        public int[] CheckedIndices()
        {
            var c = control as CheckedListBox;
            var items = new int[c.CheckedIndices.Count];

            var x = 0;
            foreach (var item in c.CheckedIndices)
            {
                items[x] = (int)item;
                x++;
            }

            return items;
        }
        
        public DateTime Date()
        {
            return (control as DateTimePicker).Value;
        }
        
        public bool Checked()
        {
            if (inputType == InputType.CHECK)
            {
                return (control as CheckBox).Checked;
            }
            else if (inputType == InputType.RADIO)
            {
                return (control as RadioButton).Checked;
            }
            return false;
        }
        
        public void Clear()
        {
            // Text-based inputs are emptied, check boxes, radio buttons and list items are
            // unchecked, and date and time pickers are set to the current moment.
            if (inputType == InputType.TEXT 
                || inputType == InputType.LABEL 
                || inputType == InputType.FILE 
                || inputType == InputType.COMBO 
                || inputType == InputType.PASSWORD 
                || inputType == InputType.SELECT 
                || inputType == InputType.TEXTAREA)
            {
                (control as Control).Text = string.Empty;
            }
            else if (inputType == InputType.CHECK)
            {
                (control as CheckBox).Checked = false;
            }
            else if (inputType == InputType.CHECKLIST)
            {
                var c = control as CheckedListBox;

                for (var x = 0; x < c.Items.Count; x++)
                {
                    c.SetItemChecked(x, false);
                }
                
            }
            else if (inputType == InputType.DATE 
                     || inputType == InputType.TIME)
            {
                (control as DateTimePicker).Value = DateTime.Now;
            }
            else if (inputType == InputType.RADIO)
            {
                (control as RadioButton).Checked = false;
            }
        }
        /// <summary>
        /// Loads a new picture only when imagePath names an existing file whose lower-cased
        /// extension is .png, .jpg or .gif; otherwise, including the default empty path, the box
        /// keeps its picture. Either way the box's current Image is returned, which is null if none
        /// was ever set.
        /// </summary>
        public Image BoxImage(string imagePath = "")
        {
            var c = control as PictureBox;

            if (System.IO.File.Exists(imagePath))
            {
                var ext = Path.GetExtension(imagePath).ToLower();

                if (ext == ".png" || ext == ".jpg" || ext == ".gif")
                {
                    c.Image = CustomGraphics.ImageFromFile(imagePath);
                }
            }

            return c.Image;
        }
    }
 
}
