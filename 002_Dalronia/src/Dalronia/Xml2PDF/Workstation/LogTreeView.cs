/*
 * Shows the log of a publish operation as a tree. The log's root group becomes a top-level node,
 * and its errors, warnings and nested groups become child nodes with icons keyed into the
 * control's image list. Nodes built from the log get a context menu that copies their text, with
 * their descendants' text, to the clipboard as tab-indented lines. ShowLog can either replace the
 * tree or append another run's tree after the existing ones.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Dalronia.Publisher;
using System.ComponentModel;

namespace Dalronia.Xml2PDF.Workstation
{
    internal class LogTreeView : TreeView
    {
        public LogTreeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registers with the given container so the control is disposed together with it.
        /// </summary>
        public LogTreeView(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        public void ShowLog(
                PublishOperation operation,
                bool append,
                Exception error)
        {
            TreeNode rootNode;
            // Without append, the previous runs are cleared and the new root is expanded. When
            // appending, earlier roots stay and the new root is left collapsed.
            if (!append)
                Nodes.Clear();

            // A null operation means the file could not be read. Only the error message is shown,
            // as a single node with no context menu.
            if (operation == null)
            {
                rootNode = new TreeNode("Formatting failed because of file error: " + error.Message);
                Nodes.Add(rootNode);

                if (!append)
                    rootNode.Expand();

                return;
            }

            // The root node gets no ImageKey of its own, so it shows the tree's default
            // formaterrors_20.png icon.
            rootNode = new TreeNode(operation.Log.Log.Root.ToString());

            rootNode.ContextMenuStrip = new ContextMenuStrip();

            // The label reads "Copy child nodes" when the root group has items, but in both cases
            // the copied text covers the node and all its descendants.
            rootNode.ContextMenuStrip.Items.Add(new ToolStripMenuItem(
                  operation.Log.Log.Root.Items.Count == 0 ? "Copy" : "Copy child nodes",
                  null,
                  delegate(object sender, EventArgs e)
                  {
                      Clipboard.SetText(GetNodeText(rootNode, 0));
                  }));

            AddLogItems(rootNode, operation.Log.Log.Root);

            Nodes.Add(rootNode);

            if (!append)
                rootNode.Expand();
        }

        private void AddLogItems(TreeNode parent, LogGroup group)
        {
            // Walks one group recursively. An item that is not a LogError, LogWarning or LogGroup
            // is skipped by the continue and gets no node.
            foreach (LogItem m in group.Items)
            {
                TreeNode node = new TreeNode();

                if (m is LogError)
                {
                    TreeNode errorNode;
                    errorNode = new TreeNode((m as LogError).Exception.Message);
                    errorNode.ImageKey = "error_20.png";
                    errorNode.SelectedImageKey = errorNode.ImageKey;
                    parent.Nodes.Add(errorNode);
                    node = errorNode;
                }
                else if (m is LogWarning)
                {
                    LogWarning warning = m as LogWarning;
                    TreeNode warningNode;
                    warningNode = new TreeNode(warning.ToString());
                    warningNode.ImageKey = "warning_20.png";
                    warningNode.SelectedImageKey = warningNode.ImageKey;
                    parent.Nodes.Add(warningNode);
                    node = warningNode;
                }
                else if (m is LogGroup)
                {
                    LogGroup subGroup = m as LogGroup;
                    TreeNode groupNode = new TreeNode(subGroup.ToString());
                    // Children are built before this node's icon is chosen, so nested groups are
                    // filled depth-first.
                    AddLogItems(groupNode, subGroup);
                    // The stage icon is chosen by a case-insensitive substring test, checked in
                    // order. A group whose text contains both "formatting" and "parsing" gets the
                    // formatting icon.
                    if (subGroup.ToString().ToLower().Contains("formatting"))
                        groupNode.SelectedImageKey= groupNode.ImageKey = "stageformat_20.png";
                    else if (subGroup.ToString().ToLower().Contains("parsing"))
                        groupNode.SelectedImageKey = groupNode.ImageKey = "stageparse_20.png";
                    else
                        groupNode.SelectedImageKey = groupNode.ImageKey = "stagegeneric20.png";

                    parent.Nodes.Add(groupNode);
                    node = groupNode;
                }
                else
                    continue;
                // node is declared inside the loop body, so each menu delegate captures its own
                // node rather than the last one built.
                LogGroup itemGroup = m as LogGroup;
                node.ContextMenuStrip = new ContextMenuStrip();

                node.ContextMenuStrip.Items.Add(new ToolStripMenuItem(
                    itemGroup == null || itemGroup.Items.Count == 0 ? "Copy" : "Copy child nodes",
                    null,
                    delegate(object sender, EventArgs e)
                    {
                        Clipboard.SetText(GetNodeText(node, 0));
                    }));
            }
        }

        private string GetNodeText(TreeNode node, int depth)
        {
            StringBuilder result = new StringBuilder();

            // Each node's text is followed by CRLF, a tab and depth more tabs. These tabs indent
            // whatever is appended next, which is the first child or the following sibling.
            result.Append(node.Text + "\r\n\t");
            for (int i = 0; i < depth; i++)
                result.Append("\t");

            foreach (TreeNode child in node.Nodes)
            {
                result.Append(GetNodeText(child, depth++));
            }

            return result.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The keys set on these icons below must match the strings used in AddLogItems, since a
        /// node with an unknown key shows no image.
        /// </summary>
        private System.Windows.Forms.ImageList ilMessageIcons;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogTreeView));
            this.ilMessageIcons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // ilMessageIcons
            // 
            this.ilMessageIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilMessageIcons.ImageStream")));
            this.ilMessageIcons.TransparentColor = System.Drawing.Color.Transparent;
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
            // LogTreeView
            // 
            this.FullRowSelect = true;
            this.ImageKey = "formaterrors_20.png";
            this.ImageList = this.ilMessageIcons;
            this.ItemHeight = 20;
            this.LineColor = System.Drawing.Color.DimGray;
            this.SelectedImageKey = "formaterrors_20.png";
            this.StateImageList = this.ilMessageIcons;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
