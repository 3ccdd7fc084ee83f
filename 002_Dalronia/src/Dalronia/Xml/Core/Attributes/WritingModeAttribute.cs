/*
 * Parses a writing mode attribute by mapping six keywords to integer codes. Any other text is
 * reported through ReportInvalidValue, and no name, URI or number reader is tried.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml;

using IXmlLineInfo = System.Xml.IXmlLineInfo;

namespace Dalronia.Xml.Core.Attributes
{
	using ValueChoiceFactory = Dalronia.Xml.AttributeFactory;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
    internal class WritingModeAttribute : StyleAttributeBase
    {
        /// <summary>
        /// Codes start at 1 and there is no inherit keyword, so none of the keywords maps to 0.
        /// </summary>
        public const Int32 LrTb = 1;
        public const Int32 RlTb = 2;
        public const Int32 TbRl = 3;
        public const Int32 Lr = 4;
        public const Int32 Rl = 5;
        public const Int32 Tb = 6;
        /// <summary>
        /// Keywords accepted for writing mode; any other value is reported as invalid.
        /// </summary>
        private readonly ChoiceCollection<AttributeValue> choices
            = ValueChoiceFactory.Create(
                LrTb, "lr-tb",
                RlTb, "rl-tb",
                TbRl, "tb-rl",
                Lr, "lr",
                Rl, "rl",
                Tb, "tb");

        /// <summary>
        /// The constructor only passes the two tags to the base class; no default value or
        /// inheritance flag is set.
        /// </summary>
        internal WritingModeAttribute(
            Tag elementTag,
            Tag attributeTag)
            : base(elementTag, attributeTag)
        {
        }

        public override void Parse(
            ParseContext text,
            ElementScope element,
            IXmlLineInfo lineInfo,
            ErrorSink errors)
        {
            // Only a single keyword is accepted.
            if (!TryReadKeyword(text, element,
                choices))
                ReportInvalidValue(text, element,
                    lineInfo, errors);
        }
    }
}
