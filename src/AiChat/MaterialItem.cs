/*
 * Wraps one LectureEntry as a downloadable row that keeps a title, a status text and a checked
 * flag. Every SetStatus call raises Updated so a view can redraw. ChangeSelection reports the item
 * as already queued or already local, or it builds a DownloadJob whose progress and completion
 * callbacks keep updating the status.
 */
namespace AiChat;

using System;
using App;
using Admissions;
using Dialogs;
using App.Navigation;

/// <summary>
/// 材料包信息类
/// </summary>
internal class MaterialItem
{
    private string _packageName = "";
    private string _buttonTitle = "Download";
    private bool _downloaded = false;
    
    /// <summary>
    /// Invoked with this item after each status change. It is null until a view assigns it, so the
    /// constructor's initial status notifies nobody.
    /// </summary>
    public Action<MaterialItem>? Updated;
    private LectureEntry _materialPackageItem;
    
    public string GetTitle()
    {
        return _packageName;
    }
    
    public void SetTitle(string value)
    {
        _packageName = value;
    }
    
    public bool IsChecked()
    {
        return _downloaded;
    }
    
    public void SetChecked(bool value)
    {
        _downloaded = value;
    }
    
    public string GetStatus()
    {
        return _buttonTitle;
    }
    
    public void SetStatus(string value)
    {
        _buttonTitle = value;
        Updated?.Invoke(this);
    }
    
    public LectureEntry GetSource()
    {
        return _materialPackageItem;
    }

    public MaterialItem(LectureEntry x)
    {
        _materialPackageItem = x;
        SetTitle(x.FlatName());
        SetStatus("Download");
    }

    /// <summary>
    /// 开始下载
    /// </summary>
    /// <param name="x">是否静默下载</param>
    public void ChangeSelection(bool x)
    {
        // Queued jobs are matched by title, so two entries with the same flat name count as one. x
        // set to true suppresses the notices.
        if (DownloadQueue.Contains(GetTitle()))
        {
            if (!x)
            {
	            NoticeDialog.ShowNotice(StringTable.GetDownloadTitle(), StringTable.GetAlreadyQueuedMessage());
            }
            
            return;
        }
        SetChecked(false);
        
        // 检查文件是否存在于本地
        if (!_materialPackageItem.NeedsFetch())
        {
            SetStatus("Downloading ...");
            SetChecked(true);
            
            if (!x)
            {
	            ControlFactory.ShowMessageDialog(GetTitle() + StringTable.GetAlreadyDownloadedSuffix(), StringTable.GetDownloadTitle(), "", null, null);
            }

            return;
        }
        
        // 开始下载媒体包
        var materialPackage = new DownloadJob();
        materialPackage.Name = GetTitle();
        materialPackage.Folder = AppState2.UserDataDir;
        // The single file entry maps the lecture entry's export path to a name made of its last
        // segment, the URL separator and its title.
        materialPackage.Files[_materialPackageItem.ExportPath()] = _materialPackageItem.LastSegment() + StringTable.GetUrlSeparator() + _materialPackageItem.Title;
        materialPackage.Callback =  complete;
        materialPackage.Progress = new Progress<double>(percentage);
        SetStatus(StringTable.GetQueuedStatus());
        DownloadQueue.Enqueue(materialPackage);
    }


    private void complete(ParameterBag ex)
    {
        if (ex.GetFlag())
        {
            // Checked is set before the status, so an Updated handler that reads IsChecked already
            // sees the finished state.
            SetChecked(true);
            SetStatus("Downloading ...");
            NoticeDialog.ShowNotice(StringTable.GetDownloadTitle(), ex.GetText());
        }
        else
        {
            // Failure restores the initial Download text and leaves the item unchecked, so the
            // user can request it again.
            SetStatus("Download");
            ControlFactory.ShowMessageDialog(ex.GetText(), StringTable.GetDownloadTitle(), "", null, ActivityNames.Navigator);
        }
    }

    private void percentage(double x)
    {
        // x is a fraction from the progress reporter and is scaled by 100 before formatting, so
        // 0.25 becomes the formatted 25 plus a percent sign.
        var percentage = NumberFormatter.Format(x * 100d, 3) + "%";
        SetStatus(percentage);
    }
}
