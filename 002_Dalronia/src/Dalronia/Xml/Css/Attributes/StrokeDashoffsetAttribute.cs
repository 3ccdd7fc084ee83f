namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Represents the stroke-dashoffset attribute
    /// </summary>
    public class StrokeDashoffsetAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Initializes a new instance of the stroke-dashoffset class
        /// </summary>
        public StrokeDashoffsetAttribute(Tag tag, Tag parentTag)
            : base(tag, parentTag)
        {
        }

        /// <summary>
        /// Возвращает значение по-умолчанию
        /// </summary>
        protected override AttributeValue DefaultValue
        {
            get
            {
                // A fresh zero-length value is built on every read rather than one shared
                // instance.
                return new Dalronia.Xml.Attributes.NumberAttribute(0d);
            }
        }

        /// <summary>
        /// Возвращает или задает значение, указывающее, следует ли наследовать
        /// стиль по умолчанию от родительских классов
        /// </summary>
        public override bool Inherited
        {
            // Always true for this attribute, whatever the tag.
            get { return true; }
        }

        /// <summary>
        /// Reads the attribute value: inherit or a number, otherwise reports an error
        /// </summary>
        public override void Parse(ParseContext context, ElementNode node, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // The number reader runs only when the value is not inherit, and an error is reported
            // only when both readers fail.
            if (!TryReadInherit(context, node) && !TryReadNumber(context, node))
            {
                ReportInvalidValue(context, node, lineInfo, errorHandler);
            }
        }
    }
}
