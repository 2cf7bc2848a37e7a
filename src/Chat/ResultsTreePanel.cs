/*
 * Shows a browser of questions from the first section of an exam catalog. A header holds a
 * language combo and a word combo, and below it a tree of question paths sits beside a WebBrowser
 * that renders the selected question. Picking a language refills the word combo from that group's
 * topic ids. Picking a word rebuilds the tree, mapping each question to the leaf node built from
 * its '/'-separated option path. Selecting a leaf looks the question up in nodeQuestions and
 * writes wrapped HTML into the browser, or paid-content text for unregistered users on matching
 * paths.
 */
using App.Controls;
using Dialogs;
using AiChat;
using Admissions;
using App.Navigation;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Linq;
using ZenteVia.Properties;
using System.Drawing;

using ZenteVia;
using Newtonsoft.Json;
using Question = App.Navigation.Question;

namespace Chat
{
    class ResultsTreePanel
    {
        /// <summary>
        /// Set only by the TopBar constructor; Refresh closes it.
        /// </summary>
        public TopBar Host;
        /// <summary>
        /// Receives the header and body panels; its size when Initialize runs fixes the size of
        /// every child built here.
        /// </summary>
        public Panel Container;

        private Panel headerPanel;
        private ComboBox languageCombo;
        private ComboBox wordCombo;

        private TreeView tree;
        private WebBrowser browser;

        private int panelWidth;
        private int panelHeight;

        
        private const int HeaderHeight = 36;
        private const int TreeWidth = 240;


        private ContentPackage package;

        /// <summary>
        /// Links each leaf node to the question it displays. Nodes that are only path prefixes have
        /// no entry, so ShowNode ignores them. It is cleared and refilled on every word change.
        /// </summary>
        private Dictionary<TreeNode, Question> nodeQuestions = new Dictionary<TreeNode, Question>();


        /// <summary>
        /// Puts the support phone and the vocabulary-browser caption into the host title, then
        /// builds inside the host's content control.
        /// </summary>
        public ResultsTreePanel(TopBar host)
        {
            Host = host;
            host.Title.Text = AppState.SupportPhone + Resources.QP_VOCAB_BROWSER;
            Initialize(host.ContentControl as Panel);
        }

        public ResultsTreePanel(Panel panel)
        {
            Initialize(panel);
        }

        /// <summary>
        /// The package is loaded before Build because BuildHeader fills the language combo from it.
        /// Width and height are read once here and all child sizes derive from them: a 1000×600
        /// container gives a 1000×36 header, a 240×564 tree and a 760×564 browser starting at left
        /// 240.
        /// </summary>
        private void Initialize(Panel panel)
        {
            package = new ExamCatalog(AppState.ArchiveFolderPath, AppState.AuthorId, true).FirstSection();

            Container = panel;

            panelWidth = Container.Width;
            panelHeight = Container.Height;


            Build();

        }

        private void Build()
        {
            BuildHeader();
            BuildBody();
        }

