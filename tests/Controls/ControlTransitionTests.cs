using System.Windows.Forms;
using App.Controls;
using App.Editors;
using Xunit;

namespace Tests.Controls
{
    public class ControlTransitionTests
    {
        // A page is built before it has a window, as the course finder's sections are; once it is
        // switched in, what it cannot show can be scrolled to.
        [Fact]
        public void A_page_switched_in_scrolls_to_what_it_cannot_show()
        {
            using (Form window = new Form())
            {
                Panel host = new Panel { Width = 300, Height = 200 };
                Panel page = new Panel { Width = 300, Height = 200, AutoScroll = true };
                page.Controls.Add(new Panel { Height = 1000 });
                window.Controls.Add(host);
                window.Show();

                new ControlTransition(host, page, new ScaleTransition(1));

                Assert.True(page.VerticalScroll.Visible);
            }
        }
    }
}
