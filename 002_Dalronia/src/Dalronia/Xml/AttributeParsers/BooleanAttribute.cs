/*
 * Parses a boolean-like attribute value by looking it up in a fixed table of spellings, and
 * reports the value as invalid when none matches; an optional default attribute can be given at
 * construction and is returned by DefaultValue.
 */
namespace Dalronia.Xml.AttributeParsers
{
	using XmlAttributeNode = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using CompositeFormat = Dalronia.Xml.ParseContext;
    using Dalronia.Charting;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System.Xml;

    internal class BooleanAttribute : XmlAttributeNode
    {
        /// <summary>
        /// Code paired with the false spellings in BooleanLiterals; TrueValue is paired with the
        /// true ones.
        /// </summary>
        public const int False = 2;
        public BooleanAttribute()
        {
        }

        internal BooleanAttribute(Tag tag, Tag parentTag) : base(tag, parentTag)
        {
        }

        /// <summary>
        /// Only this constructor sets defaultValue; the other two leave it null, so DefaultValue
        /// returns null for them.
        /// </summary>
        internal BooleanAttribute(Tag tag, Tag parentTag, Dalronia.Xml.IAttribute defaultValue) : base(tag, parentTag)
        {
            this.defaultValue = defaultValue;
        }

        protected override Dalronia.Xml.IAttribute DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        public override void Parse(CompositeFormat context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
        {
            // When no literal of BooleanLiterals matches, the value is reported.
            if (!this.TryReadKeyword(context, node, BooleanLiterals))
            {
                this.ReportInvalidValue(context, node, lineInfo, tree);
            }
        }

        /// <summary>
        /// The array alternates code and spelling: false, off, f, 0 and no take 2, while true, t,
        /// on, 1 and yes take 1.
        /// </summary>
        public static readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> BooleanLiterals = Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[] { 2, "false", 2, "off", 2, "f", 2, "0", 2, "no", 1, "true", 1, "t", 1, "on", 1, "1", 1, "yes" });
        public const int TrueValue = 1;
        private readonly Dalronia.Xml.IAttribute defaultValue;
    }
}