        private void BuildHeader()
        {
            headerPanel = new Panel() { Width = panelWidth, Height = HeaderHeight, Top = 0, Left = 0, BackColor = Theme.SecondaryColor };

            languageCombo = ControlFactory.CreateComboBox(150, 0, 0, FontSet.MediumFont);
            // Languages come from the package's file names; Sorted then keeps them in alphabetical
            // order.
            languageCombo.Items.AddRange((object[])package.GetFileNames().ToArray());
            languageCombo.Sorted = true;
            var languageToggle = new SplitToggleControl(languageCombo) { Text = Resources.QQ_SELECT_LANGUAGE, Font = FontSet.MediumFont };
            languageToggle.AccentColor(Theme.SecondaryColor);
            languageToggle.Width = 300;
            languageToggle.Height = 32;
            languageToggle.ForeColor = Color.White;
            languageToggle.CornerRadius(10);
            languageToggle.Left = 20;
            languageToggle.SplitPercent(25);


            wordCombo = ControlFactory.CreateComboBox(150, 0, 0, FontSet.MediumFont); 
            var wordToggle = new SplitToggleControl(wordCombo) { Text = Resources.QT_SELECT_WORD, Font = FontSet.MediumFont };
            wordToggle.AccentColor(Theme.SecondaryColor);
            wordToggle.Width = 200;
            wordToggle.Height = 32;
            wordToggle.ForeColor = Color.White;
            wordToggle.CornerRadius(10);
            wordToggle.Left = 20;
            wordToggle.SplitPercent(40);

            // Handlers are attached only after both combos exist, since OnLanguageChanged writes
            // to wordCombo. No item is selected here, so the tree stays empty until the user picks
            // a language.
            languageCombo.SelectedIndexChanged += OnLanguageChanged;
            wordCombo.SelectedIndexChanged += OnWordChanged;

            headerPanel.Controls.Add(languageToggle);
            headerPanel.Controls.Add(wordToggle);

            ControlLayoutHelpers.ArrangeChildrenHorizontally(headerPanel, true);
            // Width is set again after arranging, so the header spans the container whatever width
            // the helper left it with.
            headerPanel.Width = panelWidth;
            Container.Controls.Add(headerPanel);
        }
        private void BuildBody()
        {
            var bodyPanel = new Panel() { Width = panelWidth, Height = panelHeight - HeaderHeight, Top = HeaderHeight };

            tree = new TreeView() { Width = TreeWidth, Height = panelHeight - HeaderHeight, Font = FontSet.MediumFont, BackColor = Color.WhiteSmoke, BorderStyle = BorderStyle.None, ShowLines = false, ShowPlusMinus = false, ShowRootLines = false };

            browser = new WebBrowser() { Width = panelWidth - TreeWidth, Height = panelHeight - HeaderHeight, Left = TreeWidth, WebBrowserShortcutsEnabled = false, ScriptErrorsSuppressed = true, IsWebBrowserContextMenuEnabled = false };
            browser.DocumentText = Resources.Empty;

            // The order in which images are added fixes the indices the handlers use: 0 is
            // collapsed, 1 is a selected leaf and 2 is expanded. Indices 0 and 1 are the same
            // picture tinted with different theme colors.
            var imageList = new ImageList();

            var iconSize = 20;
            imageList.ImageSize = new Size(iconSize, iconSize);

            var collapsedImage = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.selected_node_img
                            .ResizeImage(new Size(iconSize, iconSize), true), Theme.DarkGrayShade);

            var selectedImage = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.selected_node_img
                    .ResizeImage(new Size(iconSize, iconSize), true), Theme.PanelBaseColor);

