using System;
using System.IO;
using System.Text;
using System.Xml;

using Dalronia.Core.Codes;
using Dalronia.Filters.Zip;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Document.XPS {
  /// <summary>
  /// Describes an <see cref="IXpsResource"/> of the <see cref="ResourceKind.Color"/> kind, 
  /// which encapsulates all information about a pattern brush resource used for the XPS document.
  /// </summary>
  class PatternBrushResource : IXpsResource {
    private PatternColor color;
    private string partUri;
    private AffineMatrix documentTransform;
    private AffineMatrix transform;

    /// <summary>
    /// Initializes a new instance of the class <see cref="PatternBrushResource"/> 
    /// with the specified <see cref="PatternColor"/> object, bounding box matrix, and matrix of the document coordinate system.
    /// </summary>
    /// <param name="color">The <see cref="PatternColor"/> object to use in the brush of the XPS document.</param>
    /// <param name="transform">Transformation matrix of bounding box.</param>
    /// <param name="docCS">The coordinate system matrix of the document.</param>
    public PatternBrushResource( PatternColor color, AffineMatrix transform, AffineMatrix docCS ) {
      this.color = color;
      this.transform = transform;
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
    /// Gets or sets a relative path to the current <see cref="IXpsResource"/>.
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
    /// Pattern resources have no binary part; nothing is written.
    /// </summary>
    /// <param name="output">The stream to save the resource.</param>
    public void SaveTo( ZipOutputStream output ) {
    }

    /// <summary>
    /// Writes the text of the current <see cref="IXpsResource"/> to the <see cref="XmlTextWriter"/> object.
    /// </summary>
    /// <param name="output">The XML writer to save the brush resource text. </param>
    public bool WriteXml( XmlTextWriter output ) {
      // The pattern's color space must hold a PositionedPage; otherwise page is null and the next
      // lines fail.
      PositionedPage page = ( ( (PatternColor.PatternColorSpace)this.color.ColorSpace ).Document as PositionedPage );
      output.WriteStartElement( "VisualBrush" );
      // Tile repeats one cell, which is the page bounds used for both Viewbox and Viewport.
      output.WriteAttributeString( "TileMode", "Tile" );
      output.WriteAttributeString( "Viewbox", NumberWriter.ToString( page.Bounds, page.Document.Precision ) );
      output.WriteAttributeString( "Viewport", NumberWriter.ToString( page.Bounds, page.Document.Precision ) );
      output.WriteAttributeString( "ViewboxUnits", "Absolute" );
      output.WriteAttributeString( "ViewportUnits", "Absolute" );
      output.WriteAttributeString( "x:Key", partUri );
      // Opacity always uses 4 decimals, unlike the Transform.
      output.WriteAttributeString( "Opacity", NumberWriter.ToString( color.Alpha, 4 ) );
      // The product is inverse transform, inverse document matrix, pattern transform, then the
      // page writer's view transform. Keep this order.
      AffineMatrix Transformation = this.transform.Invert().Clone();
      Transformation.Multiply( documentTransform.Invert() );
      Transformation.Multiply( ( (PatternColor.PatternColorSpace)this.color.ColorSpace ).Transform );
      Transformation.Multiply( ( (XpsWriter)page.Writer ).viewTransform );
      output.WriteAttributeString( "Transform", NumberWriter.ToString( Transformation.Elements, page.Document.Precision, "," ) );
      output.WriteStartElement( "VisualBrush.Visual" );
      output.WriteStartElement( "Canvas" );
      // The page resources are written before the layers so StaticResource references in them
      // resolve.
      if ( page.writer.resourcesByKind.Count > 0 ) {
        output.WriteStartElement( "Canvas.Resources" );
        output.WriteStartElement( "ResourceDictionary" );
        page.writer.WriteResources( output );
        output.WriteEndElement();
        output.WriteEndElement();
      }
      // Each layer is finished and switched to Read. Because XpsStream mode changes only once,
      // writing this pattern a second time throws.
      foreach ( XpsWriter xpsPage in page.LevelValues ) {
        xpsPage.Finish();
        xpsPage.Xml.Flush();
        xpsPage.Stream.Mode = AccessMode.Read;
        xpsPage.Stream.Position = 0;
        StringBuilder buffer = new StringBuilder();
        byte[ ] buf = new byte[ 2048 ];
        Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
        char[ ] chars = new char[ System.Text.Encoding.UTF8.GetMaxCharCount( buf.Length ) ];
        int len;
        while ( ( len = xpsPage.Stream.Read( buf, 0, buf.Length ) ) != 0 ) {
          buffer.Append( chars, 0, decoder.GetChars( buf, 0, len, chars, 0 ) );
        }
        output.WriteRaw( buffer.ToString() );
      }
      output.WriteEndElement();
      output.WriteEndElement();
      output.WriteEndElement();
      return true;
    }
  }
}
