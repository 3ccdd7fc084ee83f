/*
 * Parses a screen size attribute written as width x height, such as "800x600", into one of eleven
 * codes. The codes 0 to 10 follow the order of the texts, which sorts them as strings rather than
 * by size, so "1024x768" is 0 while "544x376" is 7. Text outside the table is reported as an
 * invalid value.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Spreadsheet.Attributes
{
	/// <summary>
	/// attribute value of a enumeration 'screenSize'
	/// <!-- 1024x768 											-->
	/// <!-- 1152x882											-->
	/// <!-- 1152x900											-->
	/// <!-- 1280x1024											-->
	/// <!-- 1600x1200											-->
	/// <!-- 1800x1400											-->
	/// <!-- 1920x1200											-->
	/// <!-- 544x376											-->
	/// <!-- 640x480											-->
	/// <!-- 720x512											-->
	/// <!-- 800x600											-->
	/// </summary>
	internal class ScreenResolutionParser : EnumAttributeBase
	{
		/// <summary>
		/// Code values are positions in the list, not pixel counts; compare against these constants
		/// rather than against widths.
		/// </summary>
		public const int Res1024x768 = 0;
		public const int Res1152x882 = 1;
		public const int Res1152x900 = 2;
		public const int Res1280x1024 = 3;
		public const int Res1600x1200 = 4;
		public const int Res1800x1400 = 5;
		public const int Res1920x1200 = 6;
		public const int Res544x376 = 7;
		public const int Res640x480 = 8;
		public const int Res720x512 = 9;
		public const int Res800x600 = 10;

		private readonly ChoiceCollection<AttributeValue> choices =
			 AttributeName.CreateChoices(Res1024x768, "1024x768",
				  Res1152x882, "1152x882",
				  Res1152x900, "1152x900",
				  Res1280x1024, "1280x1024",
				  Res1600x1200, "1600x1200",
				  Res1800x1400, "1800x1400",
				  Res1920x1200, "1920x1200",
				  Res544x376, "544x376",
				  Res640x480, "640x480",
				  Res720x512, "720x512",
				  Res800x600, "800x600");

		public ScreenResolutionParser()
		{
		}

		internal ScreenResolutionParser(Tag elementTag, Tag attributeTag) :
			 base(elementTag, attributeTag)
		{
		}

		public override void Parse(CharCursor cursor, XmlNode node, System.Xml.IXmlLineInfo lineInfo, ParseContext context)
		{
			// A successful choice returns before any report is made.
			if(TryParseChoice(cursor, node, choices)) return;
			ReportInvalidValue(cursor, node, lineInfo, context);
		}
	}
}
