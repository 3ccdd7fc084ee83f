/*
 * Parses an SVG mpath element: core attributes through the renderer, two boolean flags from the
 * element's attributes, and optional title, description and metadata children, each kept in a
 * single field. Initialize creates the flags with no value and clears the child fields. The Has*
 * properties are null checks on those fields, and ToString prints the flags followed by whichever
 * children are present.
 */
using System;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region MotionPathElement
   internal class MotionPathElement : SvgElementBase
   {
      private CoreAttributes core = null;
      protected SvgTitle title = null;
      protected DescElement description = null;
      protected MetadataElement metadata = null;
      private Dalronia.Xml.BooleanAttribute xLinkRequired = null;

      private Dalronia.Xml.BooleanAttribute externalResourcesRequired = null;
      public MotionPathElement(SvgElement document) : base(document)
      {}
      public MotionPathElement(SvgElement document, XmlReader reader) : base(document, reader)
      {}
      protected override void ReadAttributes(XmlReader reader)
      {
         // A misnamed element is logged as a document error and still parsed.
         if (!(reader.LocalName.Equals("mpath")))
            Document.AddError("svg:mpath is called incorrectly");

         if (reader.HasAttributes)
         {
            Document.renderer.ReadCoreAttributes(core);
            string lValue = "";
            // Only the names xLinkRequired and externalResourcesRequired, matched exactly as
            // written, are read; other attributes are ignored. `continue` resumes this attribute
            // loop.
            while (reader.MoveToNextAttribute())
            {
               string lKey = reader.Name;
               lValue = reader.Value;
               {
                  switch(lKey)
                  {
                     case "xLinkRequired": xLinkRequired = new Dalronia.Xml.BooleanAttribute(Document, lValue);continue;
                     case "externalResourcesRequired": externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document, lValue);continue;
                  }
               }
            }
            reader.MoveToElement();
         }
         if (false == reader.IsEmptyElement)
         {
            while (reader.Read())
            {
               // The break ends the loop only at an end tag named mpath. The braced switch that
               // follows is a separate statement, not an else branch, so every other node reaches
               // it.
               if (reader.NodeType == XmlNodeType.EndElement) 
                  if (reader.LocalName.Equals("mpath"))
                     break;
               {
                  // `continue` resumes the read loop. A second desc, title or metadata replaces
                  // the earlier one, so only the last of each is kept.
                  switch(reader.LocalName)
                  {
                     case "desc": description = new DescElement(Document, reader);continue;
                     case "title": title = new SvgTitle(Document, reader);continue;
                     case "metadata": metadata = new MetadataElement(Document, reader);continue;
                  }
               }
            }
         }
      }
      public bool HasTitle
      {
         get
         {
            if(null == title)
               return false;
            else
               return true;
         }
      }
      public SvgTitle GetTitle()
      {
         return title;
      }
      public bool HasDescription
      {
         get
         {
            if(null == description)
               return false;
            else
               return true;
         }
      }
      public DescElement GetDescription()
      {
         return description;
      }
      public bool HasMetadata
      {
         get
         {
            if(null == metadata)
               return false;
            else
               return true;
         }
      }
      public MetadataElement GetMetadata()
      {
         return metadata;
      }
      public Dalronia.Xml.BooleanAttribute GetXLinkRequired()
      {
         return xLinkRequired;
      }

      public Dalronia.Xml.BooleanAttribute GetExternalResourcesRequired()
      {
         return externalResourcesRequired;
      }
      /// <summary>
      /// The child fields start null, so HasTitle, HasDescription and HasMetadata report false
      /// until one is read. The boolean holders are created here, which lets ToString call them
      /// without a null check.
      /// </summary>
      protected override void Initialize()
      {
         ElementTypeCode = 10;
         core = new CoreAttributes();
         title = null;
         description = null;
         metadata = null;
         xLinkRequired = new Dalronia.Xml.BooleanAttribute(Document);
         externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document);
      }
      /// <summary>
      /// Prints both flags, then appends title, description and metadata only when the matching
      /// Has* check is true.
      /// </summary>
      public override string ToString()
      {
         string res = "";
         res = res + "\n";
         for (int i = 0; i < 40; i++)
         {
            res = res + "-";
         }
         res = res + "\n";
         res = res + "\nObj: svg:mpath.\nNest:";
         res = res + "\n     xLinkRequired: " + xLinkRequired.ToString();
         res = res + "\n\nSVG.External.attrib: ";
         res = res + "\n      externalResourcesRequired: " + externalResourcesRequired.ToString();
         if(HasTitle)
         {
            res = res + title.ToString();
         }
         if(HasDescription)
         {
            res = res + description.ToString();
         }
         if(HasMetadata)
         {
            res = res + metadata.ToString();
         }
         return res;
      }
   }
   #endregion
}
