/*
 * Lists loaded lecture entries as rows of a MaterialListPanel, shown through a PageNavigator that
 * flows left to right. LoadMaterial adds a row for each entry not yet listed. The panel's remove
 * callback deletes the row and also releases the entry from the host when it is the current
 * lecture. Reset does nothing, so rows stay across loads.
 */
using System;
using System.Windows.Forms;
using Admissions;
using AiChat;
using App.Charts.Axes;
using Chat;
using Dialogs;

namespace App.Pages
{
    // ThumbnailGallery : page listing the loaded materials.
    internal class ThumbnailGallery : PageBase
    {
        private PageNavigator mainContainer;
        private MaterialListPanel detailsPanel;

        public ThumbnailGallery(PageHost ctx) : base(ctx)
        {
        }

        public override void Reset()
        {
        }

        public override Control GetControl()
        {
            return mainContainer;
        }

        public override void Resize(int newWidthPx, int newHeightPx)
        {
            mainContainer.Width = newWidthPx;
            // Leaves 10 px below the navigator inside the given height.
            mainContainer.Height = newHeightPx - mainContainer.Top - 10;
        }

        public override void LoadMaterial(LectureEntry fileEntry)
        {
            AddOrUpdateDocInfoEntry(fileEntry);
        }

        private void AddOrUpdateDocInfoEntry(LectureEntry fileEntry)
        {
            bool alreadyExists = false;
            // Compares each row's source with == and adds a row only when none matches, so loading
            // one entry twice gives one row.
            foreach (MaterialItem detailsItem in detailsPanel.Rows)
            {
                if (detailsItem.GetSource() == fileEntry)
                {
                    alreadyExists = true;
                    break;
                }
            }
            if (!alreadyExists)
            {
                detailsPanel.AddRow(new MaterialItem(fileEntry));
            }
        }

        public void SelectAllItems()
        {
            foreach (MaterialItem detailsItem in detailsPanel.Rows)
            {
                // Selects every row, whatever its current state.
                detailsItem.ChangeSelection(true);
            }
        }

        protected override void BuildControls()
        {
            ThumbnailGallery self = this;
            var navigator = new PageNavigator
            {
                Width = 400,
                Height = 300
            };
            navigator.Direction = FlowDirection.LeftToRight;
            navigator.ItemSpacing = 30;
            self.mainContainer = navigator;
            // The panel calls OnDocInfoItemRemoved with the entry whose row is being removed.
            detailsPanel = new MaterialListPanel(new Action<LectureEntry>(OnDocInfoItemRemoved));
            mainContainer.DataSource = detailsPanel;
        }

        private void OnDocInfoItemRemoved(LectureEntry docInfoItem)
        {
            detailsPanel.RemoveRow(docInfoItem);
            if (host.CurrentLecture() == docInfoItem)
            {
                host.ReleaseEntry(docInfoItem);
            }
        }
    }
}
