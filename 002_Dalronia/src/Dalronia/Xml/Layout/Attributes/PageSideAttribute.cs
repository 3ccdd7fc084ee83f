/*
 * Defines a layout attribute limited to left, right, leftoverlap and rightoverlap, with left as
 * the default. Parse accepts only those keywords and reports anything else to the error sink.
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
	class PageSideAttribute : AttributeDefinition
	{
		public const int Left = 1;
		public const int Right = 2;
		public const int LeftOverlap = 3;
		public const int RightOverlap = 4;

		private readonly ChoiceCollection<ValueAttribute> choices = AttributeName.Create(
			Left, "left",
			Right, "right",
			LeftOverlap, "leftoverlap",
			RightOverlap, "rightoverlap");

		/// <summary>
		/// Creates the attribute through the base class's parameterless constructor, with no
		/// attribute or element tag passed.
		/// </summary>
		public PageSideAttribute()
		{
		}

		internal PageSideAttribute(Tag attributeTag, Tag elementTag) :
			base(attributeTag, elementTag)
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
				// The default is read by keyword from the same choices table that Parse uses, so
				// the string must match the registered keyword exactly.
				return choices["left"];
			}
		}
	}
}
