/*
 * Two attribute parsers built on AttributeBase. WrappedAttribute accepts a length and passes flag
 * application on to a wrapped CSS parser. ForceAttribute accepts an integer, or one of the
 * keywords inherit and force.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Document.Elements;
using Dalronia.Xml.Layout.Attributes;

namespace Dalronia.Xml.Fo.Attributes.Wrappers
{
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    public class WrappedAttribute : AttributeBase
    {
        /// <summary>
        /// Used only to apply flags after a successful parse. Its own Parse is never called from
        /// here.
        /// </summary>
        private readonly CssValueParser inner;

        internal WrappedAttribute(Tag localName, Tag namespaceName, CssValueParser inner) : base(localName, namespaceName)
        {
            this.inner = inner;
        }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // Only a single number is accepted. On success the wrapped parser's ApplyFlags runs, not
            // this attribute's own.
            if (!this.TryReadLength(context, node)) this.ReportInvalidValue(context, node, lineInfo, tree);
            else this.ApplyFlags(node);
        }

        /// <summary>
        /// Any caller that invokes ApplyFlags on this wrapper gets the wrapped parser's behaviour.
        /// </summary>
        public override void ApplyFlags(IXmlNode node)
        {
            this.inner.ApplyFlags(node);
        }
    }
}

namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class ForceAttribute : AttributeBase
    {
        public const int Inherit = 0;
        public const int Force = 1;

        /// <summary>
        /// Maps inherit to 0 and force to 1.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Force, "force");

        internal ForceAttribute(Tag localName, Tag namespaceName) : base(localName, namespaceName) { }

        public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            // The integer reading is tried first, and the keyword lookup runs only when that
            // fails. Text that passes neither is reported as invalid.
            if (!this.TryReadInteger(context, node) && !this.TryReadKeyword(context, node, this.keywords))
                this.ReportInvalidValue(context, node, lineInfo, tree);
        }
    }
}
