using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dialogs
{
    /// <summary>
    /// Một phần tử hiển thị trên hàng ngang
    /// </summary>
    class PreviewCard
    {
        static int DefaultHeight = 50; /* Chiều cao phần tử, có thể chỉnh lại hoặc thiết lập động đều được*/
        public static int DefaultWidth = 150; /* Chiều rộng phần tử, có thể chỉnh lại hoặc thiết lập động đều được*/
        public static Font TitleFont = new Font(App.StringTable.GetString25(), 14, FontStyle.Bold); // Font chữ phần tử, có thể chỉnh lại hoặc thiết lập động đều được
        public static Font ValueFont = new Font(App.StringTable.GetString25(), 12, FontStyle.Regular); // Font chữ phần tử, có thể chỉnh lại hoặc thiết lập động đều được
        public Control Card; // Màn hình khung ngoài cùng chứa một phần tử, việc hiển thị hay không hiển thị phụ thuộc vào khung ngoài cùng này
        public Label BadgeLabel; // Label bên trái
        public Label ValueLabel; // Label bên phải
        public EventHandler Clicked; // Sự kiện click lên phần tử

        private int padding = 4; // Độ rộng viền bao quanh của phần tử để tạo sự đẹp mắt
        private int badgeWidth = 50; // Chiều rộng cố định giành cho khung chứa ký tự bên trái

        /// <summary>
        /// Tạo mới một hàng hiển thị ngang
        /// </summary>
        public PreviewCard()
        {
            // The size comes from the static defaults when the card is constructed, so changing
            // them later affects only cards created afterwards.
            Panel divElement = new Panel()
            {
                Width = DefaultWidth,
                Height = DefaultHeight,
                BorderStyle = BorderStyle.FixedSingle,
                Cursor = Cursors.Hand,
            };

            // Inner size is the card size minus padding on both sides. Example with the defaults:
            // 150 - 8 = 142 wide and 50 - 8 = 42 high.
            int innerW = DefaultWidth - 2 * padding; // Chiều rộng bên trong phần tử
            int innerH = DefaultHeight - 2 * padding; // Chiều cao bên trong phần tử

            // The value label fills what the badge and a gap leave: 142 - 50 - 4 = 88. It starts
            // at x = 50 + 8 = 58, after left padding, badge and gap.
            int lcW = innerW - badgeWidth - padding; // Chiều rộng của label bên phải
            int rcW = badgeWidth + 2 * padding; // Vị trí bắt đầu của label bên phải

            BadgeLabel = new Label()
            {
                Width = badgeWidth,
                Height = innerH,
                Left = padding,
                Top = padding,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = TitleFont,
            };

            ValueLabel = new Label()
            {
                Width = lcW,
                Height = innerH,
                Left = rcW,
                Top = padding,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = ValueFont,
            };

            // The panel, the badge label and the value label all raise Clicked.
            divElement.Click += clickOnItem;
            BadgeLabel.Click += clickOnItem;
            ValueLabel.Click += clickOnItem;

            divElement.Controls.Add(BadgeLabel);
            divElement.Controls.Add(ValueLabel);

            Card = divElement;
        }

        /// <summary>
        /// Sự kiện click vào hàng ngang
        /// </summary>
        /// <returns></returns>
        private void clickOnItem(object sender, System.EventArgs e)
        {
            // The sender passed to Clicked is this card, not the control that was clicked.
            if (Clicked != null)
            {
                Clicked(this, e);
            }
        }
    }
}
