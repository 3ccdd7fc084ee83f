/*
 * Parses a provisional distance that is inherited and defaults to 24 in Absolute2 units.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class ProvisionalDistanceAttribute : AttributeBase
    {
		public ProvisionalDistanceAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			this.DefaultValue = new LengthValue(24d, AttributeKind.Absolute2);
			this.Inherited = true;
		}

		#region Parsing

		public override void Parse(XmlContext reader, XmlNode2 param, System.Xml.IXmlLineInfo info, XmlParseInfo source)
		{
			// A length is tried first, and a percentage only if that fails; a warning is raised
			// when neither reader accepts the value.
			if (!TryReadLength(reader, param) && !TryReadPercentage(reader, param))
			{
				ParseWarning(reader, param, info, source);
			}
		}

		#endregion
    }
}
