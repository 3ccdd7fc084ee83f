using Dalronia.Xml.Attributes;

using System.Xml;

namespace Dalronia.Xml.Layout.Attributes
{
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	/// <summary>
	/// Column number attribute.
	/// </summary>
	public class ColumnNumberAttribute : AttributeBase
	{
		/// <summary>
		/// Constructor from name tag and value tag.
		/// </summary>
		/// <param name="nameTag">Tag name.</param>
		/// <param name="valueTag">Tag value.</param>
		public ColumnNumberAttribute(Tag nameTag, Tag valueTag) : base(nameTag, valueTag)
		{
		}

		/// <summary>
		/// Parse the attribute value.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="node">Xml node.</param>
		/// <param name="lineInfo">Line info.</param>
		/// <param name="parseInfo">Parse info.</param>
		public override void Parse(XmlContext context, XmlNode2 node, IXmlLineInfo lineInfo, XmlParseInfo parseInfo)
		{
			// Only a plain number with no unit is accepted. Any other value goes to
			// ReportUnknownValue and is not stored.
			if (!this.TryReadNumberOnly(context, node))
				ReportInvalidValue(context, node, lineInfo, parseInfo);
		}
	}
}
