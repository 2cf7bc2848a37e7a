/*
 * Serves MaterialItem rows to a list view through DataSourceBase. GetCount and GetItem build one
 * fixed-size row control per item, holding a title, a size badge and a status button. AddRow puts
 * new items at the top and RemoveRow drops the item that wraps a given entry, both calling
 * NotifyChanged. Each built row hooks the item's Updated, so status changes show on the button and
 * a checked item's entry is passed to the constructor's callback.
 */
namespace App.Charts.Axes;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AiChat;
using Dialogs;
using Admissions;
using App.Navigation;

class MaterialListPanel: DataSourceBase
{
    private List<MaterialItem> _List = new List<MaterialItem>();
    public List<MaterialItem> Rows
    {
        get
        {
            return _List;
        }
    }

    /// <summary>
    /// GetItem repeats 460 and 120 as literals, so changing these constants alone does not resize
    /// rows.
    /// </summary>
    private const int PanelWidth = 460;

    // onItemClicked 回调函数
    private Action<LectureEntry>? _onClickCallback;

    public MaterialListPanel(Action<LectureEntry> _onClickCallback)
    {
        this._onClickCallback = _onClickCallback;
    }

    private const int PanelHeight = 120;

    public override int GetCount()
    {
        return _List.Count;
    }

    public void AddRow(MaterialItem x)
    {
        _List.Insert(0, x);
        // 刷新整个列表
        NotifyChanged();
    }

    public void RemoveRow(LectureEntry x)
    {
        MaterialItem ab = null;
        foreach (var item in _List)
        {
            // The object cast forces reference comparison, so only the same LectureEntry instance
            // matches. When nothing matches, the list stays unchanged and no notification is sent.
            if ((object)item.GetSource() == x)
            {
                ab = item;
                break;
            }
        }

        if (ab != null)
        {
            _List.Remove(ab);
            // 刷新整个列表
            NotifyChanged();
        }
    }
    
    
    public override Control GetItem(int _i)
    {

        int pad = 10;
        int buttonWith = 160;
	    var layoutView = ControlFactory.CreateSpacer(460, 120);
        var item = _List[_i];
        // With padding 10 and a 160-wide button, the label is 460 - 160 - 30 = 270 wide and 120 -
        // 20 = 100 high.
        var titleLabel = ControlFactory.CreateLabel(item.GetTitle(), pad, pad, 460 - buttonWith - pad * 3, 120 - 2 * pad, null);
        titleLabel.TextAlign = ContentAlignment.MiddleLeft;
        layoutView.Controls.Add(titleLabel);

        var sizeLabel =
            ControlFactory.CreateTextBadge(StringTable.GetSizePrefix() + TextNormalizer.FormatFileSize(item.GetSource().File.FileSize), null, null);
        sizeLabel.Left = 460 - sizeLabel.Width - pad;
        sizeLabel.Top = pad;
        layoutView.Controls.Add(sizeLabel);

        var statusBtn = ControlFactory.CreateClickableLabel(item.GetStatus(), buttonWith, 32, 0, 0, Theme.HoverColor, ImageCatalog.DownloadImage);
        statusBtn.Enabled = false;
        statusBtn.TextAlign = ContentAlignment.MiddleCenter;
        statusBtn.Left = 460 - statusBtn.Width - pad;
        statusBtn.Top = (120 - statusBtn.Height) / 2;
        layoutView.Controls.Add(statusBtn);

        // Assignment replaces any earlier handler, so only the most recently built row control for
        // this item follows its status.
        item.Updated = item2 =>
        {
            statusBtn.Text = item2.GetStatus();

            if (item.IsChecked())
            {
                // 调用回调函数（如果设置了）
                _onClickCallback?.Invoke(item.GetSource());
            }
            
        };

        statusBtn.Click += (sender, e) =>
        {
            item.ChangeSelection(false);
        };

        return layoutView;
    }
}
