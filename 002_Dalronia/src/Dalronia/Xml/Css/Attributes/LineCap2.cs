/*
 * Parses the line cap property from four keywords, inherit, butt, round and square, mapped to
 * codes 0 to 3. Any other text goes to the inherited generic value parser. The property is
 * inherited and defaults to butt.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class LineCap2 : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        #region Constants

        public const int  Inherit = 0;
        public const int  Butt = 1;
        public const int  Round = 2;
        public const int  Square = 3;

        #endregion

        #region Fields

        /// <summary>
        /// Built per instance, so every parser owns its own map.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue>  values =
            AttributeFactory.CreateAttributeMapFromPairs (
            Inherit, "inherit",
            Butt, "butt",
            Round, "round",
            Square, "square");

        #endregion

        #region Constructors

        public LineCap2 (Tag ownerTag, Tag attributeTag) : base (ownerTag, attributeTag)
        {
        }

        #endregion

        #region Properties

        protected override AttributeValue DefaultValue
        {
            // The default is looked up by its keyword, so the butt entry must stay in the map
            // under that exact string.
            get {return values ["butt"];}
        }

        public override bool Inherited
        {
            get {return true;}
        }

        #endregion

        #region Parsing

        public override void Parse (ParseContext context, ElementNode node,
            IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            if (!TryReadKeyword(context, node, values))
                ParseValue (context, node, lineInfo, errors);
        }

        #endregion
    }
}
