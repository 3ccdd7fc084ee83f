/*
 * Validates a document-type keyword against six choices, numbered 0 to 5 in alphabetical order
 * from "catalog" to "mailingLabels". TryReadKeyword does the lookup with this class's map, and
 * ReportInvalidValue handles any value it rejects.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class MailMergeDocumentType : EnumAttributeBase
	{
		public const int Catalog = 0;
		public const int Email = 1;
		public const int Envelopes = 2;
		public const int Fax = 3;
		public const int FormLetters = 4;
		public const int MailingLabels = 5;
		/// <summary>
		/// Each int is followed by its keyword, so 4 pairs with "formLetters", the FormLetters
		/// constant. The literals use camelCase while the constants use PascalCase.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"catalog",
			1,
			"email",
			2,
			"envelopes",
			3,
			"fax",
			4,
			"formLetters",
			5,
			"mailingLabels"
		});
		internal MailMergeDocumentType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, this.valueMap))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}
