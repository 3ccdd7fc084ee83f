/*
 * Accepts one of the keywords branch, none or one for an attribute and reports anything else
 * through the base class's invalid-value path.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class BranchType : EnumAttributeBase
	{
		public const int Branch = 0;
		public const int None = 1;
		public const int One = 2;

		/// <summary>
		/// The integer before each keyword must stay equal to the matching constant above; "one"
		/// gives 2, as One does.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "branch",
			1, "none",
			2, "one"
			);

		internal BranchType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
