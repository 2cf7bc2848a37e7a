using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// Một trường nhập dữ liệu
    /// </summary>
    public class FormField
    {
        /// <summary>
        /// Kiểu trường thuộc tính nhập dữ liệu
        /// </summary>
        public enum InputType
        {
            TEXT, COMBO, CHECK, RADIO, DATE, TEXTAREA, SELECT, LABEL, TIME, PASSWORD, CHECKLIST, FILE, BUTTON, IMAGE, BROWSER, USERDEFINED
        }

        /// <summary>
        /// Kiểu nhập liệu
        /// </summary>
        public InputType FieldType;

        /// <summary>
        /// Tên trường hiển thị đứng trước input
        /// </summary>
        public string Caption = App.StringTable.GetString3();

        /// <summary>
        /// Thuộc tính liên kết với trường
        /// </summary>
        public string Placeholder;

        /// <summary>
        /// Dữ liệu mẫu
        /// </summary>
        public string Tooltip;

        public ContentAlignment LabelAlignment = ContentAlignment.TopLeft; // Vị trí đặt tên trường so với input. 
        public EventHandler Changed;
        public EventHandler Clicked;
        public EventHandler Entered;
        public EventHandler Left;
        public KeyPressEventHandler KeyPressed;
        public KeyEventHandler KeyDown;
        public ItemCheckEventHandler ItemChecked;
        public EventHandler Validated;

        public Control Host;
        public object Widget;

        /// <summary>
        /// Tạo mới trường nhập liệu
        /// </summary>
        /// <param name="type">Kiểu nhập dữ liệu: Text box, combo box, select,...</param>
        /// <param name="name">Tên trường hiển thị</param>
        /// <param name="attr">Thuộc tính liên kết trường</param>
        /// <param name="value">Dữ liệu mẫu</param>
        /// <param name="display">Màn hình chứa trường</param>
        public FormField(InputType type, string name = "", string attr = "", string value = "", Control display = null)
        {
            FieldType = type;
            Caption = name;
            Placeholder = attr;
            Tooltip = value;
            Host = display;
        }

        /// <summary>
        /// Đối tượng là textbox, datetime, combobox không có dữ liệu text thì để "", còn select, combo có thể lấy một chữ trống đang chọn
        /// </summary>
        /// <returns></returns>
        public string GetText()
        {
            // Throws NullReferenceException when Widget is null or is not a Control.
            return (Widget as Control).Text;
        }

        /// <summary>
        /// Đối với combobox nếu không lựa chọn gì thì trả về zero length string, còn select và checklist luôn trả về một chuỗi nào đó
        /// </summary>
        /// <returns></returns>
        public string GetValue()
        {
            if (FieldType == InputType.COMBO)
            {
                ComboBox combo = (Widget as ComboBox);
                // A combo box with no selection returns the shared default string instead of
                // throwing on a null SelectedItem.
                if (combo.SelectedIndex <= -1)
                {
                    return App.StringTable.GetString3();
                }

                return combo.SelectedItem.ToString();
            }
            else if (FieldType == InputType.SELECT)
            {
                // A SELECT field returns the typed or displayed text, which may not be a list
                // item.
                return (Widget as ComboBox).Text;
            }
            else
            {
                // Any other field type returns the default string. Use GetText, IsChecked or
                // GetDate for those.
                return App.StringTable.GetString3();
            }
        }

        /// <summary>
        /// Lấy các checklist đã chọn
        /// </summary>
        /// <returns></returns>
        public string[] GetCheckedItems()
        {
            CheckedListBox listBox = (Widget as CheckedListBox);
            // The array is sized from CheckedItems.Count, so it matches the loop below exactly. An
            // empty check list gives an empty array.
            string[] list = new string[listBox.CheckedItems.Count];

            int i = 0;
            foreach (object item in listBox.CheckedItems)
            {
                list[i] = item.ToString();
                i++;
            }

            return list;
        }

        /// <summary>
        /// Lấy danh sách chỉ số các item được chọn
        /// </summary>
        /// <returns></returns>
        public int[] GetCheckedIndices()
        {
            CheckedListBox listBox = (Widget as CheckedListBox);
            int[] list = new int[listBox.CheckedIndices.Count];

            int i = 0;
            foreach (int index in listBox.CheckedIndices)
            {
                list[i] = index;
                i++;
            }

            return list;
        }

        /// <summary>
        /// Lấy thời gian hiện tại của control
        /// </summary>
        /// <returns></returns>
        public DateTime GetDate()
        {
            return (Widget as DateTimePicker).Value;
        }

        /// <summary>
        /// Có được check hay không?
        /// </summary>
        /// <returns></returns>
        public bool IsChecked()
        {
            if (FieldType == InputType.CHECK)
            {
                return (Widget as CheckBox).Checked;
            }
            else if (FieldType == InputType.RADIO)
            {
                return (Widget as RadioButton).Checked;
            }

            // Field types other than CHECK and RADIO are always reported as unchecked.
            return false;
        }

        /// <summary>
        /// Xóa sạch text đang có, bỏ check các check box, đặt lại thời gian về hiện tại
        /// </summary>
        /// <returns></returns>
        public void Reset()
        {
            // Text-based fields are cleared. IMAGE, BUTTON, BROWSER and USERDEFINED fields are
            // left unchanged.
            if (FieldType == InputType.TEXT || FieldType == InputType.LABEL || FieldType == InputType.FILE || FieldType == InputType.COMBO || FieldType == InputType.PASSWORD || FieldType == InputType.SELECT || FieldType == InputType.TEXTAREA)
            {
                (Widget as Control).Text = App.StringTable.GetString3();
            }
            else if (FieldType == InputType.CHECK)
            {
                (Widget as CheckBox).Checked = false;
            }
            else if (FieldType == InputType.CHECKLIST)
            {
                CheckedListBox chklstBox = (Widget as CheckedListBox);
                for (int i = 0; i < chklstBox.Items.Count; i++)
                {
                    chklstBox.SetItemChecked(i, false);
                }
            }
            else if (FieldType == InputType.DATE || FieldType == InputType.TIME)
            {
                (Widget as DateTimePicker).Value = DateTime.Now;
            }
            else if (FieldType == InputType.RADIO)
            {
                (Widget as RadioButton).Checked = false;
            }
        }

        /// <summary>
        /// Hiển thị một tệp ảnh vào khung ảnh
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public Image LoadPreview(string directory = "")
        {
            PictureBox pct = Widget as PictureBox;
            // When the path is missing or has an extension that is not accepted, the image already
            // in the picture box is returned unchanged.
            if (System.IO.File.Exists(directory))
            {
                // The extension is lower-cased so the comparison ignores case.
                string ext = System.IO.Path.GetExtension(directory).ToLower();
                if (ext == App.StringTable.GetString101() || ext == App.StringTable.GetString102() || ext == App.StringTable.GetString104())
                {
                    pct.Image = App.Controls.ImageExtensions.LoadImageFromFile(directory);
                }
            }

            return pct.Image;
        }
    }
}
