using System;
using System.Windows.Forms;

namespace Ui.Controls
{
    /// <summary>
    /// Event argument that carries the TextBox used for editing.
    /// </summary>
    internal class TextBoxEventArgs : EventArgs
    {
        /// <summary>
        /// The editing TextBox is fixed when the arguments are built; the property is read-only.
        /// </summary>
        private TextBox textBox;

        public TextBoxEventArgs(TextBox textBox)
        {
            this.textBox = textBox;
        }

        /// <summary>
        /// Gets the TextBox control that will be used for editing.
        /// </summary>
        public TextBox TextBox
        {
            get
            {
                return textBox;
            }
        }
    }

    /// <summary>
    /// Event arguments that carry a node.
    /// </summary>
    internal class NodeEventArgs : EventArgs
    {
        /// <summary>
        /// The node is fixed at construction; handlers can read it but not replace it.
        /// </summary>
        private TreeNode2 node;
        public NodeEventArgs(TreeNode2 node)
        {
            this.node = node;
        }
        /// <summary>
        /// Gets the node.
        /// </summary>
        public TreeNode2 Node
        {
            get
            {
                return node;
            }
        }

    }

    /// <summary>
    /// Cancelable event arguments that carry a node.
    /// </summary>
    internal class NodeCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// Handlers may set Cancel to stop the operation on this node.
        /// </summary>
        private TreeNode2 node;

        public NodeCancelEventArgs(TreeNode2 node)
        {
            this.node = node;
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        public TreeNode2 Node
        {
            get
            {
                return node;
            }
        }

    }

    /// <summary>
    /// Event arguments for the EndEdit event.
    /// </summary>
    internal class NodeLabelEventArgs : NodeCancelEventArgs
    {
        /// <summary>
        /// Starts as the edited text; handlers may replace it before it is applied, or cancel
        /// through the base class.
        /// </summary>
        private string label;

        public NodeLabelEventArgs(TreeNode2 node, string label)
            : base(node)
        {
            this.label = label;
        }

        /// <summary>
        /// Gets or sets the new label of the node.
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
    }
}
