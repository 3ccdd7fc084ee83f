/*
 * Parses a tag attribute as a boolean by matching its value against a fixed table of literals,
 * five for false and five for true, and reports the value as invalid when nothing matches.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using XmlAttributeValue3 = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Boolean tag attribute
    /// </summary>
    public class BooleanAttribute2 : EnumAttributeBase
    {
		#region Constants

		/// <summary>
		/// Entries alternate value then literal; the constants declared below work here because
		/// const values are fixed at compile time.
		/// </summary>
		public static readonly StringKeyDictionary<XmlAttributeValue3> BooleanLiterals = AttributeFactory.CreateAttributesUnordered(new object[]
		{
			FalseValue, "false",
			FalseValue, "off",
			FalseValue, "f",
			FalseValue, "0",
			FalseValue, "no",

			TrueValue, "true",
			TrueValue, "t",
			TrueValue, "on",
			TrueValue, "1",
			TrueValue, "yes"
		});

		public const int FalseValue = 0;
		public const int TrueValue = 1;

		#endregion

		#region Constructor

		internal BooleanAttribute2(Tag owner, Tag tag)
			: base(owner, tag)
		{
		}

		#endregion

		#region EnumAttributeBase members

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// A value outside the table, such as "maybe", goes to the invalid-value report.
			if (!TryReadKeyword(context, node, BooleanLiterals))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}

		#endregion

    }
}
