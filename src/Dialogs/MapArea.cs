using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Newtonsoft.Json;
using System.IO;

namespace Dialogs
{
    /// <summary>
    /// Màu trên bản đồ
    /// </summary>
    class MapArea
    {
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<string> Tags = new List<string>();

        public string Hex; // Mã hex màu
        public Color Color;
        public string Name = App.StringTable.GetString3(); // Giá trị màu trên bản đồ
        public int Order; // Thứ tự thể hiện trên các bảng quản lý

        public ImageMap Map; // Bản đồ chứa màu này

        /// <summary>
        /// Tạo mới màu bản đồ theo mã màu
        /// </summary>
        /// <param name="color"></param>
        public MapArea(string color, ImageMap prop)
        {
            Hex = color;
            Color = ColorTranslator.FromHtml(color);
            Map = prop;
        }

        /// <summary>
        /// Khởi tạo màu trên bản đồ dựa vào đối tượng JSON
        /// </summary>
        /// <param name="column"></param>
        /// <param name="prop"></param>
        public MapArea(Dictionary<string, string> column, ImageMap prop)
        {
            Map = prop;

            Name = column[App.StringTable.GetString501()];
            Hex = column[App.StringTable.GetString862()];
            Color = ColorTranslator.FromHtml(Hex);
            Attributes = JsonConvert.DeserializeObject<Dictionary<string, string>>(column[App.StringTable.GetString863()]);

            List<string> organs = JsonConvert.DeserializeObject<List<string>>(column[App.StringTable.GetString864()]);
            foreach (string item in organs)
            {
                // Tags shorter than 2 characters after trimming are dropped. The rest have their
                // first character lower-cased, for example "Heart" becomes "heart".
                if (item.Trim().Length >= 2)
                {
                    string temp = item.Trim();
                    temp = temp[0].ToString().ToLower() + temp.Substring(1);
                    Tags.Add(temp);
                }
            }
        }

        /// <summary>
        /// Xóa các thuộc tính trên bản đồ đang có
        /// </summary>
        public void ClearAttributes()
        {
            Attributes.Clear();
            Tags.Clear();
        }

        /// <summary>
        /// Thiết lập vị trí thể hiện của màu trên bản đồ khác theo chỉ số 1, 2, 3, 4, 5, ...
        /// </summary>
        /// <param name="index"></param>
        public void SetOrder(int index)
        {
            Order = index;
        }

        /// <summary>
        /// Sửa tên giá trị thuộc tính
        /// </summary>
        /// <param name="value"></param>
        public void SetName(string value)
        {
            Name = value;
        }

        /// <summary>
        /// Trả về dữ liệu của một thuộc tính
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public string GetAttribute(string attr)
        {
            // Throws KeyNotFoundException when the normalised key is missing.
            return Attributes[attr.Trim().ToLower()];
        }

        /// <summary>
        /// Sửa dữ liệu một thuộc tính hoặc thêm mới thuộc tính cho màu
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="value"></param>
        public void SetAttribute(string attr, string value)
        {
            // When the value is a path to an existing file, only the file name is stored.
            if (System.IO.File.Exists(value))
            {
                value = System.IO.Path.GetFileName(value);
            }

            // Keys and values are trimmed and lower-cased, so GetAttribute finds a key in any
            // casing. RemoveAttribute and RenameAttribute use the key exactly as given.
            Attributes[attr.Trim().ToLower()] = value.Trim().ToLower();
        }

        /// <summary>
        /// Xóa một thuộc tính khỏi màu
        /// </summary>
        /// <param name="attr"></param>
        public void RemoveAttribute(string attr)
        {
            Attributes.Remove(attr);
        }

        /// <summary>
        /// Thay đổi tên thuộc tính thành attr2
        /// </summary>
        /// <param name="attr1">Tên thuộc tính cũ</param>
        /// <param name="attr2">Tên thuộc tính mới</param>
        public void RenameAttribute(string attr1, string attr2)
        {
            string value = Attributes[attr1];
            Attributes.Remove(attr1);
            Attributes[attr2] = value;
        }

