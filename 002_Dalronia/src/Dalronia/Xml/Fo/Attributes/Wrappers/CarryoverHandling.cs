/*
 * Parses a discard or retain keyword and, once the value is accepted, applies the flags of the
 * wrapped CSS attribute parser to the owning node.
 */
using System.Xml;
using Dalronia.Xml.Layout.Attributes;

namespace Dalronia.Xml.Fo.Attributes.Wrappers
{
	using AttributeBase = Dalronia.Xml.Layout.Attributes.AttributeBase;
    public class CarryoverHandling : AttributeBase
    {
        public const int Discard = 1;
        public const int Retain = 2;

        private readonly Dalronia.Xml.Css.Attributes.CssAttributeParser inner;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords =
            AttributeFactory.CreateAttributeMap(
            Discard, "discard",
            Retain, "retain");

        internal CarryoverHandling(Tag parent, Tag element, Dalronia.Xml.Css.Attributes.CssAttributeParser inner)
            : base(parent, element)
        {
            this.inner = inner;
        }

        public override void Parse(ParseContext baseUri, IXmlNode owner, IXmlLineInfo info, XmlTree parser)
        {
            // An unrecognised value is reported and the method returns early, so no flags are set
            // for it.
            if (!TryReadKeyword(baseUri, owner, keywords))
            {
                ReportInvalidValue(baseUri, owner, info, parser);
                return;
            }

            ApplyFlags(owner);
        }

        /// <summary>
        /// Delegates entirely to inner, so the flags set are those of the wrapped parser.
        /// </summary>
        public override void ApplyFlags(IXmlNode owner)
        {
            inner.ApplyFlags(owner);
        }
    }
}
