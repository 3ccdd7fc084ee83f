/*
 * Parses an SVG mask element: its region (x, y, width, height), the units for that region and for
 * its content, and the elements nested inside it. Initialize supplies the defaults. ReadAttributes
 * has the renderer fill the style, conditional, core and styling holders, then overrides region
 * and unit values only where the element gives a non-empty value. It then reads nested content
 * until the closing mask tag. Gradients and patterns found inside go to the document's
 * PaintServers list instead of this element's children, and the element is finally registered
 * under its core id.
 */
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region MaskElement
   internal class MaskElement : ContainerElement
   {
      private ElementListHolder styling = null;
      private CoreAttributes core = null;
      private StyleContainer style = null; // style attribute group
      private ConditionalAttributes conditional = null; // Conditional processing attribute group
      private CoordinateAttribute x = null; // Position is the minimum x coordinate.
      private CoordinateAttribute y = null; // Position is the minimum y coordinate.
      private SizeAttribute width = null; // Length of the rectangular area.
      private SizeAttribute height = null; // Length of the rectangular area.
      private UnitsAttribute maskUnits = null;
      private UnitsAttribute maskContentUnits = null;
      public MaskElement(SvgElement document)
         : base(document)
      {
      }
      public MaskElement(SvgElement document, XmlReader reader)
         : base(document, reader)
      {
      }
      protected override void ReadAttributes(XmlReader reader)
      {
         // These four renderer calls run before the attribute check and whether or not the element
         // has attributes, unlike the anchor and marker readers.
         Document.renderer.LoadStyleOverrides(style);
         Document.renderer.ReadConditionalAttributes(conditional);
         Document.renderer.ReadCoreAttributes(core);
         Document.renderer.ReadMaskAttribute(styling);
         // Captured once so that the EndContext call below matches the BeginContext call even
         // after the reader has moved through the content.
         bool hasAttributes = reader.HasAttributes;
         if (hasAttributes)
         {
            // GetAttribute looks up each name without moving the reader, so no MoveToElement is
            // needed here. A missing (null) or empty value keeps the Initialize default.
            string lCompWork = reader.GetAttribute("x");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               x = new CoordinateAttribute(Document, lCompWork);
            }
            lCompWork = reader.GetAttribute("y");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               y = new CoordinateAttribute(Document, lCompWork);
            }
            lCompWork = reader.GetAttribute("height");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               height = new SizeAttribute(Document, lCompWork);
            }
            lCompWork = reader.GetAttribute("width");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               width = new SizeAttribute(Document, lCompWork);
            }
            lCompWork = reader.GetAttribute("maskUnits");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               maskUnits = new UnitsAttribute(Document, lCompWork);
            }
            lCompWork = reader.GetAttribute("maskContentUnits");
            if ((lCompWork != null) && (lCompWork.Length > 0))
            {
               maskContentUnits = new UnitsAttribute(Document, lCompWork);
            }
            // Opens the document context only when attributes exist. The content below is then
            // parsed inside that context.
            Document.BeginContext(reader);
         }
         if (false == reader.IsEmptyElement)
         {
            // Steps past the start tag first. Each pass of the loop handles the current node and
            // reads the next one at its end, and the loop stops once the current node is an end
            // tag named mask.
            reader.Read();
            while ((reader.NodeType != XmlNodeType.EndElement) || (false == reader.LocalName.Equals("mask")))
            {
               switch (reader.LocalName)
               {
                  case "g": childElements.Add(new GroupElement(Document, reader)); break;
                  case "svg": childElements.Add(new SvgElement(reader, Document.Host, Document.Log)); break;
                  case "defs": childElements.Add(new DefsElement(Document, reader)); break;
                  case "use": childElements.Add(new UseElement(Document, reader)); break;
                  case "symbol": childElements.Add(new SymbolElement(Document, reader)); break;
                  case "switch": childElements.Add(new SwitchElement(Document, reader)); break;
                  case "image": childElements.Add(new ImageElement(Document, reader)); break;
                  case "style": childElements.Add(new StyleElement(Document, reader)); break;
                  case "rect": childElements.Add(new RectElement(Document, reader)); break;
                  case "circle": childElements.Add(new CircleElement(Document, reader)); break;
                  case "ellipse": childElements.Add(new EllipseElement(Document, reader)); break;
                  case "line": childElements.Add(new LineElement(Document, reader)); break;
                  case "polyline": childElements.Add(new PolylineElement(Document, reader)); break;
                  case "polygon": childElements.Add(new PolygonElement(Document, reader)); break;
                  case "path": childElements.Add(new PathElement(Document, reader)); break;
                  case "text": childElements.Add(new SvgText(Document, reader)); break;
                  case "marker": childElements.Add(new MarkerElement(Document, reader)); break;
                  case "color-profile": childElements.Add(new ColorProfileElement(Document, reader)); break;
                  // Paint servers go to the document-wide list rather than childElements, so they
                  // are not counted among this mask's children.
                  case "linearGradient": Document.PaintServers.Add(new LinearGradientElement(Document, reader)); break;
                  case "radialGradient": Document.PaintServers.Add(new RadialGradientElement(Document, reader)); break;
                  case "pattern": Document.PaintServers.Add(new PatternElement(Document, reader)); break;
                  case "clipPath": childElements.Add(new ClipPathElement(Document, reader)); break;
                  // A nested mask is parsed recursively through this same reader and lands in
                  // childElements.
                  case "mask": childElements.Add(new MaskElement(Document, reader)); break;
                  case "a": childElements.Add(new AnchorElement(Document, reader)); break;
               }
               reader.Read();
            }
         }
         // Uses the same captured flag as the BeginContext branch, so the two calls stay paired.
         if (hasAttributes)
         {
            Document.EndContext();
         }
         // Registers the mask under the core Id that the renderer filled at the start of
         // ReadAttributes.
         Document.RegisterId(Core.Id.Value, this);
      }
      /// <summary>
      /// The defaults place the region 10% outside each edge. x and y start at -10%, and a width
      /// and height of 120% end at 110%, measured in objectBoundingBox units, while the content
      /// uses userSpaceOnUse.
      /// </summary>
      protected override void Initialize()
      {
         core = new CoreAttributes();
         style = new StyleContainer();
         styling = new ElementListHolder();
         conditional = new ConditionalAttributes();
         x = new CoordinateAttribute(Document, "-10%");
         y = new CoordinateAttribute(Document, "-10%");
         width = new SizeAttribute(Document, "120%");
         height = new SizeAttribute(Document, "120%");
         maskUnits = new UnitsAttribute(Document, "objectBoundingBox");
         maskContentUnits = new UnitsAttribute(Document, "userSpaceOnUse");
         childElements = new ArrayList();
      }
      public ElementListHolder Styling
      {
         get { return styling; }
      }
      public CoreAttributes Core
      {
         get { return core; }
      }
      public StyleContainer Style
      {
         get { return style; }
      }
      public ConditionalAttributes Conditional
      {
         get { return conditional; }
      }
      public CoordinateAttribute X
      {
         get { return x; }
      }
      public CoordinateAttribute Y
      {
         get { return y; }
      }
      public SizeAttribute Width
      {
         get { return width; }
      }
      public SizeAttribute Height
      {
         get { return height; }
      }
      public UnitsAttribute MaskUnits
      {
         get { return maskUnits; }
      }
      public UnitsAttribute MaskContentUnits
      {
         get { return maskContentUnits; }
      }
   }
   #endregion
}
