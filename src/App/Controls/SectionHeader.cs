/*
 * Base class for a section's header. The UI is created once through the subclass's
 * CreateHeaderControl and then cached. Toggle requests are passed up to the owning group.
 */
using System.Windows.Forms;

namespace App.Controls;

abstract class SectionHeader
{
    //自身のUI
    protected Control? gui;
    //親のグループ
    private SectionGroup? __parent;
    //状態
    protected bool kind;

    //基礎の初期化
    public abstract Control CreateHeaderControl();
    //切り替え
    public abstract void Toggle();
    //開閉に合わせて表示を変える
    public abstract void ApplyExpanded(bool opens);
    //見出しの幅
    protected int z_width_size = 250;
    //見出しの高さ
    protected int sort_time = 60;

    public bool IsExpanded
    {
        get { return kind; }
    }

    public int ItemWidth
    {
        get { return z_width_size; }
        set { z_width_size = value; }
    }
    public int ItemHeight
    {
        get { return sort_time; }
        set { sort_time = value; }
    }

    public SectionGroup ParentSection
    {
        get { return __parent; }
        set { __parent = value; }
    }
    public Control GetControl()
    {
        // The first call builds the control and later calls return the same instance, so
        // CreateHeaderControl runs at most once per header.
        if (gui is not null)
        {
            return gui;
        }
        gui = CreateHeaderControl();
        return gui;
    }
    protected virtual void OnToggleRequested()
    {
        // The group toggles itself and updates the manager. ParentSection must be set first, which
        // the group's build step does.
        __parent!.Toggle();
    }
}
