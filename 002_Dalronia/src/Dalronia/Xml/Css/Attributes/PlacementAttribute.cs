/*
 * Parses a placement property from eleven keywords mapped to the codes 0 to 10. Text that matches
 * none is handed to the inherited generic value parser. Unlike the line cap parser, it overrides
 * neither the default value nor inheritance.
 */
using System.Xml;
using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    public class PlacementAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        #region Constants

        public const int  Inherit = 0;
        public const int  None = 1;
        public const int  Left = 2;
        public const int  Top = 3;
        public const int  Right = 4;
        public const int  Bottom = 5;
        public const int  Inside = 6;
        public const int  Outside = 7;
        public const int  Start = 8;
        public const int  End = 9;
        public const int  Both = 10;

        #endregion

        #region Fields

        /// <summary>
        /// Each code appears once, with one keyword. Adding a value means adding both a constant
        /// and its pair here, keeping the codes unique.
        /// </summary>
        private readonly StringKeyDictionary<AttributeValue>  values = AttributeFactory.CreateAttributeMapFromPairs (
            Inherit, "inherit",
            None, "none",
            Left, "left",
            Top, "top",
            Right, "right",
            Bottom, "bottom",
            Inside, "inside",
            Outside, "outside",
            Start, "start",
            End, "end",
            Both, "both");

        #endregion

        #region Constructors

        /// <summary>
        /// Internal, so only this assembly can create it.
        /// </summary>
        internal PlacementAttribute (Tag ownerTag, Tag attributeTag) : base (ownerTag, attributeTag)
        {
        }

        #endregion

        #region Parsing

        public override void Parse (ParseContext context, ElementNode node,
            IXmlLineInfo lineInfo, ErrorHandler errors)
        {
            // ParseValue runs only when TryReadKeyword returns false.
            if (!TryReadKeyword(context, node, values))
                ParseValue (context, node, lineInfo, errors);
        }

        #endregion
    }
}
