/*
 * Builds one row that holds a lettered check box and a content viewer in a left-to-right flow
 * panel. Clicks on the box are forwarded to the callback given at construction. The other members
 * set the viewer's content and the box's checked, cross and tick states, or size the viewer to
 * fill a given width.
 */
namespace Chat
{
    class GameTile
    {
        private const int ButtonWidth = 72;
        private const int ButtonHeight = 28;
        private System.Windows.Forms.FlowLayoutPanel panel;
        private LetteredCheckBox button;
        private Dialogs.ContentViewer viewer;
        private int index;
        private System.Action<LetteredCheckBox> clicked;


        /// <summary>
        /// The viewer gets the width left after the 72-pixel button and both controls' horizontal
        /// margins. BuildControls sets those margins to zero, so a width of 600 gives 600 - 72 =
        /// 528.
        /// </summary>
        public async void ResizeChartAsync(System.Drawing.Size size) { this.viewer.GetControl().Width = size.Width - 72 - this.viewer.GetControl().Margin.Left - this.viewer.GetControl().Margin.Right - this.button.Margin.Left - this.button.Margin.Right; this.viewer.UpdateLayout(); }
        /// <summary>
        /// Zero padding and margins keep the box and viewer flush, which the width arithmetic in
        /// ResizeChartAsync relies on. The minimum size keeps the viewer at least 20 by 60.
        /// </summary>
        private void BuildControls() { this.panel = new System.Windows.Forms.FlowLayoutPanel { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink, Padding = new System.Windows.Forms.Padding(0), Margin = new System.Windows.Forms.Padding(0) }; this.button = new LetteredCheckBox { Width = 72, Height = 28 }; this.button.SetHoverBackColor(App.Navigation.Theme.BackgroundFaded); this.button.SetNormalBackColor(System.Drawing.Color.White); this.button.SetCheckedForeColor(App.Navigation.Theme.LinkColor); this.button.SetUncheckedForeColor(App.Navigation.Theme.DisabledColor); this.button.SetIndex(this.index); this.button.Margin = new System.Windows.Forms.Padding(0); this.button.Font = Admissions.FontSet.MediumBoldFont; this.button.Cursor = System.Windows.Forms.Cursors.Hand; this.button.Click += new System.EventHandler(this.OnTileClick); this.panel.Controls.Add(this.button); this.viewer = App.Navigation.ControlFactory.CreateWebViewOrBrowser(100, 30, true, true); this.viewer.GetControl().Margin = new System.Windows.Forms.Padding(0); this.viewer.GetControl().MinimumSize = new System.Drawing.Size(20, 60); this.panel.Controls.Add(this.viewer.GetControl()); }
        public System.Windows.Forms.FlowLayoutPanel TilePanel { get { return this.panel; } }
        /// <summary>
        /// Each state setter invalidates the box so it repaints with the new flags. A click passes
        /// the box itself to the callback.
        /// </summary>
        public void SetChartTitle(string title) { this.viewer.SetContent(title, true); } public void SetTileState(bool isChecked) { this.button.SetIsChecked(isChecked); this.button.Invalidate(); } public void SetTileFlags(bool showCross, bool showTick) { this.button.SetShowCross(showCross); this.button.SetShowTick(showTick); this.button.Invalidate(); } public LetteredCheckBox TileButton { get { return this.button; } } public bool IsTileSelected() { return this.button.GetIsChecked(); } private void OnTileClick(object sender, System.EventArgs e) { this.clicked?.Invoke(this.button); }
        /// <summary>
        /// index must be set before BuildControls, which hands it to the box.
        /// </summary>
        public GameTile(int index, System.Action<LetteredCheckBox> clicked) { this.index = index; this.clicked = clicked; this.BuildControls(); }
    }
}
