using System.Drawing;
using AiChat;

namespace App.Pages
{
    /// <summary>
    /// A flashcard of the carousel: its text, centred and word-wrapped in the card's content area.
    /// </summary>
    internal class TextItem : Wobbler
    {
        private string text = StringTable.GetString3();

        public void ftp(string value)
        {
            text = value;
        }

        public override void Draw(int index, Graphics graphics, DrawContext context)
        {
            using (Brush brush = new SolidBrush(context.OutlineColor))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(text, context.LabelFont, brush, context.Area, format);
            }
        }
    }
}
