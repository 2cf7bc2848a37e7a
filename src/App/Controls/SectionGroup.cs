/*
 * Builds one collapsible menu section and tracks whether it is open. The built control is a
 * top-down panel holding a separator line, the header's control and a panel of item controls.
 * BuildControl must run before Expand or Collapse, because those use the item panel it creates.
 * Manager must be set before Toggle or Activate. Toggling changes the manager's ActiveSection, and
 * the manager in turn collapses whichever group was open before. Activating an item goes through
 * the manager's ActiveItem, so only one item is tracked as selected at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls;

class SectionGroup
{
    //見出し・区切り線・アイテムを並べるFLP
    private FlowLayoutPanel? destn;
    //アイテムを並べるFLP
    private FlowLayoutPanel? basic2;
    //区切り線
    private LabeledDivider? ld;
    //上のつまみメニューを表すもの
    public SectionHeader Header
    {
        get; set;
    }
    //アイテムが選ばれているかどうか
    public bool IsActivated
    {
        get; set;
    }
    //ラインの色
    public Color SeparatorColor
    {
        get; set;
    }
    //表示するリストボックス　カテゴリー
    public List<SectionItem> Items
    {
        get; set;
    }
    //ラインの高さ
    public int SeparatorHeight
    {
        get; set;
    } = 1;
    //開かれているかどうか
    public bool IsExpanded
    {
        get; private set;
    }
    //管理するメニュー
    public SectionManager Manager
    {
        get; set;
    }
    public SectionGroup(SectionHeader stop)
    {
        Header = stop;
        Items = new List<SectionItem>();
    }

    public SectionGroup(SectionHeader stop, List<SectionItem> cast)
    {
        Header = stop;
        Items = cast;
    }
    //他の初期化
    private void Initialize()
    {
        // The parent links are refreshed on every build, so items added straight to the Items list
        // are still linked.
        Header.ParentSection = this;
        foreach (SectionItem to in Items)
        {
            to.ParentSection = this;
        }
        // Calling this again reuses the panels but empties them (an open group's items are added
        // back); BuildControl then re-adds the header and item panel in order.
        if (destn != null)
        {
            basic2!.Controls.Clear();
            destn.Controls.Clear();
            destn.Controls.Add(ld);
            if (IsExpanded)
            {
                // Expand returns early when the flag is already set, so clearing it first forces
                // the item controls to be rebuilt.
                IsExpanded = false;
                Expand();
            }
        }
        else
        {
            // This outer panel is created only once; later builds reuse it.
            destn = new Dialogs.WrapPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0),
                Padding = new Padding(0),
            };
            basic2 = new Dialogs.WrapPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Left = 0,
                Visible = true
            };

            ld = new LabeledDivider
            {
                Height = SeparatorHeight,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Top = 0,
                Left = 0,
                Width = 10
            };
            // SeparatorColor and SeparatorHeight are read only here, when the separator is first
            // made. Changing them after the first BuildControl has no effect on it.
            ld.LineColor(SeparatorColor);
            ld.TextGap(SeparatorHeight);
            destn.Controls.Add(ld);
        }
    }
    //アイテムの追加
    public void AddItem(SectionItem items)
    {
        items.ParentSection = this;
        Items.Add(items);
        if (IsExpanded)
        {
            // Clearing the flag before calling Expand rebuilds the open list so the new item
            // appears at once.
            IsExpanded = false;
            Expand();
        }
    }
    public SectionItem GetItemAt(int time)
    {
        // An index outside 0..Count-1 throws, because the List indexer is used directly.
        return Items[time];
    }
    public int GetItemCount()
    {
        return Items.Count;
    }
    //開く
    public void Expand()
    {
        if (IsExpanded) { return; }
        // Expanding calls BuildItemControl on every item, which creates a new control for each one
        // rather than reusing the old ones.
        basic2!.Controls.Clear();
        basic2.Visible = true;
        foreach (SectionItem it in Items)
        {
            basic2.Controls.Add(it.BuildItemControl());
        }
        IsExpanded = true;
        Header.ApplyExpanded(IsExpanded);
    }
    //閉じる
    public void Collapse()
    {
        if (!IsExpanded) { return; }
        basic2!.Controls.Clear();
        basic2.Visible = false;
        IsExpanded = false;
        Header.ApplyExpanded(IsExpanded);
    }
    //外部から参照
    public Control BuildControl(bool cent = true)
    {
        // The order in the panel is always separator, then header, then items, because Initialize
        // leaves only the separator in place.
        Initialize();
        Control? trans = Header.GetControl();
        destn!.Controls.Add(trans!);
        // The separator is sized to the header's width. cent hides it, and the manager passes
        // false for the first group only.
        ld!.Width = trans!.ClientSize.Width;
        ld.Visible = cent;
        ld.Invalidate();
        destn.Controls.Add(basic2!);
        return destn;
    }
    //開閉を切り替える
    public void Toggle()
    {
        if (IsExpanded)
        {
            Collapse();
            // Setting null makes the manager forget this group without collapsing it, since it is
            // already collapsed.
            Manager.ActiveSection = null;
        }
        else
        {
            Expand();
            Manager.ActiveSection = this;
        }
    }
    //アイテムを選ばれた状態にする
    public void Activate(SectionItem def)
    {
        IsActivated = true;
        // The manager's setter deactivates the previously tracked item before storing this one.
        Manager.ActiveItem = def;
    }
    public int IndexOfItem(SectionItem def)
    {
        return Items.IndexOf(def);
    }
    public int GetManagerIndex()
    {
        return Manager.IndexOfSection(this);
    }
}
