/*
 * Turns a parsed XML source document into the parts of a WordprocessingML package, which are
 * written through the base stream writer. BuildPackage first wraps each media stream found by
 * MediaCollector as a part under /word/media. It then walks the tree depth-first with ProcessNode,
 * and CreatePartForElement detaches elements such as styles, headers and footers into parts of
 * their own. A stack keeps the enclosing part during the descent, so each new part and each image
 * reference becomes a relationship of the part above it. Last, the factory's embedded parts are
 * appended and linked to the existing relationships parts whose content type matches.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Packaging;
using Dalronia.Charting;
using Docx.Packaging.Parts;

namespace Docx.Packaging
{
  class DocxPackageWriter : PackageStreamWriter
  {
    #region Members

    protected XmlTree document;
    protected XmlSource sourceFile;
    protected DocumentFormat xmlNames;
    /// <summary>
    /// The package-level part pushed in BuildPackage stays at the bottom, so Peek has a parent for
    /// every element of the walk.
    /// </summary>
    protected Stack<PackagePart> partStack = new Stack<PackagePart>(4);
    protected Dictionary<string, int> elementTypeCodes = new Dictionary<string, int>(16);
    /// <summary>
    /// Looked up by the source attribute value of imagedata and fill elements.
    /// </summary>
    protected Dictionary<string, PackagePart> imageParts = new Dictionary<string,PackagePart>();

    #endregion
    // Members

    #region Constructor

    public DocxPackageWriter(string sourcePath, string targetPath) : 
    base(new FileStream(targetPath, FileMode.Create))
    {
      this.sourceFile = new XmlSource(sourcePath);
      this.document = sourceFile.Tree;
      xmlNames = XmlSource.DefaultFormat;
    }

    #endregion

    #region Interface

    public void BuildPackage()
    {  
      // Media are collected before the walk so imageParts is complete when image elements look up
      // their sources.
      MediaCollector preHandler = new MediaCollector(document, xmlNames);
      foreach(KeyValuePair<string, Stream> kvp in preHandler.MediaStreams)
      {
        string s = kvp.Key;
        // Everything up to and including the first '://' is dropped; a key without it, such as
        // 'p.png', becomes '/word/media/p.png'.
        if(s.IndexOf("://") != -1)
        {
          s = s.Substring( s.IndexOf("://") + 3 );
        }
        s = "/word/media/" + s;
        PackagePart data = partFactory.CreateStreamPart(s, kvp.Value);
        // Stored under the unmodified key, the value elements refer to; a repeated key makes Add
        // throw.
        imageParts.Add(kvp.Key, data);
        parts.Add(data);
      }

      #region Init Package

      // Type code 12 yields the package-level relationships part, which receives the relationships
      // of the top-level parts.
      PackagePart item = partFactory.Create(12);
      item.Root = document.RootNode;
      partStack.Push(item);
      ProcessNode(document.RootNode);
      // Only this first part is left on the stack, so it is added to parts after all parts made
      // during the walk.
      if(partStack.Count > 0)
      {
        item = partStack.Pop();
        this.parts.Add(item);
      }

      PackagePart[] addInfos = partFactory.CreateEmbeddedParts();

      // Captured so the search below sees only parts that existed before the embedded parts are
      // appended.
      int count = this.parts.Count;
      foreach(EmbeddedPart data in addInfos)
      {
        for(int i=0; i<count; i++)
        {
          // The second number of the embedded part's predefined entry is a type code; each
          // relationships part with that type's content type name gets a relationship to it.
          if( parts[i].ContentType.Name == 
              partFactory.partTypes[EmbeddedPart.predefinedParts[data.Name][1]].ContentType.Name && 
              parts[i] is RelationshipsPart
            )
          {
            (parts[i] as RelationshipsPart).EnsureRelationship(data);
          }
        }
        this.parts.Add((PackagePart)data);
      }

      #endregion
      // Init Package
    }

    #endregion
    // Interface

    #region Local Implementation

    private bool ProcessNode(IXmlNode node)
    {
      // A part made for this node is pushed so its descendants register with it; returning true
      // tells the caller the node left its parent's child list.
      bool pushed = false;
      PackagePart part = this.CreatePartForElement(node);
      if(part != null )
      {
        partStack.Push(part);
        pushed = true;
      }

      // A child that became a part is removed from Children, so the index steps back to the
      // sibling that moved into its place; appended reference elements are visited later.
      for(int i=0; i<node.Children.Count; i++)
      {
        if( ProcessNode(node.Children[i]) )
          i--;
      }

      if(pushed)
      {
        // Popping first makes Peek return the enclosing part; a header or footer already
        // registered there keeps its existing index.
        PackagePart child = partStack.Pop();
        RelationshipsPart parent = partStack.Peek() as RelationshipsPart;
        if(parent != null)
        {
          parent.EnsureRelationship(child);
        }
      }

      if(part != null)
        return true;
      else
        return false;
    }

    protected PackagePart CreatePartForElement(IXmlNode node)
    {
      PackagePart retval = null;

      switch(node.Name.LocalName.Name)
      {
        // Fonts
        case "fonts":
        {        
          retval = partFactory.Create(9);
          break;
        }
        // Endnotes
        case "endnotes":
        {
          retval = partFactory.Create(8);
          break;
        }
        // Footer
        case "ftr":
        {
          retval = partFactory.Create(6);
          // Registered now so its 1-based index is known for the reference; e.g. a third
          // relationship gives 'rId3'.
          int i = (partStack.Peek() as RelationshipsPart).EnsureRelationship(retval);

          // The reference is appended to the parent in place of the footer, which is removed
          // below, and copies the attribute under key 486544959.
          XmlElement reference = new XmlElement(xmlNames.FooterReference, node.Parent, node.Tree);
          reference.Attributes[xmlNames.RelationshipId] = new StringAttribute( string.Format("rId{0}",i) );
          reference.Attributes[xmlNames.ReferenceType] = node.Attributes[486544959];
          node.Parent.Children.Add(reference);

          break;
        }
        // Header
        case "hdr":
        {
          // Same steps as the footer case, with a header part and reference.
          retval = partFactory.Create(5);
          int i = (partStack.Peek() as RelationshipsPart).EnsureRelationship(retval);

          XmlElement reference = new XmlElement(xmlNames.HeaderReference, node.Parent, node.Tree);
          reference.Attributes[xmlNames.RelationshipId] = new StringAttribute(string.Format("rId{0}", i));
          reference.Attributes[xmlNames.ReferenceType] = node.Attributes[486544959];
          node.Parent.Children.Add(reference);

          break;
        }
        // Footnotes
        case "footnotes":
        {
          retval = partFactory.Create(7);
          break;
        }
        // Numbering
        case "numbering":
        {
          retval = partFactory.Create(4);
          break;
        }
        // Web settings
        case "webSettings":
        {
          retval = partFactory.Create(10);
          break;
        }
        // Styles
        case "styles":
        {
          retval = partFactory.Create(3);
          break;
        }
        case "document":
        {
          retval = partFactory.Create(0);
          break;
        }
      }

      // A node that becomes a part leaves the tree, so the enclosing part's content no longer
      // contains it.
      if(retval != null)
      {
        retval.Root = node;
        if(node.Parent != null)
          node.Parent.Children.Remove(node);
        parts.Add(retval);
      }

      switch(node.Name.LocalName.Name)
      {
        case "imagedata":
        {
          // On a hit the source attribute is swapped for a RelationshipId 'rId{n}' of the
          // enclosing part; on a miss the element is unchanged.
          string source = node.Attributes[xmlNames.ImageSource].ToString() as string;
          if( imageParts.ContainsKey(source) )
          {
            PackagePart image = imageParts[source];
            int relationId = (partStack.Peek() as RelationshipsPart).EnsureRelationship(image);

            node.Attributes.Remove(xmlNames.ImageSource);
            node.Attributes[xmlNames.RelationshipId] = new StringAttribute(string.Format("rId{0}", relationId) );
          }
          break;
        }
        case "fill":
        {
          // The lookup value comes from attribute key 5071; when it is missing or not in
          // imageParts the element is unchanged.
          if( node.Attributes[5071] != null)
          {
            string s = node.Attributes[5071].ToString();            
            if(imageParts.ContainsKey(s))
            {
              PackagePart fillImage = imageParts[s];
              int u = (partStack.Peek() as RelationshipsPart).EnsureRelationship(fillImage);

              node.Attributes.Remove(xmlNames.ImageSource);
              node.Attributes[xmlNames.RelationshipId] = new StringAttribute(string.Format("rId{0}", u));
            }

          }
          break;
        }

      }

      return retval;
    }

    #endregion
    // Local Implementation
  }

  // Class DocxPackageWriter

}
