using System.Xml;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;ms&gt; element.
	/// </summary>
	internal class StringLiteralElement : AttributeHelper
	{
		/// <summary>
		/// Seeded from the style in BindFields. The getters fall back to a double quote when both
		/// the attribute and the style give null.
		/// </summary>
		protected Dalronia.Xml.StringAttribute leftQuoteAttribute;
		protected Dalronia.Xml.StringAttribute rightQuoteAttribute;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public StringLiteralElement( MathMlParser ownerDocument ) : base( ownerDocument )
		{
		}
		/// <summary>
		/// Constructs an instance with inherited properties.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		/// <param name="reader">
		/// The inherited properties.
		/// </param>
		public StringLiteralElement( MathMlParser ownerDocument, MathEntityReader reader ) : base( ownerDocument, reader )
		{}
		protected override void ReadPrefix(MathEntityReader reader)
		{
			// IF NO ATTRIBUTES DON'T BOTHER
			if (!reader.HasAttributes)
				return;
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
			// Returns to the element node so every attribute is visited from the first one.
			reader.MoveToElement();
			// RUN THROUGH ATTRIBUTE LIST
			while (reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "lquote":
						// Uses ReadResolvedValue rather than Value, unlike the other attributes
						// read in these classes.
						leftQuoteAttribute = new Dalronia.Xml.StringAttribute((Xml.XmlLoader)context, reader.ExpandEntities());
						break;
					case "rquote":
						rightQuoteAttribute = new Dalronia.Xml.StringAttribute((Xml.XmlLoader)context, reader.ExpandEntities());
						break;
				}
			}    
		}
		
		protected override void ReadSuffix(MathEntityReader reader)
		{
			// The text must be read first, and the quotes are added around it afterwards. With no
			// lquote, rquote or style values, text abc becomes "abc" with double quotes on both
			// sides.
			ReadText(reader, "ms");
			text = NormalizeWhitespace(LeftQuote.Value) + text + NormalizeWhitespace(RightQuote.Value);
		}
		
		/// <summary>
		/// Gets the lquote attribute. 
		/// </summary>
		/// <value>
		/// the left quote
		/// </value>
		public Dalronia.Xml.StringAttribute LeftQuote
		{
			get
			{
				// Fallback order is attribute, then context.Style.LQuote, then a double quote.
				// The result is cached in the field.
				if (leftQuoteAttribute == null)
				{
					leftQuoteAttribute = context.Style.LQuote;
				}
				if (leftQuoteAttribute == null)
				{
					leftQuoteAttribute = new Dalronia.Xml.StringAttribute((Xml.XmlLoader)context, "\"");
				}
				return leftQuoteAttribute;
			}
			set
			{
				leftQuoteAttribute = value;
			}
		}
		/// <summary>
		/// Gets the rquote attribute.
		/// </summary>
		/// <value>
		/// the right quote
		/// </value>
		public Dalronia.Xml.StringAttribute RightQuote
		{
			get
			{
				if (rightQuoteAttribute == null)
				{
					rightQuoteAttribute = context.Style.RQuote;
				}
				if (rightQuoteAttribute == null)
				{
					rightQuoteAttribute = new Dalronia.Xml.StringAttribute((Xml.XmlLoader)context, "\"");
				}
				return rightQuoteAttribute;
			}
			set
			{
				rightQuoteAttribute = value;
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			tokenKind = 6;
			// Each quote starts as the style value, and the getters still fall back to a double
			// quote if it is null.
			leftQuoteAttribute = context.Style.LQuote;
			rightQuoteAttribute = context.Style.RQuote;
		}
	}
}
