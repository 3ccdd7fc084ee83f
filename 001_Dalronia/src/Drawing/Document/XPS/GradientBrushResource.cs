using System;
using System.Collections;
using System.IO;
using System.Xml;

using Dalronia.Core.Codes;
using Dalronia.Filters.Zip;
using Dalronia.Core;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Document.XPS {
  /// <summary>
  /// Describes an <see cref="IXpsResource"/> of the <see cref="ResourceKind.Color"/> kind, 
  /// which encapsulates all information about a gradient brush resource used for the XPS document.
  /// </summary>
  class GradientBrushResource : IXpsResource {
    private GradientFill color;
    private string partUri;
    private AffineMatrix transform;
    private int decimals;
    private AffineMatrix documentTransform;
    private ChildWriter resources;

    /// <summary>
    /// Initializes a new instance of the class <see cref="GradientBrushResource"/> 
    /// with the specified <see cref="GradientFill"/> object, matrix of bounding box, decimal digits, 
    /// resources and matrix of the document coordinate system.
    /// </summary>
    /// <param name="color">The <see cref="GradientFill"/> object to use in the brush of the XPS document.</param>
    /// <param name="transform">Transformation matrix of bounding box.</param> 
    /// <param name="decimals">The decimal digits of the brush values.</param>
    /// <param name="resList">The resources <see cref="ChildWriter"/> to use for the gradient stop colors.</param>
    /// <param name="docCS">The coordinate system matrix of the XPS document.</param>
    public GradientBrushResource( GradientFill color, AffineMatrix transform, int decimals, ChildWriter resList, AffineMatrix docCS ) {
      this.color = color;
      this.transform = transform;
      this.decimals = decimals;
      this.resources = resList;
      this.documentTransform = docCS.Clone();
    }

    /// <summary>
    /// Gets the kind of the current resource.
    /// </summary>
    public ResourceKind Type {
      get {
        return ResourceKind.Color;
      }
    }

    /// <summary>
    /// Gets a type of relationship to the resource.
    /// </summary>
    public string Uri {
      get {
        return null;
      }
    }

    /// <summary>
    /// Gets or sets a relative path to the current resource.
    /// </summary>
    public string Path {
      get {
        return partUri;
      }
      set {
        partUri = value;
      }
    }

    /// <summary>
    /// Gradient resources have no binary part; nothing is written.
    /// </summary>
    /// <param name="output">The stream to save the resource.</param>
    public void SaveTo( ZipOutputStream output ) {
    }

    /// <summary>
    /// Writes the text of the current <see cref="IXpsResource"/> to the <see cref="XmlTextWriter"/> object.
    /// </summary>
    /// <param name="output">The XML writer to save the brush resource text. </param>
    public bool WriteXml( XmlTextWriter output ) {
      // Returns false and writes nothing when the color space is not a GradientGeometry.
      GradientFill.GradientGeometry axial = this.color.ColorSpace as GradientFill.GradientGeometry;
      if ( axial != null ) {
        // The gradient is linear only if neither end is a Circle.
        bool isLinear = !( axial.Start is Circle ) && !( axial.End is Circle );
        if ( isLinear ) {
          output.WriteStartElement( "LinearGradientBrush" );
          Point A = this.transform.Transform( axial.Start );
          output.WriteAttributeString( "StartPoint", NumberWriter.ToString( new double[ ] { A.X, A.Y }, this.decimals, "," ) );
          Point B = this.transform.Transform( axial.End );
          output.WriteAttributeString( "EndPoint", NumberWriter.ToString( new double[ ] { B.X, B.Y }, this.decimals, "," ) );
        } else {
          output.WriteStartElement( "RadialGradientBrush" );
          Point Start = this.transform.Transform( axial.Start );
          output.WriteAttributeString( "GradientOrigin", NumberWriter.ToString( new double[ ] { Start.X, Start.Y }, this.decimals, "," ) );
          Point End = this.transform.Transform( axial.End );
          output.WriteAttributeString( "Center", NumberWriter.ToString( new double[ ] { End.X, End.Y }, this.decimals, "," ) );
          // End, or else Start, is a Circle here. Its one radius is used for both axes, so the
          // radial brush is always circular.
          Circle ring = ( axial.End is Circle ) ? (Circle)axial.End : (Circle)axial.Start;
          output.WriteAttributeString( "RadiusX", NumberWriter.ToString( ring.Radius, this.decimals ) );
          output.WriteAttributeString( "RadiusY", NumberWriter.ToString( ring.Radius, this.decimals ) );
        }
        output.WriteAttributeString( "x:Key", partUri );
        // Absolute mapping means the points are in user coordinates, not fractions of the bounding
        // box.
        output.WriteAttributeString( "MappingMode", "Absolute" );
        // Pad is the XPS default, so other kinds write no SpreadMethod.
        switch ( axial.Kind ) {
          case GradientFill.GradientKind.Reflect:
            output.WriteAttributeString( "SpreadMethod", "Reflect" );
            break;
          case GradientFill.GradientKind.Repeat:
            output.WriteAttributeString( "SpreadMethod", "Repeat" );
            break;
        }
        // The product is inverse transform, inverse document matrix, gradient transform, then
        // transform. Matrix products do not commute, so keep this order.
        AffineMatrix Transformation = this.transform.Invert();
        Transformation.Multiply( documentTransform.Invert() );
        Transformation.Multiply( axial.Transform );
        Transformation.Multiply( this.transform );
        output.WriteAttributeString( "Transform", NumberWriter.ToString( Transformation.Elements, this.decimals, "," ) );
        output.WriteAttributeString( "Opacity", NumberWriter.ToString( this.color.Alpha, this.decimals ) );
        output.WriteStartElement( isLinear ? "LinearGradientBrush.GradientStops" : "RadialGradientBrush.GradientStops" );
        // A merged stop can carry an incoming Color and an outgoing Out color. Equal colors give
        // one stop. Different colors give two stops at the same offset, a hard edge; for example,
        // red in and blue out at 0.5 gives two stops at 0.5.
        IList steps = axial.MergeStops();
        foreach ( GradientFill.GradientStop step in steps ) {
          if ( ( step.Color != null ) && ( step.Out != null ) && step.Color.Equals( step.Out ) ) {
            output.WriteStartElement( "GradientStop" );
            // Stop colors go through ChildWriter, so context colors and nested brushes resolve as
            // they do elsewhere.
            output.WriteAttributeString( "Color", this.resources[ step.Color, this.transform, this.decimals, this.documentTransform ] );
            // Offsets always use 5 decimals, whatever the decimals setting.
            output.WriteAttributeString( "Offset", NumberWriter.ToString( step.Position, 5 ) );
            output.WriteEndElement();
          } else {
            if ( step.Color != null ) {
              output.WriteStartElement( "GradientStop" );
              output.WriteAttributeString( "Color", this.resources[ step.Color, this.transform, this.decimals, this.documentTransform ] );
              output.WriteAttributeString( "Offset", NumberWriter.ToString( step.Position, 5 ) );
              output.WriteEndElement();
            }
            if ( step.Out != null ) {
              output.WriteStartElement( "GradientStop" );
              output.WriteAttributeString( "Color", this.resources[ step.Out, this.transform, this.decimals, this.documentTransform ] );
              output.WriteAttributeString( "Offset", NumberWriter.ToString( step.Position, 5 ) );
              output.WriteEndElement();
            }
          }
        }
        output.WriteEndElement();
        output.WriteEndElement();
        return true;
      }
      return false;
    }
  }
}
