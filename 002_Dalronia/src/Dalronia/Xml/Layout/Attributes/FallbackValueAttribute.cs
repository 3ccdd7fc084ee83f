namespace Dalronia.Xml.Layout.Attributes 
{
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementContext = Dalronia.Xml.IXmlNode;
	using CharCursor = Dalronia.Xml.ParseContext;
	using CSSAttribute = Dalronia.Xml.IAttribute;
    /// <summary>
    /// Attribute whose default value is a given number attribute.
    /// </summary>
    internal class FallbackValueAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser 
    {
        private readonly Dalronia.Xml.Attributes.NumberAttribute fallback;

        /// <summary>
        /// This constructor leaves fallback null, so DefaultValue then returns null.
        /// </summary>
        public FallbackValueAttribute() 
        {
        }

        internal FallbackValueAttribute( Tag id, Tag level, Dalronia.Xml.Attributes.NumberAttribute fallback )
            : base( id, level ) 
        {
            this.fallback = fallback;
        }

        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">Tested value.</param>
        /// <param name="element">Element's context.</param>
        /// <param name="lineInfo">Line info.</param>
        /// <param name="context">Error sink.</param>
        public override void Parse( CharCursor value, ElementContext element, System.Xml.IXmlLineInfo lineInfo, ErrorSink context  )
        {
            // Only a value accepted by CheckForValue is taken. All other text is reported as
            // unparsed.
            if( !CheckForValue( value, element ) )
            {
                UnparsedStringAttribute( value, element, lineInfo, context );
            }
        }

        /// <summary>
        /// Gets the default attribute value.
        /// </summary>
        /// <value>Default attribute value.</value>
        protected override CSSAttribute DefaultValue
        {
            get
            {
                // The given number attribute is used as the default, so the default follows that
                // attribute.
                return fallback;
            }
        }
    }
}
