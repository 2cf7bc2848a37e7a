/*
 * Base for carousel entries: subclasses set the protected kind string, which IsLink and IsFile
 * compare against two table strings, and they supply an image and a source string.
 */
namespace Chat
{
    abstract class CarouselItem
    {
        public bool IsLink()
        {
            return kind.Equals(App.StringTable.GetString1298());
        }
        public bool IsFile()
        {
            return kind.Equals(App.StringTable.GetString2149());
        }
        protected string kind = App.StringTable.GetString3();
        public string GetKind()
        {
            return kind;
        }
        public abstract System.Drawing.Image GetImage(int index, System.Drawing.Size size);
        public abstract string GetSource();
    }
}
