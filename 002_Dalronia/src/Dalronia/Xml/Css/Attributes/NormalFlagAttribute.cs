/*
 * Parses a value that is a length, inherit or normal, and on success sets bit value 4 of the
 * owner's Depth through ApplyFlags.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    internal class NormalFlagAttribute : CssAttributeParser
    {
        #region Types and constants

        public const int Inherit = 0;

        public const int Normal = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1,"normal");

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the class <see cref="NormalFlagAttribute"/>
        /// for the specified XML-tag.</summary>
        public NormalFlagAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // The length is tried before the keywords. Either success leads to ApplyFlags, while a
            // failure reports the value and leaves Depth unchanged.
            if (TryReadLength(source, owner) || TryReadKeyword(source, owner, AttributeValues))
            {
                ApplyFlags(owner);
            }
            else
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        public override void ApplyFlags(StyleNode owner)
        {
            // The OR sets bit value 4 without clearing other bits, so calling it again changes
            // nothing.
            owner.Depth |= 4;
        }

        #endregion //Methods
    }
}
