using System;
using System.Collections;
using System.IO;
using System.Xml;

using Dalronia.Core.Codes;
using Dalronia.Filters.Zip;

namespace Dalronia.Drawing.Document.XPS {
	using Formatting = System.Xml.Formatting;
  /// <summary>
  /// Describes the container for the resources of the XPS document.
  /// </summary>
  internal class PartName {
    internal string basePath;
    /// <summary>
    /// These context names are set elsewhere; the matching Used flags are set by ChildWriter when a
    /// gray or CMYK color is written as a context color.
    /// </summary>
    internal string cmykContextName;
    internal bool cmykContextUsed;
    internal string grayContextName;
    internal bool grayContextUsed;

    /// <summary>
    /// Initializes a new instance of the class <see cref="PartName"/> 
    /// with the specified base path.
    /// </summary>
    /// <param name="baseUri">Base path to use for relative paths of the resources.</param>
    public PartName( string baseUri ) {
      this.basePath = baseUri;
    }

    /// <summary>
    /// Two levels: resource kind, then a key (a font path or an ImageKey) mapping to the resource.
    /// </summary>
    private System.Collections.Hashtable resources = new Hashtable();

    /// <summary>
    /// Gets the member of the list either <see cref="IXpsResource"/> object or null. 
    /// When the list doesn’t contain a matching member, the result is null.
    /// </summary>
    /// <param name="kind">The <see cref="ResourceKind"/> enum value.</param>
    /// <param name="key">The key that represents an object in the list.</param>
    public IXpsResource this[ ResourceKind kind, object key ] {
      get {
        Hashtable hash = resources[ kind ] as Hashtable;
        if ( hash != null ) {
          return hash[ key ] as IXpsResource;
        } else {
          return null;
        }
      }
    }

    /// <summary>
    /// Adds the member to the <see cref="PartName"/>.
    /// </summary>
    /// <param name="key">The key that represents an object in the list.</param>
    /// <param name="item">The <see cref="IXpsResource"/> object that should be added to the list. </param>
    public void Add( object key, IXpsResource item ) {
      Hashtable hash = resources[ item.Type ] as Hashtable;
      if ( hash == null ) {
        resources[ item.Type ] = hash = new Hashtable();
      }
      // An existing entry with the same kind and key is replaced.
      hash[ key ] = item;
    }

    /// <summary>
    /// Gets the hash of the collection with the specifed kind of resources. 
    /// When the list doesn’t contain a matching kind, the result is null.
    /// </summary>
    /// <param name="type">The kind of the resources.</param>
    public Hashtable GetResources( ResourceKind type ) {
      return resources[ type ] as Hashtable;
    }

    /// <summary>
    /// Writes the text of the Relationships for the XPS document to the ZipOutputStream.
    /// </summary>
    /// <param name="output">The ZipOutputStream for saving the relationships of XPS document.</param>
    public void WriteRelationships( ZipOutputStream output ) {
      // The first character of basePath is dropped to form the zip entry name.
      ZipEntry entry = new ZipEntry( basePath.Substring( 1 ) + "_rels/FixedDocument.fdoc.rels" );
      entry.CompressionMethod = CompressionMethod.Deflated;
      output.PutNextEntry( entry );
      XmlTextWriter xml = new XmlTextWriter( output, System.Text.Encoding.UTF8 );
      xml.Formatting = Formatting.Indented;
      // Indented with zero indentation puts each element on its own line without leading spaces.
      xml.Indentation = 0;
      xml.WriteStartDocument();
      xml.WriteStartElement( "Relationships" );
      xml.WriteAttributeString( "xmlns", "http://schemas.openxmlformats.org/package/2006/relationships" );
      // Ids follow hashtable order, so their order can differ between runs. The document structure
      // relationship always takes the last Id; for example, two resources give R0, R1 and the
      // structure R2.
      int id = 0;

      Hashtable hash;
      foreach ( object obj in this.resources.Values ) {
        hash = (Hashtable)obj;
        foreach ( IXpsResource item in hash.Values ) {
          // Only resources with a relationship type are listed; brush and form resources have a
          // null Uri and are skipped.
          if ( item.Uri != null ) {
            xml.WriteStartElement( "Relationship" );
            xml.WriteAttributeString( "Target", item.Path );
            xml.WriteAttributeString( "Id", "R" + id );
            xml.WriteAttributeString( "Type", item.Uri );
            xml.WriteEndElement();
            id++;
          }
        }
      }
      xml.WriteStartElement( "Relationship" );
      xml.WriteAttributeString( "Target", "Struct/DocStruct.struct" );
      xml.WriteAttributeString( "Id", "R" + id );
      xml.WriteAttributeString( "Type", "http://schemas.microsoft.com/xps/2005/06/documentstructure" );
      xml.WriteEndElement();
      id++;
      xml.WriteEndElement();
      xml.WriteEndDocument();
      xml.Flush();
      output.CloseEntry();
    }

    /// <summary>
    /// Writes the binary resources for the XPS document to the ZipOutputStream.
    /// </summary>
    /// <param name="output">The ZipOutputStream for saving the binary resources of XPS document.</param>
    public void WriteResources( ZipOutputStream output ) {
      Hashtable hash;
      foreach ( object obj in this.resources.Values ) {
        hash = (Hashtable)obj;
        foreach ( IXpsResource item in hash.Values ) {
          // Uses the same filter as WriteRelationships, so every relationship target gets a part.
          if ( item.Uri != null ) {
            item.SaveTo( output );
          }
        }
      }
    }
  }
}