        /// <summary>
        /// Thêm cơ quan mới dựa vào tên cơ quan
        /// </summary>
        /// <param name="organ"></param>
        public void AddTag(string organ)
        {
            // The duplicate check uses the untrimmed tag but the trimmed value is stored, so " a"
            // can be added next to "a".
            if (!Tags.Contains(organ))
            {
                Tags.Add(organ.Trim());
            }
        }

        /// <summary>
        /// Trả về danh sách nhóm đang chứa màu này
        /// </summary>
        /// <returns></returns>
        public List<string> GetGroups()
        {
            return Map.GroupsOf(this);
        }

        /// <summary>
        /// Tên thể hiện màu trên bản đồ: số thứ tự và giá trị màu
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Order.ToString() + App.StringTable.GetString865() + Name;
        }

        /// <summary>
        /// Hai object thuộc kiểu màu
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            MapArea that = obj as MapArea;
            if (that == null)
            {
                return false;
            }

            // Two areas are equal when their hex codes match ignoring case. GetHashCode is not
            // overridden, so hash-based collections do not follow this rule.
            return that.Hex.ToLower().Equals(Hex.ToLower()); // Mã màu giống nhau thì hai object màu giống nhau
        }

        /// <summary>
        /// Đối tượng chuẩn JSON datatype là một chuỗi cặp key-value
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // Attributes and Tags are stored as nested JSON strings. This is the shape the
            // dictionary constructor reads back.
            return JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { App.StringTable.GetString863(), JsonConvert.SerializeObject(Attributes) },
                { App.StringTable.GetString864(), JsonConvert.SerializeObject(Tags) },
                { App.StringTable.GetString862(), Hex },
                { App.StringTable.GetString501(), Name },
            });
        }

        /// <summary>
        /// Chuỗi mô tả màu bản đồ
        /// </summary>
        /// <returns></returns>
        public string ToMarkup()
        {
            string sql = App.StringTable.GetString3();

            sql += Name.ToUpper() + App.StringTable.GetString866();

            foreach (string attr in Attributes.Keys)
            {
                // Every attribute key must exist in Map.AttrTypes or a KeyNotFoundException is
                // thrown. FILE attributes are left out of the text.
                if (Map.AttrTypes[attr] != ImageMap.AttrType.FILE.ToString())
                {
                    string value = Attributes[attr];
                    sql += App.Controls.StringHelpers.ToTitleCase(attr) + App.StringTable.GetString505() + App.Controls.StringHelpers.ToTitleCase(value) + App.StringTable.GetString508();
                }
            }

            sql += App.StringTable.GetString867();

            sql += App.StringTable.GetString868();

            // Tag lines and group lines share one running counter, numbered from 1.
            int i = 0;
            foreach (string parameter in Tags)
            {
                i++;
                sql += i.ToString() + App.StringTable.GetString865() + App.Controls.StringHelpers.ToTitleCase(Name) + App.StringTable.GetString49() + parameter + App.StringTable.GetString508();
            }

            foreach (string organ in GetGroups())
            {
                i++;
                sql += i.ToString() + App.StringTable.GetString865() + App.Controls.StringHelpers.ToTitleCase(Name) + App.StringTable.GetString869() + Map.Category.ToLower() + App.StringTable.GetString49() + organ + App.StringTable.GetString508();
            }


            return sql;
        }

        public string GetFileAttribute()
        {
            foreach (string attr in Attributes.Keys)
            {
                if (Map.AttrTypes[attr] == ImageMap.AttrType.FILE.ToString())
                {
                    return Attributes[attr];
                }
            }

            return App.StringTable.GetString3();
        }

        public bool HasFileAttribute()
        {
            foreach (string attr in Attributes.Keys)
            {
                if (Map.AttrTypes[attr] == ImageMap.AttrType.FILE.ToString())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