            var expandedImage = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.expanded_node_img
                .ResizeImage(new Size(iconSize, iconSize), true), Theme.DarkGrayShade);

            imageList.Images.Add(collapsedImage);
            imageList.Images.Add(selectedImage);
            imageList.Images.Add(expandedImage);


            tree.ImageList = imageList;

            // Selection drives the browser; expanding and collapsing only swap icons.
            tree.AfterSelect += OnAfterSelect;
            tree.AfterExpand += OnAfterExpand;
            tree.AfterCollapse += OnAfterCollapse;


            bodyPanel.Controls.Add(tree);
            bodyPanel.Controls.Add(browser);

            Container.Controls.Add(bodyPanel);
        }
        private void OnAfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Both indices are set, so the node shows the same icon whether or not it is selected.
            e.Node.ImageIndex = 0;
            e.Node.SelectedImageIndex = 0;
        }
        private void OnAfterExpand(object sender, TreeViewEventArgs e)
        {
            e.Node.ImageIndex = 2;
            e.Node.SelectedImageIndex = 2;
        }
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowNode(e.Node);
        }

        /// <summary>
        /// A leaf B under A has FullPath A\B, because FullPath joins node labels with the tree's
        /// PathSeparator (a backslash by default). That path is upper-cased into the page and also
        /// checked by IsAccessible.
        /// </summary>
        private void ShowNode(TreeNode node)
        {
            if (!nodeQuestions.ContainsKey(node))
                return;

            Question question = nodeQuestions[node];

            string doc = question.Text;

            if (question.HasSolution())
            {
                // With a solution, IB_HW_MSG takes the upper-cased path, the text and the
                // solution; otherwise IC_HW_MSG takes only the path and the text. Either is
                // replaced by PAID_CONTENT when IsAccessible fails.
                doc = IsAccessible(node.FullPath) ? string.Format(Resources.IB_HW_MSG, node.FullPath.ToUpper(), question.Text, question.Solution) : Resources.PAID_CONTENT;
            }
            else
            {
                doc = IsAccessible(node.FullPath) ? string.Format(Resources.IC_HW_MSG, node.FullPath.ToUpper(), question.Text) : Resources.PAID_CONTENT;
            }

            browser.DocumentText = WrapHtml(doc);
        }

        private bool IsAccessible(string path)
        {
            // Registered users see every path. Otherwise a path is blocked when its lower-cased
            // form contains Resources.QZ_PREM.
            return AppState.IsRegistered || !path.ToLower().Contains(Resources.QZ_PREM);
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {

            string cur = languageCombo.Text;
            // Empty text means no language is chosen; returning leaves the word list untouched.
            if (cur.Length == 0)
                return;
            QuizSet quizSet = package.TheoryBank.FindGroup(cur);
            // The current word is remembered before clearing, so switching language keeps the same
            // word whenever the new group also has it.
            var previous = wordCombo.Text;
            wordCombo.Items.Clear();
            wordCombo.Items.AddRange((object[])quizSet.TopicIds);
            if (quizSet.TopicIds.Contains(previous))
            {
                wordCombo.Text = previous;
                return;
            }
            // Falls back to the first topic. The index change raises SelectedIndexChanged, which
            // runs OnWordChanged and reloads the tree.
            wordCombo.SelectedIndex = 0;
        }


        private void OnWordChanged(object sender, EventArgs e)
        {
            string cur = languageCombo.Text;
            var word = wordCombo.Text;
            // Tree and browser are cleared before the empty check, so questions from the previous
            // word never stay visible, even when nothing new loads.
            tree.Nodes.Clear();
            browser.DocumentText = Resources.Empty;
            if (cur.Length == 0 || word.Length == 0)
                return;
            LoadQuestions(cur, word);
        }


        private void LoadQuestions(string language, string word)
        {
            QuizSet quizSet = package.TheoryBank.FindGroup(language);
            // The topic is made active on the group before the ExamRecord is built from it.
            quizSet.SetActiveTopic(word);
            nodeQuestions.Clear();
            var questions = new ExamRecord(quizSet, false, true, true, false).Questions;
            // Local to each load, so path keys from an earlier word never reach nodes of the
            // cleared tree.
            var nodes = new Dictionary<string, TreeNode>();

            TreeNode first = null;

            foreach (var item in questions)
            {
                var paths = item.GetOptions().Split('/');
                var lastNode = GetOrCreateNode(nodes, paths);
                // Two questions with the same path share one node, and the later question replaces
                // the earlier one in nodeQuestions.
                nodeQuestions[lastNode] = item;
                lastNode.SelectedImageIndex = 1;
				if (first == null)
					first = lastNode;
            }
            // ExpandAll raises AfterExpand for every parent node, giving each one icon 2.
            tree.ExpandAll();
			
			// Setting SelectedNode raises AfterSelect, so the first question appears at once. When
			// there are no questions, first stays null and the browser stays blank.
			tree.SelectedNode = first;
        }

        /// <summary>
        /// Builds missing ancestors recursively, shortest prefix first. Keys are the segments
        /// joined with Resources.SLASH, so the same segment list always maps to the same node. For
        /// A/B/C it creates root A, then B under it, then C; a later A/B/D finds A-B in the
        /// dictionary and adds only D.
        /// </summary>
        private TreeNode GetOrCreateNode(Dictionary<string, TreeNode> nodes, string[] paths)
        {
            var len = paths.Length;

            var thisNodePath = string.Join(Resources.SLASH, paths);
            if (nodes.ContainsKey(thisNodePath))
                return nodes[thisNodePath];

            // A single segment becomes a root in tree.Nodes; this is where the recursion stops.
            if (len == 1)
            {
                var node = new TreeNode(paths[0]);
                node.ImageIndex = 0;
                tree.Nodes.Add(node);
                nodes[thisNodePath] = node;
                return node;
            }

            var last = paths[len - 1];
            var parentPaths = paths.Take(len - 1).ToArray();

            var lastNode = GetOrCreateNode(nodes, parentPaths);

            var thisNode = new TreeNode(last);
            thisNode.ImageIndex = 0;

            nodes[thisNodePath] = thisNode;
            lastNode.Nodes.Add(thisNode);
            return thisNode;
        }

        private string WrapHtml(string content)
        {
            // Puts a fragment between the opening and closing document resources so the browser
            // receives a whole page.
            return Resources.QU_HTML_DOC_TAGS + content + Resources.QW_HTML_DOC_TAGS;
        }

        public void Refresh(AnimationBase animation = null)
        {
            // Host is null when the panel was built with the Panel constructor.
            Host.Close(animation);
        }

    }
}
