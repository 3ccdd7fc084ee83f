/*
 * Parses the x1, y1, x2 and y2 coordinates of an SVG linearGradient element and tracks, for each
 * one, whether it still holds its default or was given by the element. Initialize sets the
 * defaults (x2 starts at 1, the others are created without a value) and marks all four as
 * defaults. ReadAttributes replaces any coordinate the element supplies and clears that flag. It
 * then calls the base ReadAttributes with the reader back on the element.
 */
using System;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region LinearGradientElement
   internal class LinearGradientElement : GradientElement
   {
      private CoordinateAttribute startX = null;
      /// <summary>
      /// Each IsDefault flag is true from Initialize until the matching attribute is read, so an
      /// omitted coordinate can be told apart from one given explicitly.
      /// </summary>
      private bool startXIsDefault = false;
      private bool endXIsDefault = false;
      private bool startYIsDefault = false;
      private bool endYIsDefault = false;
      private CoordinateAttribute startY = null;
      private CoordinateAttribute endX = null;
      private CoordinateAttribute endY = null;
      public LinearGradientElement(SvgElement document)
         : base(document)
      {
      }
      public LinearGradientElement(SvgElement document, XmlReader reader)
         : base(document, reader)
      {
      }
      protected override void ReadAttributes(XmlReader reader)
      {
         // A misnamed element is only recorded as a document error, and parsing continues.
         if (!reader.LocalName.Equals("linearGradient"))
            Document.AddError("svg:linearGradient is called incorrectly");
         if (reader.HasAttributes)
         {
            string lValue = "";
            while (reader.MoveToNextAttribute())
            {
               string lKey = reader.Name;
               lValue = reader.Value;
               {
                  // For example, <linearGradient x2="0.5"> replaces EndX with 0.5 and sets
                  // EndXIsDefault to false. StartX, StartY and EndY keep their Initialize values
                  // and their true flags. Attribute names not listed here pass through the switch
                  // without effect.
                  switch (lKey)
                  {
                     case "x1":
                        startX = new CoordinateAttribute(Document, lValue);
                        startXIsDefault = false;
                        continue;
                     case "y1":
                        startY = new CoordinateAttribute(Document, lValue);
                        startYIsDefault = false;
                        continue;
                     case "x2":
                        endX = new CoordinateAttribute(Document, lValue);
                        endXIsDefault = false;
                        continue;
                     case "y2":
                        endY = new CoordinateAttribute(Document, lValue);
                        endYIsDefault = false;
                        continue;
                  }
               }
            }
            // The loop leaves the reader on the last attribute, so this returns it to the element
            // before the base class reads it.
            reader.MoveToElement();
         }
         base.ReadAttributes(reader);
      }
      public CoordinateAttribute StartX
      {
         get
         {
            return startX;
         }
      }
      public bool StartXIsDefault
      {
         get
         {
            return startXIsDefault;
         }
      }
      public bool EndXIsDefault
      {
         get
         {
            return endXIsDefault;
         }
      }
      public bool StartYIsDefault
      {
         get
         {
            return startYIsDefault;
         }
      }
      public bool EndYIsDefault
      {
         get
         {
            return endYIsDefault;
         }
      }
      public CoordinateAttribute StartY
      {
         get
         {
            return startY;
         }
      }
      public CoordinateAttribute EndX
      {
         get
         {
            return endX;
         }
      }
      public CoordinateAttribute EndY
      {
         get
         {
            return endY;
         }
      }
      /// <summary>
      /// The flags must be set to true here because ReadAttributes only ever clears them. The own
      /// defaults are created before base.Initialize runs.
      /// </summary>
      protected override void Initialize()
      {
         ElementTypeCode = 17;
         startX = new CoordinateAttribute(Document);
         startY = new CoordinateAttribute(Document);
         endX = new CoordinateAttribute(Document, "1");
         endY = new CoordinateAttribute(Document);
         startXIsDefault = true;
         startYIsDefault = true;
         endXIsDefault = true;
         endYIsDefault = true;
         base.Initialize();
      }
   }
   #endregion
}
