using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using System.Linq;
using App.Controls;

namespace Dialogs
{
    /// <summary>
    /// Những thuộc tính có thể thay đổi trên bản đồ. Eg: Thu nhập bình quân, số hộ giàu, số hộ nghèo
    /// </summary>
    class ImageMap
    {
        public enum AttrType
        {
            TEXT, FILE
        }

        public static Color DefaultColor = Color.Gray; // Màu mặc định của mỗi vùng
        public static Color HighlightColor = Color.Orange; // Màu khi di chuột lên một vùng
        public static Color ErrorColor = Color.DarkRed;
        public static Color SelectedColor = ColorTranslator.FromHtml(App.StringTable.GetString828()); // Màu khi đánh dấu một màu bản đồ nào đó 

        public int Width; // Độ rộng bản đồ
        public int Height; // Độ cao bản đồ
        public Image BaseImage; // Ảnh bản đồ gốc
        public Image ColoredImage; // Ảnh hiển thị bản đồ
        public List<string> HexCodes = new List<string>(); // Danh sách các mã màu
        public Dictionary<string, string> AttrTypes = new Dictionary<string, string>(); // Loại dữ liệu thuộc tính
        public Dictionary<string, string[]> Groups = new Dictionary<string, string[]>(); // Danh sách mã màu theo từng nhóm
        public string Title = App.StringTable.GetString3(); // Tên bản đồ hiển thị
        public string Description = App.StringTable.GetString3(); // Mô tả bản đồ
        public string Category = App.StringTable.GetString3(); // Loại bản đồ
        public string Name = App.StringTable.GetString3(); // Mã bản đồ
        public string ImagePath = App.StringTable.GetString3(); // Đường dẫn bản đồ
        public string FileName = App.StringTable.GetString3(); // Tên tệp ảnh bản đồ
        public List<MapArea> Areas = new List<MapArea>(); // Các loại màu của bản đồ này

        bool disposed = false; // Trạng thái giải phóng tài nguyên
        Color lastColor = Color.Transparent;
        Point lastPoint = new Point();

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsDisposed() { return disposed; }

        public Image CloneBase()
        {
            return BaseImage.Clone() as Image;
        }
        public Image CloneColored()
        {
            return ColoredImage.Clone() as Image;
        }

        /// <summary>
        /// Khởi tạo bản đồ
        /// </summary>
        /// <param name="id"></param>
        /// <param name="preferences"></param>
        public ImageMap(string id, Dictionary<string, string> preferences)
        {
            Name = id;
            FileName = preferences[App.StringTable.GetString870()];
            // The image path is built from the map id and the file name. LoadBaseImage must run
            // after ImagePath is set and before anything reads Width or Height.
            ImagePath = StringHelpers.CombinePaths(new string[] { id, FileName });
            Title = preferences[App.StringTable.GetString871()];
            Description = preferences[App.StringTable.GetString872()];
            Category = preferences[App.StringTable.GetString873()];

            LoadBaseImage();


            HexCodes = JsonConvert.DeserializeObject<List<string>>(preferences[App.StringTable.GetString874()]);
            List<string> columns = JsonConvert.DeserializeObject<List<string>>(preferences[App.StringTable.GetString494()]);
            AttrTypes = JsonConvert.DeserializeObject<Dictionary<string, string>>(preferences[App.StringTable.GetString875()]);
            Groups = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(preferences[App.StringTable.GetString876()]);

            // Order is 1-based and follows the order of the stored columns.
            int index = 0;
            foreach (string item in columns)
            {
                index++;
                Dictionary<string, string> json = JsonConvert.DeserializeObject<Dictionary<string, string>>(item);
                MapArea color = new MapArea(json, this);
                color.SetOrder(index);
                Areas.Add(color);
            }

            List<Color> stickedC;
            List<Color> layers;
            // The initial coloured image maps every area to DefaultColor, because nothing is
            // ignored here.
            List<Color>[] arguments = BuildColorLayers(new MapArea[0]);
            stickedC = arguments[0];
            layers = arguments[1];

            ColoredImage = ImageExtensions.RemapImageColors(BaseImage, stickedC.ToArray(), layers.ToArray());
        }

