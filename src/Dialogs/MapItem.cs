using System.Collections.Generic;
using App.Controls;
using Newtonsoft.Json;

namespace Dialogs
{
    /// <summary>
    /// Màu trên bản đồ
    /// </summary>
    class MapItem
    {
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<string> Tags = new List<string>();

        public string Key; // Mã hex màu
        public string Name = App.StringTable.GetString3(); // Giá trị màu trên bản đồ
        public int Order; // Thứ tự thể hiện trên các bảng quản lý

        public StudyGroup Map; // Nhóm chứa màu này

        /// <summary>
        /// Tạo mới màu bản đồ theo mã màu
        /// </summary>
        /// <param name="color"></param>
        public MapItem(string color, StudyGroup prop)
        {
            Key = color;
            Map = prop;
        }

        /// <summary>
        /// Khởi tạo màu trên bản đồ dựa vào đối tượng JSON
        /// </summary>
        /// <param name="column"></param>
        /// <param name="prop"></param>
        public MapItem(Dictionary<string, string> column, StudyGroup prop)
        {
            Map = prop;

            Name = column[App.StringTable.GetString501()];
            Key = column[App.StringTable.GetString862()];
            Attributes = JsonConvert.DeserializeObject<Dictionary<string, string>>(column[App.StringTable.GetString863()]);

            List<string> tmp_organs = JsonConvert.DeserializeObject<List<string>>(column[App.StringTable.GetString864()]);
            foreach (string item in tmp_organs)
            {
                // Same tag normalisation as in MapArea: entries shorter than 2 characters are
                // dropped and the first character is lower-cased.
                if (item.Trim().Length >= 2)
                {
                    string temp = item.Trim();
                    temp = temp[0].ToString().ToLower() + temp.Substring(1);
                    Tags.Add(temp);
                }
            }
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
            // Looks up the trimmed, lower-cased key and throws when it is absent.
            return Attributes[attr.Trim().ToLower()];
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
            // Throws when attr1 is missing. An existing attr2 is overwritten.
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
            // The duplicate check uses the untrimmed tag, but the trimmed value is stored.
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
            return Map.GetCategoriesOf(this);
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
        /// Đối tượng chuẩn JSON datatype là một chuỗi cặp key-value
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // Uses the same key layout as MapArea.Serialize, so both types read the same JSON
            // shape.
            return JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { App.StringTable.GetString863(), JsonConvert.SerializeObject(Attributes) },
                { App.StringTable.GetString864(), JsonConvert.SerializeObject(Tags) },
                { App.StringTable.GetString862(), Key },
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

            sql += App.StringTable.GetString877() + Name.ToUpper() + App.StringTable.GetString878();

            foreach (string attr in Attributes.Keys)
            {
                // Every attribute key must be present in Map.Metadata. FILE attributes are left
                // out of the text.
                if (!Map.Metadata[attr].Equals(StudyGroup.AttrType.FILE.ToString()))
                {
                    string value = Attributes[attr];
                    sql += StringHelpers.ToTitleCase(attr) + App.StringTable.GetString505() + StringHelpers.ToTitleCase(value) + App.StringTable.GetString879();
                }
            }

            sql += App.StringTable.GetString880();

            sql += App.StringTable.GetString881();

            // Tag lines and group lines share one counter, numbered from 1.
            int i = 0;
            foreach (string parameter in Tags)
            {
                i++;
                sql += i.ToString() + App.StringTable.GetString865() + StringHelpers.ToTitleCase(Name) + App.StringTable.GetString49() + parameter + App.StringTable.GetString879();
            }

            foreach (string organ in GetGroups())
            {
                i++;
                sql += i.ToString() + App.StringTable.GetString865() + StringHelpers.ToTitleCase(Name) + App.StringTable.GetString869() + Map.Footer.ToLower() + App.StringTable.GetString49() + organ + App.StringTable.GetString879();
            }

            return sql;
        }

        /// <summary>
        /// Tìm dữ liệu thuộc tính file trên màu
        /// </summary>
        /// <returns></returns>
        public string GetFileAttribute()
        {
            // Returns only the first FILE attribute in dictionary order.
            foreach (string attr in Attributes.Keys)
            {
                if (Map.Metadata[attr].Equals(StudyGroup.AttrType.FILE.ToString()))
                {
                    return Attributes[attr];
                }
            }

            return App.StringTable.GetString3();
        }

        /// <summary>
        /// Là màu thuộc tính file?
        /// </summary>
        /// <returns></returns>
        public bool HasFileAttribute()
        {
            // Throws when an attribute key is missing from Map.Metadata.
            foreach (string attr in Attributes.Keys)
            {
                if (Map.Metadata[attr].Equals(StudyGroup.AttrType.FILE.ToString()))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
