/*
 * Presents every unit's questions as one tree: each unit is a root node, nested branch nodes come
 * from the path each question splits into, and each question is a checkable leaf. The constructor
 * records each unit's question count and its starting offset in a running total. BuildTree appends
 * the leaves of all units to one flat list, m_Knobs. Callers pass a unit and a 1-based position;
 * ToGlobalIndex and ToGlobalIndexFor add the unit's offset, and one is subtracted to read m_Knobs.
 * m_CurrentUnit and m_SelectedNode carry state between calls, and the position-only methods do
 * nothing until a unit is set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Navigation;
using Admissions;
using Chat;
using Question = App.Navigation.Question;

namespace AnswerGrid
{
    internal partial class CategoryTreePanel : ReportPanelBase
    {
        public CategoryTreePanel(Dictionary<string, ExamRecord> slotSettings, Image unTriggeredLeaf, Image unTriggeredBranch,
                                 Image triggeredLeaf, Image triggeredBranchClosed, Image triggeredBranch)
        {
            m_CurrentUnit = StringTable.GetString3();

            m_UnTriggeredLeaf = unTriggeredLeaf;
            m_UnTriggeredBranch = unTriggeredBranch;
            m_TriggeredLeaf = triggeredLeaf;
            m_TriggeredBranchClosed = triggeredBranchClosed;
            m_TriggeredBranch = triggeredBranch;

            m_UnitKnobCnts = new Dictionary<string, int>();
            m_UnitBeginIdx = new Dictionary<string, int>();

            // Offsets come from a running sum. Unit A with 3 questions and unit B with 2 get begin
            // indexes 0 and 3, and a total of 5.
            m_TotalKnobCnt = 0;
            foreach (var unit in slotSettings.Keys)
            {
                m_UnitKnobCnts[unit] = slotSettings[unit].QuestionTotal;
                m_UnitBeginIdx[unit] = m_TotalKnobCnt;
                m_TotalKnobCnt += m_UnitKnobCnts[unit];
            }

            BuildTree(slotSettings);
        }

        protected void BuildTree(Dictionary<string, ExamRecord> slotSettings)
        {
            panel = new Panel
                    {
                        Width = 100, Height = 200,
                        AutoScroll = true
                    };

            m_Title = ControlFactory.CreateLabel(StringTable.GetPickerTitle(), 0, 0, 100, 0, FontSet.MediumBoldFont);
            m_Title.TextAlign = ContentAlignment.MiddleCenter;
            m_Title.Top = 40;
            m_Title.Left = 20;
            panel.Controls.Add(m_Title);

            m_ViewTree = new TreeView
                         {
                             Width = 100, Height = 200,
                             ItemHeight = 36,
                             Font = FontSet.MediumFont,
                             ForeColor = Theme.DefaultTextColor,
                             Top = m_Title.Bottom,
                             BorderStyle = BorderStyle.None,
                             ShowPlusMinus = true,
                             LabelEdit = false,
                             Cursor = Cursors.Hand
                         };

            // Images go in at fixed indexes that nodes refer to: 0 is m_UnTriggeredLeaf, 1 is that
            // image tinted with Theme.LinkColor, 2 is m_UnTriggeredBranch, 3 is m_TriggeredLeaf
            // and 4 is its tinted copy. The expand and collapse handlers use indexes 2 and 0, so
            // this order must be kept.
            ImageList unCheckedImages = new ImageList();
            var size = new Size(32, 32);
            unCheckedImages.ImageSize = size;
            unCheckedImages.Images.Add(ImageExtensions.ResizeImage(m_UnTriggeredLeaf, size, true));
            unCheckedImages.Images.Add(ImageExtensions.ApplyColorOverlay(ImageExtensions.ResizeImage(m_UnTriggeredLeaf, size, true),
                                                                         Theme.LinkColor));
            unCheckedImages.Images.Add(ImageExtensions.ResizeImage(m_UnTriggeredBranch, size, true));
            unCheckedImages.Images.Add(ImageExtensions.ResizeImage(m_TriggeredLeaf, size, true));
            unCheckedImages.Images.Add(ImageExtensions.ApplyColorOverlay(ImageExtensions.ResizeImage(m_TriggeredLeaf, size, true),
                                                                         Theme.LinkColor));
            m_ViewTree.ImageList = unCheckedImages;
            m_ViewTree.ImageIndex = 0;
            m_ViewTree.NodeMouseClick += OnNodeClick;
            m_ViewTree.AfterExpand += OnAfterExpand;
            m_ViewTree.AfterCollapse += OnAfterCollapse;

            ImageList checkedImages = new ImageList();
            checkedImages.ImageSize = size;
            checkedImages.Images.Add(ImageExtensions.ResizeImage(m_TriggeredBranchClosed, size, true));
            checkedImages.Images.Add(ImageExtensions.ResizeImage(m_TriggeredBranch, size, true));
            m_ViewTree.StateImageList = checkedImages;

            panel.Controls.Add(m_ViewTree);

            m_Knobs = new List<CheckableTreeNode>();

            // Leaves are appended unit by unit in the order this dictionary yields its keys, while
            // the offsets in m_UnitBeginIdx were assigned by enumerating slotSettings. Global
            // indexes reach the right leaf only while both enumerations list the units in the same
            // order.
            foreach (var unit in m_UnitKnobCnts.Keys)
            {
                TreeNode unitNode = new TreeNode(unit);
                unitNode.ImageIndex = 0;
                m_ViewTree.Nodes.Add(unitNode);

                // The branch cache is per unit. Equal paths under two units build separate
                // branches, while questions in the same unit share them.
                Dictionary<string, TreeNode> parents = new Dictionary<string, TreeNode>();

                int subCnt = m_UnitKnobCnts[unit];

                List<CheckableTreeNode> knobListByUnit = new List<CheckableTreeNode>();

                for (int j = 0; j < subCnt; j++)
                {
                    // The last element names the leaf and any earlier elements are its ancestor
                    // branches. A one-element result puts the leaf straight under the unit node.
                    string[] heirarchy = slotSettings[unit].Questions[j].SplitOptions(j);
                    string subUnit = heirarchy[heirarchy.Length - 1];

                    TreeNode parentNode = null;

                    if (heirarchy.Length == 1)
                    {
                        parentNode = unitNode;
                    }
                    else
                    {
                        parentNode = BuildHeirarchy(unitNode, new List<string>(heirarchy).GetRange(0, heirarchy.Length - 1),
                                                    parents);
                    }

                    CheckableTreeNode knobNode = new CheckableTreeNode { Text = subUnit };
                    knobNode.ImageIndex = 0;
                    // The Tag stores the unit and the 1-based position, so a click maps back to
                    // the item without searching m_Knobs.
                    knobNode.Tag = new KeyValuePair<string, int>(unit, j + 1);

                    parentNode.Nodes.Add(knobNode);

                    knobListByUnit.Add(knobNode);
                }
                m_Knobs.AddRange(knobListByUnit);
            }
        }

        /// <summary>
        /// A collapsed node shows image 0 in both its normal and selected state, so selecting it
        /// does not swap the picture.
        /// </summary>
        private void OnAfterCollapse(object sender, TreeViewEventArgs e)
        {
            e.Node.SelectedImageIndex = 0;
            e.Node.ImageIndex = 0;
        }

        /// <summary>
        /// An expanded node shows image 2 in both states, and OnAfterCollapse restores 0.
        /// </summary>
        private void OnAfterExpand(object sender, TreeViewEventArgs e)
        {
            e.Node.SelectedImageIndex = 2;
            e.Node.ImageIndex = 2;
        }

        private void OnNodeClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Unit and branch nodes are plain TreeNodes, so clicking one only expands or collapses
            // it. Only leaves go on to the filter and selection path.
            var knob = e.Node as CheckableTreeNode;
            if (knob == null)
            {
                e.Node.Toggle();
                return;
            }

            KeyValuePair<string, int> uniqueVal = (KeyValuePair<string, int>)knob.Tag;
            OnNodeClick(knob, uniqueVal.Key, uniqueVal.Value);
        }

        /// <summary>
        /// Returns the node for a path of branch labels, creating missing ancestors by recursion
        /// and caching each node under its full joined path. For [X, Y] with an empty cache, it
        /// creates Y, recurses with [X] to create X under the parent, then adds Y under X. A later
        /// call for [X, Y] or [X] returns the cached node. An empty path returns parent itself.
        /// </summary>
        private TreeNode BuildHeirarchy(TreeNode parent, List<string> heirarchy, Dictionary<string, TreeNode> nodes)
        {
            if (heirarchy.Count == 0)
            {
                return parent;
            }

            string path = string.Join(StringTable.GetString5(), heirarchy);

            if (nodes.ContainsKey(path))
            {
                return nodes[path];
            }

            TreeNode branch = new TreeNode(heirarchy[heirarchy.Count - 1]);
            branch.ImageIndex = 0;
            nodes[path] = branch;

            if (heirarchy.Count == 1)
            {
                parent.Nodes.Add(branch);
            }
            else
            {
                TreeNode lastParent = BuildHeirarchy(parent, heirarchy.GetRange(0, heirarchy.Count - 1), nodes);
                lastParent.Nodes.Add(branch);
            }

            return branch;
        }

        /// <summary>
        /// Uses the current unit's offset. With unit B starting at 3, position 2 gives 5, which
        /// callers read as m_Knobs[4].
        /// </summary>
        public int ToGlobalIndex(int position)
        {
            return m_UnitBeginIdx[m_CurrentUnit] + position;
        }

        public int ToGlobalIndexFor(string unit, int position)
        {
            return m_UnitBeginIdx[unit] + position;
        }

        /// <summary>
        /// Maps a 1-based global index back to a unit and position by keeping the last unit whose
        /// begin index is below it. With A at 0 and B at 3, index 3 stops at B and returns A with
        /// position 3, while index 4 passes B and returns B with position 1. An index of 0 or less
        /// stops at the first unit and returns the initial unit value with position 0.
        /// </summary>
        public KeyValuePair<string, int> ToCategoryItem(int index)
        {
            string unit = StringTable.GetString3();
            int position = 0;
            foreach (var curUnit in m_UnitBeginIdx.Keys)
            {
                int beginIdx = m_UnitBeginIdx[curUnit];
                if (beginIdx >= index)
                {
                    break;
                }

                unit = curUnit;
                position = index - beginIdx;
            }

            return new KeyValuePair<string, int>(unit, position);
        }

        /// <summary>
        /// An accepted click also makes the leaf's unit the current unit, so later SetIndex calls
        /// work relative to it. When ItemFilter is missing or returns anything but true, nothing
        /// changes.
        /// </summary>
        private void OnNodeClick(CheckableTreeNode knob, string unit, int position)
        {
            if (ItemFilter?.Invoke(unit, position) != true)
            {
                return;
            }

            SetCategory(unit);
            if (m_SelectedNode != null)
            {
                m_SelectedNode.SetIsActive(false);
            }
            knob.SetIsActive(true);
            m_SelectedNode = knob;
        }

        public override void SetSize(Size size)
        {
            panel.Width = size.Width;
            panel.Height = size.Height;

            // The tree width follows the title's 20 pixel inset. Its height is what remains below
            // its top, minus a 20 pixel gap. For a height of 400 and a tree top of 60, it gets
            // 320.
            Size labelSize = new Size(size.Width - 20, size.Height);
            m_Title.Width = labelSize.Width - m_Title.Left;
            m_Title.Invalidate();

            m_ViewTree.Width = labelSize.Width;
            m_ViewTree.Height = labelSize.Height - m_ViewTree.Top - 20;
        }

        protected void SetCategory(string unit)
        {
            m_CurrentUnit = unit;
        }

        public override void SetHeader(string unit, int position)
        {
            if (m_SelectedNode != null)
            {
                m_SelectedNode.SetIsActive(false);
            }
            SetCategory(unit);
            int nodeIdx = ToGlobalIndex(position);
            // The global index is 1-based, hence the minus one. A position past the unit's count
            // reads a leaf of the next unit, or throws past the end of the list.
            m_Knobs[nodeIdx - 1].SetIsActive(true);
            m_SelectedNode = m_Knobs[nodeIdx - 1];
        }

        public override void SetIndex(int position)
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }

            if (m_SelectedNode != null)
            {
                m_SelectedNode.SetIsActive(false);
            }

            int nodeIdx = ToGlobalIndex(position);
            m_Knobs[nodeIdx - 1].SetIsActive(true);

            m_SelectedNode = m_Knobs[nodeIdx - 1];
        }

        /// <summary>
        /// Fades the leaf and then recounts, since Reset counts the same faded flag.
        /// </summary>
        public override void SetIndexVisible(int position, bool isWatch)
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }
            int nodeIdx = ToGlobalIndex(position);
            m_Knobs[nodeIdx - 1].SetIsFaded(isWatch);
            Reset();
        }

        /// <summary>
        /// Looks up by the given unit rather than the current one, so any leaf can be updated. The
        /// check box and score appear only when isEnable is true, and the faded flag follows
        /// whether the question has an answer.
        /// </summary>
        public override void AddRow(string unit, int position, Question question, bool isEnable)
        {
            int nodeIdx = ToGlobalIndexFor(unit, position);

            CheckableTreeNode knob = m_Knobs[nodeIdx - 1];
            knob.SetShowCheckBox(isEnable);
            if (isEnable)
            {
                knob.SetCheckProgress((float) question.GetScore());
            }
            knob.SetIsFaded(question.HasAnswer());
            Reset();
        }

        /// <summary>
        /// Counts faded leaves across the whole m_Knobs list, covering every unit, and writes that
        /// count and the list size into the title. With 5 leaves in all and 2 faded, the format
        /// receives 2 and 5. Nothing happens while no current unit is set.
        /// </summary>
        public override void Reset()
        {
            if (string.IsNullOrEmpty(m_CurrentUnit))
            {
                return;
            }

            List<CheckableTreeNode> knobsByUnit = m_Knobs;

            int selectableSlots = knobsByUnit.Count;
            int chosenSlots = 0;

            foreach (var knob in knobsByUnit)
            {
                chosenSlots += knob.GetIsFaded() ? 1 : 0;
            }

            m_Title.Text = string.Format(StringTable.GetSelectedCountFormat(), chosenSlots, selectableSlots);
            m_Title.Invalidate();
        }

        /// <summary>
        /// Does what AddRow does and also sets the review-based priority. It refreshes only this
        /// leaf and leaves the title count alone.
        /// </summary>
        public override void AddItem(string unit, int position, Question question, bool isEnable)
        {
            int nodeIdx = ToGlobalIndexFor(unit, position);
            CheckableTreeNode knob = m_Knobs[nodeIdx - 1];
            knob.SetShowCheckBox(isEnable);
            if (isEnable)
            {
                knob.SetCheckProgress((float) question.GetScore());
                knob.SetPriority(question.GetReviews());
            }
            knob.SetIsFaded(question.HasAnswer());
            knob.RefreshState();
        }
    }
}
