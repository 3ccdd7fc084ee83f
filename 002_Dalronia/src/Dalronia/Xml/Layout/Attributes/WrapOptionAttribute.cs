/*
 * Parses a wrap option, one of inherit, no-wrap or wrap. On success it marks the node by setting
 * bit 0x4 of Depth. On failure it reports the value and leaves Depth unchanged.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
namespace Dalronia.Xml.Layout.Attributes
{
	public class WrapOptionAttribute : AttributeBase
	{
		public const int Inherit = 0;
		public const int NoWrap = 1;
		public const int Wrap = 2;
		
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", NoWrap, "no-wrap", Wrap, "wrap");
		
		internal WrapOptionAttribute(Tag ownerTag, Tag tag) : base(ownerTag, tag)
		{
			// The default is wrap, and Inherited is set for this attribute.
			InitialValue = keywords["wrap"];
			Inherited = true;
		}
		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadKeyword(data, context, keywords))
			{
				ReportInvalidValue(data, context, line, tree);
				return;
			}
			ApplyFlags(context);
		}
		
		public override void ApplyFlags(IXmlNode context)
		{
			// The OR keeps any bits already set, so a Depth of 0x1 becomes 0x5, and calling this
			// again changes nothing.
			context.Depth |= 0x4;
		}
	}
}
