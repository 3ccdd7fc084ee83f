/*
 * Parses this style attribute by trying TryReadNumberOnly and then TryReadPercentage, stopping at
 * the first that returns true; when neither does, the value goes to ReportInvalidValue instead.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using Dalronia.Xml.Svg;

	internal class ChoiceAttribute : StyleAttributeBase
	{
		#region Constructor

		internal ChoiceAttribute(Tag tag, Tag parentTag) : base(tag, parentTag) { }

		#endregion
		#region Overrides

		public override void Parse(ParseContext value, ElementNode node, IXmlLineInfo lineInfo, ParseSettings settings)
		{
			if (TryReadNumberOnly(value, node)
				|| TryReadPercentage(value, node))
				return;
			ReportInvalidValue(value, node, lineInfo, settings);
		}
		#endregion
	}
}
