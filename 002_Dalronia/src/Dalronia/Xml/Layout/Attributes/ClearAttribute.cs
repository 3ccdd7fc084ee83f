/*
 * Parses a clear attribute as one of nine keywords, defaulting to none. The keyword map is built
 * per instance and is used both for the default lookup and for parsing.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class ClearAttribute : AttributeBase
    {
	    /// <summary>
	    /// Each integer code pairs with the keyword listed beside it in the map below.
	    /// </summary>
	    public const int Inherit = 0;
		public const int Start = 1;
		public const int End = 2;
		public const int Left = 3;
		public const int Right = 4;
		public const int Inside = 5;
		public const int Outside = 6;
		public const int Both = 7;
		public const int None = 8;

		private readonly StringKeyDictionary<AttributeValue> attributes =
			AttributeFactory.CreateAttributeMap(
				Inherit, "inherit",
				Start, "start",
				End, "end",
				Left, "left",
				Right, "right",
				Inside, "inside",
				Outside, "outside",
				Both, "both",
				None, "none"
			);

		internal ClearAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			this.DefaultValue = attributes["none"];
		}

		#region Parsing

		public override void Parse(XmlContext reader, XmlNode2 param, System.Xml.IXmlLineInfo info, XmlParseInfo source)
		{
			// Keywords are the only accepted form; any other text ends in ParseWarning.
			if (!TryReadKeyword(reader, param, attributes))
			{
				ParseWarning(reader, param, info, source);
			}
		}

		#endregion
    }
}
