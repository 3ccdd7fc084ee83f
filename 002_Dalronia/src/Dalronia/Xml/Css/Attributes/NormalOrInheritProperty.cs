/*
 * Parses a value that is a number or one of the keywords inherit and normal. The property is
 * inherited, with normal as its default. Numbers are tried before keywords. A valid value sets bit
 * 256 in the node's Depth flags through ApplyFlags; an invalid one is reported and returns before
 * the flags change.
 */
using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
    public class NormalOrInheritProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        public const int Inherit = 0;
        public const int Normal = 1;

        private readonly StringKeyDictionary<IAttribute> normalAttributes = AttributeFactory.CreateAttributeMap(
            Inherit, "inherit",
            Normal, "normal"
        );

        public NormalOrInheritProperty(Tag setTag, Tag unsetTag) : base(setTag, unsetTag) { }

        /// <summary>
        /// The default is looked up in the map on each call, so it is the same entry object that
        /// TryReadKeyword receives for normal.
        /// </summary>
        protected override IAttribute DefaultValue
        {
            get { return normalAttributes["normal"]; }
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
            if (!TryReadNumber(l, theState) && !TryReadKeyword(l, theState, normalAttributes))
            {
                ReportInvalidValue(l, theState, lineInfo, tagLocker);
                return;
            }
            ApplyFlags(theState);
        }
        public override void ApplyFlags(ElementNode theState)
        {
            theState.Depth |= 256;
        }
    }
}
