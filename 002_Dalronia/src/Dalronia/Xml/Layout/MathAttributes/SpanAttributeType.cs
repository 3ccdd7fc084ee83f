/*
 * Parses a span value that accepts only an integer and reports anything else as invalid.
 */
using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Layout.MathAttributes
{
	using IntegerValue = Dalronia.Xml.Attributes.IntegerAttribute;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class SpanAttributeType : CssValueParser
	{
		/// <summary>
		/// Each parser creates one IntegerValue of 1 and returns it on every DefaultValue read.
		/// </summary>
		private readonly IAttribute defaultValue = new IntegerValue(1);

		internal SpanAttributeType(Tag ownerTag, Tag tag) : base(ownerTag, tag) { }
		
		public override void Parse(ParseContext data, IXmlNode context, System.Xml.IXmlLineInfo line, XmlTree tree)
		{
			if (!TryReadInteger(data, context))
			{
				ReportInvalidValue(data, context, line, tree);
			}
		}

		protected override IAttribute DefaultValue
		{
			get { return defaultValue; }
		}
	}
}
