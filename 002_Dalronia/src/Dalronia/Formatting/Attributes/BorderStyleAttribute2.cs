/*
 * Reads a border style keyword into one of the integer codes declared as constants, using a table
 * of twenty-eight keyword entries over twenty-seven distinct codes, and reports a value outside
 * the table as invalid.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class BorderStyleAttribute2 : EnumAttributeBase
	{
		/// <summary>
		/// Dash takes 27 instead of 0, so the codes run from 1 to 27 and none of the keywords
		/// parses to 0.
		/// </summary>
		public const int Dash = 27;

		public const int DashDotDot = 1;

		public const int DashDotStroked = 2;

		public const int DashedSmall = 3;

		public const int Dot = 4;

		public const int DotDash = 5;

		public const int Double = 6;

		public const int DoubleWave = 7;

		public const int Hairline = 8;

		public const int HtmlInset = 9;

		public const int HtmlOutset = 10;

		/// <summary>
		/// Both "none" and "nil" in the table below produce this code.
		/// </summary>
		public const int None = 11;

		public const int Single = 12;

		public const int Thick = 13;

		public const int ThickBetweenThin = 14;

		public const int ThickBetweenThinLarge = 15;

		public const int ThickBetweenThinSmall = 16;

		public const int ThickThin = 17;

		public const int ThickThinLarge = 18;

		public const int ThickThinSmall = 19;

		public const int ThinThick = 20;

		public const int ThinThickLarge = 21;

		public const int ThinThickSmall = 22;

		public const int ThreeDEmboss = 23;

		public const int ThreeDEngrave = 24;

		public const int Triple = 25;

		public const int Wave = 26;

		/// <summary>
		/// Entries alternate code and keyword, and a code repeats where two spellings share it:
		/// "nil" and "none" both give 11. The HTML entries are written with an upper-case prefix,
		/// "HTMLInset" and "HTMLOutset", unlike the camel-case keywords around them.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			27,
			"dash",
			1,
			"dashDotDot",
			2,
			"dashDotStroked",
			3,
			"dashedSmall",
			4,
			"dot",
			5,
			"dotDash",
			6,
			"double",
			7,
			"doubleWave",
			8,
			"hairline",
			9,
			"HTMLInset",
			10,
			"HTMLOutset",
			11,
			"none",
			11,
			"nil",
			12,
			"single",
			13,
			"thick",
			14,
			"thickBetweenThin",
			15,
			"thickBetweenThinLarge",
			16,
			"thickBetweenThinSmall",
			17,
			"thickThin",
			18,
			"thickThinLarge",
			19,
			"thickThinSmall",
			20,
			"thinThick",
			21,
			"thinThickLarge",
			22,
			"thinThickSmall",
			23,
			"threeDEmboss",
			24,
			"threeDEngrave",
			25,
			"triple",
			26,
			"wave"
		});

		internal BorderStyleAttribute2(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// Any text not among the twenty-eight keywords ends up in ReportInvalidValue.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
