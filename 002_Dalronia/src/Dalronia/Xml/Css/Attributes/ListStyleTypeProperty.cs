/*
 * Parses list-style-type keywords against a table of sixteen entries. Parse uses the table for
 * whole values, and Read uses it for CompoundReader callers. The entry for disc also serves as the
 * parser's default value.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    using Dalronia.Collections;
    using Dalronia.Xml.Styles;
    using System;
    using System.Runtime.CompilerServices;
    using System.Xml;

    public class ListStyleTypeProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
    {
        /// <summary>
        /// Codes run 0 and then 2 to 16; no keyword in this table uses code 1.
        /// </summary>
        public const int Inherit = 0;
        public const int None = 2;
        public const int Disc = 3;
        public const int Circle = 4;
        public const int Square = 5;
        public const int Decimal = 6;
        public const int DecimalLeadingZero = 7;
        public const int LowerRoman = 8;
        public const int UpperRoman = 9;
        public const int Georgian = 10;
        public const int Armenian = 11;
        public const int LowerLatin = 12;
        public const int LowerAlpha = 13;
        public const int UpperLatin = 14;
        public const int UpperAlpha = 15;
        public const int LowerGreek = 0x10;
        private readonly AttributeValue defaultValue;
        /// <summary>
        /// The table order differs from the codes, with circle at 4 listed before disc at 3; each
        /// pair, not its position, ties a keyword to its code.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(new object[] { 0, "inherit", 2, "none", 4, "circle", 3, "disc", 5, "square", 11, "armenian", 10, "georgian", 8, "lower-roman", 9, "upper-roman", 
            6, "decimal", 7, "decimal-leading-zero", 13, "lower-alpha", 0x10, "lower-greek", 12, "lower-latin", 15, "upper-alpha", 14, "upper-latin"
         });

        internal ListStyleTypeProperty(Tag primaryTag, Tag secondaryTag) : base(primaryTag, secondaryTag)
        {
            // disc must stay in the table for this lookup to find it, and DefaultValue returns the
            // same value object stored for disc.
            this.defaultValue = this.keywords["disc"];
        }

        public AttributeValue Read(ParseContext text, ref int position, ref int itemIndex, ElementNode node)
        {
            return Dalronia.Xml.Css.Attributes.CssAttributeParser.ReadTableValue(text, ref position, ref itemIndex, node, this.keywords);
        }

        public override void Parse(ParseContext text, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            if (!this.TryReadKeyword(text, node, this.keywords))
            {
                this.ReportInvalidValue(text, node, lineInfo, errorHandler);
            }
        }

        protected override AttributeValue DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }
    }
}
