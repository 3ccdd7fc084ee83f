/*
 * Parses the d and pathLength attributes of an SVG path element, then hands the element to the
 * base graphics class and skips to the closing path tag. The renderer fills the marker holder
 * before the attributes are read. The element is registered under the Id of the inherited Fill
 * holder. ToString puts d and pathLength ahead of the base class's text.
 */
using System;
using System.Xml;
using System.IO;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region PathElement
   internal class PathElement : SvgGraphicsElement
   {
      private TripleHolder data = null;
      private StringAttribute dAttribute = null;
      private SizeAttribute pathLength = null;
      public PathElement(SvgElement document)
         : base(document)
      {
      }
      public PathElement(SvgElement document, XmlReader reader)
         : base(document, reader)
      {
      }
      protected override void ReadAttributes(XmlReader reader)
      {
         // A misnamed element is logged as a document error and still parsed.
         if (!reader.LocalName.Equals("path"))
            Document.AddError("svg:path is called incorrectly");

         // Runs before the HasAttributes check, so the marker holder is filled even for a path
         // with no attributes.
         Document.renderer.ReadMarkerAttributes(data);
         if (reader.HasAttributes)
         {
            string lValue = "";
            while (reader.MoveToNextAttribute())
            {
               string lKey = reader.Name;
               lValue = reader.Value;
               {
                  switch (lKey)
                  {
                     // The d value is kept as a raw string. Other attribute names are ignored by
                     // this loop.
                     case "d": dAttribute = new StringAttribute(Document, lValue); continue;
                     case "pathLength": pathLength = new SizeAttribute(Document, lValue); continue;
                  }
               }
            }
            // Process the children after the Path attributes are set.
            reader.MoveToElement();
            // base.ReadAttributes sees the reader back on the element, and SkipUntilEnd then moves
            // past any content to the closing path tag. Both calls run only when the element has
            // attributes.
            base.ReadAttributes(reader);
            SkipUntilEnd(reader, "path");
         }
         // The id comes from the inherited Fill holder, not from a core holder as in the other
         // elements.
         Document.RegisterId(Fill.Id.Value, this);
      }
      public TripleHolder Data
      {
         get { return data; }
      }
      public StringAttribute GetDAttribute()
      {
         return dAttribute;
      }
      public SizeAttribute GetPathLength()
      {
         return pathLength;
      }
      /// <summary>
      /// The own holders are created before base.Initialize runs. dAttribute and pathLength start
      /// without a value and are replaced only when ReadAttributes finds them.
      /// </summary>
      protected override void Initialize()
      {
         CurrentDepth = 7;
         data = new TripleHolder();
         dAttribute = new StringAttribute(Document);
         pathLength = new SizeAttribute(Document);
         base.Initialize();
      }
      public override string ToString()
      {
         string res = "";
         res = res + "\n";
         for (int i = 0; i < 40; i++)
         {
            res = res + "-";
         }
         res = res + "\n";
         res = res + "\nObj: svg:path.\nNest:";
         res = res + "\n     d: " + dAttribute.ToString();
         res = res + "\n     pathLength: " + pathLength.ToString();
         res = res + base.ToString();
         return res;
      }
   }
   #endregion
}
