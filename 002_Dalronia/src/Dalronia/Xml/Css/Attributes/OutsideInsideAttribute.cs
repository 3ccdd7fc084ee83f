/*
 * Parses one of inherit, outside or inside, either as the whole value through Parse or as one part
 * of a compound value through Read. Both paths use the same three-entry table.
 */
using System;

namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IPropertyReader = Dalronia.Xml.Css.CompoundReader;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    internal class OutsideInsideAttribute : CssAttributeParser, IPropertyReader
    {
        #region Types and constants

        public const int Inherit = 0;

        public const int Outside = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "outside", 2, "inside");

        /// <summary>
        /// Declared after the table, but must stay equal to the key 2 used there for inside.
        /// </summary>
        public const int Inside = 2;

        #endregion //Types and constants

        #region Constructors

        /// <summary>Initializes a new instance of the
        /// Dalronia.Xml.Css.Attributes.OutsideInsideAttribute class.</summary>
        internal OutsideInsideAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion //Constructors

        #region Methods

        #region IConditional members

        /// <summary>
        /// Reads one keyword at index through the static ReadKeyedValue overload, passing index and
        /// state by reference, and returns its result unchanged.
        /// </summary>
        public IAttributeValue Read(ValueReader source, ref int index, ref int state, StyleNode owner)
        {
            return CssAttributeParser.ReadKeyedValue(source, ref index, ref state, owner, AttributeValues);
        }

        #endregion

        #region CommonAttribute members

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            // Unlike Read, this path reports any non-keyword value as invalid.
            if (!TryReadKeyword(source, owner, AttributeValues))
                ReportInvalidValue(source, owner, lineInfo, context);
        }

        #endregion

        #endregion //Methods
    }
}
