/*
 * Parses a precedence value that can be an integer or the keyword force. A valid value then
 * applies the flags of the wrapped source parser to the node. An invalid value is reported and
 * leaves the flags unchanged.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Layout.Attributes;

namespace Dalronia.Xml.Fo.Attributes.Wrappers
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
	public class PrecedenceAttribute : AttributeBase
	{
		public const int Force = 1;
		
		private readonly CssValueParser source;		
		private readonly StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(Force, "force");
		
		internal PrecedenceAttribute(Tag ownerTag, Tag tag, CssValueParser source) : base(ownerTag, tag)
		{
			this.source = source;
		}

		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			// The integer is tried first, and the keyword lookup runs only when that fails,
			// because && short-circuits.
			if (!TryReadInteger(data, context) && !TryReadKeyword(data, context, keywords))
			{
				ReportInvalidValue(data, context, line, tree);
				// Returning here means ApplyFlags runs only after a successful read.
				return;
			}
			ApplyFlags(context);
		}

		/// <summary>
		/// This delegates entirely to source, so whatever source.ApplyFlags changes on the node also
		/// happens when this attribute applies.
		/// </summary>
		public override void ApplyFlags(IXmlNode context)
		{
			source.ApplyFlags(context);
		}
	}
}
