using System.Drawing;

namespace App.Controls
{
    /// <summary>
    /// Source of the default image. The artwork is not in this source, so the image is a blank
    /// placeholder.
    /// </summary>
    public class PlaceholderImages
    {
        public Image GetImage()
        {
            return new Bitmap(1, 1);
        }
    }
}
