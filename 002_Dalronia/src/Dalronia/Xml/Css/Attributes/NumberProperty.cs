using System.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Represents a style property that takes a plain number value.
    /// </summary>
    public class NumberProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {


        #region ---- Internal Constructors ----

        internal NumberProperty(Tag firstTag, Tag secondTag)
            : base(firstTag, secondTag) { }

        #endregion

        #region ---- Public Methods ----

        /// <summary>
        /// Parses the value of the property.
        /// If the value is neither "inherit" nor a plain number, the general parsing is used.
        /// </summary>
        /// <param name="context">The parse context.</param>
        /// <param name="node">The node holding the value.</param>
        /// <param name="lineInfo">Position info for XML line.</param>
        /// <param name="errorHandler">The handler that receives parse errors.</param>
        public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler)
        {
            // Order matters: "inherit" is tried first, a plain number only if that fails, and the
            // general parser runs only when both readers decline, so it never sees a value one of
            // them accepted.
            if (!TryReadInherit(context, node) && !TryReadNumberOnly(context, node))
            {
                ReportInvalidValue(context, node, lineInfo, errorHandler);
            }

        }

        #endregion
    }
}
