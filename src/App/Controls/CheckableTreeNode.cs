using System.Windows.Forms;

namespace App.Controls
{
    /// <summary>
    /// Question node of a category tree. Its image follows the tree's image list: 0 and 1 are the
    /// plain leaf and its highlighted form, 3 and 4 the answered leaf and its highlighted form.
    /// Active selects the highlighted form and Faded the answered one.
    /// </summary>
    public class CheckableTreeNode : TreeNode
    {
        private bool showCheckBox;
        private float checkProgress;
        private bool isActive;
        private bool isFaded;
        private int priority;

        public void SetShowCheckBox(bool value) { showCheckBox = value; }
        public void SetCheckProgress(float value) { checkProgress = value; }
        public void SetPriority(int value) { priority = value; }
        public void SetIsActive(bool value) { isActive = value; RefreshState(); }
        public void SetIsFaded(bool value) { isFaded = value; RefreshState(); }
        public bool GetIsFaded() { return isFaded; }

        public void RefreshState()
        {
            ImageIndex = (isFaded ? 3 : 0) + (isActive ? 1 : 0);
            SelectedImageIndex = ImageIndex;
        }
    }
}
