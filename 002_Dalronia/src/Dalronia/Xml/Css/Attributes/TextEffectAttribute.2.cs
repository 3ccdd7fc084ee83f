using System;
using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	///<summary>
	/// Represents a keyword attribute for text effects.
	///</summary>
	public class TextEffectAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		/// <summary>
		/// These numeric codes are the stored attribute values mapped from the keywords below; keep
		/// the two in step.
		/// </summary>
		public const Int32	Inherit			= 0;
		public const Int32	None		= 1;
		public const Int32	Engrave	= 2;
		public const Int32	Emboss	= 3;
		public const Int32	Outline	= 4;

		/// <summary>
		/// Creates association between text values and numeric values.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			(Int32)Inherit, "inherit",
			(Int32)None, "none",
			(Int32)Engrave, "engrave",
			(Int32)Emboss, "emboss",
			(Int32)Outline, "outline");

		/// <summary>
		/// Initializes a new instance of the <see cref="TextEffectAttribute"/> class.
		/// </summary>
		/// <param name="namespaceUri">Namespace name.</param>
		/// <param name="localName">Local name.</param>
		internal TextEffectAttribute(Tag namespaceUri, Tag localName) : base(namespaceUri, localName)
		{
		}

		/// <summary>
		/// Parses attribute's text value.
		/// </summary>
		public override void Parse(ParseContext text, IXmlNode element, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
		{
			// Falls back to the default parsing when the text is not one of the keywords.
			if (!this.TryReadKeyword(text, element, this.keywords))
				this.ReportInvalidValue(text, element, lineInfo, errorHandler);
		}
	}
}
