using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// begin = "0 begin"
    /// end = "1 end"
    /// onBegin = "2 onBegin"
    /// onClick = "3 onClick"
    /// onDblClick = "4 onDblClick"
    /// onEnd = "5 onEnd"
    /// onMouseOut = "6 onMouseOut"
    /// onMouseOver = "7 onMouseOver"
    /// onNext = "8 onNext"
    /// onPrev = "9 onPrev"
    /// onStopAudio = "10 onStopAudio"
    /// </summary>
    public class AnimationEventParser : EnumAttributeBase
    {
        /// <summary>
        /// begin
        /// </summary>
        public const int Begin = 0;

        /// <summary>
        /// end
        /// </summary>
        public const int End = 1;

        /// <summary>
        /// onBegin
        /// </summary>
        public const int OnBegin = 2;

        /// <summary>
        /// onClick
        /// </summary>
        public const int OnClick = 3;

        /// <summary>
        /// onDblClick
        /// </summary>
        public const int OnDblClick = 4;

        /// <summary>
        /// onEnd
        /// </summary>
        public const int OnEnd = 5;

        /// <summary>
        /// onMouseOut
        /// </summary>
        public const int OnMouseOut = 6;

        /// <summary>
        /// onMouseOver
        /// </summary>
        public const int OnMouseOver = 7;

        /// <summary>
        /// onNext
        /// </summary>
        public const int OnNext = 8;

        /// <summary>
        /// onPrev
        /// </summary>
        public const int OnPrev = 9;

        /// <summary>
        /// onStopAudio
        /// </summary>
        public const int OnStopAudio = 10;

        /// <summary>
        /// Keywords map to 0 through 10 in the order of the constants above. "begin" and "onBegin"
        /// are separate keys with separate numbers, and so are "end" and "onEnd". A new keyword
        /// should take the next number, 11, with a matching constant, so existing numbers keep
        /// their meaning.
        /// </summary>
        private readonly Collections.StringKeyDictionary<EnumValueAttribute> valueMap =
            Dalronia.Xml.AttributeFactory.CreateAttributeMap(new object[]{0, "begin", 1, "end",
                2, "onBegin", 3, "onClick", 4, "onDblClick", 5, "onEnd",
                6, "onMouseOut", 7, "onMouseOver", 8, "onNext", 9, "onPrev",
                10, "onStopAudio"});


        /// <summary>
        /// Creates a new attribute of type AnimationEventParser
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <param name="elementTag">The element with the attribute</param>
        internal AnimationEventParser(Tag tag, Tag elementTag) : base(tag, elementTag) { }

        /// <summary>
        /// Parses a AnimationEventParser attribute
        /// </summary>
        /// <param name="reader">Context for parsing</param>
        /// <param name="schema">The schema to validate against. Null for default.</param>
        /// <param name="xmlInfo">The xml-element's position in the xml-file being parsed</param>
        /// <param name="position">Position of the context object/tree</param>
        public override void Parse(ParseContext reader, IXmlNode schema, IXmlLineInfo xmlInfo, XmlTree position)
        {
            // When TryParseEnum fails, the value is reported as invalid and no default is chosen
            // here.
            if (!TryReadKeyword(reader, schema,valueMap))
            {
                ReportInvalidValue(reader, schema, xmlInfo, position);
            }
        }
    }
}
