/*
 * Supplies the images the UI uses. Some are tinted and cached on first request, and the rest come
 * straight from the resource set. File-type icons are tinted with the theme's disabled colour and
 * resized to 28x28 together in a single build pass. That pass also fills the test and cards
 * images, so those getters trigger it when it has not run yet. FileIconFor maps a file extension
 * to one of those icons by scanning the extension lists, with a generic file image as fallback.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZenteVia.Properties;
using App.Controls;
using App.Navigation;
using App;

namespace Admissions
{
    class ImageCatalog
    {
        /// <summary>
        /// Maps each tinted file-type icon to the extensions it represents; null until
        /// BuildFileIcons first runs.
        /// </summary>
        static Dictionary<Image, string[]> fileIcons;
        static Image subjectImage;
        public static Image BrandImage
        { get { return AppState.LogoImage; } }
        public static Icon BrandIcon
        { get { return AppState.AppIcon; } }

        public static Image SubjectImage()
        {
            if (subjectImage == null)
            {
                // The subject colour comes from an HTML-style colour string in the string table,
                // parsed by ColorTranslator.FromHtml.
                subjectImage = ImageExtensions.ApplyColorOverlay(Resources.subject, ColorTranslator.FromHtml(StringTable.SubjectColorHex()));
            }
            return subjectImage;
        }
        static Image testImage;
        static Image completeImage;
        public static Image CompleteImage()
        {
            if (completeImage == null)
            {
                completeImage = ImageExtensions.ApplyColorOverlay(Resources.complete, Theme.BackgroundColor);
            }
            return completeImage;
        }
        static Image cardsImage;
        /// <summary>
        /// Rebuilds every file-type icon plus the test and cards images at once. fileIcons being
        /// non-null is the only flag that these have been built.
        /// </summary>
        private static void BuildFileIcons()
        {
            // Each icon object is a dictionary key, so lookups go by scanning the extension
            // arrays, not by key.
            fileIcons = new Dictionary<Image, string[]>();
            Size size = new Size(28, 28);
            Color color = Theme.DisabledColor;
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.image_file, color), size, true)] = new string[] { StringTable.GetString101(), StringTable.GetString102(), StringTable.ImageExtension(), StringTable.GetString103() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.video_file, color), size, true)] = new string[] { StringTable.VideoExtension() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.audio_file, color), size, true)] = new string[] { StringTable.AudioExtension(), StringTable.AudioExtension2() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.csv_file, color), size, true)] = new string[] { StringTable.CsvExtension() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.xls_file, color), size, true)] = new string[] { StringTable.ExcelExtension(), StringTable.ExcelExtension2() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.html_file, color), size, true)] = new string[] { StringTable.HtmlExtension() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.text_file, color), size, true)] = new string[] { StringTable.TextExtension() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.pdf_file, color), size, true)] = new string[] { StringTable.PdfExtension() };
            fileIcons[ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.zip_file, color), size, true)] = new string[] { StringTable.ZipExtension() };
            // The test and cards images are not file types but share the same tint and 28x28 size,
            // so they are built in this pass.
            testImage = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.test, color), size, true);
            cardsImage = ImageExtensions.ResizeImage(ImageExtensions.ApplyColorOverlay(Resources.cards, color), size, true);
        }
        /// <summary>
        /// Matching is exact and case-sensitive against the listed extension strings, and the first
        /// icon whose list contains the extension wins.
        /// </summary>
        public static Image FileIconFor(string extension)
        {
            if (fileIcons == null)
            {
                BuildFileIcons();
            }
            foreach (Image icon in fileIcons.Keys)
            {
                if (fileIcons[icon].Contains(extension))
                {
                    return icon;
                }
            }
            // Unknown extensions get the generic file resource as is, without the tint or the
            // 28x28 resize.
            return Resources.file_file;
        }
        public static Image TestImage()
        {
            // Checks fileIcons rather than testImage, because the build pass is what sets
            // testImage.
            if (fileIcons == null)
            {
                BuildFileIcons();
            }
            return testImage;
        }
        public static Image CardsImage()
        {
            if (fileIcons == null)
            {
                BuildFileIcons();
            }
            return cardsImage;
        }
        /// <summary>
        /// The getters below return resource images directly, with no tinting, resizing or caching
        /// here.
        /// </summary>
        public static Image PreviousArrowImage()
        {
            return Resources.previous_arrow;
        }
        public static Image ArrowRightImage()
        {
            return Resources.arrow_right1;
        }
        public static Image SubmitImage()
        {
            return Resources.submit;
        }
        public static Image HideImage()
        {
            return Resources.hide;
        }
        public static Image ShowImage()
        {
            return Resources.show;
        }
        public static Image ReportImage()
        {
            return Resources.report;
        }
        public static Image EraserImage
        { get { return Resources.eraser; } }
        public static Image ClearImage
        { get { return Resources.clear; } }
        public static Image DrawImage
        { get { return Resources.draw; } }
        public static Image InsertImage
        { get { return Resources.insert; } }
        public static Image SliderImage
        { get { return Resources.slider; } }
        public static Image BlankNoteImage
        { get { return Resources.blank_note; } }
        public static Image CopyImage
        { get { return Resources.copy; } }
        public static Image GraphImage
        { get { return Resources.graph; } }
        public static Image PlusImage
        { get { return Resources.plus; } }
        public static Image UndoImage
        { get { return Resources.undo; } }
        public static Image RemoveImage
        { get { return Resources.remove; } }
        public static Image SettingsImage
        { get { return Resources.settings; } }
        public static Image DownloadImage
        { get { return Resources.download; } }
    }
}