        /// <summary>
        /// Nạp ảnh bản đồ từ đường dẫn
        /// </summary>
        private void LoadBaseImage()
        {
            BaseImage = ImageExtensions.LoadImageFromFile(ImagePath);
            Width = BaseImage.Width;
            Height = BaseImage.Height;
        }

        /// <summary>
        /// Trả về tất cả màu trên bản đồ theo tên giá trị
        /// </summary>
        /// <returns></returns>
        public List<string> GetAreaNames()
        {
            List<string> names = new List<string>();
            foreach (MapArea item in Areas)
            {
                names.Add(item.Name);
            }

            return names;
        }

        /// <summary>
        /// Giải phóng tài nguyên
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent. After it runs, both images are disposed, so CloneBase,
            // CloneColored and Refresh must not be called.
            if (disposed)
            {
                return;
            }

            foreach (MapArea item in Areas)
            {
                item.ClearAttributes();
            }

            BaseImage.Dispose();
            ColoredImage.Dispose();

            disposed = true;

            Groups.Clear();
            Areas.Clear();
            AttrTypes.Clear();
        }

        /// <summary>
        /// Truy vấn màu theo hệ tọa độ bản đồ
        /// </summary>
        /// <param name="loc"></param>
        /// <returns></returns>
        public MapArea AreaAt(Point loc)
        {
            int x = loc.X;
            int y = loc.Y;

            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                return null;
            }

