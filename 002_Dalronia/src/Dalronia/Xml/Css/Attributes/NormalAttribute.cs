using System;

namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    /// <summary>
    /// Reads inherit, normal or a number. The property is inherited, and its default is normal.
    /// </summary>
    internal class NormalAttribute : CssAttributeParser
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Dalronia.Xml.Css.Attributes.NormalAttribute class.
        /// </summary>
        public NormalAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        /// <summary>
        /// Attribute value
        /// </summary>
        public const int Normal = 1;

        #region Fields

        public const int Inherit = 0;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "normal");

        #endregion

        #region Methods

        protected override IAttributeValue DefaultValue
        {
            get { return AttributeValues["normal"]; }
        }

        /// <summary>
        /// Occurs when the property value is read from an XML stream.
        /// </summary>
        /// <param name="source">
        /// XML-stream to read from.
        /// </param>
        /// <param name="owner">
        /// Object to associate the value with.
        /// </param>
        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // A number is tried first, so numeric input never reaches the keyword lookup. Bit 256
            // is set only when a value was read, and a rejected value leaves Depth unchanged.
            if (!TryReadNumber(source, owner) && !TryReadKeyword(source, owner, AttributeValues))
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
            else
            {
                ApplyFlags(owner);
            }
        }

        public override void ApplyFlags(StyleNode owner)
        {
            // ORs in bit 256 and leaves the other Depth bits, set by other properties, as they
            // are.
            owner.Depth |= 256;
        }

        public override bool Inherited
        {
            get { return true; }
        }

        #endregion
    }
}
