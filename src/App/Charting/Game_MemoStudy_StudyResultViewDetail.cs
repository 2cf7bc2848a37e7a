/*
 * Builds three WinForms views of a game's levels. StageSelectPanel shows one group's levels at a
 * time as a wrapping grid of LevelButton controls. ChapterTreePanel shows every group in a
 * TreeView, nesting level nodes under folder nodes built from each level's path segments. Both
 * panels pass clicks through selectionFilter before marking an item, keep one selected item that
 * is unmarked when another is marked, take 1-based level numbers, and rewrite a correct-of-total
 * header after updates. TestPage slides between a list of level buttons and a results view, gates
 * the test with start and result dialogs, and saves a score only when it beats the loaded best.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using ZenteVia;

using Controls2;
using GameCore;
using Localization;
using Resources2;
using Widgets;

namespace App.Charting
{
    internal partial class StageSelectPanel : ChapterPageBase
    {
        /// <summary>
        /// Keeps the caller's dictionary and key list by reference rather than copying them. Every
        /// name in outlineKeys must be a key in outlines, or BuildLayout throws
        /// KeyNotFoundException.
        /// </summary>
        public StageSelectPanel(Dictionary<string, int> outlines, List<String> outlineKeys) : base()
        {
            this.selectedGroup = Strings.sez();
            this.groupNames = new List<string>();
            this.levelCounts = outlines;
            this.groupNames = outlineKeys;
            // Buttons for every group are created here, but none is shown until ShowGroup fills
            // the flow panel.
            BuildLayout();
        }

        /// <summary>
        /// Creates all buttons for all groups up front and stores them per group in buttonsByGroup,
        /// so a button's state survives switching groups. The 100x200 panel size is only a starting
        /// value until ApplySize runs.
        /// </summary>
        protected void BuildLayout()
        {
            // Outline
            this.scrollPanel = new Panel { Width = 100, Height = 200, AutoScroll = true};
            this.headerLabel = ControlFactory.pdt(Strings.xxo(), 0, 0, 100, 0, AppFonts.nld);
            this.headerLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.headerLabel.Top = 20;
            this.headerLabel.Left = 20;
            this.scrollPanel.Controls.Add(this.headerLabel);

            // Placed directly under the header; it starts empty because ShowGroup adds one group's
            // buttons at a time.
            this.buttonFlow = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Top = this.headerLabel.Bottom};
            this.scrollPanel.Controls.Add(this.buttonFlow);

            this.buttonsByGroup = new Dictionary<string, List<LevelButton>>();
            Padding buttonMargin = new Padding(4, 4, 0, 0);

            // Iterates groupNames, so its order decides group order; a group with a count of zero
            // gets an empty list.
            for(int o = 0; o < this.groupNames.Count; o++)
            {
                string name = this.groupNames[o];
                int outlineGroup = this.levelCounts[name];
                List<LevelButton> buttonGroupList = new List<LevelButton>();
                for(int g = 0; g < outlineGroup; g ++)
                {
                    // The for-loop variable g is one shared variable, so without this copy every
                    // click handler would see its final value; j keeps each button's own index.
                    int j = g;
                    LevelButton pnAnsOutline = new LevelButton();
                    pnAnsOutline.ipc(g + 1);
                    pnAnsOutline.Width = 54;
                    pnAnsOutline.Height = 50;
                    pnAnsOutline.ipc(Palette.qnh);
                    pnAnsOutline.ipd(ChapterPageBase.iap);
                    pnAnsOutline.ipe(Color.WhiteSmoke);
                    pnAnsOutline.ipd(6);
                    pnAnsOutline.Margin = buttonMargin;
                    pnAnsOutline.Cursor = System.Windows.Forms.Cursors.Hand;
                    buttonGroupList.Add(pnAnsOutline);
                    // Passes a 1-based level number, so the button for g = 0 reports level 1.
                    pnAnsOutline.Click += (a, e) => this.HandleButtonClick(pnAnsOutline, name, j + 1);
                }

                this.buttonsByGroup[name] = buttonGroupList;
            }
        }

        /// <summary>
        /// Marks the clicked button only when selectionFilter exists and returns true; a null
        /// filter counts as a refusal. selectedGroup is not changed here.
        /// </summary>
        private void HandleButtonClick(LevelButton outlineButton, string key, int outlineNumber)
        {
            bool success = this.selectionFilter?.Invoke(key, outlineNumber) ?? false;
            if (!success)
                return;

            // Unmark previously selected outline
            if (this.selectedButton != null)
                this.selectedButton.ipd(false);

            outlineButton.ipd(true);
            this.selectedButton = outlineButton;
        }

        public override void ApplySize(Size containerSize)
        {
            // Outline
            this.scrollPanel.Width = containerSize.Width;
            this.scrollPanel.Height = containerSize.Height;

            // Keeps a 20-pixel margin: for a 400-pixel container the content width is 380 and the
            // header, starting at Left 20, gets 360.
            Size chapterSize = new Size(containerSize.Width - 20, containerSize.Height);
            this.headerLabel.Width = chapterSize.Width - this.headerLabel.Left;
            this.headerLabel.Invalidate();

            // A maximum height of 0 leaves the height unlimited, so the auto-sized flow panel
            // wraps its buttons at the content width and grows downward inside the scrolling
            // panel.
            this.buttonFlow.MaximumSize = new Size(chapterSize.Width, 0);
       }
   
        /// <summary>
        /// Controls.Clear only detaches the previous group's buttons; they stay in buttonsByGroup
        /// and can be re-added later. An unknown name throws KeyNotFoundException.
        /// </summary>
        protected void ShowGroup(string name)
        {
            this.selectedGroup = name;
            this.buttonFlow.Controls.Clear();
            this.buttonFlow.Controls.AddRange(this.buttonsByGroup[name].ToArray());
        }

        /// <summary>
        /// Shows the group before marking, because ShowGroup also sets selectedGroup, which later
        /// SelectIndex, SetButtonActive and UpdateTitle calls depend on. An outlineNumber of 0 or
        /// above the group's count throws ArgumentOutOfRangeException.
        /// </summary>
        public override void SelectLevel(string name, int outlineNumber)
        {
            // Unmark previously selected outline
            if (this.selectedButton != null)
                this.selectedButton.ipd(false);

            this.ShowGroup(name);

            List<LevelButton> btnGroup = this.buttonsByGroup[name];
            btnGroup[outlineNumber - 1].ipd(true);
            this.selectedButton = btnGroup[outlineNumber - 1];
        }

        /// <summary>
        /// Only valid after a group has been chosen. It re-marks within selectedGroup by 1-based
        /// number, so 3 selects the third button.
        /// </summary>
        public override void SelectIndex(int currOutlineNumber)
        {
            if (string.IsNullOrEmpty(this.selectedGroup))
            {
                return;
            }

            // Unmark previously selected outline
            if (this.selectedButton != null)
                this.selectedButton.ipd(false);

            // Mark currently selected outline
            this.buttonsByGroup[this.selectedGroup][currOutlineNumber - 1].ipd(true);
            this.selectedButton = this.buttonsByGroup[this.selectedGroup][currOutlineNumber - 1];
        }

        /// <summary>
        /// Works on selectedGroup without checking it, so a group must already have been shown.
        /// </summary>
        public override void SetButtonActive(int outlineNumber, bool isCorrect)
        {
            this.buttonsByGroup[this.selectedGroup][outlineNumber - 1].ipe(isCorrect);
            this.UpdateTitle();
        }

        /// <summary>
        /// Unlike RefreshButton, this does not invalidate the button; it recounts the header
        /// through UpdateTitle instead.
        /// </summary>
        public override void UpdateButton(string name, int outlineNumber, LevelState qsCfg, bool byInput)
        {
            LevelButton btn = this.buttonsByGroup[name][outlineNumber - 1];

            btn.ipc(byInput);
            if (byInput)
            {
                btn.ipc((float)qsCfg.oyc());
            }
            btn.ipe(qsCfg.oye());
            this.UpdateTitle();
        }

        /// <summary>
        /// Counts only the selected group's buttons whose ipm() is true. For example, 3 such
        /// buttons out of 10 format the header from the values 3 and 10.
        /// </summary>
        public override void UpdateTitle()
        {
            if (string.IsNullOrEmpty(this.selectedGroup))
            {
                return;
            }

            List<LevelButton> currOutlines = this.buttonsByGroup[this.selectedGroup];
            int totalQuestions = currOutlines.Count;
            int correctCount = 0;
            foreach (LevelButton btn in currOutlines)
            {
                correctCount += btn.ipm() ? 1 : 0;
            }
            this.headerLabel.Text = string.Format(Strings.xxp(), correctCount, totalQuestions);
            this.headerLabel.Invalidate();
        }

        /// <summary>
        /// Applies the same state as UpdateButton, also passes qsCfg.oxp() when byInput is set, and
        /// repaints this single button instead of recounting the header.
        /// </summary>
        public override void RefreshButton(string name, int outlineNumber, LevelState qsCfg, bool byInput)
        {
            LevelButton btn = this.buttonsByGroup[name][outlineNumber - 1];
            
            btn.ipc(byInput);
            if (byInput)
            {
                btn.ipc((float)qsCfg.oyc());
                btn.ipf(qsCfg.oxp());
            }
            btn.ipe(qsCfg.oye());
            btn.Invalidate();
        }
    }

    internal partial class ChapterTreePanel : ChapterPageBase
    {       
        /// <summary>
        /// Computes running offsets so each group's levels occupy a consecutive block in one flat
        /// numbering. For groups A with 3 levels and B with 4, A starts at 0, B at 3, and
        /// totalLevels ends at 7.
        /// </summary>
        public ChapterTreePanel(Dictionary<string, LevelData> origChapterQuestions, Image palette, Image tab, Image checkbox, Image unchecked_selected, Image uncheckedImage) : base()
        {
            this.selectedGroup = Strings.sez();
            this.stateOffImage = uncheckedImage;
            this.stateOnImage = unchecked_selected;
            this.levelImage = palette;
            this.completedImage = tab;
            this.lockedImage = checkbox;
            this.levelCounts = new Dictionary<string, int>();
            this.groupOffsets = new Dictionary<string, int>();
            this.totalLevels = 0;
            foreach (var chapName in origChapterQuestions.Keys)
            {
                this.levelCounts[chapName] = origChapterQuestions[chapName].pbv();
                this.groupOffsets[chapName] = this.totalLevels;
                this.totalLevels += this.levelCounts[chapName];
            }

            // BuildTree walks levelCounts in the same key order used for the offsets. This keeps
            // levelNodes[offset + n - 1] equal to level n of that group.
            BuildTree(origChapterQuestions);
        }

        /// <summary>
        /// The tree is sized to 100x200 here and resized later by ApplyTreeSize.
        /// </summary>
        protected void BuildTree(Dictionary<string, LevelData> origChapterQuestions)
        {
            this.scrollPanel = new Panel { Width = 100, Height = 200, AutoScroll = true };
            this.headerLabel = ControlFactory.pdt(Strings.xxo(), 0, 0, 100, 0, AppFonts.nld);
            this.headerLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.headerLabel.Top = 40;
            this.headerLabel.Left = 20;
            this.scrollPanel.Controls.Add(this.headerLabel);

            this.groupTree = new TreeView { Width = 100, Height = 200, ItemHeight = 36, Font = AppFonts.nlc, ForeColor = Palette.qmc, Top = this.headerLabel.Bottom, BorderStyle = BorderStyle.None, ShowPlusMinus = true, LabelEdit = false, Cursor = Cursors.Hand};
            ImageList imageList = new ImageList();
            var iconSize = new Size(32, 32);
            imageList.ImageSize = iconSize;
            // Image list positions matter: 0 is levelImage, 1 its tinted copy, 2 completedImage, 3
            // lockedImage and 4 its tinted copy. The expand and collapse handlers switch nodes
            // between indexes 2 and 0.
            imageList.Images.Add(CustomGraphics.ResizeImage(this.levelImage, iconSize, true));
            imageList.Images.Add(CustomGraphics.Tint(CustomGraphics.ResizeImage(this.levelImage, iconSize, true), Palette.qnh));
            imageList.Images.Add(CustomGraphics.ResizeImage(this.completedImage, iconSize, true));
            imageList.Images.Add(CustomGraphics.ResizeImage(this.lockedImage, iconSize, true));
            imageList.Images.Add(CustomGraphics.Tint(CustomGraphics.ResizeImage(this.lockedImage, iconSize, true), Palette.qnh));
            this.groupTree.ImageList = imageList;
            this.groupTree.ImageIndex = 0;
            this.groupTree.NodeMouseClick += this.treeView1_NodeMouseClick;
            this.groupTree.AfterExpand += this.treeNode_AfterExpand;
            this.groupTree.AfterCollapse += this.treeNode_AfterCollapse;

            ImageList checkboxList = new ImageList();
            checkboxList.ImageSize = iconSize;
            // State image index 0 is stateOnImage and index 1 is stateOffImage.
            checkboxList.Images.Add(CustomGraphics.ResizeImage(this.stateOnImage, iconSize, true));
            checkboxList.Images.Add(CustomGraphics.ResizeImage(this.stateOffImage, iconSize, true));
            this.groupTree.StateImageList = checkboxList;

            this.scrollPanel.Controls.Add(this.groupTree);

            this.levelNodes = new List<LevelTreeNode>();

            foreach (var name in this.levelCounts.Keys)
            {
                TreeNode root = new TreeNode(name);
                root.ImageIndex = 0;
                this.groupTree.Nodes.Add(root);

                int outlineGroup = this.levelCounts[name];
                // A fresh map per group means folders with the same path in different groups
                // become separate nodes. Within one group they are shared.
                Dictionary<string, TreeNode> TreeNodeMapping = new Dictionary<string, TreeNode>();
                var pnAnsTreeNodes = new List<LevelTreeNode>();
                for (int g = 0; g < outlineGroup; g++)
                {
                    // oxk(g) yields the level's path segments. The last segment becomes the node
                    // label and any earlier ones name the folder nodes above it.
                    var outlineChapter = origChapterQuestions[name].pbp()[g].oxk(g);
                    var node_text = outlineChapter.Last();
                    TreeNode parentNode = null;
                    if (outlineChapter.Length == 1)
                    {
                        parentNode = root;
                    }
                    else
                    {
                        // Passes every segment except the last, so the helper returns, or creates,
                        // the deepest folder node.
                        parentNode = BuildFileTreeHelper(root, new List<string>(outlineChapter).GetRange(0, outlineChapter.Length - 1), TreeNodeMapping);
                    }

                    LevelTreeNode pnAnsTreeNode = new LevelTreeNode { Text = node_text };
                    pnAnsTreeNode.ImageIndex = 0;
                    // The tag holds the group name and the 1-based level number, which the click
                    // handler reads back.
                    pnAnsTreeNode.Tag = new KeyValuePair<string, int>(name, g + 1);

                    parentNode.Nodes.Add(pnAnsTreeNode);
                    pnAnsTreeNodes.Add(pnAnsTreeNode);
                }
                // Appending each group in turn keeps levelNodes in offset order, matching
                // groupOffsets.
                this.levelNodes.AddRange(pnAnsTreeNodes);
            }
        }

        private void treeNode_AfterExpand(object sender, TreeViewEventArgs e)
        {
            e.Node.SelectedImageIndex = 2;
            e.Node.ImageIndex = 2;
        }

        private void treeNode_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            e.Node.SelectedImageIndex = 0;
            e.Node.ImageIndex = 0;
        }
   
        /// <summary>
        /// Nodes that are not LevelTreeNode, such as group roots and folders, only expand or
        /// collapse. Level nodes go on to selection with the group and number from their tag.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            LevelTreeNode selectedNode = e.Node as LevelTreeNode;
            if(selectedNode == null)
            {
                e.Node.Toggle();
                return;
            }
            KeyValuePair<string, int> outlineInfo = (KeyValuePair<string, int>)selectedNode.Tag;
            this.treeView1_AfterSelect(selectedNode, outlineInfo.Key, outlineInfo.Value);
        }


        /// <summary>
        /// Takes the list of ancestor segments, joins them with Strings.sfb() as a lookup key, and
        /// creates any missing ancestors from the top down. For example, ["A","B"] with nothing
        /// mapped creates B, maps it under the joined key, then recurses on ["A"] to create A under
        /// root and attaches B to A.
        /// </summary>
        private TreeNode BuildFileTreeHelper(TreeNode root, List<string> imageName, Dictionary<string, TreeNode> TreeNodeMapping)
        {
            if (imageName.Count == 0)
            {
                return root;
            }

            string parentPath = string.Join(Strings.sfb(), imageName);
            if (TreeNodeMapping.ContainsKey(parentPath))
            {
                return TreeNodeMapping[parentPath];
            }

            TreeNode curTreeNode = new TreeNode(imageName[imageName.Count - 1]);
            curTreeNode.ImageIndex = 0;
            // The new node is mapped before the recursion, but only its own full path is used as
            // the key, so the lookup stays distinct per depth.
            TreeNodeMapping[parentPath] = curTreeNode;
            if (imageName.Count == 1)
            {
                root.Nodes.Add(curTreeNode);
            }
            else
            {
                BuildFileTreeHelper(root, imageName.GetRange(0, imageName.Count - 1), TreeNodeMapping).Nodes.Add(curTreeNode);
            }

            return curTreeNode;
        }

        /// <summary>
        /// Uses selectedGroup, so callers must set the group first. Group B at offset 3 with level
        /// 2 gives 5, and callers index levelNodes[4].
        /// </summary>
        public int ToGlobalIndex(int outlineNumber)
        {
            Int32 ret = this.groupOffsets[this.selectedGroup] + outlineNumber;
            return ret;
        }

        public int ToGlobalIndexInGroup(string chapName, int outlineNumber)
        {
            Int32 ret = this.groupOffsets[chapName] + outlineNumber;
            return ret;
        }

        /// <summary>
        /// Returns the last group whose start offset is below the given 1-based global number,
        /// assuming keys come out in ascending offset order. With A at 0 and B at 3, number 5 gives
        /// (B, 2) and number 3 stops at B and gives (A, 3). For 0 or less no group matches, and the
        /// starting values are returned.
        /// </summary>
        public KeyValuePair<string, int> FindGroupByIndex(int outlineNumber)
        {
            string chapKey = Strings.sez();
            int subOLNum = 0;
            foreach (string key in this.groupOffsets.Keys)
            {
                var start = this.groupOffsets[key];
                if (start >= outlineNumber)
                    break;
                else
                {
                    chapKey = key;
                    subOLNum = outlineNumber - start;
                }
            }
            return new KeyValuePair<string, int>(chapKey, subOLNum);
        }

        /// <summary>
        /// As in StageSelectPanel, a null or refusing selectionFilter blocks the selection. Here
        /// the clicked node's group also becomes selectedGroup.
        /// </summary>
        private void treeView1_AfterSelect(LevelTreeNode treeNodeButton, string key, int outlineNumber)
        {
            bool success = this.selectionFilter?.Invoke(key, outlineNumber) ?? false;
            if (!success)
                return;

            this.SetGroup(key);

            // Unmark previously selected outline
            if (this.selectedNode != null)
                this.selectedNode.iqe(false);

            treeNodeButton.iqe(true);
            this.selectedNode = treeNodeButton;
        }

        public override void ApplyTreeSize(Size containerSize)
        {
            // Outline
            this.scrollPanel.Width = containerSize.Width;
            this.scrollPanel.Height = containerSize.Height;

            Size chapterSize = new Size(containerSize.Width - 20, containerSize.Height);
            this.headerLabel.Width = chapterSize.Width - this.headerLabel.Left;
            this.headerLabel.Invalidate();

            this.groupTree.Width = chapterSize.Width;
            // Fills the remaining height below the header, less a 20-pixel margin.
            this.groupTree.Height = containerSize.Height - this.groupTree.Top - 20;
        }

        protected void SetGroup(string name)
        {
            this.selectedGroup = name;
        }

        /// <summary>
        /// SetGroup must come before ToGlobalIndex, because the offset is read from selectedGroup.
        /// </summary>
        public override void SelectLevelInGroup(string name, int outlineNumber)
        {
            // Unmark previously selected outline
            if (this.selectedNode != null)
                this.selectedNode.iqe(false);

            this.SetGroup(name);

            int totalOutline = this.ToGlobalIndex(outlineNumber);
            this.levelNodes[totalOutline - 1].iqe(true);
            this.selectedNode = this.levelNodes[totalOutline - 1];
        }

        /// <summary>
        /// Returns early until a group is set, since the global index depends on selectedGroup's
        /// offset.
        /// </summary>
        public override void SelectLevelByIndex(int currOutlineNumber)
        {
            if (string.IsNullOrEmpty(this.selectedGroup))
            {
                return;
            }

            // Unmark previously selected outline
            if (this.selectedNode != null)
                this.selectedNode.iqe(false);

            // Mark currently selected outline
            int totalOutline = this.ToGlobalIndex(currOutlineNumber);
            this.levelNodes[totalOutline - 1].iqe(true);
            this.selectedNode = this.levelNodes[totalOutline - 1];
        }

        /// <summary>
        /// Resolves the number within selectedGroup, which must already be set.
        /// </summary>
        public override void SetLevelActive(int outlineNumber, bool isCorrect)
        {
            int totalOutline = this.ToGlobalIndex(outlineNumber);
            this.levelNodes[totalOutline - 1].iqd(isCorrect);
            this.UpdateTreeTitle();
        }

        /// <summary>
        /// Takes the group name explicitly, so it can update a node outside the selected group.
        /// </summary>
        public override void UpdateLevelNode(string name, int outlineNumber, LevelState qsCfg, bool byInput)
        {
            int totalOutline = this.ToGlobalIndexInGroup(name, outlineNumber);
            LevelTreeNode btn = this.levelNodes[totalOutline - 1];

            btn.iqf(byInput);
            if (byInput)
            {
                btn.iqd((float)qsCfg.oyc());
            }
            btn.iqd(qsCfg.oye());
            this.UpdateTreeTitle();
        }

        /// <summary>
        /// Counts across levelNodes for all groups, not just the selected one. selectedGroup only
        /// gates whether the header is rewritten.
        /// </summary>
        public override void UpdateTreeTitle()
        {
            if (string.IsNullOrEmpty(this.selectedGroup))
            {
                return;
            }

            List<LevelTreeNode> currOutlines = this.levelNodes;
            int totalQuestions = currOutlines.Count;
            int correctCount = 0;
            foreach (LevelTreeNode btn in currOutlines)
            {
                correctCount += btn.iqd() ? 1 : 0;
            }
            this.headerLabel.Text = string.Format(Strings.xxp(), correctCount, totalQuestions);
            this.headerLabel.Invalidate();
        }

        /// <summary>
        /// Repaints the node through iqj() instead of recounting the header, and also applies
        /// qsCfg.oxp() when byInput is set.
        /// </summary>
        public override void RefreshLevelNode(string name, int outlineNumber, LevelState qsCfg, bool byInput)
        {
            int totalOutline = this.ToGlobalIndexInGroup(name, outlineNumber);
            LevelTreeNode btn = this.levelNodes[totalOutline - 1];

            btn.iqf(byInput);
            if (byInput)
            {
                btn.iqd((float)qsCfg.oyc());
                btn.iqd(qsCfg.oxp());
            }
            btn.iqd(qsCfg.oye());
            btn.iqj();
        }
    }

    internal partial class TestPage : ScreenBase
    {
        /// <summary>
        /// The correct count from the most recent finished test, used as the score.
        /// </summary>
        private int maxScore;

        public int GetScore() => this.maxScore;

        public void SetScore(int value)
        {
            this.maxScore = value;
        }

        public TestPage(ScreenContext context, string title, Image icon, string subtitle, Image header, string tag) : base(context, title, icon, subtitle)
        {
            this.highlightColor = Color.Orange;
            // Time limit that ShowStartDialog formats through TimeConverter.ToHMS.
            this.timeLimit = 60;
            this.slideAnimation = new Animation.PageSlide(1, Animation.AnimationStyle.SlidePath.Vertical, false);
            this.headerImage = header;
            this.levelImage = icon;
            this.currentLevelSet = LevelCatalog.oru().orq();
        }

        /// <summary>
        /// resultsView is created before the level buttons and gets OnTestFinished as its finish
        /// callback. Its slide control, panel and score display are cached for the animations and
        /// score updates.
        /// </summary>
        protected override void BuildPage()
        {
            this.resultsView = new ResultsView(this.its, this.headerImage, this.OnTestFinished);
            this.slideControl = this.resultsView.ixp;
            this.its.Controls.Add(this.BuildLevelButtons());
            ResizeHandler.CenterWidth_OnResize(this.its, null);
            ResizeHandler.CenterHeight_OnResize(this.its, null);
            this.resultsPanel = this.resultsView.iyh;
            this.scoreDisplay = this.resultsView.iyj;
            base.ium();
        }

        /// <summary>
        /// Builds a score record from the correct count and elapsed seconds. Only when it beats
        /// bestScore does it update the display, save it, replace bestScore and send a
        /// notification. The result dialog is shown either way.
        /// </summary>
        private void OnTestFinished(int totalCount, int correctCount, int consumeSecond)
        {
            this.SetScore(correctCount);
            ScoreTable st = new ScoreTable();
            st.Tag = Strings.wrv();
            st.Percent = 1;
            st.Subject = this.iuq();
            st.Score = this.GetScore();
            st.Time = consumeSecond;
            st.Subject = this.iuq();
            if (st.IsBetterThan(this.bestScore))
            {
                this.scoreDisplay.ctc(this.FormatScore((int)st.Score));
                ScoreService.hxx(st, null);
                this.bestScore = st;

                string title = Strings.xxq();
                string content = Strings.vgn();

                content = string.Format(content, st.Subject + Strings.xxr(), this.FormatScore(this.GetScore()));

                System.Collections.Generic.Dictionary<string, string> actionMetadata = new System.Collections.Generic.Dictionary<string, string>();
                actionMetadata.Add(Strings.xjv(), Strings.vit());
                     
                // Send notification
                NotificationService.nvf(title, content, NotifyCategory.GAME.ToString(), actionMetadata, false);
                ScoreSaver anc = new ScoreSaver();
                anc.pfm(null);
            }

            this.ShowResultDialog();
        }

        /// <summary>
        /// Builds a fresh flow panel each time it is called. Only entries whose ott() is true get a
        /// button, so button positions and entry indexes can differ.
        /// </summary>
        private FlowLayoutPanel BuildLevelButtons()
        {
            var flow = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, MaximumSize = new Size(this.its.Width - 20, 0), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };

            for (int i = 0; i < this.currentLevelSet.oqm.ozm; i++)
            {
                if (this.currentLevelSet.oqm.ozp[i].ott())
                {
                    string button_text = this.currentLevelSet.oqm.ozq[i];
                    var btn = this.CreateButton(button_text, this.levelImage);

                    // Copies the for-loop variable so each handler starts its own entry index
                    // rather than the loop's final value.
                    int currOutlineIndex = i;
                    btn.Click += (a, e) => this.StartLevel(currOutlineIndex);

                    flow.Controls.Add(btn);
                }
            }

            return flow;
        }

        private ImageButton CreateButton(string text, Image img)
        {
            ImageButton button = new ImageButton { Height = 80, Width = 120, Text = text, Font = AppFonts.nlf, ForeColor = Color.White };
            button.cvi(4);
            button.cvl(4);
            button.cvj(50);
            button.cvi(img);
            button.cvi(Palette.qlw);
            button.Cursor = Cursors.Hand;
            return button;
        }

        /// <summary>
        /// Configures the chosen entry, wraps it in a new LevelModel for the results view, then
        /// slides the results view in. The start dialog opens only in the animation's completion
        /// callback, after the results panel is attached.
        /// </summary>
        private void StartLevel(int i)
        {
            // Add the two controls accordingly through Slide-In or Slide-Out effect
            int slideDirection = 1;

            LevelEntry qMap = this.currentLevelSet.oqm.ozp[i];
            qMap.ott(Strings.vre());
            qMap.ott(200);

            LevelData qSet = new LevelData(qMap, false, true, true, false);
            this.currentLevel = new LevelModel(qSet);
            this.resultsView.iyp(this.currentLevel);
            this.resultsView.iyv();

            this.slideAnimation.Direction = slideDirection;
            
            Animation.ControlAnimation animation = new Animation.ControlAnimation(this.its, this.slideControl, this.slideAnimation, (s, e) => 
            {
                this.itt.iuv.Controls.Add(this.resultsPanel);
                // Sets the header path to three segments ending with the level set's name;
                // OnListShown restores the two-segment path.
                this.itt.iux.Text = Common.ConstructPath(new string[] { this.itt.iuy, Strings.vgx(), qSet.pbb });

                // While a level is shown, the back action returns to the level list.
                this.itt.ivf(new EventHandler(this.ReturnToList));
                this.ShowStartDialog();
            }, null);
            animation.Start();
        }

        /// <summary>
        /// Requests the best score first, with OnBestScoreLoaded as the callback. Confirming starts
        /// the test; cancelling slides back to the list.
        /// </summary>
        private void ShowStartDialog()
        {
            this.LoadBestScore();

            // Create and display a MessageBox object.
            AlertDialog customMsgBox = new AlertDialog(null) { Owner = this.its.FindForm() };
            customMsgBox.dgc(false);
            customMsgBox.dem = 300;
            customMsgBox.del = 400;
            string body = string.Format(Strings.xxs(), TimeConverter.ToHMS(this.timeLimit.ToString() ?? Strings.sez()));
            customMsgBox.dgc(true, true);
            customMsgBox.dgd(true, true);
            customMsgBox.dgc(body, Strings.sez(), Strings.vit(), Strings.sjw(), new EventHandler(this.OnStartConfirmed), new EventHandler(this.OnStartCancelled), null);
        }

        private string FormatScore(int o)
        {
            return o.ToString();
        }

        /// <summary>
        /// Each count is followed by Strings.xxt() plus Strings.shq() when above 1. So 1 gives the
        /// count and xxt only, while 3 also gets shq. Retry restarts the test; back returns to the
        /// list.
        /// </summary>
        private void ShowResultDialog()
        {
            this.__n0a846272232b2dd88c85db19();

            AlertDialog event_Ans = new AlertDialog(null) { Owner = this.its.FindForm() };
            event_Ans.dgc(false);
            event_Ans.dem = 300;
            event_Ans.del = 400;
            string partOne = this.resultsView.iyq().ToString() + Strings.xxt() + (this.resultsView.iyq() > 1 ? Strings.shq() : Strings.sez());
            string partTwo = this.resultsView.iyp().ToString() + Strings.xxt() + (this.resultsView.iyp() > 1 ? Strings.shq() : Strings.sez());
            string body = string.Format(Strings.xxu(), partOne, partTwo);
            event_Ans.dgc(true, true);
            event_Ans.dgd(true, true);
            event_Ans.dgc(body, Strings.sez(), Strings.vix(), Strings.sjw(), new EventHandler(this.OnRetryClicked), new EventHandler(this.OnBackClicked), null);
        }

        private void StartTest()
        {
            this.ium(true);
            this.resultsView.iyu();
        }       

        protected override void HidePage()
        {
            base.iuo();
        }

        protected override void OnShown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes the results panel from the host and slides a newly built button list in from the
        /// opposite direction (-1). Titles are reset when the list is shown and the content is
        /// recentred when the slide ends.
        /// </summary>
        private void ReturnToList(object sender, EventArgs e)
        {
            this.resultsView.iza();

            this.itt.iuv.Controls.Clear();
            // Animation
            this.slideAnimation.Direction = -1;
            Control outlines = this.BuildLevelButtons();
            Animation.ControlAnimation animation = new Animation.ControlAnimation(this.its, outlines, this.slideAnimation, new EventHandler(this.OnListShown), new EventHandler(this.OnListSlideDone));
            animation.Start();
        }

        /// <summary>
        /// Before any level has been started, currentLevel is null and the Strings.sez() value is
        /// returned.
        /// </summary>
        public override string GetCurrentLevelName()
        {
            if (this.currentLevel != null)
            {
                return this.currentLevel.jpo();
            }
            return Strings.sez();
        }

        public override string GetDefaultName()
        {
            string title = Strings.wrv();
            return title;
        }

        private void LoadBestScore()
        {
            ScoreService.hxx(Strings.wrv(), this.iuq(), new System.Action<ZenteVia.ScoreTable>(this.OnBestScoreLoaded));
        }

        /// <summary>
        /// resultsView exists only after BuildPage, hence the null check.
        /// </summary>
        public override void RefreshPage()
        {
            base.__n21c067dc6baf8054608a6d16();
            if (this.resultsView != null)
            {
                this.resultsView.izb();
            }
        }

        private void OnStartConfirmed(object sender, EventArgs e)
        {
            this.StartTest();
        }

        private void OnStartCancelled(object sender, EventArgs e)
        {
            this.ReturnToList(sender, e);
        }

        private void OnRetryClicked(object sender, EventArgs e)
        {
            this.StartTest();
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            this.ReturnToList(sender, e);
        }

        private void OnListShown(object sender, EventArgs e)
        {
            this.itt.iux.Text = ZenteVia.Common.ConstructPath(new string[] { this.itt.iuy, Strings.vgx() });
            // Rebinds the back action to a different handler now that the list is showing.
            this.itt.ivf(new EventHandler(this.__n5b09f1760f9afd982528ff0e));
        }

        private void OnListSlideDone(object sender, EventArgs e)
        {
            ResizeHandler.CenterWidth_OnResize(this.its, null);
            ResizeHandler.CenterHeight_OnResize(this.its, null);
        }

        /// <summary>
        /// Replaces bestScore with the loaded record, which later OnTestFinished results are
        /// compared against, and shows its score as an integer.
        /// </summary>
        private void OnBestScoreLoaded(ZenteVia.ScoreTable scoreTable)
        {
            this.bestScore = scoreTable;
            this.scoreDisplay.ctc(this.FormatScore((int)scoreTable.Score));
        }
    }
}
