using System.Xml;

using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
    public class NoneOrAutoProperty : CssValueParser
    {
        public const int Inherit = 0;
        public const int Auto = 1;
        public const int None = 2;
        private readonly StringKeyDictionary<IAttribute> noneOrAutoAttributes = AttributeName.CreateAttributeMapFromPairs(
            Inherit, "inherit",
            Auto, "auto",
            None, "none"
        );

        public NoneOrAutoProperty(Tag setTag, Tag unsetTag)
            : base(setTag, unsetTag)
        { }

        public override void Parse(ParseContext l, ElementNode theState, IXmlLineInfo lineInfo, ErrorHandler tagLocker)
        {
            // A number is tried before the keywords, so numeric text never reaches the keyword
            // table.
            if (!TryReadSingleNumber(l, theState) && !TryReadNamedValue(l, theState, noneOrAutoAttributes))
            {
                // Invalid input returns before ApplyFlags, so the flag is only set for an accepted
                // value.
                ParseUnknownOrInvalidValue(l, theState, lineInfo, tagLocker);
                return;
            }

            ApplyFlags(theState);
        }

        /// <summary>
        /// Sets bit 4096 in Depth and leaves every other bit unchanged.
        /// </summary>
        public override void ApplyFlags(ElementNode theState)
        {
            theState.Depth |= 4096;
        }
    }
}
