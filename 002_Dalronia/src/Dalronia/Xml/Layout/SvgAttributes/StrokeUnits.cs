/*
 * Parses a keyword attribute with two values, strokeWidth (code 1) and userSpaceOnUse (code 2). It
 * defaults to strokeWidth, and any other text is reported invalid.
 */
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Layout.Attributes;
using Dalronia.Formatting.Layout;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	class StrokeUnits: StyleAttributeBase
	{
		internal StrokeUnits(Tag name, Tag scope): base(name, scope)
		{
		}

		#region IAttribute Members

		protected override IAttribute DefaultValue
		{
			// values is declared further down, but as a field initializer it is set before the
			// constructor body runs, so this lookup always finds the map.
			get { return values["strokeWidth"]; }
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if(!TryReadKeyword(context, node, values))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
		#endregion

		public const int StrokeWidth = 1;
		public const int UserSpaceOnUse = 2;
		private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> values = AttributeFactory.CreateAttributeMap(
			StrokeWidth, "strokeWidth",
			UserSpaceOnUse, "userSpaceOnUse");

	}
}
