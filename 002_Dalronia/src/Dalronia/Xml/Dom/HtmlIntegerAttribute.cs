using System.Xml;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Dom
{
	/// <summary>
	/// An HTML attribute whose value is an integer (border, hspace, vspace, size). Like the HTML
	/// length attributes it ORs its StyleFlags into the node's Depth once a value is stored.
	/// </summary>
	internal class HtmlIntegerAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		private readonly StyleFlags flag;

		internal HtmlIntegerAttribute(Tag elementTag, Tag attributeTag, StyleFlags flag)
			: base(elementTag, attributeTag)
		{
			this.flag = flag;
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (TryReadInteger(context, node))
			{
				ApplyFlags(node);
				return;
			}
			ReportInvalidValue(context, node, lineInfo, tree);
		}

		public override void ApplyFlags(IXmlNode node)
		{
			node.Depth = node.Depth | (int)flag;
		}
	}
}
