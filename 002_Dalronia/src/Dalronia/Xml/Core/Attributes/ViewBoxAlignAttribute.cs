/*
 * Parses and stores an alignment value with three parts: an optional leading "defer" keyword, one
 * of ten alignment keywords, and an optional "meet" or "slice". Parse fills a three-slot list and
 * stores it on the element only when no text is left over; otherwise it reports an invalid value.
 * GetEffectiveValue falls back to a default list of no defer, xMidYMid and meet when the element
 * has nothing stored.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

using IXmlLineInfo = System.Xml.IXmlLineInfo;

namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class ViewBoxAlignAttribute : StyleAttributeBase
    {
        /// <summary>
        /// Integer codes paired with each keyword by the choice factory; Defer is used only for the
        /// leading keyword that Parse builds itself.
        /// </summary>
        public const Int32 None = 1;
        public const Int32 XMinYMin = 2;
        public const Int32 XMidYMin = 3;
        public const Int32 XMaxYMin = 4;
        public const Int32 XMinYMid = 5;
        public const Int32 XMidYMid = 6;
        public const Int32 XMaxYMid = 7;
        public const Int32 XMinYMax = 8;
        public const Int32 XMidYMax = 9;
        public const Int32 XMaxYMax = 10;
        public const Int32 Meet = 11;
        public const Int32 Slice = 12;
        public const Int32 Defer = 13;

        protected ListAttribute defaultAlignment;
        private readonly ChoiceCollection<AttributeValue> alignments
            = ValueChoiceFactory.Create(
                None, "none",
                XMinYMin, "xMinYMin",
                XMidYMin, "xMidYMin",
                XMaxYMin, "xMaxYMin",
                XMinYMid, "xMinYMid",
                XMidYMid, "xMidYMid",
                XMaxYMid, "xMaxYMid",
                XMinYMax, "xMinYMax",
                XMidYMax, "xMidYMax",
                XMaxYMax, "xMaxYMax");

        private readonly ChoiceCollection<AttributeValue> meetOrSlice
            = ValueChoiceFactory.Create(
                Meet, "meet",
                Slice, "slice");

        internal ViewBoxAlignAttribute(Tag elementTag, Tag attributeTag)
            : base(elementTag, attributeTag)
        {
            // The default uses the same slot layout as Parse: slot 0 for defer (null here), slot 1
            // for the alignment, slot 2 for meet or slice.
            defaultAlignment = new ListAttribute(3);
            defaultAlignment.Items.Add(null);
            defaultAlignment.Items.Add(alignments["xMidYMid"]);
            defaultAlignment.Items.Add(meetOrSlice["meet"]);
        }

        public override void Parse(
            ParseContext text,
            ElementScope element,
            IXmlLineInfo lineInfo,
            ErrorSink errors)
        {
            Int32 position = 0;
            ListAttribute value = new ListAttribute(3, text);

            // Adds one null per slot of the list's capacity, so that Items[0], Items[1] and
            // Items[2] can be assigned by index below.
            for (Int32 i = 0; i < value.Items.Capacity; i++)
                value.Items.Add(null);

            // The keyword must be followed by a space. Advancing by 6 skips "defer" plus that
            // space, so "defer xMidYMid slice" continues at "xMidYMid". A bare "defer" does not
            // match here and then fails as an alignment keyword.
            if (text.SkipWhitespace(ref position) &&
                text.StartsWith("defer ", position))
            {
                value.Items[0] = new BorderStyleAttribute(
                    Defer,
                    "defer");

                position += 6;
            }
            else
            {
                value.Items[0] = null;
            }

            // The assignment inside the condition stores the alignment choice in slot 1. If no
            // alignment keyword matches, nothing more is parsed and the value is reported invalid.
            if ((value.Items[1] =
                AttributeDefinition.ParseChoice(text, ref position, element,
                alignments)) != null)
            {
                value.Items[2] =
                    AttributeDefinition.ParseChoice(
                    text, ref position, element,
                    meetOrSlice);

                // A missing meet/slice becomes meet, so "xMinYMax" alone stores [null, xMinYMax,
                // meet].
                if (value.Items[2] == null)
                    value.Items[2] = meetOrSlice["meet"];

                // The value is stored only when nothing but whitespace remains. Trailing text such
                // as "xMidYMid meet extra" falls through to the error report.
                if (!text.SkipWhitespace(ref position))
                {
                    element.Attributes[this] = value;
                    return;
                }
            }

            ReportInvalidValue(text, element, lineInfo, errors);
        }

        public override AttributeValue GetEffectiveValue(ElementScope element)
        {
            AttributeValue a =
                element.Attributes.Get(this);

            if (a == null)
                a = defaultAlignment;

            return a;
        }
    }
}
