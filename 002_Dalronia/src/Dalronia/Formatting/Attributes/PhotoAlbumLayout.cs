/*
 * Parses a photo album layout keyword into one of seven codes, 0 to 6. The map pairs each code
 * with its keyword, and Parse reports an invalid value whenever the attribute text matches none of
 * them.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	public class PhotoAlbumLayout : EnumAttributeBase
	{
		/// <summary>
		/// Keywords that begin with digits sort first, so 1pic through 4picTitle take 0 to 5 and
		/// fitToSlide takes the last code, 6; the constants write the digits as words.
		/// </summary>
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "1pic",
			1, "1picTitle",
		  2, "2pic",
			3, "2picTitle",
		  4, "4pic",
			5, "4picTitle",
		  6, "fitToSlide");

		public const int OnePicture = 0;
		public const int OnePictureTitle = 1;
		public const int TwoPictures = 2;
		public const int TwoPicturesTitle = 3;
		public const int FourPictures = 4;
		public const int FourPicturesTitle = 5;
		public const int FitToSlide = 6;

		internal PhotoAlbumLayout(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node,
															 System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

}
