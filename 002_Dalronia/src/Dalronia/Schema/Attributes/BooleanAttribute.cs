using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Schema.Attributes
{
    /// <summary>
    /// Represents an attribute (static or dynamic) that can have two values: <c>True: (true, t, yes, 1, on)</c> 
    /// and <c>False: (false, f, no, 0, off)</c>.
    /// </summary>
    internal class BooleanAttribute : AttributeParserBase
    {
        /// <summary>
        /// False is 2 and true is 1, so neither meaning is coded as 0. BooleanWords pairs each code
        /// with its words.
        /// </summary>
        public const int False = 2;
        public const int TrueValue = 1;

        private readonly AttributeValue defaultValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanAttribute"/> class.
        /// </summary>
        public BooleanAttribute()
        {
        }

        internal BooleanAttribute(Tag staticTag, Tag dynamicTag) 
            : base(staticTag, dynamicTag)
        {
        }

        /// <summary>
        /// Only this constructor sets a default. The other two leave defaultValue unassigned.
        /// </summary>
        internal BooleanAttribute(Tag staticTag, Tag dynamicTag, AttributeValue defaultValue)
            : base(staticTag, dynamicTag)
        {
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Returns default <see cref="AttributeValue"/> representing this attribute value.
        /// </summary>
        protected override AttributeValue DefaultValue
        {
            get { return this.defaultValue; }
        }

        /// <summary>
        /// Parses the specified object model attribute.
        /// </summary>
        /// <param name="attr">The base attribute of the object model.</param>
        /// <param name="attrh">The helper to simplify manipulations with object model XML attributes.</param>
        /// <param name="lineInfo">The XML source information.</param>
        /// <param name="owner">The <see cref="ParseErrorSink"/> that owns this attribute.</param>
        public override void Parse(ParseContext attr, AttributeNode attrh, IXmlLineInfo lineInfo, ParseErrorSink owner)
        {
            // The fixed words are tried first. Only a value matching none of them reaches the
            // dynamic parse, so a literal such as "yes" is never read as a run-time value.
            if (!TryParseStaticValue(attr, attrh, BooleanWords))
            {
                ParseDynamicValue(attr, attrh, lineInfo, owner);
            }
        }

        /// <summary>
        /// A map that builds <see cref="AttributeValue"/> from its string representation.
        /// </summary>
        public static readonly OptionMap<AttributeValue> BooleanWords =
            AttributeKey.BuildMap(new object[] {
                False, "false", False, "off", False, "f", False, "0", False, "no",
                TrueValue, "true", TrueValue, "t", TrueValue, "on", TrueValue, "1", TrueValue, "yes" });
    }
}
