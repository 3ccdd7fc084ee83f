/*
 * Tracks the resources one XPS part draws with, and writes them out as a resource dictionary and
 * as a package relationships part. Fonts and images live in the shared PartName so that one binary
 * part serves the whole document; this writer only marks them in usedResources. Gradient, pattern
 * and form brushes live in this writer's own resourcesByKind, keyed by the source color or writer,
 * and WriteResources emits them as markup. Each new resource gets a name not yet taken in its
 * table, found by scanning existing paths. The indexers must be called during drawing, before
 * WriteResources and WriteRelationships, because those write only what the tables hold by then.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Text;
using System.Xml;

using Dalronia.Core.Codes;
using Dalronia.Filters.Zip;
using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Fonts;
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Document.XPS {
	using Formatting = System.Xml.Formatting;
  /// <summary>
  /// Keeps the resources used by a part of the XPS document, creates unique names for them 
  /// and writes them as a resource dictionary and as package relationships.
  /// </summary>
  internal class ChildWriter {
    /// <summary>
    /// Shared document-wide container. Fonts and images are looked up and added here, and its
    /// basePath and context-color names feed the names and color strings built below.
    /// </summary>
    private PartName list;
    /// <summary>
    /// Used as a set: each key is a resource this part refers to, and the value is always true.
    /// WriteRelationships writes one relationship per key whose Uri is not null; the pattern branch
    /// also copies another writer's keys into it.
    /// </summary>
    internal System.Collections.Hashtable usedResources = new Hashtable();
    /// <summary>
    /// Maps a ResourceKind to a Hashtable of that kind's brushes local to this part, keyed by the
    /// source object (a color or a form writer).
    /// </summary>
    internal Hashtable resourcesByKind = new Hashtable();
    /// <summary>
    /// Source of the 16 random bytes behind each font part name; uniqueness comes from the retry
    /// loop in CreateFontKey, not from the generator.
    /// </summary>
    private Random random = new Random();

    /// <summary>
    /// Initializes a new instance of the class <see cref="ChildWriter"/>
    /// with the specified <see cref="PartName"/>.
    /// </summary>
    /// <param name="list">The resource list of the XPS document.</param>
    public ChildWriter( PartName list ) {
      this.list = list;
    }

    /// <summary>
    /// Gets the corresponding <see cref="RestrictedFontPart"/> of the font 
    /// from the document resources or creates one if needed.
    /// </summary>
    /// <param name="font">The source font object.</param>
    /// <returns>The <see cref="RestrictedFontPart"/> object for the source font.</returns>
    public virtual RestrictedFontPart this[ IFont font ] {
      get {
        // Fonts are shared by path, so the same FontFile path reuses one part across all pages.
        // The cast requires font to be a FontFile; any other IFont throws InvalidCastException.
        RestrictedFontPart result = this.list[ ResourceKind.Font, ( (FontFile)font ).Path ] as RestrictedFontPart;
        if ( result == null ) {
          string uri;
          // The key and the uri come from one draw, so the part name and the bytes handed to
          // RestrictedFontPart stay paired.
          byte[ ] key = this.CreateFontKey( out uri );
          result = new RestrictedFontPart( font, uri, key );
          this.list.Add( ( (FontFile)font ).Path, result );
        }
        // Marked even when the part already existed, so every page that uses a shared font lists
        // it in its own relationships.
        this.usedResources[ result ] = true;
        return result;
      }
    }

    private byte[ ] CreateFontKey( out string uri ) {
      byte[ ] buf = new byte[ 16 ];
      Hashtable fonts = this.list.GetResources( ResourceKind.Font );
      bool exists;
      // Draws again until the name matches no existing font part's Path; with 128 random bits a
      // repeat is unlikely, so the loop usually runs once.
      do {
        this.random.NextBytes( buf );
        uri = this.BuildFontUri( buf );
        exists = false;
        // GetResources returns null before any font has been added, and then no clash is possible.
        if ( fonts != null ) {
          foreach ( RestrictedFontPart font in fonts.Values ) {
            if ( font.Path == uri ) {
              exists = true;
              break;
            }
          }
        }
      } 
      while ( exists );
      return buf;
    }

    /// <summary>
    /// Formats the key in the text layout Guid uses: the first three groups are byte-reversed, the
    /// last two are in order, in upper-case hex. Bytes 00 01 02 … 0F give basePath +
    /// "Resources/Fonts/03020100-0504-0706-0809-0A0B0C0D0E0F.odttf".
    /// </summary>
    private string BuildFontUri( byte[ ] key ) {
      StringBuilder buffer = new StringBuilder();
      buffer.Append( this.list.basePath );
      buffer.Append( "Resources/Fonts/" );
      buffer.Append( key[ 3 ].ToString( "X2" ) );
      buffer.Append( key[ 2 ].ToString( "X2" ) );
      buffer.Append( key[ 1 ].ToString( "X2" ) );
      buffer.Append( key[ 0 ].ToString( "X2" ) );
      buffer.Append( '-' );
      buffer.Append( key[ 5 ].ToString( "X2" ) );
      buffer.Append( key[ 4 ].ToString( "X2" ) );
      buffer.Append( '-' );
      buffer.Append( key[ 7 ].ToString( "X2" ) );
      buffer.Append( key[ 6 ].ToString( "X2" ) );
      buffer.Append( '-' );
      buffer.Append( key[ 8 ].ToString( "X2" ) );
      buffer.Append( key[ 9 ].ToString( "X2" ) );
      buffer.Append( '-' );
      buffer.Append( key[ 10 ].ToString( "X2" ) );
      buffer.Append( key[ 11 ].ToString( "X2" ) );
      buffer.Append( key[ 12 ].ToString( "X2" ) );
      buffer.Append( key[ 13 ].ToString( "X2" ) );
      buffer.Append( key[ 14 ].ToString( "X2" ) );
      buffer.Append( key[ 15 ].ToString( "X2" ) );
      buffer.Append( ".odttf" );
      return buffer.ToString();
    }

    /// <summary>
    /// Gets the corresponding <see cref="ImageResource"/> of the image drawn at the given size 
    /// from the document resources or creates one if needed.
    /// </summary>
    /// <param name="image">The source image.</param>
    /// <param name="width">The drawing width of the image.</param>
    /// <param name="height">The drawing height of the image.</param>
    /// <returns>The <see cref="ImageResource"/> object for the source image.</returns>
    public virtual ImageResource this[ System.Drawing.Image image, double width, double height ] {
      get {
        // The key holds the image and its drawing size together, so one image drawn at two sizes
        // becomes two parts, each scaled to its own size when saved.
        ImageKey key = new ImageKey();
        key.Image = image;
        key.Width = width;
        key.Height = height;
        ImageResource result = this.list[ ResourceKind.Image, key ] as ImageResource;
        if ( result == null ) {
          // Created with an empty path first because Extension, which the naming loop reads, is
          // derived from the image.
          result = new ImageResource( image, "", width, height );
          int i = 0;
          string uri;
          Hashtable images = list.GetResources( ResourceKind.Image );
          bool exists;
          // Takes the lowest number from 1 whose full path is unused, extension included, so if
          // only …/1.tiff exists a PNG still gets …/1.png. Each try scans all images, so the cost
          // grows with the square of their count.
          do {
            ++i;
            uri = list.basePath + "Resources/Images/" + i + result.Extension;
            exists = false;
            if ( images != null ) {
              foreach ( ImageResource img in images.Values ) {
                if ( img.Path == uri ) {
                  exists = true;
                  break;
                }
              }
            }
          }
          while ( exists );
          // Path must be set before Add, because later naming loops compare against it.
          result.Path = uri;
          list.Add( key, result );
        }
        this.usedResources[ result ] = true;
        return result;
      }
    }

    /// <summary>
    /// Gets the XPS text of the color: a context color, a reference to a gradient or pattern brush resource 
    /// (created if needed) or an ARGB value.
    /// </summary>
    public string this[ IColor color, AffineMatrix transform, int decimals, AffineMatrix documentTransform ] {
      get {
        // Device gray and CMYK become context colors only when the PartName has a context name for
        // them; otherwise the break falls through to the ARGB value at the end.
        switch ( color.ColorSpace.Name ) {
          case "DeviceGray":
            if ( this.list.grayContextName != null ) {
              // Flags on the shared PartName that the gray context was referenced.
              this.list.grayContextUsed = true;
              StringBuilder gray = new StringBuilder();
              gray.Append( "ContextColor " );
              gray.Append( this.list.grayContextName );
              gray.Append( " " );
              // Alpha comes first, then the components, all comma-separated with four decimals.
              NumberWriter.Write( color.Alpha, gray, 4 );
              gray.Append( "," );
              NumberWriter.Write( color.Components, gray, 4, ",");
              return gray.ToString();
            }
            break;
          case "DeviceCMYK":
            if ( this.list.cmykContextName != null ) {
              this.list.cmykContextUsed = true;
              StringBuilder cmyk = new StringBuilder();
              cmyk.Append( "ContextColor " );
              cmyk.Append( this.list.cmykContextName );
              cmyk.Append( " " );
              NumberWriter.Write( color.Alpha, cmyk, 4 );
              cmyk.Append( "," );
              NumberWriter.Write( color.Components, cmyk, 4, "," );
              return cmyk.ToString();
            }
            break;
          case "GradientCS":
            // Brushes are cached per color object in this writer's Color table, so the same
            // gradient yields one resource and one name.
            GradientBrushResource grad = this[ ResourceKind.Color, color ] as GradientBrushResource;
            if ( grad == null ) {
              GradientFill.GradientGeometry axial = (GradientFill.GradientGeometry)color.ColorSpace;
              // Resolving each stop color here, with the result discarded, registers any nested
              // gradient or pattern brush and sets the context flags now.
              // GradientBrushResource.WriteXml then finds them present, instead of adding to a
              // table that WriteResources is enumerating, which would throw.
              foreach ( GradientFill.GradientStop step in axial.MergeStops() ) {
                if ( step.Color != null ) {
                  string stopColor = this[ step.Color, transform, decimals, documentTransform ];
                }
                if ( step.Out != null ) {
                  string stopColor = this[ step.Out, transform, decimals, documentTransform ];
                }
              }
              grad = new GradientBrushResource( (GradientFill)color, transform, decimals, this, documentTransform );
              int i = 0;
              string name;
              Hashtable brushes = resourcesByKind[ ResourceKind.Color ] as Hashtable;
              bool exists;
              do {
                ++i;
                // Picks the first free number for that prefix; the prefix depends only on whether
                // End is a Circle. Pattern names in the same table never clash with these because
                // their prefix differs.
                name = string.Format( axial.End is Circle ? "radialGradient_{0}" : "linearGradient_{0}", i );
                exists = false;
                if ( brushes != null ) {
                  foreach ( IXpsResource brush in brushes.Values ) {
                    if ( brush.Path == name ) {
                      exists = true;
                      break;
                    }
                  }
                }
              } while ( exists );
              grad.Path = name;
              this.Add( color, grad );
            }
            // Returns a static resource reference to the x:Key that WriteXml emits for this brush.
            return "{StaticResource " + grad.Path + "}";
          case "PatternCS":
            PatternBrushResource pattern = this[ ResourceKind.Color, color ] as PatternBrushResource;
            if ( pattern == null ) {
              PatternColor.PatternColorSpace space = (PatternColor.PatternColorSpace)color.ColorSpace;
              PositionedPage page = (PositionedPage)space.Document;
              // The pattern's content draws with its own page writer's fonts and images; copying
              // those keys makes this part's relationships cover them too. This copy happens only
              // when the brush is first created here.
              foreach ( IXpsResource resItem in page.writer.usedResources.Keys ) {
                this.usedResources[ resItem ] = true;
              }
              pattern = new PatternBrushResource( (PatternColor)color, transform, documentTransform );
              int i = 0;
              string name;
              Hashtable brushes = resourcesByKind[ ResourceKind.Color ] as Hashtable;
              bool exists;
              do {
                ++i;
                name = string.Format( "pattern_{0}", i );
                exists = false;
                if ( brushes != null ) {
                  foreach ( IXpsResource brush in brushes.Values ) {
                    if ( brush.Path == name ) {
                      exists = true;
                      break;
                    }
                  }
                }
              } while ( exists );
              pattern.Path = name;
              this.Add( color, pattern );
            }
            return "{StaticResource " + pattern.Path + "}";
        }
        // Fallback for every other color space, and for gray or CMYK without a context: eight hex
        // digits of ToArgb, alpha first, so opaque red gives #FFFF0000.
        return "#" + ( (System.Drawing.Color)color.ToRgb() ).ToArgb().ToString( "X8" );
      }
    }

    /// <summary>
    /// Gets the corresponding <see cref="FormBrushResource"/> of the <see cref="XpsWriter"/> 
    /// from the current resources or creates one if needed.
    /// </summary>
    /// <param name="form">The writer holding the content of the form.</param>
    /// <returns>The <see cref="FormBrushResource"/> object for the source writer.</returns>
    public FormBrushResource this[ XpsWriter form ] {
      get {
        // Forms are cached per XpsWriter and named form_1, form_2, … in order of first use. Unlike
        // fonts and images, nothing is added to usedResources here.
        FormBrushResource result = this[ ResourceKind.Form, form ] as FormBrushResource;
        if ( result == null ) {
          int i = 0;
          string uri;
          Hashtable pages = resourcesByKind[ ResourceKind.Form ] as Hashtable;
          bool exists;
          do {
            ++i;
            uri = "form_" + i;
            exists = false;
            if ( pages != null ) {
              foreach ( IXpsResource page in pages.Values ) {
                if ( page.Path == uri ) {
                  exists = true;
                  break;
                }
              }
            }
          } while ( exists );
          result = new FormBrushResource( form );
          result.Path = uri;
          this.Add( form, result );
        }
        return result;
      }
    }

    /// <summary>
    /// Adding under an existing key of the same kind replaces the earlier resource.
    /// </summary>
    public void Add( object key, IXpsResource item ) {
      Hashtable hash = resourcesByKind[ item.Type ] as Hashtable;
      if ( hash == null ) {
        resourcesByKind[ item.Type ] = hash = new Hashtable();
      }
      hash[ key ] = item;
    }

    /// <summary>
    /// Returns null both when the kind has no table yet and when the key is absent; the indexers
    /// above treat either case as a signal to create a new resource.
    /// </summary>
    public IXpsResource this[ ResourceKind kind, object key ] {
      get {
        Hashtable hash = this.resourcesByKind[ kind ] as Hashtable;
        if ( hash != null ) {
          return hash[ key ] as IXpsResource;
        } else {
          return null;
        }
      }
    }

    public void WriteRelationships( string path, ZipOutputStream output ) {
      ZipEntry entry = new ZipEntry( path );
      entry.CompressionMethod = CompressionMethod.Deflated;
      output.PutNextEntry( entry );
      // Indented formatting with zero indentation puts each element on its own line without
      // leading spaces.
      XmlTextWriter xml = new XmlTextWriter( output, System.Text.Encoding.UTF8 );
      xml.Formatting = Formatting.Indented;
      xml.Indentation = 0;
      xml.WriteStartDocument();
      xml.WriteStartElement( "Relationships" );
      xml.WriteAttributeString( "xmlns", "http://schemas.openxmlformats.org/package/2006/relationships" );
      int id = 0;
      // Only resources with a non-null Uri get a Relationship. Ids run R0, R1, … over those alone,
      // in Hashtable enumeration order, and the Type written is always the fixed required-resource
      // string.
      foreach ( IXpsResource item in this.usedResources.Keys ) {
        if ( item.Uri != null ) {
          xml.WriteStartElement( "Relationship" );
          xml.WriteAttributeString( "Target", item.Path );
          xml.WriteAttributeString( "Id", "R" + id );
          xml.WriteAttributeString( "Type", "http://schemas.microsoft.com/xps/2005/06/required-resource" );
          xml.WriteEndElement();
          id++;
        }
      }
      xml.WriteEndElement();
      xml.WriteEndDocument();
      // Flushed but not closed, because closing the XmlTextWriter would also close the zip stream;
      // CloseEntry ends the entry instead.
      xml.Flush();
      output.CloseEntry();
    }

    /// <summary>
    /// Writes the text of the resources to the XML writer.
    /// </summary>
    public void WriteResources( XmlTextWriter output ) {
      Hashtable hash;
      // Writes each local brush's markup in Hashtable order. Fonts and images are not written here
      // because they live in the PartName, and the callers shown open a ResourceDictionary element
      // first.
      foreach ( object obj in resourcesByKind.Values ) {
        hash = (Hashtable)obj;
        foreach ( IXpsResource brRes in hash.Values ) {
          brRes.WriteXml( output );
        }
      }
    }

  }
}
