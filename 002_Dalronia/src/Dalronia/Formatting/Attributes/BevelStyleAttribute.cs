/*
 * Parses a keyword attribute against a fixed table of twelve bevel keywords, each paired with the
 * integer code of the matching public constant, and reports any value not in the table as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class BevelStyleAttribute : EnumAttributeBase
	{
		public const int Angle = 0;

		public const int ArtDeco = 1;

		public const int Circle = 2;

		public const int Convex = 3;

		public const int CoolSlant = 4;

		public const int Cross = 5;

		public const int Divot = 6;

		public const int HardEdge = 7;

		public const int RelaxedInset = 8;

		public const int Riblet = 9;

		public const int Slope = 10;

		public const int SoftRound = 11;

		/// <summary>
		/// Entries alternate code, then keyword, and each code must equal its constant above:
		/// "coolSlant" follows 4, the value of CoolSlant.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"angle",
			1,
			"artDeco",
			2,
			"circle",
			3,
			"convex",
			4,
			"coolSlant",
			5,
			"cross",
			6,
			"divot",
			7,
			"hardEdge",
			8,
			"relaxedInset",
			9,
			"riblet",
			10,
			"slope",
			11,
			"softRound"
		});

		internal BevelStyleAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// On a false result the line info and tree go to ReportInvalidValue, which is their
			// only use in this method.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
