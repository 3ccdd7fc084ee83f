/*
 * Converts a protection keyword into one of five integer codes, 0 to 4, assigned in the keywords'
 * ordinal order. Parse matches the value through TryReadKeyword and, when that returns false,
 * reports it as invalid along with the node's line information.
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
	public class DocumentProtection : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "comments",
			1, "forms",
		  2, "none",
			3, "readOnly",
		  4, "trackedChanges");

		public const int Comments = 0;
		public const int Forms = 1;
		/// <summary>
		/// None is code 2, not 0; a code of 0 is Comments.
		/// </summary>
		public const int None = 2;
		public const int ReadOnly = 3;
		public const int TrackedChanges = 4;

		internal DocumentProtection(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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
