/*
 * Base class for a selectable menu item. Subclasses supply the control, the redraw and the styling
 * for each state. Setting IsActive runs the activation or deactivation hooks. Activation goes up
 * through the parent group to the manager, which deactivates the item selected before.
 */
using System;
using System.Windows.Forms;

namespace App.Controls;

abstract class SectionItem
{
    //自身のGUI
    protected Control? gui;
    //選ばれているかどうか
    protected bool _kind;
    //親クラス
    protected SectionGroup? __parent;
    //選ばれたときのイベント
    protected EventHandler? act;

    //Control作成メソッド
    public abstract Control CreateControl();

    public abstract void Refresh();
    //状態に合わせて表示を変える
    public abstract void ApplyState(bool opens);
    //アイテムの幅
    protected int z_width_size = 250;
    //アイテムの高さ
    protected int sort_time = 60;

    public int ItemWidth
    {
        get { return z_width_size; }
        // Changing either size triggers Refresh immediately, so the subclass must be able to
        // redraw before its control is built.
        set { z_width_size = value; this.Refresh(); }
    }

    public int ItemHeight
    {
        get { return sort_time; }
        set { sort_time = value; this.Refresh(); }
    }

    public SectionGroup ParentSection
    {
        get { return __parent; }
        set { __parent = value; }
    }
    public bool IsActive
    {
        get { return _kind; }

        set
        {
            if (value)
            {
                this.OnActivated();
            }
            else
            {
                this.OnDeactivated();
            }
            // The flag is stored after the hook runs, so inside OnActivated or OnDeactivated
            // IsActive still returns the old value.
            _kind = value;
        }
    }
    //GUIを作って返す
    public Control BuildItemControl()
    {
        // Every call creates a new control and replaces the cached one. GetCachedControl returns
        // only the most recent one.
        gui = CreateControl();
        return gui;
    }
    public virtual void OnActivated()
    {
        ApplyState(true);
        Refresh();
        // This reaches SectionManager.ActiveItem, which restyles the previously selected item.
        __parent!.Activate(this);
        // The handler receives null as its EventArgs.
        act?.Invoke(this, null!);
    }
    public virtual void OnDeactivated()
    {
        ApplyState(false);
        Refresh();
        // Only the group's flag is cleared here; the manager's ActiveItem is left unchanged.
        __parent!.IsActivated = false;
    }
    public int GetIndex()
    {
        return __parent!.IndexOfItem(this);
    }
    public Control GetCachedControl()
    {
        return gui!;
    }
}
