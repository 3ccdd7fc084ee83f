using Dalronia.Xml;
using Tag = Dalronia.Xml.Tag;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.Attributes
{
	public class WhiteSpaceCollapseAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int False = 1;
		public const int True = 2;
		
		/// <summary>
		/// The numbers must stay in step with the constants above.
		/// </summary>
		private readonly StringKeyDictionary<PropertyValue> values = AttributeFactory.CreateAttributeMapFromPairs(0, "inherit", 1, "false", 2, "true");
		
		internal WhiteSpaceCollapseAttribute(Tag attributeTag, Tag elementTag)
			: base(attributeTag, elementTag)
		{
			// Falls back to "true" when unset, and the value passes down to child elements.
			defaultValue = values["true"];
			inherited = true;
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadNamedValue(context, node, values))
			{
				ReportError(context, node, lineInfo, tree);
				return;
			}
			// The flag bit is set only after a successful parse. Invalid input is reported and
			// leaves Depth unchanged.
			ApplyFlag(node);
		}
		
		public override void ApplyFlag(IXmlNode node)
		{
			// ORs in the bit valued 4, leaving any other bits already set on Depth untouched.
			node.Depth |= 4;
		}
	}
}
