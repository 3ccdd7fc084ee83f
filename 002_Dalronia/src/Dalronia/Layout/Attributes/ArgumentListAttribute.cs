/*
 * Parses a formula-style argument list attribute. The raw text is kept on the node, then the
 * leading operator token decides whether one, two or three operands are read, and a single
 * FormulaAttribute is appended to the node's layout box.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.Attributes {
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	internal class ArgumentListAttribute : NamedAttributeParser {
		internal ArgumentListAttribute( Tag primaryTag, Tag secondaryTag ) : base( primaryTag, secondaryTag ) {}

		public override void Parse( ParseContext context, Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Xml.XmlTree tree ) {
			// The unparsed text is stored under this attribute as key before parsing, so it stays
			// on the node whatever Add finds.
			node.Attributes[this] = new StringAttribute( context.ToString() );
			Add( context, LayoutBox.FromNode( node ) );
		}

		public void Add( ParseContext context, LayoutBox box ) {
			int position = 0;
			int length, op;
			// Only the token at position 0 is examined, and op is the length of the Lookup result,
			// so a result of length 0 adds no formula.
			if ( ( op = FormulaAttribute.Operators.Lookup( context.ToString( position, length = context.GetTokenLength( position ) ) ).Length ) != 0 ) {
				position += length;
				switch ( op ) {
					case 2:
					case 6:
					case 16: {
						// ParseOperand moves position past each operand, so operands are read left
						// to right, and unused slots are passed as null.
						var first = GuideValueAttribute.ParseOperand( context, ref position );
						box.Formulas.Items.Add( new FormulaAttribute( first, null, null, op ) );
						break;
					}
					case 5:
					case 7:
					case 8:
					case 11:
					case 12:
					case 13:
					case 19: {
						var first = GuideValueAttribute.ParseOperand( context, ref position );
						var second = GuideValueAttribute.ParseOperand( context, ref position );
						box.Formulas.Items.Add( new FormulaAttribute( first, second, null, op ) );
						break;
					}
					case 3:
					case 4:
					case 9:
					case 10:
					case 14:
					case 15:
					case 17:
					case 18: {
						var first = GuideValueAttribute.ParseOperand( context, ref position );
						var second = GuideValueAttribute.ParseOperand( context, ref position );
						var third = GuideValueAttribute.ParseOperand( context, ref position );
						box.Formulas.Items.Add( new FormulaAttribute( first, second, third, op ) );
						break;
					}
					default: {
						break;
					}
				}
			}
		}
	}
}
