/*
 * A part whose content is a stream supplied by the caller, copied into the writer's underlying
 * stream instead of being serialized as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Packaging;
using System.IO;

namespace Docx.Packaging
{
  namespace Parts
  {
    class StreamPart : PackagePart
    {
      public string ResourceName
      {
        get
        {
          // Filled lazily from the root's attributes with local name 'name', the last match
          // winning; Root must be set, and when nothing matches the scan repeats on every read.
          if (resourceName == "")
          {
            foreach (KeyValuePair<Dalronia.Xml.AttributeName, Dalronia.Xml.NodeAttribute> kvp in Root.Attributes)
            {
              if (kvp.Key.LocalName.Name == "name")
              {
                resourceName = kvp.Value.ToString();
              }
            }
          }
          return resourceName;
        }
        set
        {
          resourceName = value;
        }
      }

      #region interface
      public override bool WriteContent(XmlTextWriter writer)
      {
        // Writes past the XmlTextWriter's own output, straight to its BaseStream.
        Dalronia.Charting.Common.Tools.Utils.Utils.CopyStream(contentStream, writer.BaseStream);
        return true;
      }
      #endregion
      // interface

      #region Constructors

      public StreamPart(string uri, Stream stream)
        : base(uri)
      {
        contentStream = stream;
      }

      public StreamPart(string Uri, Stream stream, ContentType contentType, RelationshipType relationshipType)
        : base(Uri, contentType, relationshipType)
      {
        contentStream = stream;
      }

      public StreamPart(string Uri, Stream stream, PartTypeInfo info)
        : base(Uri, info)
      {
        contentStream = stream;
      }

      #endregion
      // Constructors

      #region Members

      private string resourceName = "";
      protected Stream contentStream;
      #endregion
      // Members

    }

  }
}
