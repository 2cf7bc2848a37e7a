/*
 * Shows an HTML string in a WebBrowser added to a host panel, with navigation, drag-and-drop and
 * shortcuts turned off and script errors suppressed. The host's flow children are then sized to
 * fit.
 */
namespace Chat
{
    internal class HtmlPanel
    {
        public App.Navigation.TopBar page; public System.Windows.Forms.Panel host;
        private System.Windows.Forms.WebBrowser browser; private System.Collections.Generic.List<string> pages = new System.Collections.Generic.List<string>();
        /// <summary>
        /// ContentControl must be a Panel, otherwise the as-cast yields null and adding the browser
        /// fails. Only this constructor sets page, which ShowPage uses.
        /// </summary>
        public HtmlPanel(App.Navigation.TopBar page, string html) { this.page = page; page.Title.Text = App.StringTable.ReportPageTitle(); this.Initialize(page.ContentControl as System.Windows.Forms.Panel, html); }
        public HtmlPanel(System.Windows.Forms.Panel host, string html) { this.Initialize(host, html); }
        private void Initialize(System.Windows.Forms.Panel host, string html) { this.host = host; this.CreateBrowser(html); }
        private void CreateBrowser(string html) { this.browser = new System.Windows.Forms.WebBrowser { Top = 0, Left = 0, ScriptErrorsSuppressed = true, AllowNavigation = false, AllowWebBrowserDrop = false, WebBrowserShortcutsEnabled = false }; this.browser.DocumentText = html; this.host.Controls.Add(this.browser); App.Controls.ControlLayoutHelpers.SizeFlowChildrenHeight(this.host, null); App.Controls.ControlLayoutHelpers.SizeFlowChildrenWidth(this.host, null); }
        public void ShowPage(App.Controls.AnimationBase transition = null) { this.page.Close(transition); }
    }
}
