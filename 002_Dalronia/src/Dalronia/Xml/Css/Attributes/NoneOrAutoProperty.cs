/*
 * Parses a value that is a length or one of the keywords inherit, auto and none, trying the length
 * first. A valid value also sets bit 4096 in the node's Depth flags through ApplyFlags. An invalid
 * value is reported and leaves the flags unchanged.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class NoneOrAutoProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int None = 2;
        private readonly StringKeyDictionary<IAttribute> noneOrAutoAttributes = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Auto, "auto",
            None, "none"
        );

        public NoneOrAutoProperty(Tag setTag, Tag unsetTag)
            : base(setTag, unsetTag)
        { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            if (!TryReadLength(l, theState) && !TryReadKeyword(l, theState, noneOrAutoAttributes))
            {
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
                return;
            }

            ApplyFlags(theState);
        }

        /// <summary>
        /// The OR keeps any flags that other properties have already set on the node.
        /// </summary>
        public override void ApplyFlags(ElementNode theState)
        {
            theState.Depth |= 4096;
        }
    }
}
