/*
 * Holds a top-down, auto-sizing stack of SketchPanel items and tracks which one is selected. The
 * swatches list is kept in the same order as Controls, so every add and remove changes both at the
 * same index. Colors are copied onto each swatch when it is added and again whenever SetDarkMode
 * runs. Selection changes come from SelectIndex or from a swatch's stroke-completed callback and
 * are shown by the IsClosed flag. The selectionChanged event fires only from a swatch's idle
 * callback and reports that swatch with its list index.
 */
using App;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AiChat
{
    class DisplayModes : FlowLayoutPanel
    {
        /// <summary>
        /// Indexes into this list are also used as indexes into Controls, which holds only these
        /// swatches.
        /// </summary>
        List<SketchPanel> swatches = new List<SketchPanel>();

        /// <summary>
        /// SetDarkMode(false) uses these colors as they are, and SetDarkMode(true) swaps the fill
        /// and accent defaults.
        /// </summary>
        public static Color DefaultFillColor = ColorTranslator.FromHtml(StringTable.ucq());
        Color fillColor = DefaultFillColor;
        public static Color DefaultAccentColor = Color.White;
        Color accentColor = DefaultAccentColor;

        public static Color DefaultTextColor = ColorTranslator.FromHtml(StringTable.tgw());

        public static Color SelectedBorderColor = ColorTranslator.FromHtml(StringTable.ucr());
        /// <summary>
        /// Instance initializers run after every static field is set, so this picks up
        /// DefaultBorderColor even though that field is declared below.
        /// </summary>
        Color borderColor = DefaultBorderColor;
        public static Color DefaultBorderColor = ColorTranslator.FromHtml(StringTable.ucr());

        int spacing = 2;
        int itemHeight = 120;

        SketchPanel selected;
        event Action<SketchPanel, int> selectionChanged;

        public DisplayModes()
        {
            InitializeLayout();
        }

        /// <summary>
        /// The constructor runs this, so a new control starts in dark colors with one swatch
        /// already added.
        /// </summary>
        protected void InitializeLayout()
        {
            Padding = new Padding(spacing);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowDirection = FlowDirection.TopDown;
            Padding = new Padding(0, 0, 0, 20);
            this.SetDarkMode(true);

            this.AddSwatch();
        }

        #region Modifying frames

        public Color FillColor()
        {
            return this.fillColor;
        }

        public void SetFillColor(Color color)
        {
            this.fillColor = color;
        }

        public Color AccentColor()
        {
            return this.accentColor;
        }

        public void SetAccentColor(Color color)
        {
            this.accentColor = color;
        }

        public Color BorderColor()
        {
            return this.borderColor;
        }

        public void SetBorderColor(Color color)
        {
            this.borderColor = color;
        }

        public int ItemHeight()
        {
            return this.itemHeight;
        }

        public void SetItemHeight(int height)
        {
            this.itemHeight = height;
        }

        /// <summary>
        /// Removes the spacing from both sides, so a width of 300 gives 296 per swatch. Only
        /// existing swatches change; later ones copy the first swatch's width in AddSwatch.
        /// </summary>
        public void ApplyWidth(int width)
        {
            width -= spacing * 2;

            foreach (var i in swatches)
            {
                i.Width = width;
            }
        }

        /// <summary>
        /// Returns false when the index is at or past the count. Clearing the selection first stops
        /// later calls from acting on a panel that has been removed.
        /// </summary>
        public bool RemoveSwatch(int index)
        {
            if (index >= swatches.Count)
            {
                return false;
            }

            if (swatches[index] == selected)
            {
                selected = null;
            }

            swatches.RemoveAt(index);
            Controls.RemoveAt(index);

            return true;
        }

        public void SetDarkMode(bool dark)
        {
            // Light mode applies the defaults unchanged; dark mode swaps fill and accent and uses
            // the selected border color.
            if (!dark)
            {
                this.SetFillColor(DisplayModes.DefaultFillColor);
                this.SetAccentColor(DisplayModes.DefaultAccentColor);
                this.SetBorderColor(DisplayModes.DefaultBorderColor);
            }
            else
            {
                this.SetFillColor(DisplayModes.DefaultAccentColor);
                this.SetAccentColor(DisplayModes.DefaultFillColor);
                this.SetBorderColor(DisplayModes.SelectedBorderColor);
            }

            // Existing swatches are recolored and redrawn here; swatches added later take their
            // colors in AddSwatch.
            foreach (var i in this.swatches)
            {
                i.FillColor = this.FillColor();
                i.StrokeColor = this.AccentColor();
                i.SelectionColor = this.BorderColor();
                i.Redraw(true);
            }
        }

        /// <summary>
        /// Calls Undo on the selected swatch. Returns its index, or -1 when nothing is selected.
        /// </summary>
        public int ShowSelectedDetail()
        {
            if (selected != null)
            {
                selected.Undo();

                return swatches.IndexOf(selected);
            }
            
            return -1;
        }

        /// <summary>
        /// Clears the selected swatch's sketch. Returns its index, or -1 when nothing is selected.
        /// </summary>
        public int HideSelectedDetail()
        {
            if (selected != null)
            {
                selected.ClearSketch();

                return swatches.IndexOf(selected);
            }
            
            return -1;
        }

        public int RemoveSelected()
        {
            // Does nothing when only one swatch is left, so at least one swatch always remains.
            // Returns the removed index, or -1.
            if (selected != null && swatches.Count > 1)
            {
                int index = swatches.IndexOf(selected);

                Controls.RemoveAt(index);
                swatches.RemoveAt(index);

                selected = null;

                return index;
            }
            
            return -1;
        }

        public List<SketchPanel> CreateSwatches(int count)
        {
            List<SketchPanel> created = new List<SketchPanel>();

            for (int n = 0; n < count; n++)
            {
                created.Add(this.AddSwatch());
            }

            return created;
        }

        /// <summary>
        /// A swatch whose width is never set keeps its default width, so only the first one needs a
        /// width from ApplyWidth; later ones copy it.
        /// </summary>
        public SketchPanel AddSwatch()
        {
            SketchPanel swatch = new SketchPanel();
            swatch.Height = itemHeight;
            if (ItemCount() > 0)
            {
                swatch.Width = swatches[0].Width;
            }

            swatch.FillColor = this.FillColor();
            swatch.StrokeColor = this.AccentColor();
            swatch.SelectionColor = this.BorderColor();
            swatch.Margin = new Padding(0, 0, 0, spacing);
            swatch.Padding = new Padding(0);

            // The swatch goes into both collections before its handlers are attached, so its index
            // is valid by the time either callback fires.
            Controls.Add(swatch);
            swatches.Add(swatch);

            swatch.Redraw(true);
            // Finishing a stroke selects the swatch, and going idle raises selectionChanged; the
            // selection change itself raises no event.
            swatch.AddStrokeCompleted(this.SelectSwatch);
            swatch.AddIdleElapsed(this.RaiseSelection);

            return swatch;
        }

        public SketchPanel GetSelected()
        {
            if (selected != null)
            {
                return selected;
            }
            
            return null;
        }

        public void SelectIndex(int index)
        {
            // Clamps the index to the last item: with 3 swatches, an index of 7 selects index 2.
            // An empty list gives -1, and the method returns without changes.
            index = Math.Min(index, this.ItemCount() - 1);
            if (index < 0)
            {
                return;
            }

            if (selected != null)
            {
                selected.IsClosed = false;
                selected.Redraw(true);
            }

            selected = swatches[index];
            selected.IsClosed = true;
            selected.Redraw(true);
        }

        public int GetSelectedIndex()
        {
            if (selected != null)
            {
                return swatches.IndexOf(selected);
            }
            
            return -1;
        }

        public void SetAllBorders(bool enabled)
        {
            foreach (var i in swatches)
            {
                i.IsErasing = enabled;
            }
        }

        /// <summary>
        /// Unlike SelectIndex, this redraws only the swatch that loses the selection, not the newly
        /// selected one.
        /// </summary>
        void SelectSwatch(SketchPanel swatch)
        {
            if (selected == swatch)
            {
                return;
            }

            if (selected != null)
            {
                selected.IsClosed = false;
                selected.Redraw(true);
            }

            swatch.IsClosed = true;
            selected = swatch;
        }

        void RaiseSelection(SketchPanel swatch)
        {
            // IndexOf gives -1 if the swatch has already been removed from the list.
            selectionChanged?.Invoke(swatch, swatches.IndexOf(swatch));
        }

        #endregion

        #region Collecting frames

        public List<SketchPanel> Swatches()
        {
            // Returns the live list, so changes made through it are not mirrored in Controls.
            return swatches;
        }

        public int ItemCount()
        {
            return swatches.Count;
        }

        #endregion

        // Event Registration
        #region Events

        public void AddSelectionHandler(Action<SketchPanel, int> handler)
        {
            selectionChanged += handler;
        }

        public void RemoveSelectionHandler(Action<SketchPanel, int> handler)
        {
            selectionChanged -= handler;
        }

        #endregion
    }
}
