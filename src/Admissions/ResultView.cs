/*
 * Wraps a borderless, fill-docked TreeView in a fixed-size white panel that GetView hands to the
 * caller. ShowResults replaces the whole tree with the nested results, four levels deep.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using App.Navigation;

namespace Admissions
{
    /// <summary>
    /// Shows the course finder's results as a tree: institution category, institution kind,
    /// institution, then its courses in ranked order.
    /// </summary>
    class ResultView
    {
        private Panel view;
        private TreeView tree;

        public ResultView(int width, int height)
        {
            view = new Panel() { Width = width, Height = height, BackColor = Theme.WhiteColor };
            tree = new TreeView() { Dock = DockStyle.Fill, Font = FontSet.MediumFont, BorderStyle = BorderStyle.None };
            view.Controls.Add(tree);
        }

        public void ShowResults(Dictionary<string, Dictionary<string, Dictionary<string, List<Course>>>> results)
        {
            // Repainting is suspended while many nodes are added. Because the tree is cleared on
            // every call, nothing from earlier results remains.
            tree.BeginUpdate();
            tree.Nodes.Clear();
            foreach (var category in results)
            {
                TreeNode categoryNode = tree.Nodes.Add(category.Key);
                foreach (var kind in category.Value)
                {
                    TreeNode kindNode = categoryNode.Nodes.Add(kind.Key);
                    foreach (var institution in kind.Value)
                    {
                        TreeNode institutionNode = kindNode.Nodes.Add(institution.Key);
                        foreach (var course in institution.Value)
                        {
                            institutionNode.Nodes.Add(course.Code + " - " + course.GetSizeLabel());
                        }
                    }
                }
                // Only categories are expanded, so their kinds show while institutions and courses
                // stay folded until opened.
                categoryNode.Expand();
            }
            tree.EndUpdate();
        }

        public Control GetView()
        {
            return view;
        }
    }
}
