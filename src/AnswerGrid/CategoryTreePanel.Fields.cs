/*
 * Holds the tree panel's state: the TreeView and its list of checkable nodes, a begin index and
 * node count per unit plus a total count, the selected node and current unit, and leaf and branch
 * images for the untriggered and triggered states.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace AnswerGrid
{
    internal partial class CategoryTreePanel
    {
        private Label m_Title;
        private TreeView m_ViewTree;
        private List<CheckableTreeNode> m_Knobs;
        private CheckableTreeNode m_SelectedNode;
        private string m_CurrentUnit;
        private Dictionary<string, int> m_UnitBeginIdx;
        private Dictionary<string, int> m_UnitKnobCnts;
        private int m_TotalKnobCnt;
        private Image m_UnTriggeredLeaf;
        private Image m_UnTriggeredBranch;
        private Image m_TriggeredLeaf;
        private Image m_TriggeredBranchClosed;
        private Image m_TriggeredBranch;
    }
}
