namespace Dalronia.Xml.Core.Attributes
{
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementContext = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using CSSAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Provides interpretation of attributes taking <c>inherit</c> or <c>none</c>.
    /// </summary>
    internal class InheritOrNoneAttribute : StyleAttributeBase
    {
        /// <summary>
        /// Constant for <c>inherit</c> value.
        /// </summary>
        public const int Inherit = 0;

        /// <summary>
        /// Constant for <c>none</c> value.
        /// </summary>
        public const int None = 1;

        /// <summary>
        /// Maps "inherit" to 0 and "none" to 1, matching the Inherit and None constants.
        /// </summary>
        private readonly Dalronia.Collections.ChoiceCollection<CSSAttribute> attributes = DictionaryBuilder.CreateChoices( 0, "inherit", 1, "none" );

        /// <summary>
        /// Initializes a new instance of the <see cref="InheritOrNoneAttribute"/> class.
        /// </summary>
        internal InheritOrNoneAttribute( Tag id, Tag level )
            : base( id, level )
        {
        }

        /// <summary>
        /// Gets the default attribute value.
        /// </summary>
        /// <value>Default attribute value.</value>
        protected override CSSAttribute DefaultValue
        {
            get
            {
                // When the attribute is absent, "none" is the default.
                return attributes["none"];
            }
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">Tested value.</param>
        /// <param name="element">Element's context.</param>
        /// <param name="lineInfo">Line info.</param>
        /// <param name="context">Error sink.</param>
        public override void Parse( CharCursor value, ElementContext element, System.Xml.IXmlLineInfo lineInfo, ErrorSink context )
        {
            // "inherit" is tried first, then the listed keywords. Anything else is reported as
            // unparsed.
            if( !CheckForInherit( value, element ) && !CheckForStringMatch( value, element, attributes ) )
            {
                UnparsedStringAttribute( value, element, lineInfo, context );
            }
        }
    }
}
