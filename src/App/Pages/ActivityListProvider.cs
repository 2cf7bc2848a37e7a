/*
 * Builds one rounded card per lecture folder whose name passes a filter, for a list that asks for
 * a count and then for each card by index. ApplyFilter fills the folder list and hands the
 * matching folders' entries to TableService.iad with SetMetrics as the callback. When that
 * callback runs, the metrics dictionary is replaced and NotifyChanged is raised so cards can be
 * rebuilt. A card gets its ring, cover, name and click wiring only once metrics exist for its
 * folder name. Clicks on any part of a full card are relayed through FolderClicked with the folder
 * name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Admissions;
using AiChat;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;

namespace App.Pages;

internal class ActivityListProvider : DataSourceBase
{
    private readonly ContentPackage package;

    /// <summary>
    /// Folders kept by the last ApplyFilter, in package order; the index GetItem receives refers
    /// into this list.
    /// </summary>
    private readonly List<LectureFolder> folders = new List<LectureFolder>();

    /// <summary>
    /// Keyed by folder name; SetMetrics replaces it whole, and it is empty until then.
    /// </summary>
    private Dictionary<string, PageMetrics> metrics = new Dictionary<string, PageMetrics>();

    public Action<string> FolderClicked;

    public ActivityListProvider(ContentPackage x)
    {
        this.package = x;
    }

    /// <summary>
    /// x is passed on unchanged to TableService.iad. y lists the folder names to keep, compared
    /// ignoring case, so "math" in y keeps a folder named "Math". An empty y leaves no folders, and
    /// GetCount then returns 0. If two package folders share a name, both are listed, but the
    /// dictionary keeps only the later one's entries.
    /// </summary>
    public void ApplyFilter(string x, List<string> y)
    {
        this.folders.Clear();
        Dictionary<string, List<LectureEntry>> entriesByFolder = new Dictionary<string, List<LectureEntry>>();
        foreach (LectureFolder item in this.package.ExtraContent.Folders)
        {
            if (y.Contains(item.Name, StringComparer.OrdinalIgnoreCase))
            {
                this.folders.Add(item);
                entriesByFolder[item.Name] = item.Entries;
            }
        }
        TableService.iad(x, entriesByFolder, new Action<Dictionary<string, PageMetrics>>(SetMetrics));
    }

    public override int GetCount()
    {
        return this.folders.Count;
    }

    public override Control GetItem(int x)
    {
        RoundedPanel panel = new RoundedPanel
        {
            Width = 290,
            Height = 160
        };
        panel.CornerRadius = 10;
        panel.BorderWidth = 0;
        panel.FillColor = Theme.BeigeColor;
        RoundedPanel card = panel;
        // The badge shows the one-based position: index 0 gives StringTable.ssy() followed by 1.
        RoundedLabel badge = ControlFactory.CreateTextBadge(StringTable.ssy() + (x + 1), null, null);
        badge.Left = 10;
        badge.Top = 10;
        card.Controls.Add(badge);
        LectureFolder folder = this.folders[x];
        int num = 40;
        // Without metrics the card is returned with just its badge, and no click handler is
        // attached.
        if (!this.metrics.ContainsKey(folder.Name))
        {
            return card;
        }
        PageMetrics pageMetrics = this.metrics[folder.Name];
        ProgressBar2 obj = new ProgressBar2();
        obj.Shape = ProgressBar2.ProgressBarShape.RING;
        obj.Width = num;
        obj.Height = num;
        obj.Top = 10;
        obj.ShowNeedle = false;
        obj.TrackColor = Theme.ProgressBaseColor;
        obj.ProgressColor = Theme.BackgroundColor;
        obj.Value = pageMetrics.Metric1;
        obj.StartCap = LineCap.NoAnchor;
        obj.EndCap = LineCap.NoAnchor;
        obj.OutlineWidth = 0;
        obj.BarThickness = 4;
        obj.Font = FontSet.XSmallFont;
        obj.ForeColor = Theme.SecondaryColor;
        obj.Text = string.Format(StringTable.xqi(), pageMetrics.Metric1);
        ProgressBar2 ring = obj;
        // Right-aligns the 40-pixel ring with a 10-pixel margin: 290 - 40 - 10 = 240.
        ring.Left = 290 - ring.Width - 10;
        card.Controls.Add(ring);
        Image cover = ImageCatalog.SubjectImage();
        if (folder.HasCover())
        {
            cover = ImageExtensions.LoadImageFromFile(folder.CoverImagePath());
        }
        // Centres the 80-pixel cover horizontally at (290 - 80) / 2 = 105. The name label then
        // starts 10 pixels below it, at 100, and spans the card less 10 pixels on each side.
        PictureBox picture = new PictureBox
        {
            Width = 80,
            Height = 80,
            Left = (card.Width - 80) / 2,
            Top = 10,
            SizeMode = PictureBoxSizeMode.Zoom,
            Image = cover
        };
        card.Controls.Add(picture);
        Label nameLabel = ControlFactory.CreateLabel(folder.Name, picture.Bottom + 10, 10, 0, 0, FontSet.MediumBoldFont);
        nameLabel.ForeColor = Theme.SecondaryColor;
        nameLabel.Width = card.Width - 20;
        nameLabel.TextAlign = ContentAlignment.TopCenter;
        card.Controls.Add(nameLabel);
        // Wired last so the recursion reaches the badge, ring, picture and label already added.
        AttachClickHandler(card, folder.Name);
        return card;
    }

    private void OnFolderClicked(string x)
    {
        FolderClicked?.Invoke(x);
    }

    /// <summary>
    /// Gives the control and each of its descendants its own relay carrying the same folder name,
    /// so a click anywhere on the card raises FolderClicked with that name.
    /// </summary>
    private void AttachClickHandler(Control x, string y)
    {
        TileClickRelay relay = new TileClickRelay();
        relay.owner = this;
        relay.folderName = y;
        x.Cursor = Cursors.Hand;
        x.Click += relay.HandleClick;
        foreach (Control control in x.Controls)
        {
            AttachClickHandler(control, relay.folderName);
        }
    }

    private void SetMetrics(Dictionary<string, PageMetrics> x)
    {
        metrics = x;
        NotifyChanged();
    }

    private sealed class TileClickRelay
    {
        public ActivityListProvider owner;

        public string folderName;

        internal void HandleClick(object x, EventArgs y)
        {
            owner.OnFolderClicked(folderName);
        }
    }
}
