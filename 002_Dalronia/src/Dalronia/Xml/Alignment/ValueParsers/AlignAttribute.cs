/*
 * Parses an alignment value made of one of five keywords, optionally followed by whitespace and an
 * integer. A keyword alone is stored on the node as that keyword's attribute. A keyword with an
 * integer is stored as a two-item list. Any other input is reported as invalid, and nothing is
 * stored.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml;
using Dalronia.Collections;
namespace Dalronia.Xml.Alignment.ValueParsers
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	class AlignAttribute : CssAttributeParser
	{

		public const int Top = 1;
		public const int Bottom = 2;
		public const int Center = 3;
		public const int Baseline = 4;
		public const int Axis = 5;
		
		/// <summary>
		/// Maps each lowercase keyword to an attribute built from its constant; both DefaultValue
		/// and Parse look values up here.
		/// </summary>
		Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
				Top, "top"
				, Bottom, "bottom"
				, Center, "center"
				, Baseline, "baseline"
				, Axis, "axis");
		
		public AlignAttribute()
		{
		}
		
		public AlignAttribute(Tag tag1, Tag tag2)
			: base(tag1, tag2)
		{
		}
		
		protected override IAttribute DefaultValue
		{
			get
			{
				return keywords["axis"];
			}
		}
		
		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			int position = 0;
			
			// Each read and whitespace skip advances position by reference, so every step
			// continues where the previous one stopped.
			IAttribute v1 = ReadKeyedValue(input, ref position, node, keywords);
			
			if(v1 == null)
			{
				ReportInvalidValue(input, node, lineInfo, tree);
				return;
			}
			
			// When SkipWhitespace returns false, parsing ends with the keyword alone as the value.
			if(!input.SkipWhitespace(ref position))
			{
				node.Attributes[this] = v1;
				return;
			}
			
			var seq = new Dalronia.Xml.Attributes.ListAttribute(2);
			seq.Items.Add(v1);
			
			IAttribute v2 = ReadInteger(input, ref position, node);
			
			if(v2 == null)
			{
				ReportInvalidValue(input, node, lineInfo, tree);
				return;
			}
			
			
			seq.Items.Add(v2);
			
			if(!input.SkipWhitespace(ref position))
			{
				node.Attributes[this] = seq;
				return;
			}
			
			// When whitespace is followed by more input after the integer, the whole value is
			// rejected and the node keeps no value.
			ReportInvalidValue(input, node, lineInfo, tree);
		}
	}
}
