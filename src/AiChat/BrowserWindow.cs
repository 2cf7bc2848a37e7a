/*
 * Builds and drives a maximized window that puts a scrollable strip of handwriting panels on the
 * left and a web view with plots on the right. Each panel is paired with an AnimatedText at the
 * same index in items, so indices reported by the strip are used directly on that list. A changed
 * panel is rendered and recognized off the UI thread, and the normalized text is stored in its
 * item. The non-blank item labels are then pushed into the page as URL-encoded JSON through
 * script. Variable values are resolved across items by repeated passes into one shared dictionary,
 * which the equation panel and slider forms hold as well.
 */
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Admissions;
using Dialogs;
using Lib;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AiChat {
   internal partial class BrowserWindow {
      /// <summary>
      /// These are static, so every window shares them. The constructor and ApplyTheme assign one
      /// of them to textLayout.FontFamily and to each sketch's root style attribute.
      /// </summary>
      public static string LightPageUrl = StringTable.LightPageSource();
      public static string DarkPageUrl = StringTable.DarkPageSource();
      private Form form;
      private ItemLayoutPanel toolbar;
      private ThumbnailStrip thumbnailStrip;
      private Recognizer recognizer;
      /// <summary>
      /// Blocks overlapping recognition runs. While this is true, a new request is stored in
      /// pendingRecognition instead of starting, and each new request overwrites the one before it,
      /// so only the latest waits.
      /// </summary>
      private bool isRecognizing;
      private Action pendingRecognition;
      private Panel sketchArea;
      private Panel plotArea;
      private WebView2 webView;
      private TextLayout textLayout;
      /// <summary>
      /// Kept index-aligned with the strip's panels: every place that adds a panel also adds one
      /// item, and removal drops the item at the index the strip reports.
      /// </summary>
      private List<AnimatedText> items = new List<AnimatedText>();
      private int margin = 20;
      private EquationPanel equationPanel;
      private string initialHtml = StringTable.GetString3();
      /// <summary>
      /// Maps virtual host names to local folders. OnWebViewReady registers them before it
      /// navigates.
      /// </summary>
      private Dictionary<string, string> folderMappings = new Dictionary<string, string>();
      private bool isErasing = false;
      /// <summary>
      /// The same instance is passed to the equation panel and to every slider form. Recalculate
      /// and OnSliderValueChanged clear and refill it in place, so those holders see the new values
      /// without being handed a new dictionary.
      /// </summary>
      private Dictionary<string, double> variables = new Dictionary<string, double>();
      private ThemeDialog themeDialog;
      public bool IsWebReady { get; set; }
      public string PendingHtml { get; set; } = StringTable.GetString3();
      public Form MainForm => form;
      public event Action Closed;
      public BrowserWindow(Recognizer recognizer, TextLayout layout, string html,
         Dictionary<string, string> mappings)
{
          this.recognizer = recognizer;
          textLayout = layout;
          initialHtml = html;
          folderMappings = mappings;

          // Matches the style ApplyTheme picks when the toggle is on, which is the state the
          // toggle starts in.
          layout.FontFamily = DarkPageUrl;

          BuildForm();
      }
      private void BuildForm() {
         // The size is computed even though the window opens maximized. With a 1920x1040 working
         // area the size is 1280x693 and the minimum size is 1536x624.
         form = new Form {
            StartPosition = FormStartPosition.CenterScreen,
            Width = UiMetrics.ScreenWorkingWidth() * 2 / 3,
            Height = UiMetrics.ScreenWorkingHeight() * 2 / 3,
            WindowState = FormWindowState.Maximized,
            Text = StringTable.GetString3(),
            Icon = ImageCatalog.BrandIcon,
            MinimumSize = new Size(UiMetrics.ScreenWorkingWidth() * 4 / 5, 3 * UiMetrics.ScreenWorkingHeight() / 5)
         };
         form.FormClosed += OnFormClosed;

         // Must run before the panels below are created, because their Top is read from the
         // toolbar's bottom edge.
         BuildToolbar();

         sketchArea = new Panel {
            Width = 800,
            Height = 300,
            Top = toolbar.GetRootControl().Bottom
         };
         sketchArea.AutoScroll = true;
         form.Controls.Add(sketchArea);

         thumbnailStrip = new ThumbnailStrip {
            Left = margin,
            Top = margin
         };
         // Starts with three panels. Each one gets an item whose change callback is Recalculate.
         thumbnailStrip.CreatePanels(3);
         foreach (SketchPanel panel in thumbnailStrip.GetPanels()) {
            items.Add(new AnimatedText(textLayout, panel, Recalculate));
         }
         sketchArea.Controls.Add(thumbnailStrip);

         plotArea = new Panel {
            Width = 200,
            Height = 400,
            Top = toolbar.GetRootControl().Bottom
         };
         form.Controls.Add(plotArea);

         // OnWebViewReady runs once the core is created, or with succeeded false if creation
         // fails.
         webView = ControlFactory.CreateWebView(OnWebViewReady);
         plotArea.Controls.Add(webView);

         form.Resize += OnFormResize;
         sketchArea.Resize += OnSketchAreaResize;
         plotArea.Resize += OnPlotAreaResize;

         // Every panel change leads to a recognition of that panel.
         thumbnailStrip.SetPanelChangedHandler(OnPanelChanged);

         // The equation panel calls LayoutPlots to re-stack the plot area and reads the shared
         // variables.
         equationPanel = new EquationPanel(form, plotArea, LayoutPlots, variables);

         themeDialog = new ThemeDialog();
      }
      private void LayoutThumbnails() {
         // Hiding the strip during the arrange avoids redrawing it panel by panel. The width
         // leaves a margin on both sides plus two pixels, so a 1152-pixel area gives 1110.
         thumbnailStrip.Visible = false;
         thumbnailStrip.ArrangePanels(sketchArea.Width - margin * 2 - 2);
         thumbnailStrip.Visible = true;
      }
      private void BuildToolbar() {
         toolbar = new ItemLayoutPanel(Theme.SecondaryColor, 36, 8);

         EventSlot modeButton = ControlFactory.CreateImageMenuItem(StringTable.EraserCaption(), ImageCatalog.EraserImage, ItemAlignment.Left, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(modeButton);
         // The new handler is combined with the existing one rather than replacing it. The caption
         // and icon show the mode that a click will switch to.
         modeButton.SetClickHandler(modeButton.GetClickHandler() + ((sender, e) => {
            isErasing = !isErasing;
            thumbnailStrip.SetErasing(isErasing);

            if (isErasing) {
               modeButton.SetCaption(StringTable.DrawCaption());
               modeButton.SetIcon(ImageCatalog.DrawImage);
            } else {
               modeButton.SetCaption(StringTable.EraserCaption());
               modeButton.SetIcon(ImageCatalog.EraserImage);
            }

            modeButton.Repaint();
         }));

         EventSlot addButton = ControlFactory.CreateImageMenuItem(StringTable.AddCaption(), ImageCatalog.PlusImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(addButton);
         form.Controls.Add(toolbar.GetRootControl());
         // An item is appended in step with each new panel, which keeps the index pairing.
         addButton.SetClickHandler(addButton.GetClickHandler() + ((sender, e) => {
            SketchPanel panel = thumbnailStrip.AddPanel();
            items.Add(new AnimatedText(textLayout, panel, Recalculate));
         }));

         themeToggle = ControlFactory.CreateListItem(StringTable.ThemeCaption(), ItemAlignment.Right, StringTable.ThemeTip(), 26);
         toolbar.AddItem(themeToggle);
         themeToggle.SetOnCaption(StringTable.GetString3());
         themeToggle.SetOffCaption(StringTable.GetString3());
         themeToggle.SetIsOn(true);
         themeToggle.SetOnColor(ThemeDialog.LightThemeColor);
         themeToggle.SetOffColor(ThemeDialog.DarkThemeColor);
         themeToggle.SetKnobColor(Theme.BackgroundColor);
         // The toggle's on state means the light theme throughout this class.
         themeToggle.SetClickHandler((sender, e) => ApplyTheme(themeToggle.GetIsOn()));

         EventSlot undoButton = ControlFactory.CreateImageMenuItem(StringTable.UndoCaption(), ImageCatalog.UndoImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(undoButton);
         undoButton.SetClickHandler(undoButton.GetClickHandler() + ((sender, e) => {
            thumbnailStrip.UndoSelected();
         }));

         EventSlot clearButton = ControlFactory.CreateImageMenuItem(StringTable.ClearCaption(), ImageCatalog.ClearImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(clearButton);
         clearButton.SetClickHandler(clearButton.GetClickHandler() + ((sender, e) => {
            int index = thumbnailStrip.GetSelectedIndex();

            // GetSelectedIndex can be negative when nothing is selected. In that case only the
            // strip's own clear runs.
            if (index >= 0) {
               items[index].ClearText();
            }

            thumbnailStrip.ClearSelected();

            UpdatePreview();
         }));

         EventSlot removeButton = ControlFactory.CreateImageMenuItem(StringTable.RemoveCaption(), ImageCatalog.RemoveImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(removeButton);
         removeButton.SetClickHandler(removeButton.GetClickHandler() + ((sender, e) => {
            // At least one panel is always kept.
            if (items.Count < 2) {
               return;
            }

            int index = thumbnailStrip.RemoveSelected();

            if (index >= 0) {
               AnimatedText item = items[index];

               items.Remove(item);

               // The removed item is no longer in items, so this pass rebuilds the variables
               // without its values and gives no item the changed flag.
               Recalculate(item);

               equationPanel.RemoveItem(item);

               // Keeps the selection in range. Removing index 2 of three leaves two items, so
               // index 1 is selected.
               index = Math.Min(index, items.Count - 1);

               thumbnailStrip.SelectPanel(index);

               UpdatePreview();
            }
         }));

         EventSlot graphButton = ControlFactory.CreateImageMenuItem(StringTable.GraphCaption(), ImageCatalog.GraphImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(graphButton);
         graphButton.SetClickHandler(graphButton.GetClickHandler() + ((sender, e) => {
            TogglePlot();

            equationPanel.ApplyTheme(themeToggle.GetIsOn());
         }));

         EventSlot sliderButton = ControlFactory.CreateImageMenuItem(StringTable.SliderCaption(), ImageCatalog.SliderImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(sliderButton);
         sliderButton.SetClickHandler(sliderButton.GetClickHandler() + ((sender, e) => {
            OpenParameterSlider();
         }));

         EventSlot colorsButton = ControlFactory.CreateImageMenuItem(StringTable.ColorsCaption(), ImageCatalog.BlankNoteImage, ItemAlignment.Center, StringTable.GetString3(), 26, 36);
         toolbar.AddItem(colorsButton);
         colorsButton.SetClickHandler(colorsButton.GetClickHandler() + ((sender, e) => {
            ShowThemeDialog();
         }));
      }

      private void ApplyTheme(bool isLight) {
         Color background = isLight ? ThemeDialog.LightThemeColor : ThemeDialog.DarkThemeColor;
         sketchArea.BackColor = background;
         thumbnailStrip.BackColor = background;
         plotArea.BackColor = background;

         // The chosen value is written both to the shared text layout and to each existing sketch
         // root, so panels created earlier change too.
         string pageStyle = isLight ? DarkPageUrl : LightPageUrl;
         textLayout.FontFamily = pageStyle;
         foreach (SketchPanel panel in thumbnailStrip.GetPanels()) {
            panel.Sketch.GetRootElement().Properties.SetAttribute(StringTable.StyleAttributeName(), pageStyle, true);
         }

         thumbnailStrip.ApplyTheme(themeToggle.GetIsOn());

         // Both colors are turned into HTML color strings and spliced into one script that
         // restyles the page.
         string inkColor = ColorTranslator.ToHtml(thumbnailStrip.GetInkColor());
         string contrastColor = ColorTranslator.ToHtml(ImageExtensions.PickContrastColor(background, null, null));

         string script = StringTable.ThemeScriptStart() + inkColor + StringTable.ThemeScriptMiddle() + contrastColor + StringTable.ScriptEnd();
         webView.ExecuteScriptAsync(script);

         equationPanel.ApplyTheme(themeToggle.GetIsOn());

         // Covers every open slider form, not only those opened by this window.
         foreach (ParameterSliderForm slider in ParameterSliderForm.openInstances) {
            slider.SetTheme(themeToggle.GetIsOn());
         }

         themeDialog.ApplyTheme(themeToggle.GetIsOn());
      }
      private void LayoutPanels() {
         int width = form.ClientRectangle.Width;
         int height = form.ClientRectangle.Height;
         // With a 1600-pixel client width the plot area gets 640 and the sketch area 960.
         int plotWidth = width * 2 / 5;
         int sketchWidth = width - plotWidth;
         // The height below the toolbar, because sketchArea.Top was set to the toolbar's bottom.
         int areaHeight = height - sketchArea.Top;

         toolbar.GetRootControl().Width = width;

         sketchArea.Size = new Size(sketchWidth, areaHeight);
         sketchArea.Height = areaHeight;
         // plotArea ให้กว้าง40%
         plotArea.Size = new Size(plotWidth, areaHeight);
         plotArea.Left = sketchArea.Right;
      }
      private void LayoutPlots() {
         // Stacks every child of the plot area with equal heights and a margin above, between and
         // below. A height of 600 with two children and a margin of 20 gives (600 - 60) / 2 = 270
         // each, at tops 20 and 310.
         int width = plotArea.Width - margin;
         int height = plotArea.Height;
         int count = plotArea.Controls.Count;

         if (count > 0) {
            height = (height - margin * (count + 1)) / count;
            int top = margin;

            for (int i = 0; i < count; i++) {
               Control control = plotArea.Controls[i];
               control.Size = new Size(width, height);
               control.Left = 0;
               control.Top = top;

               top = control.Bottom + margin;
            }
         }
      }
      public void ShowWindow(Form owner = null) {
         LayoutPanels();

         // If the core was created before the page was ready, the pending HTML is loaded again
         // here.
         if (!IsWebReady) {
            if (webView.CoreWebView2 != null) {
               webView.CoreWebView2.NavigateToString(PendingHtml);
            }
         }

         thumbnailStrip.SelectPanel(0);

         form.Show(owner);
      }
      /// <summary>
      /// Commits every item, then merges each item's committed values into variables and feeds the
      /// whole set back to all items, because an item's values can depend on values from other
      /// items. The loop ends on the first pass that adds no new key. Only the key count is
      /// compared, so a pass that changes existing values without adding keys still ends it.
      /// </summary>
      private void Recalculate(AnimatedText changed) {
         if (!IsWebReady) {
            return;
         }

         // เพราะ มันขึ้นกัน
         // อ้างอิงกัน
         // วนรอบจนเท่าเดิม
         bool done = false;
         foreach (AnimatedText item in items) {
            item.CommitCurrentText();
         }
         variables.Clear();

         while (!done) {
            int count = variables.Count;
            foreach (AnimatedText item in items) {
               foreach (string key in item.CommittedChanges.GetValues().Keys) {
                  variables[key] = item.CommittedChanges.GetValues()[key];
               }
            }

            if (count == variables.Count) {
               done = true;
               break;
            }

            foreach (AnimatedText item in items) {
               item.SetChangeValues(variables);
            }
         }

         // สั่งรัน
         foreach (AnimatedText item in items) {
            // Only the item that triggered the run gets true. A null argument gives false to every
            // item.
            item.Refresh(changed != null && item == changed);
         }
      }

      /// <summary>
      /// If a run is in progress, the request is wrapped in a closure that clears the pending field
      /// before calling again, so it runs once and does not come back.
      /// </summary>
      private async void RecognizePanel(SketchPanel panel, int index) {
         if (!IsWebReady) {
            return;
         }

         if (isRecognizing) {
            pendingRecognition = () => {
               pendingRecognition = null;
               RecognizePanel(panel, index);
            };

            return;
         } else {
            isRecognizing = true;
         }

         // The item is taken by index before the await, so the text goes to the item that matched
         // the panel when recognition began.
         AnimatedText item = items[index];
         // Rendering and recognition run on the thread pool. A panel with no drawable stroke skips
         // recognition and yields the fixed string instead.
         string text = await Task.Run(() => {
            if (!panel.HasDrawableStroke()) {
               return StringTable.GetString3();
            }
            Bitmap image = panel.RenderBitmapSized(Color.White, Color.Black, panel.StrokeWidth, 2);
            string result = recognizer.Recognize(image, false);
            return result;
         });

         text = NumberFormatter.NormalizeSymbols(text);
         text = NumberFormatter.NormalizeNumbers(text);
         item.SetText(text);

         PushEquationsToPage();

         // The flag is reset before the queued call runs, so that call starts a real run instead
         // of queuing itself again.
         isRecognizing = false;

         // Plots are refreshed only when nothing is queued. Otherwise the queued run refreshes
         // them when it finishes.
         if (pendingRecognition == null) {
            if (equationPanel.IsShown()) {
               equationPanel.RefreshPlots();
            }
         } else {
            pendingRecognition?.Invoke();
         }
      }
      private void UpdatePreview() {
         PushEquationsToPage();
         if (equationPanel.IsShown()) {
            equationPanel.RefreshPlots();
         }
      }
      /// <summary>
      /// Does nothing without a selection. The equation panel decides whether the selected item is
      /// added to or removed from the plots.
      /// </summary>
      private void TogglePlot() {
         int i = thumbnailStrip.GetSelectedIndex();
         if (i < 0) {
            return;
         }
         if (equationPanel.IsShown()) {
            equationPanel.ApplyTheme(themeToggle.GetIsOn());
         }

         AnimatedText item = items[i];
         equationPanel.ToggleItem(item);
      }
      private void PushEquationsToPage() {
         // Items whose text is null, empty or whitespace are left out, and each label is built for
         // the current theme.
         List<string> labels = items.Where(item => !string.IsNullOrWhiteSpace(item.Text)).Select(GetItemLabel).ToList();//ไม่ว่างเปล่า หรือ ไม่ใช่ช่องว่างก็ได้
         string json = Newtonsoft.Json.JsonConvert.SerializeObject(labels);
         // URL-encoding turns quotes and other special characters in the JSON into percent escapes
         // before it is spliced into the script text.
         json = System.Net.WebUtility.UrlEncode(json);
         string script = StringTable.UpdateScriptStart() + json + StringTable.ScriptEnd();
         webView.ExecuteScriptAsync(script);
      }
      private void OpenParameterSlider() {
         int i = thumbnailStrip.GetSelectedIndex();

         if (i < 0) {
            return;
         }

         AnimatedText item = items[i];

         // A message is shown instead of a slider when the selected item has no variable. Each
         // accepted call opens a new slider form with the shared variables.
         if (!item.PendingChanges.HasVariable()) {
            ControlFactory.ShowMessageDialog(StringTable.NoVariableTitle(), StringTable.NoVariableMessage(), StringTable.GetString3(), null, null);
            return;
         }

         ParameterSliderForm slider = new ParameterSliderForm(form, variables);
         slider.ValueChanged += OnSliderValueChanged;
         slider.SetTheme(themeToggle.GetIsOn());
         slider.ShowFor(item);
      }

      private void OnSliderValueChanged(AnimatedText changed) {
         // Values from open sliders seed the dictionary. The items they target are left out of
         // committing, merging and refreshing so that their slider values are not overwritten.
         variables.Clear();

         // เพราะ มันขึ้นกัน
         // อ้างอิงกัน
         // วนรอบจนเท่าเดิม
         bool done = false;
         List<AnimatedText> sliderItems = new List<AnimatedText>();
         foreach (ParameterSliderForm slider in ParameterSliderForm.openInstances) {
            variables[slider.ParameterName] = slider.CurrentValue;
            sliderItems.Add(slider.TargetItem);
         }

         foreach (AnimatedText item in items) {
            if (!sliderItems.Contains(item)) {
               item.CommitCurrentText();
            }
         }

         // Unlike Recalculate, values are pushed to items before collecting, so the slider seeds
         // reach the other items on the first pass. The loop stops once a pass adds no new key.
         while (!done) {
            int count = variables.Count;
            foreach (AnimatedText item in items) {
               if (!sliderItems.Contains(item)) {
                  item.SetChangeValues(variables);
               }
            }
            foreach (AnimatedText item in items) {
               if (!sliderItems.Contains(item)) {
                  foreach (string key in item.CommittedChanges.GetValues().Keys) {
                     variables[key] = item.CommittedChanges.GetValues()[key];
                  }
               }
            }

            if (count == variables.Count) {
               done = true;
               break;
            }
         }

         // สั่งรัน
         foreach (AnimatedText item in items) {
            if (!sliderItems.Contains(item)) {
               item.Refresh(false);
            }
         }
         if (equationPanel.IsShown()) {
            equationPanel.RefreshPlots();
         }
      }

      private void ShowThemeDialog() {
         themeDialog.Show(form, false);
         themeDialog.ApplyTheme(themeToggle.GetIsOn());
      }
      private void OnFormClosed(object sender, FormClosedEventArgs e) {
         Closed?.Invoke();
      }
      private void OnWebViewReady(WebView2 view, bool succeeded) {

         // On failure the view is left without content or folder mappings.
         if (!succeeded) {
            return;
         }

         // Mappings are registered before navigating, so the page can load resources from the
         // mapped hosts.
         foreach (string key in folderMappings.Keys) {
            webView.CoreWebView2.SetVirtualHostNameToFolderMapping(key, folderMappings[key], CoreWebView2HostResourceAccessKind.Allow);
         }
         // Loads initialHtml if the page is already marked ready, otherwise PendingHtml.
         webView.CoreWebView2.NavigateToString(IsWebReady ? initialHtml : PendingHtml);
      }
      private void OnFormResize(object sender, EventArgs e) {
         LayoutPanels();
      }
      private void OnSketchAreaResize(object sender, EventArgs e) {
         LayoutThumbnails();
      }
      private void OnPlotAreaResize(object sender, EventArgs e) {
         LayoutPlots();
      }
      private void OnPanelChanged(SketchPanel panel, int index) {
         RecognizePanel(panel, index);
      }
      private string GetItemLabel(AnimatedText item) {
         // The label depends on the theme, so it is rebuilt on every push to the page.
         return item.GetLabel(themeToggle.GetIsOn());
      }
   }
}
