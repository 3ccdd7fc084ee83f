/*
 * A tree view that shows the log of a merge job, using icons from an image list keyed by file
 * names. ShowResult either replaces or appends a top-level node. When there is no job, that node
 * holds only the error message, so the error must not be null in that case. Otherwise the node is
 * the log's root stage, filled recursively by AddLogItems. Exceptions become error nodes, warnings
 * become warning nodes, and nested stages become nodes with stage icons. Items of any other type
 * are skipped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalronia.Workstation {
    using LogGroup = Dalronia.LogStage;
    using ExceptionEntry = Dalronia.ExceptionEntry;
    public class FormatLogTreeView : TreeView {
        private IContainer components;
        private ImageList ilMessageIcons;

        public FormatLogTreeView() {
            InitializeComponent();
        }

        /// <summary>
        /// Registering with the container lets the container dispose this control together with its
        /// other components.
        /// </summary>
        public FormatLogTreeView(IContainer container) {
            container.Add(this);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormatLogTreeView));
            this.ilMessageIcons = new ImageList(this.components);
            this.SuspendLayout();
            // 
            // ilMessageIcons
            // 
            this.ilMessageIcons.ImageStream = (ImageListStreamer)resources.GetObject("ilMessageIcons.ImageStream");
            this.ilMessageIcons.TransparentColor = Color.Transparent;
            this.ilMessageIcons.Images.SetKeyName(0, "formaterrors_20.png");
            this.ilMessageIcons.Images.SetKeyName(1, "formatsuccess_20.png");
            this.ilMessageIcons.Images.SetKeyName(2, "formatwarnings_20.png");
            this.ilMessageIcons.Images.SetKeyName(3, "tag_20.png");
            this.ilMessageIcons.Images.SetKeyName(4, "warning_20.png");
            this.ilMessageIcons.Images.SetKeyName(5, "error_20.png");
            this.ilMessageIcons.Images.SetKeyName(6, "docstagebackground_20.png");
            this.ilMessageIcons.Images.SetKeyName(7, "docstagegeneric_20.png");
            this.ilMessageIcons.Images.SetKeyName(8, "stageformat_20.png");
            this.ilMessageIcons.Images.SetKeyName(9, "stagegeneric20.png");
            this.ilMessageIcons.Images.SetKeyName(10, "stageparse_20.png");
            this.ilMessageIcons.Images.SetKeyName(11, "stagesave_20.png");
            // 
            // FormatLogTreeView
            // 
            this.FullRowSelect = true;
            this.ImageKey = "formaterrors_20.png";
            this.ImageList = this.ilMessageIcons;
            this.ItemHeight = 20;
            this.LineColor = Color.DimGray;
            this.SelectedImageKey = "formaterrors_20.png";
            this.StateImageList = this.ilMessageIcons;
            this.ResumeLayout(false);
        }

        public void ShowResult(MergeJob job, bool append, Exception error) {
            if (!append) {
                Nodes.Clear();
            }

            TreeNode node;
            if (job == null) {
                node = new TreeNode("Formatting failed because of file error: " + error.Message);
                Nodes.Add(node);
                if (!append) {
                    // Only a fresh result is expanded. Appended nodes stay collapsed.
                    node.Expand();
                }
                return;
            }

            node = new TreeNode(job.Log.Log.Root.ToString());
            AddLogItems(node, job.Log.Log.Root);
            Nodes.Add(node);
            if (!append) {
                node.Expand();
            }
        }

        private void AddLogItems(TreeNode parent, LogGroup group) {
            foreach (IXmlPersistable item in group.Items) {
                if (item is ExceptionEntry) {
                    TreeNode errorNode = new TreeNode((item as ExceptionEntry).Exception.Message);
                    errorNode.ImageKey = "error_20.png";
                    errorNode.SelectedImageKey = errorNode.ImageKey;
                    parent.Nodes.Add(errorNode);
                } else if (item is LogWarning) {
                    LogWarning warning = item as LogWarning;
                    TreeNode warningNode = new TreeNode(warning.ToString());
                    warningNode.ImageKey = "warning_20.png";
                    warningNode.SelectedImageKey = warningNode.ImageKey;
                    parent.Nodes.Add(warningNode);
                } else if (item is LogGroup) {
                    LogGroup childGroup = item as LogGroup;
                    TreeNode groupNode = new TreeNode(childGroup.ToString());
                    // Children are filled before the node is attached, so each subtree is complete
                    // when it joins the tree.
                    AddLogItems(groupNode, childGroup);
                    // The match ignores case, and "formatting" is checked first. A stage named
                    // "Parsing XML" gets the parse icon, while a name containing both words gets
                    // the format icon.
                    if (childGroup.ToString().ToLower().Contains("formatting")) {
                        groupNode.SelectedImageKey = groupNode.ImageKey = "stageformat_20.png";
                    } else if (childGroup.ToString().ToLower().Contains("parsing")) {
                        groupNode.SelectedImageKey = groupNode.ImageKey = "stageparse_20.png";
                    } else {
                        groupNode.SelectedImageKey = groupNode.ImageKey = "stagegeneric20.png";
                    }
                    parent.Nodes.Add(groupNode);
                }
            }
        }
    }
}
