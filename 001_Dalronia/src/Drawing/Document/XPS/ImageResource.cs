using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;

using Dalronia.Core.Codes;
using Dalronia.Filters.Zip;

namespace Dalronia.Drawing.Document.XPS {
  /// <summary>
  /// Describes an <see cref="IXpsResource"/> of the <see cref="ResourceKind.Image"/> kind, 
  /// which encapsulates all information about an image resource used in the XPS document.
  /// </summary>
  class ImageResource : IXpsResource {
    private string partUri;
    private System.Drawing.Image image;

    private double width;
    private double height;

    /// <summary>
    /// Initializes a new instance of the class <see cref="ImageResource"/> 
    /// with the specified <see cref="System.Drawing.Image"/> object, URI, width and height.
    /// </summary>
    /// <param name="img">The <see cref="System.Drawing.Image"/> object of the current image resource.</param>
    /// <param name="uri">The URI value of the current image resource.</param>
    /// <param name="width">The width of the current image resource.</param>
    /// <param name="height">The height of the current image resource.</param>
    public ImageResource( System.Drawing.Image img, string uri, double width, double height ) {
      this.partUri = uri;
      this.image = img;
      this.width = width;
      this.height = height;
    }

    /// <summary>
    /// Gets the kind of the current resource.
    /// </summary>
    public ResourceKind Type {
      get {
        return ResourceKind.Image;
      }
    }

