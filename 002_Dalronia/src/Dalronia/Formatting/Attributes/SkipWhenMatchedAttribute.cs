/*
 * Parses the attribute value with the base parser's TryParseChain and, when that returns false,
 * passes the node and its position to ReportInvalidValue.
 */
using System.Drawing.Drawing2D;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class SkipWhenMatchedAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Internal, so only this assembly can create it; tag and parentTag go unchanged to the
		/// base parser.
		/// </summary>
		internal SkipWhenMatchedAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
		}

		#region Overridden methods

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// A true result ends the work here; only a false result reaches ReportInvalidValue.
			if (!TryParseChain(context, node))
				ReportInvalidValue(context, node, lineInfo, tree);
		}

		#endregion
	}
}
