/*
 * Parses a property whose value is inherit, none, or a URI or data value. Parse handles it as the
 * whole value, and Read handles it as one part of a compound value.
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
    internal class NoneOrValueAttribute : CssAttributeParser, IPropertyReader
    {
        #region Types and constants

        public const int Inherit = 0;

        public const int None = 1;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "none");

        #endregion //Types and constants

        /// <summary>Initializes a new instance of the <see cref="NoneOrValueAttribute"/> class.</summary>
        internal NoneOrValueAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        /// <summary>Occurs when the property value is read from an XML stream.</summary>
        /// <param name="source">XML-stream to read from.</param>
        /// <param name="owner">Object to associate the value with.</param>
        public override void Parse(ValueReader source, StyleNode owner, System.Xml.IXmlLineInfo lineInfo,
            ErrorCallback context)
        {
            // The keywords are tried before the URI or data form; a value that is neither is
            // reported as invalid.
            if (TryReadKeyword(source, owner, AttributeValues) == false && TryReadUriOrData(source, owner) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #region Methods

        #region IConditional members

        /// <summary>
        /// Tries the keyword table first, then ReadUrlOrString with false as its third argument
        /// (BorderColorAttribute passes true). The result, which may be null, is returned
        /// unchanged.
        /// </summary>
        public IAttributeValue Read(ValueReader source, ref int index, ref int state, StyleNode owner)
        {
            IAttributeValue result = CssAttributeParser.ReadKeyedValue(source, ref index, ref state, owner,
                AttributeValues);
            if (result == null)
            {
                return ReadUrlOrString(source, ref index, false, null, owner);
            }

            return result;
        }

        #endregion

        #endregion //Methods
    }
}
