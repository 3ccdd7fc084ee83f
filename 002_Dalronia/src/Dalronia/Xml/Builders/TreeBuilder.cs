/*
 * Creates tree nodes for a start and end tag pair and appends each new node to its parent's
 * children whenever a parent is given; CreateChild builds through a replaceable factory, while
 * AddNamedChild builds a NamedNode.
 */
using Dalronia.Collections;
using System.Xml;

namespace Dalronia.Xml.Builders
{
    internal class TreeBuilder : NodeBuilder
    {
        private readonly NodeFactory factory;

        public TreeBuilder(Tag startTag, Tag endTag, NodeFactory factory)
            : base(startTag, endTag, null)
        {
            // A null factory falls back to CreateDefaultNode, so the factory is never null after
            // construction.
            this.factory = factory ?? new NodeFactory(CreateDefaultNode);
        }

        public TreeBuilder(Tag startTag, Tag endTag)
            : this(startTag, endTag, null)
        {
        }

        private static ElementNode CreateDefaultNode(NodeBuilder builder, TreeNode parent,
            BuildContext context)
        {
            return new ElementNode(builder, parent, context);
        }

        public override TreeNode CreateChild(TreeNode parent,
            IXmlLineInfo lineInfo, BuildContext context)
        {
            TreeNode x = factory(this, parent, context);
            // With a null parent the node stays detached and is only returned, for example as a
            // root.
            if (parent != null)
            {
                parent.Children.Add(x);
            }
            return x;
        }

        public override void AddNamedChild(string name,
            bool flag, TreeNode parent, IXmlLineInfo lineInfo,
            BuildContext context)
        {
            // This node is not returned, so callers reach it only through parent.Children.
            TreeNode x = new NamedNode(this, parent, context, name);
            if (parent != null)
            {
                parent.Children.Add(x);
            }
        }
    }
}
