/*
 * Converts an object-kind keyword into one of 19 codes, 0 through 18, and reports unmatched text
 * as invalid through the shared base-class path.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ObjectType : EnumAttributeBase
	{
		/// <summary>
		/// The constants are numbered in the alphabetical order of the keywords, not of the
		/// constant names.
		/// </summary>
		public const int Button = 0;
		public const int Checkbox = 1;
		public const int Dialog = 2;
		public const int Drop = 3;
		public const int Edit = 4;
		public const int GroupBox = 5;
		public const int Group = 6;
		public const int Label = 7;
		public const int LineA = 8;
		public const int List = 9;
		public const int Movie = 10;
		public const int Note = 11;
		public const int Picture = 12;
		public const int Radio = 13;
		public const int Rect = 14;
		public const int RectA = 15;
		public const int Scroll = 16;
		public const int Shape = 17;
		public const int Spin = 18;

		/// <summary>
		/// Keywords start with capitals, and several are shorter than the constant names: "GBox"
		/// yields 5 (GroupBox) and "Pict" yields 12 (Picture). "LineA" and "RectA" are spelled the
		/// same as their constants.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "Button",
			1, "Checkbox",
			2, "Dialog",
			3, "Drop",
			4, "Edit",
			5, "GBox",
			6, "Group",
			7, "Label",
			8, "LineA",
			9, "List",
			10, "Movie",
			11, "Note",
			12, "Pict",
			13, "Radio",
			14, "Rect",
			15, "RectA",
			16, "Scroll",
			17, "Shape",
			18, "Spin"
			);

		internal ObjectType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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