            // AreaAt(Point) takes bitmap coordinates, not picture-box coordinates. Anything
            // outside the bitmap returns null.
            return AreaByHex(ColorTranslator.ToHtml((BaseImage as Bitmap).GetPixel(x, y)));
        }

        /// <summary>
        /// Truy vấn tên màu trên bản đồ
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public MapArea AreaAt(Color color)
        {
            return AreaByHex(ColorTranslator.ToHtml(color));
        }

        /// <summary>
        /// Truy vấn màu
        /// </summary>
        /// <param name="sourceColor"></param>
        /// <returns></returns>
        public MapArea AreaByHex(string sourceColor)
        {
            if (HexCodes.Contains(sourceColor))
            {
                // HexCodes and Areas are parallel lists: the index of a hex code is the index of
                // its area. The lookup is an exact, case-sensitive string match against
                // ColorTranslator.ToHtml output.
                return Areas[HexCodes.IndexOf(sourceColor)];
            }

            return null;
        }

        /// <summary>
        /// Tạo danh sách màu gốc và màu thay thế, bỏ qua các màu trong danh sách
        /// </summary>
        /// <param name="ignore"></param>
        /// <returns></returns>
        private List<Color>[] BuildColorLayers(MapArea[] ignore)
        {
            List<Color> stickedC = new List<Color>();
            List<Color> layer = new List<Color>();

            // The loop runs over HexCodes.Count and indexes into Areas, so Areas must have at
            // least as many entries as HexCodes.
            for (int i = 0; i < HexCodes.Count; i++)
            {
                MapArea item = Areas[i];
                // Contains relies on MapArea.Equals, so areas count as the same when their hex
                // codes match, ignoring case.
                if (!ignore.Contains(item))
                {
                    stickedC.Add(item.Color);
                    layer.Add(DefaultColor);
                }
            }

            return new List<Color>[] { stickedC, layer };
        }

        /// <summary>
        /// Vẽ bản đồ dựa vào mảng giá trị màu
        /// </summary>
        /// <param name="vals"></param>
        /// <returns></returns>
        public Image RenderAreas(List<MapArea> vals)
        {
            List<Color>[] args = BuildColorLayers(vals.ToArray());
            var stickedC = args[0];
            var layers = args[1];

            foreach (MapArea item in vals)
            {
                stickedC.Add(item.Color);
                layers.Add(SelectedColor);
            }

            return ImageExtensions.RemapImageColors(BaseImage, stickedC.ToArray(), layers.ToArray());
        }

        /// <summary>
        /// Vẽ lại bản đồ: các màu đang chọn được đánh dấu, màu đang di chuột được tô nổi bật, còn lại chuyển sang màu xám
        /// </summary>
        /// <param name="drawn"></param>
        /// <param name="colors"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public void Refresh(PictureBox drawn, Prompt colors, MapArea color = null)
        {
            List<MapArea> values = colors.GetSelectedItems();
            if (color != null)
            {
                values.Add(color);
            }

            // With nothing selected and nothing hovered, a fresh copy of the precomputed all-grey
            // image is shown instead of remapping. The copy matters because the old image is
            // disposed and ColoredImage has to stay usable.
            if (values.Count == 0)
            {
                drawn.Image.Dispose();
                drawn.Image = CloneColored();

                return;
            }

            // Areas that are selected or hovered are left out of the grey layer, so each one is
            // mapped only once, to its highlight or selected colour.
            List<Color>[] temp = BuildColorLayers(values.ToArray());
            var stickedC = temp[0];
            var layers = temp[1];

            if (color != null)
            {
                stickedC.Add(color.Color);
                layers.Add(HighlightColor);
            }

            // Đánh dấu các màu đang chọn
            foreach (MapArea item in colors.GetSelectedItems())
            {
                stickedC.Add(item.Color);
                layers.Add(SelectedColor);
            }

            Image img = ImageExtensions.RemapImageColors(BaseImage, stickedC.ToArray(), layers.ToArray());
            // The previous picture-box image is disposed before it is replaced. The picture box
            // must therefore always hold an image that it owns.
            drawn.Image.Dispose();
            drawn.Image = img;
        }

        /// <summary>
        /// Di chuột trên bản đồ: tô nổi bật màu dưới con trỏ, trả về màu nếu thành công, trả về null nếu thất bại
        /// </summary>
        /// <param name="p"></param>
        /// <param name="picture"></param>
        /// <param name="colors"></param>
        /// <returns></returns>
        public MapArea HighlightAt(Point p, PictureBox picture, Prompt colors)
        {
            int x = p.X;
            int y = p.Y;
            double W = picture.Width;
            double H = picture.Height;

            // Bỏ qua nếu tọa độ nằm ngoài khung ảnh
            if (x < 1 || x > W || y < 1 || y > H)
            {
                return null;
            }

            // Maps a 1-based picture-box coordinate onto the bitmap by linear scaling, so the
            // first and last on-screen pixels hit the first and last bitmap pixels. Example: box
            // width 400, map width 800, x = 200 gives (199 / 399) * 799, about 398.5, which rounds
            // to 398.
            int X = System.Convert.ToInt32((x - 1) / (W - 1) * (Width - 1));
            int Y = System.Convert.ToInt32((y - 1) / (H - 1) * (Height - 1));
            Color color = (BaseImage as Bitmap).GetPixel(X, Y);
            // Returning early when the pixel colour is unchanged skips a full remap while the
            // mouse stays inside one region. It also means the same area is not returned again
            // until the colour changes or ClearHighlight resets lastColor.
            if (color.Equals(lastColor))
            {
                return null;
            }
            lastColor = color;
            lastPoint = p;

            // Màu trắng hoặc trong suốt thì bỏ tô nổi bật
            if ((color.R == 255 && color.G == 255 && color.B == 255) || color.A == 0)
            {
                Refresh(picture, colors, null);
                return null;
            }
            MapArea fColor = AreaAt(color);
            if (fColor == null)
            {
                return null;
            }

            // Màu đang được chọn thì không tô nổi bật
            if (colors.IsSelected(fColor))
            {
                Refresh(picture, colors, null);
                return fColor;
            }

            Refresh(picture, colors, fColor);
            return fColor;
        }

        /// <summary>
        /// Bỏ tô nổi bật trên bản đồ
        /// </summary>
        /// <param name="drawn"></param>
        /// <param name="colors"></param>
        /// <returns></returns>
        public void ClearHighlight(PictureBox drawn, Prompt colors)
        {
            Refresh(drawn, colors, null);
            lastColor = Color.Transparent;
        }

        /// <summary>
        /// Lấy màu trên bản đồ theo tên màu trên bản đồ
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public MapArea FindArea(string val)
        {
            foreach (MapArea item in Areas)
            {
                // Names are compared ignoring case; only the search value is trimmed.
                if (item.Name.ToUpper().Equals(val.ToUpper().Trim()))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Bấm vào bản đồ trả về màu bản đồ
        /// </summary>
        /// <param name="p"></param>
        /// <param name="picture"></param>
        /// <returns></returns>
        public MapArea AreaAtPoint(Point p, PictureBox picture)
        {
            int x = p.X;
            int y = p.Y;
            double W = picture.Width;
            double H = picture.Height;

            // Bỏ qua nếu tọa độ nằm ngoài khung ảnh
            if (x < 1 || x > W || y < 1 || y > H)
            {
                return null;
            }

            // Same 1-based scaling as in HighlightAt.
            int X = System.Convert.ToInt32((x - 1) / (W - 1) * (Width - 1));
            int Y = System.Convert.ToInt32((y - 1) / (H - 1) * (Height - 1));

            return AreaAt(new Point(X, Y));
        }

        /// <summary>
        /// Đang được chọn thì bỏ chọn, đang ở trạng thái bỏ chọn thì chọn
        /// </summary>
        /// <param name="val"></param>
        /// <param name="drawn"></param>
        /// <param name="colors"></param>
        /// <returns></returns>
        public void ToggleArea(MapArea val, PictureBox drawn, Prompt colors)
        {
            if (val == null)
            {
                return;
            }

            if (colors.IsSelected(val))
            {
                colors.DeselectItem(val);
            }
            else
            {
                // This branch runs for an area that is not selected yet.
                colors.GetTargetNames(val);
            }

            Refresh(drawn, colors, null);
        }

        /// <summary>
        /// Bấm chuột để đổi trạng thái chọn của màu trên bản đồ
        /// </summary>
        /// <param name="p"></param>
        /// <param name="picture"></param>
        /// <param name="colors"></param>
        public void ToggleAt(Point p, PictureBox picture, Prompt colors)
        {
            int x = p.X;
            int y = p.Y;
            double W = picture.Width;
            double H = picture.Height;

            // Bỏ qua nếu tọa độ nằm ngoài khung ảnh
            if (x < 1 || x > W || y < 1 || y > H)
            {
                return;
            }

            // Same 1-based scaling as in HighlightAt.
            int X = System.Convert.ToInt32((x - 1) / (W - 1) * (Width - 1));
            int Y = System.Convert.ToInt32((y - 1) / (H - 1) * (Height - 1));

            MapArea color = AreaAt(new Point(X, Y));
            if (color == null)
            {
                return;
            }

            if (colors.IsSelected(color))
            {
                colors.DeselectItem(color);
            }
            else
            {
                colors.GetTargetNames(color);
            }

            Refresh(picture, colors, null);
        }

        /// <summary>
        /// Lấy danh sách màu thuộc một nhóm
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public List<MapArea> AreasInGroup(string attr)
        {
            List<MapArea> collors = new List<MapArea>();
            if (!Groups.ContainsKey(attr))
            {
                return collors;
            }

            string[] values = Groups[attr];
            foreach (string value in values)
            {
                // A hex code in a group with no matching area adds a null entry to the list.
                collors.Add(AreaByHex(value));
            }

            return collors;
        }

        /// <summary>
        /// Lấy danh sách nhóm đang chứa màu này
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public List<string> GroupsOf(MapArea color)
        {
            List<string> attrs = new List<string>();
            foreach (string attr in Groups.Keys)
            {
                // Group membership is tested by exact, case-sensitive hex match, unlike Equals.
                if (Groups[attr].Contains(color.Hex))
                {
                    attrs.Add(attr);
                }
            }

            return attrs;
        }

        /// <summary>
        /// Dict: nhóm -> danh sách màu
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<MapArea>> AreasByGroup()
        {
            Dictionary<string, List<MapArea>> attrs = new Dictionary<string, List<MapArea>>();
            foreach (var kv in Groups)
            {
                string[] values = kv.Value;
                List<MapArea> ls = new List<MapArea>();
                for (int i = 0; i < values.Length; i++)
                {
                    // As in AreasInGroup, an unmatched hex code yields a null entry.
                    ls.Add(AreaByHex(values[i]));
                }
                attrs[kv.Key] = ls;
            }

            return attrs;
        }
    }
}
