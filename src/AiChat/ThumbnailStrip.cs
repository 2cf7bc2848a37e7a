using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AiChat
{
    /// <summary>
    /// Column of sketch pads. A released pad becomes the selected one, and a pad that goes idle
    /// after a stroke, undo or erase is reported with its index.
    /// </summary>
    internal class ThumbnailStrip : Panel
    {
        private const int PanelHeight = 120;

        private const int PanelSpacing = 10;

        private List<SketchPanel> panels = new List<SketchPanel>();

        private int selectedIndex = -1;

        private int panelWidth = 400;

        private bool isErasing;

        private Color inkColor = Color.Black;

        private Action<SketchPanel, int> panelChanged;

        public void CreatePanels(int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddPanel();
            }
        }

        public List<SketchPanel> GetPanels()
        {
            return panels;
        }

        /// <summary>
        /// The new pad is appended last, so its index is the previous panel count.
        /// </summary>
        public SketchPanel AddPanel()
        {
            SketchPanel panel = new SketchPanel();
            panel.IsErasing = isErasing;
            panel.StrokeColor = inkColor;
            panel.FillColor = BackColor;
            panel.AddIdleElapsed(OnPanelIdle);
            panel.MouseUp += OnPanelMouseUp;
            panels.Add(panel);
            Controls.Add(panel);
            ArrangePanels(panelWidth);
            return panel;
        }

        public void SetPanelChangedHandler(Action<SketchPanel, int> handler)
        {
            panelChanged = handler;
        }

        /// <summary>
        /// Pads are stacked top to bottom, each the given width, with the spacing between them.
        /// </summary>
        public void ArrangePanels(int width)
        {
            panelWidth = width;
            int top = 0;
            foreach (SketchPanel panel in panels)
            {
                panel.SetBounds(0, top, width, PanelHeight);
                top = panel.Bottom + PanelSpacing;
            }
            Size = new Size(width, Math.Max(0, top - PanelSpacing));
        }

        public void SetErasing(bool erasing)
        {
            isErasing = erasing;
            foreach (SketchPanel panel in panels)
            {
                panel.IsErasing = erasing;
            }
        }

        public void UndoSelected()
        {
            if (selectedIndex >= 0)
            {
                panels[selectedIndex].Undo();
            }
        }

        public void ClearSelected()
        {
            if (selectedIndex >= 0)
            {
                panels[selectedIndex].ClearSketch();
            }
        }

        public int GetSelectedIndex()
        {
            return selectedIndex;
        }

        /// <summary>
        /// Returns the index the removed pad had, or -1 when none is selected. Nothing is selected
        /// afterwards.
        /// </summary>
        public int RemoveSelected()
        {
            int index = selectedIndex;
            if (index < 0)
            {
                return -1;
            }
            SketchPanel panel = panels[index];
            panels.RemoveAt(index);
            Controls.Remove(panel);
            panel.Dispose();
            selectedIndex = -1;
            ArrangePanels(panelWidth);
            return index;
        }

        /// <summary>
        /// Only the selected pad is closed, which shows its selection frame.
        /// </summary>
        public void SelectPanel(int index)
        {
            selectedIndex = index;
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].IsClosed = i == index;
                panels[i].Redraw();
            }
        }

        /// <summary>
        /// Pads take the strip's background, with dark ink in the light theme and light ink in the
        /// dark one.
        /// </summary>
        public void ApplyTheme(bool light)
        {
            inkColor = light ? Color.Black : Color.White;
            foreach (SketchPanel panel in panels)
            {
                panel.StrokeColor = inkColor;
                panel.FillColor = BackColor;
                panel.Redraw();
            }
        }

        public Color GetInkColor()
        {
            return inkColor;
        }

        private void OnPanelIdle(SketchPanel panel)
        {
            int index = panels.IndexOf(panel);
            if (index >= 0)
            {
                panelChanged?.Invoke(panel, index);
            }
        }

        /// <summary>
        /// Selection follows the release, so the pad records at press time that it was open and a
        /// tap on it leaves no mark.
        /// </summary>
        private void OnPanelMouseUp(object sender, MouseEventArgs e)
        {
            int index = panels.IndexOf((SketchPanel)sender);
            if (index != selectedIndex)
            {
                SelectPanel(index);
            }
        }
    }
}
