using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Threading.Tasks;
using AiChat;
using App;
using App.Navigation;
using Xunit;

namespace Tests.AiChat
{
    // The maths notepad from what the data folder ships: the recognizer's configuration, its
    // stand-in encoder and decoder, and the text layout.
    public class NotepadTests
    {
        public NotepadTests()
        {
            // The recognizer's folder in the data folder, as the start's loader sets it
            // (AppState.LoadCurrencyAndCountryData, which needs the whole start configuration).
            AppState.ReportFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetString2781", "ZenteVia.lnk");
        }

        [Fact]
        public void The_notepad_window_is_built_and_an_unlicensed_user_gets_its_welcome_text()
        {
            var built = new TaskCompletionSource<BrowserWindow>();
            AppServices.StartAsync(window => built.SetResult(window));

            Assert.True(built.Task.Wait(30000));
            BrowserWindow notepad = built.Task.Result;
            Assert.NotNull(notepad);
            Assert.False(notepad.IsWebReady);
            Assert.Equal(StringTable.ChatWelcomeText(), notepad.PendingHtml);
        }

        [Fact]
        public void A_drawn_bitmap_is_recognised_through_the_models()
        {
            // The stand-in models read the ink's share of the image in tenths: a bar over 45 of
            // 128 columns is "3".
            Bitmap image = new Bitmap(128, 32);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 0, 0, 45, 32);
            }

            Assert.Equal("3", AppServices.GetUserProfile().Recognize(image));
        }
    
        [Fact]
        public void A_stroke_drawn_on_the_pad_shows_in_its_bitmap()
        {
            SketchPanel pad = new SketchPanel { Size = new Size(200, 100) };
            void Mouse(string handler, int x) => typeof(SketchPanel).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(pad, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 50, 0) });
            Mouse("OnMouseDown", 20);
            for (int x = 30; x <= 180; x += 10)
            {
                Mouse("OnMouseMove", x);
            }

            Bitmap shown = (Bitmap)typeof(SketchPanel).GetField("renderedBitmap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pad);
            Assert.NotEqual(shown.GetPixel(100, 80).ToArgb(), shown.GetPixel(100, 50).ToArgb());
        }
    }
}
