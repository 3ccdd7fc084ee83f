/*
 * Defines a layout attribute that takes one of the boundary keywords open, closed, open-closed or
 * closed-open, and defaults to closed. Parse validates against the choices table and reports other
 * text. The parameterless constructor creates an instance without passing attribute or element
 * tags to the base.
 */
using Dalronia.Xml.Attributes;
using System.IO;
using Dalronia.Collections;
using System.Xml;
namespace Dalronia.Xml.Layout.Attributes
{
	using ParseContext = Dalronia.Xml.XmlTree;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class PageBoundaryAttribute : AttributeDefinition
	{
		public const int Open = 1;
		public const int Closed = 2;
		public const int OpenClosed = 3;
		public const int ClosedOpen = 4;

		private readonly ChoiceCollection<ValueAttribute> choices = AttributeName.Create(
			Open, "open",
			Closed, "closed",
			OpenClosed, "open-closed",
			ClosedOpen, "closed-open");

		public PageBoundaryAttribute()
		{
		}

		internal PageBoundaryAttribute(Tag attributeTag, Tag elementTag) : 
			base(attributeTag ,elementTag)
		{
		}

		public override void Parse(CharCursor input, XmlNode element, IXmlLineInfo lineInfo, XmlTree errors)
		{
			if (!TryReadKeyword(input, element, choices))
			{
				ReportInvalidValue(input, element, lineInfo, errors);
			}
		}

		protected override ValueAttribute DefaultValue
		{
			get
			{
				// The default is looked up in choices by keyword on each read, so the string must
				// match the registered one exactly.
				return choices["closed"];
			}
		}
	}
}
