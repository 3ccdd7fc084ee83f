/*
 * Lays out an element whose bounds come from its size and position attributes. It drives the
 * renderer through begin, viewport update, load, transform, scaling, children and end steps when
 * measuring or drawing the element.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Layout.Attributes;

namespace Dalronia.Layout {
	using LayoutRect = Dalronia.BoundingBox;
	internal class BoundsLayout : LayoutBox {
		public BoundsLayout( Xml.QualifiedName qualifiedName, Xml.IXmlNode parentNode, Xml.XmlTree tree ) : base( qualifiedName, parentNode, tree ) {}

		public static Dalronia.Components.ElementNode Create( Xml.QualifiedName qualifiedName, Xml.IXmlNode parentNode, Xml.XmlTree tree ) => new BoundsLayout( qualifiedName, parentNode, tree );

		public override void Load( SvgRenderer renderer ) {
			if ( loaded ) {
				return;
			}
			LengthPair size = Attributes.Get( renderer.AttributeNames.Size ) as LengthPair;
			LengthPair position = Attributes.Get( renderer.AttributeNames.Position ) as LengthPair;
			if ( position != null ) {
				if ( size != null ) {
					double x, y;
					// Bounds are corner pairs, so position (10, 20) with size (30, 40) gives (10,
					// 20, 40, 60).
					bounds = new LayoutRect( x = position.GetXLength( renderer ), y = position.GetYLength( renderer ), x + size.GetWidth( renderer ), y + size.GetHeight( renderer ) );
				} else {
					double x, y;
					// Without a size, the box extends 1000 units right and down from the position.
					bounds = new LayoutRect( x = position.GetXLength( renderer ), y = position.GetYLength( renderer ), x + 1000.0, y + 1000.0 );
				}
			} else {
				// With neither attribute set, bounds is left unchanged.
				if ( size != null ) {
					bounds = new LayoutRect( 0.0, 0.0, size.GetWidth( renderer ), size.GetHeight( renderer ) );
				}
			}
		}

		public virtual LayoutRect GetBounds( SvgRenderer renderer ) {
			renderer.Begin( this );
			Load( renderer );
			renderer.UpdateViewport();
			// The viewport is read while this element is still begun, after Load has set the
			// bounds.
			LayoutRect viewport = renderer.Viewport;
			renderer.End( this );
			return viewport;
		}

		public override void Render( SvgRenderer renderer ) {
			renderer.Begin( this );
			// Unlike in GetBounds, the viewport is updated here before Load runs.
			renderer.UpdateViewport();
			Load( renderer );
			renderer.ApplyTransformAttributes();
			renderer.ScaleToViewport();
			renderer.ProcessChildren();
			renderer.End( this );
			WarnPixelScale( renderer );
		}
	}
}
