/*
 * Parses a value that is a length or one of the keywords inherit and auto. Lengths are tried
 * before keywords, and a value that matches neither is reported as invalid. The default value is
 * auto.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class AutoOrInheritProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;

        private readonly IAttribute defaultValue;
        private readonly StringKeyDictionary<IAttribute> autoAttributes = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto"
        );

        /// <summary>
        /// The auto entry is looked up once and cached, so DefaultValue returns the same instance
        /// on every call without a dictionary lookup.
        /// </summary>
        public AutoOrInheritProperty(Tag setTag, Tag unsetTag) : base(setTag, unsetTag)
        {
            defaultValue = autoAttributes["auto"];
        }

        protected override IAttribute DefaultValue
        {
            get { return defaultValue; }
        }
        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadLength(l, theState) && !TryReadKeyword(l, theState, autoAttributes))
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }
    }
}
