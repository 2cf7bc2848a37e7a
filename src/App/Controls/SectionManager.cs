/*
 * Owns the list of section groups and the top-down panel that shows them. It also tracks the open
 * group and the selected item. Its setters enforce one open group and one selected item by
 * collapsing or deactivating the previous one. The constructors only link groups to the manager
 * and create the panel. Controls appear in the panel only through AddSection or RefreshSections.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.Controls;

internal class SectionManager
{
    //DisplayBoard
    private FlowLayoutPanel? grps;
    //１つのフォルダ階層
    private List<SectionGroup> mopbl;
    //開いているグループ
    private SectionGroup open;
    //どのアイテム
    private SectionItem what_item;
    //ロック
    private bool hkey;
    /// <summary>
    /// While locked, opening another section does not collapse the one already open.
    /// </summary>
    public bool IsLocked { get { return hkey; } set { hkey = value; } }
    //どの階層で何行あるか
    public List<SectionGroup> Sections { get { return mopbl; } }
    public SectionGroup ActiveSection
    {
        get { return open; }
        set
        {
            // Assigning null while a group is open also collapses that group, unless the manager
            // is locked.
            if (!IsLocked && open != null && !open.Equals(value))
            {
                open.Collapse();
            }
            open = value;
        }
    }
    public SectionItem ActiveItem
    {
        get { return what_item; }
        set
        {
            if (what_item != null && !what_item.Equals(value))
            {
                // The previous item is restyled and its group's IsActivated is cleared. Assigning
                // the same item again does nothing.
                what_item.OnDeactivated();
            }
            what_item = value;
        }
    }

    public SectionManager()
    {
        mopbl = new();
        this.Initialize();
    }
    //useMoreData
    public SectionManager(List<SectionGroup> m)
    {
        mopbl = m;
        this.Initialize();
    }
    //Menu初期化
    private void Initialize()
    {
        foreach (SectionGroup im in mopbl)
        {
            im.Manager = this;
        }
        grps = new Dialogs.WrapPanel
        {
            FlowDirection = FlowDirection.TopDown,
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            Margin = new Padding(0),
            Padding = new Padding(0)
        };
    }
    //１つ追加
    public void AddSection(SectionGroup th)
    {
        th.Manager = this;
        mopbl.Add(th);
        // Passing Count != 1 hides the separator of the first section added and shows it for all
        // later ones.
        grps.Controls.Add(th.BuildControl(mopbl.Count != 1));
    }
    public void RefreshSections()
    {
        grps.Controls.Clear();
        int go = 0;
        foreach (SectionGroup im in mopbl)
        {
            // Every group is rebuilt, and only the first has its separator hidden.
            grps.Controls.Add(im.BuildControl(go != 0));
            go++;
        }
    }
    public void ClearSections()
    {
        grps.Controls.Clear();
    }
    public Control GetPanel()
    {
        return grps;
    }
    //今開いているのがどのアイテムか
    public int GetActiveItemIndex()
    {
        // Returns -1 when no item has been selected. Otherwise it returns the item's position
        // within its own group.
        if (what_item is null) { return -1; }
        return what_item.GetIndex();
    }

    public int GetActiveSectionIndex()
    {
        // The section index comes from the selected item's group, not from ActiveSection. It is -1
        // when no item is selected.
        if (what_item is null) { return -1; }
        SectionGroup g = what_item.ParentSection;
        return mopbl.IndexOf(g);
    }
    //外部参照
    public int IndexOfSection(SectionGroup th)
    {
        return mopbl.IndexOf(th);
    }
}
