/*
 * Models package parts: a PackagePart carries a name, a content type, a relationship type and an
 * XML root, and writes its content-types override and its content. RelationshipsPart adds an
 * ordered list of target parts whose 1-based positions are the relationship ids, and writes them
 * as a Relationships document. PackageRelationshipsPart writes that list as its whole content
 * instead of an XML tree.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalronia.Xml;
using Dalronia.Packaging;

namespace Docx.Packaging
{
  class PackagePart
  {
    #region interface

    public ContentType ContentType
    {
      get {return contentType;}
      set {contentType = value;}
    }
    public RelationshipType RelationshipType
    {
      get {return relationshipType;}
      set {relationshipType = value;}
    }

    public IXmlNode Root
    {
      get{return root;}
      set{root = value;}
    }

    /// <summary>
    /// Parts made this way have no content type, so WriteOverride writes nothing for them.
    /// </summary>
    public PackagePart(string Uri)
    {
      partName = Uri;
      contentType = ContentType.None;
      relationshipType = RelationshipType.None;
    }

    public PackagePart(string Uri, ContentType contentType, RelationshipType relationshipType)
    {
      partName = Uri;
      this.contentType = contentType;
      this.relationshipType = relationshipType;
    }

    public PackagePart(string Uri, PartTypeInfo info)
    {
      partName = Uri;
      contentType = info.ContentType;
      relationshipType = info.RelationshipType;
    }

    public string Name
    {
      get
      {
        return partName;
      }
    }

    /// <summary>
    /// Writes one Override entry for the content-types file; returns false and writes nothing when
    /// the content type is None.
    /// </summary>
    public bool WriteOverride(XmlTextWriter writer)
    {
      if (contentType != ContentType.None)
      {
        writer.WriteStartElement("Override");
        writer.WriteAttributeString("PartName", Name);
        writer.WriteAttributeString("ContentType", this.contentType.Name);
        writer.WriteEndElement();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Root must be set before this is called; it is serialized with the shared namespace prefix
    /// map.
    /// </summary>
    public virtual bool WriteContent(XmlTextWriter writer)
    {
      if (writer == null)
        return false;

      this.Root.WriteTo(writer, NamespacePrefixes.GetPrefixes());

      return true;
    }
    #endregion
    // interface

    #region Members

    protected string partName;
    private ContentType contentType;
    private RelationshipType relationshipType;
    private IXmlNode root;

    #endregion
    // Members

  }
  class RelationshipsPart : PackagePart
  {
    public RelationshipsPart(string Uri)
      : base(Uri)
    {
    }

    public RelationshipsPart(string Uri, ContentType contentType, RelationshipType relationshipType)
      : base(Uri, contentType, relationshipType)
    {
    }

    public RelationshipsPart(string Uri, PartTypeInfo info)
      : base(Uri, info.ContentType, info.RelationshipType)
    {
    }

    #region Implementation

    public int RelationshipCount
    {
      get
      {
        return GetRelationshipCount();
      }
    }

    protected virtual int GetRelationshipCount()
    {
      return childParts.Count;
    }

    /// <summary>
    /// Parts are matched by name, so each is registered once; the result is its 1-based position,
    /// the n of 'rId{n}' in WriteRelationships. E.g. adding A then B returns 1 and 2, and adding A
    /// again returns 1.
    /// </summary>
    public int EnsureRelationship(PackagePart part)
    {
      for (int i = 0; i < childParts.Count; i++)
      {
        if (childParts[i].Name == part.Name)
        {
          return i + 1;
        }
      }

      childParts.Add(part);

      // Equals the new part's position as long as GetRelationshipCount returns childParts.Count.
      return this.RelationshipCount;
    }

    /// <summary>
    /// Returns false and writes nothing when no part is registered; ids follow list order, matching
    /// the values EnsureRelationship returned.
    /// </summary>
    public bool WriteRelationships(XmlTextWriter writer)
    {
      if (RelationshipCount == 0)
        return false;
      
      writer.WriteStartDocument();
      
      {
        writer.WriteStartElement("Relationships");        
        writer.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");

        for (int i = 0; i < childParts.Count; i++)
        {
          writer.WriteStartElement("Relationship");
          writer.WriteAttributeString("Id", "rId" + (i + 1).ToString());
          writer.WriteAttributeString("Type", childParts[i].RelationshipType.Name);
          // The target is the part's full name as given to its constructor.
          writer.WriteAttributeString("Target", childParts[i].Name);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }    

      return true;
    }

    #endregion
    // Implementation

    #region Members
    protected List<PackagePart> childParts = new List<PackagePart>();
    #endregion
    // Members
  }
  class PackageRelationshipsPart : RelationshipsPart
  {
    public PackageRelationshipsPart(string Uri)
      : base(Uri)
    {
    }

    public PackageRelationshipsPart(string Uri, ContentType contentType, RelationshipType relationshipType)
      : base(Uri, contentType, relationshipType)
    {
    }

    public PackageRelationshipsPart(string Uri, PartTypeInfo info)
      : base(Uri, info.ContentType, info.RelationshipType)
    {
    }

    /// <summary>
    /// Returns true even when there are no relationships and nothing is written.
    /// </summary>
    public override bool WriteContent(XmlTextWriter writer)
    {
      WriteRelationships(writer);
      return true;
    }

  }

}
