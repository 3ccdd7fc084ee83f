/*
 * Builds the text naming where in a formatting-objects document a problem was found: an element
 * name with an optional line and position. ToString returns that text for use in warnings. Each
 * Create overload formats it from a different source: an element with its own line info, an
 * element plus separate IXmlLineInfo, an attribute within an element, or an alignment context's
 * element.
 */
using AttributeInfo = Dalronia.Xml.PropertyName;
using System.Xml;
namespace Dalronia.Xml.FO
{
    using Dalronia.Xml.FO.Formatting.Elements;
    using Dalronia.Xml.FO.Flow.Iterators;
    internal class ErrorLocation
    {
        protected string Text;
        protected ErrorLocation(string source)
        {
            Text = source;
        }
        public override string ToString()
        {
            return Text;
        }
        public static ErrorLocation Create(FoElement element)
        {
            return new ErrorLocation("in <fo:" + element.Name.Name + "..> at line " + element.LineNumber + " position " + element.LinePosition);
        }
        public static ErrorLocation Create(IXmlElement element, IXmlLineInfo lineInfo)
        {
            // Line and position are appended only when line info is present and HasLineInfo
            // reports true; otherwise only the element is named, as in "in <fo:block..>".
            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                return new ErrorLocation("in <fo:" + element.Name.Name + "..> at line " + lineInfo.LineNumber + " position " + lineInfo.LinePosition);
            }
            return new ErrorLocation("in <fo:" + element.Name.Name + "..>");
        }
        public static ErrorLocation Create(IXmlElement element, AttributeInfo attribute, IXmlLineInfo lineInfo)
        {
            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                return new ErrorLocation("in attribute " + attribute.Name + " in <fo:" + element.Name.Name + "..> at line " + lineInfo.LineNumber + " position " + lineInfo.LinePosition);
            }
            return new ErrorLocation("in attribute " + attribute.Name + " in <fo:" + element.Name.Name + "..>");
        }
        /// <summary>
        /// Delegates to the element overload, so the line numbers come from the area's element
        /// itself.
        /// </summary>
        public static ErrorLocation Create(AlignmentContext area)
        {
            return Create(area.Element);
        }
        public static ErrorLocation Create(ContentCursor position)
        {
            return null;
        }
    }
}
