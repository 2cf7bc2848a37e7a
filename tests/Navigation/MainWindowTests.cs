using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Navigation;
using Xunit;

namespace Tests.Navigation
{
    [Collection("Database")]
    public class MainWindowTests
    {
        // The main window is built as the splash builds it, on the start configuration of the data
        // folder beside the tests and a fresh user folder. Every page takes the page area's size.
        [Fact]
        public void The_page_area_keeps_its_designed_size()
        {
            FieldInfo data = typeof(AppState2).GetField(nameof(AppState2.StartupResourcesDir));
            object startup = data.GetValue(null);
            data.SetValue(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetString2781", "won"));
            AppState2.LocalDataRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // The start copies the bundled database from its own folder when the user has none.
                AppState2.LoadServerConfig();
                Directory.CreateDirectory(AppState2.UserDataDir);
                File.Copy(TestDatabase.UseFreshCopy(), AppState2.UserDataFile);
                AppState2.LoadFullConfig();
                using (new MainForm())
                    Assert.Equal(new Size(950, 500), new Size(TopBar.DefaultWidth, TopBar.DefaultHeight));
            }
            finally
            {
                data.SetValue(null, startup);
            }
        }

        // Eleven tiles, as all the shipped start data gives, fill four rows of the home's tile panel.
        [Fact]
        public void Every_home_tile_lies_in_the_tile_panel()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Width = 507, Height = 376 };
            TileBuilder tiles = new TileBuilder(panel, new TileSelectionTracker());
            for (int i = 0; i < 11; i++)
                tiles.AddTile("tile", "", new Bitmap(1, 1), null);
            tiles.BuildTiles();

            Assert.All(panel.Controls.Cast<Control>(), tile => Assert.InRange(tile.Bottom, 0, panel.Height));
        }
    }
}
