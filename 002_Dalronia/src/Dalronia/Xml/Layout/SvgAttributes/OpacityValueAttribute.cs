/*
 * Parses an opacity style value by accepting the inherit keyword first, then a number, and
 * reporting anything else as invalid; the default is 1.0.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.SvgAttributes {
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeValue = Dalronia.Xml.IAttribute;
	internal class OpacityValueAttribute : StyleAttributeBase {
		internal OpacityValueAttribute( Tag primaryTag, Tag secondaryTag ) : base( primaryTag, secondaryTag ) {}

		/// <summary>
		/// A new NumberAttribute of 1.0 is created on every read.
		/// </summary>
		protected override AttributeValue DefaultValue => new LengthValue( 1.0 );

		public override void Parse( ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree ) {
			if ( TryReadInherit( context, node ) ) {
			} else {
				if ( TryReadNumber( context, node ) ) {
				} else {
					ReportInvalidValue( context, node, lineInfo, tree );
				}
			}
		}
	}
}
