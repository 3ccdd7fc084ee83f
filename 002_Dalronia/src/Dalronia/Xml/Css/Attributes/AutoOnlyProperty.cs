/*
 * Parses a value that is either the keyword auto or any other identifier, and reports anything
 * else as invalid. The keyword is tried first, so auto is stored as the shared map entry rather
 * than as a plain identifier. The property is inherited, and its default value is the same auto
 * entry.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class AutoOnlyProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Auto = 1;

        private readonly StringKeyDictionary<IAttribute> autoAttributes = AttributeFactory.CreateAttributeMap(
            Auto, "auto"
        );

        internal AutoOnlyProperty(Tag setTag, Tag unsetTag) : base(setTag, unsetTag) { }

        protected override IAttribute DefaultValue
        {
            get { return autoAttributes["auto"]; }
        }
        public override bool Inherited
        {
            get
            {
                return true;
            }
        }
        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadKeyword(l, theState, autoAttributes) && !TryReadIdentifier(l, theState))
                    ReportInvalidValue(l, theState, lineInfo, tagLocker);
        }
    }
}
