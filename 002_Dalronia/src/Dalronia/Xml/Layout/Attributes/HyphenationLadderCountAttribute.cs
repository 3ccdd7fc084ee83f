/*
 * Parses the hyphenation ladder count. The keywords inherit or no-limit are tried first, then a
 * plain number, and anything else is reported as invalid. The default is no-limit, and the value
 * is inherited.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	public class HyphenationLadderCountAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int NoLimit = 1;
		
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", NoLimit, "no-limit");

		internal HyphenationLadderCountAttribute(Tag ownerTag, Tag tag) : base(ownerTag, tag)
		{
			InitialValue = keywords["no-limit"];
			Inherited = true;
		}
		
		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadKeyword(data, context, keywords))
			{
                // A keyword match returns before this point, so "no-limit" never reaches the
                // number reader.
                if (TryReadNumberOnly(data, context))
                {
                    return;
                }
				ReportInvalidValue(data, context, line, tree);
			}
		}
	}
}