    /// <summary>
    /// Gets a type of relationship to the resource.
    /// </summary>
    public string Uri {
      get {
        // A non-null Uri gives this resource a package relationship and makes
        // PartName.WriteResources write its binary part.
        return "http://schemas.microsoft.com/xps/2005/06/required-resource";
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
    /// Writes the image, scaled to its drawing size, as a part of the XPS package.
    /// </summary>
    /// <param name="output">The stream to save the resource.</param>
    public void SaveTo( ZipOutputStream output ) {
      if ( partUri != null ) {
        // Zip entry names drop the first character of the part URI, so Path must start with that
        // separator.
        ZipEntry entry = new ZipEntry( partUri.Substring( 1 ) );
        entry.CompressionMethod = CompressionMethod.Deflated;
        output.PutNextEntry( entry );
        // Width and height are treated as 1/72-inch units and become 96-per-inch pixels; for
        // example, 144 x 72 becomes 192 x 96. The casts truncate, so a size below 0.75 gives zero,
        // which Bitmap rejects.
        Bitmap bitmap = new Bitmap( image, (int)( 96 * width / 72 ), (int)( 96 * height / 72 ) );
        MemoryStream memory = new MemoryStream();
        // The saved format must match Extension, because the part name already ends with that
        // extension.
        switch ( this.Extension ) {
          case ".tiff":
            bitmap.Save( memory, ImageFormat.Tiff );
            break;
          case ".jpg":
            bitmap.Save( memory, ImageFormat.Jpeg );
            break;
          default:
            bitmap.Save( memory, ImageFormat.Png );
            break;
        }
        // The memory stream is rewound before copying, or nothing would be read.
        memory.Position = 0;
        byte[ ] buf = new byte[ 2048 ];
        int len;
        while ( ( len = memory.Read( buf, 0, buf.Length ) ) != 0 ) {
          output.Write( buf, 0, len );
        }
        output.CloseEntry();
      }
    }

    /// <summary>
    /// Bitmaps and TIFFs are stored as TIFF, and JPEG and metafiles as JPEG. Any format ImageFormat
    /// does not name, such as PNG or GIF, becomes PNG.
    /// </summary>
    public string Extension {
      get {
        switch ( this.image.RawFormat.ToString() ) {
          case "Bmp":
          case "Tiff":
          case "MemoryBmp":
            return ".tiff";
          case "Jpeg":
          case "Emf":
          case "Wmf":
            return ".jpg";
          default:
            return ".png";
        }
      }
    }

    /// <summary>
    /// Image resources have no markup; nothing is written.
    /// </summary>
    /// <param name="output">The XML writer to save the brush resource text. </param>
    public bool WriteXml( XmlTextWriter output ) {
      // Returns false to report that no markup was written.
      return false;
    }

  }

  /// <summary>
  /// Describes an <see cref="IXpsResource"/> of the <see cref="ResourceKind.Form"/> kind, 
  /// which encapsulates all information about a form resource (visual block of the page) used for XPS document.
  /// </summary>
  class FormBrushResource : IXpsResource {
    private XpsWriter page;
    private string partUri;

    /// <summary>
    /// Initializes a new instance of the class <see cref="FormBrushResource"/> 
    /// with the specified <see cref="XpsWriter"/> object.
    /// </summary>
    /// <param name="page">A <see cref="XpsWriter"/> to use in the current form resource.</param>
    public FormBrushResource( XpsWriter page ) {
      this.page = page;
    }

    /// <summary>
    /// Gets the kind of the current resource.
    /// </summary>
    public ResourceKind Type {
      get {
        return ResourceKind.Form;
      }
    }

    /// <summary>
    /// Gets a type of relationship to the resource.
    /// </summary>
    public string Uri {
      get {
        // A null Uri keeps forms out of package relationships and binary part writing.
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
    /// Form resources have no binary part; nothing is written.
    /// </summary>
    /// <param name="output">The stream to save the resource.</param>
    public void SaveTo( ZipOutputStream output ) {
    }

    /// <summary>
    /// Writes the current form resource as a visual brush to the <see cref="XmlTextWriter"/> object.
    /// </summary>
    /// <param name="output">The XML writer to save the brush resource text. </param>
    public bool WriteXml( XmlTextWriter output ) {
      output.WriteStartElement( "VisualBrush" );
      output.WriteAttributeString( "TileMode", "None" );
      // Viewbox and Viewport are the same absolute rectangle, so form content is drawn at 1:1
      // without scaling.
      output.WriteAttributeString( "Viewbox", NumberWriter.ToString( page.Parent.Bounds, page.Parent.Document.Precision ) );
      output.WriteAttributeString( "Viewport", NumberWriter.ToString( page.Parent.Bounds, page.Parent.Document.Precision ) );
      output.WriteAttributeString( "ViewboxUnits", "Absolute" );
      output.WriteAttributeString( "ViewportUnits", "Absolute" );
      // This key is the name that {StaticResource} references use.
      output.WriteAttributeString( "x:Key", partUri );
      output.WriteStartElement( "VisualBrush.Visual" );
      output.WriteStartElement( "Canvas" );
      // The form's own resources come before its markup, so StaticResource references inside the
      // content resolve.
      if ( page.resources.resourcesByKind.Count > 0 ) {
        output.WriteStartElement( "Canvas.Resources" );
        output.WriteStartElement( "ResourceDictionary" );
        page.resources.WriteResources( output );
        output.WriteEndElement();
        output.WriteEndElement();
      }
      // The XML writer is flushed so every byte reaches the stream before the mode switch
      // compresses it. Because the mode can change only once, writing the same form twice throws.
      page.Xml.Flush();
      page.Stream.Mode = AccessMode.Read;
      page.Stream.Position = 0;
      StringBuilder buffer = new StringBuilder();
      byte[ ] buf = new byte[ 2048 ];
      System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
      char[ ] chars = new char[ System.Text.Encoding.UTF8.GetMaxCharCount( buf.Length ) ];
      int len;
      while ( ( len = page.Stream.Read( buf, 0, buf.Length ) ) != 0 ) {
        buffer.Append( chars, 0, decoder.GetChars( buf, 0, len, chars, 0 ) );
      }
      // Written raw because the buffered text is already XPS markup.
      output.WriteRaw( buffer.ToString() );
      output.WriteEndElement();
      output.WriteEndElement();
      output.WriteEndElement();
      return true;
    }
  }
}
