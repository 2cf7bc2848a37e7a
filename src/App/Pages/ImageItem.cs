/*
 * Builds one carousel entry from a string dictionary: the constructor reads a required image path
 * and an optional link, and a non-empty link sets the inherited kind by the whole-match test.
 * GetImage loads the file and resizes it only when asked, and GetSource returns the link.
 */
using System.Collections.Generic;

namespace App.Pages
{
    class ImageItem : Chat.CarouselItem
    {
        private string imagePath = App.StringTable.GetString3();
        private string link = App.StringTable.GetString3();
        public ImageItem(Dictionary<string, string> x)
        {
            // The indexer throws KeyNotFoundException when the image key is missing, while the
            // link key may be absent and then falls back to the field's default string.
            this.imagePath = x[App.StringTable.GetString293()];
            this.link = x.ContainsKey(App.StringTable.GetString294()) ? x[App.StringTable.GetString294()] : App.StringTable.GetString3();
            if (!string.IsNullOrEmpty(this.link))
            {
                this.kind = App.Controls.StringHelpers.IsWholeMatch(this.link) ? App.StringTable.GetString1298() : App.StringTable.GetString2149();
            }
        }
        public override System.Drawing.Image GetImage(int x, System.Drawing.Size y)
        {
            System.Drawing.Image image = App.Controls.ImageExtensions.LoadImageFromFile(this.imagePath);
            // A default 0×0 size skips resizing and keeps the file's own dimensions, while any
            // positive width or height triggers a resize.
            if (y.Width > 0 || y.Height > 0)
            {
                image = App.Controls.ImageExtensions.ResizeImage(image, y, false);
            }
            return image;
        }
        public override string GetSource()
        {
            return this.link;
        }
    }
}
