/*
 * Parses an SVG marker element: its reference point, size, units, orientation, viewBox and
 * overflow, plus a wide set of nested content and resource elements. Initialize supplies the
 * defaults. ReadAttributes lets the renderer fill the core and styling holders, then overwrites
 * any attribute the element gives. It builds each recognised child from the same reader until the
 * closing marker tag, keeping children in the inherited childElements list, including nested
 * markers. Finally the element is registered with the document under its core id.
 */
using System;
using System.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.SVG
{
   #region MarkerElement
   internal class MarkerElement : ContainerElement
   {
      private ElementListHolder styling = null;
      private CoordinateAttribute refX = null;
      private CoordinateAttribute refY = null;
      private CoordinateAttribute markerHeight = null;
      private CoordinateAttribute markerWidth = null;
      private MarkerUnitsAttribute markerUnits = null;
      private OrientAttribute orient = null;
      private ViewBoxAttribute viewBox = null;
      private OverflowAttribute overflow;
      private CoreAttributes core = null;
      public MarkerElement(SvgElement document)
         : base(document)
      {
      }
      public MarkerElement(SvgElement document, XmlReader reader)
         : base(document, reader)
      {
      }
      /// <summary>
      /// No element-name check is made here, so whatever element the reader is on is parsed as a
      /// marker.
      /// </summary>
      protected override void ReadAttributes(XmlReader reader)
      {
         if (reader.HasAttributes)
         {
            // Core and styling are filled only when the element has attributes. Otherwise they
            // keep their Initialize state, and RegisterId at the end still reads that core's Id.
            Document.renderer.ReadCoreAttributes(core);
            Document.renderer.ReadMaskAttribute(styling);

            // `break` leaves only the switch, and unknown attribute names are ignored. A given
            // value replaces the Initialize default; for example, markerWidth="10" replaces the
            // default of 3.
            while (reader.MoveToNextAttribute())
            {
               switch (reader.Name)
               {
                  case "refX": refX = new CoordinateAttribute(Document, reader.Value); break;
                  case "refY": refY = new CoordinateAttribute(Document, reader.Value); break;
                  case "markerWidth": markerWidth = new CoordinateAttribute(Document, reader.Value); break;
                  case "markerHeight": markerHeight = new CoordinateAttribute(Document, reader.Value); break;
                  case "markerUnits": markerUnits = new MarkerUnitsAttribute(Document, reader.Value); break;
                  case "orient": orient = new OrientAttribute(Document, reader.Value); break;
                  case "viewBox": viewBox = new ViewBoxAttribute(Document, reader.Value); break;
                  case "overflow": overflow = new OverflowAttribute(Document, reader.Value); break;
               }
            }
            // Returns to the element node so that IsEmptyElement below refers to the marker and
            // not to its last attribute.
            reader.MoveToElement();
         }
         // Child reading sits outside the HasAttributes branch, so a marker without attributes
         // still has its content parsed.
         if (false == reader.IsEmptyElement)
         {
            // Each recognised name builds a child from the shared reader. Other nodes, including
            // text, are passed over, and the loop stops at an end tag named marker.
            while (reader.Read())
            {
               if (reader.NodeType == XmlNodeType.EndElement)
                  if (reader.LocalName.Equals("marker"))
                     break;
               switch (reader.LocalName)
               {
                  case "title": childElements.Add(new SvgTitle(Document, reader)); break;
                  case "style": childElements.Add(new StyleElement(Document, reader)); break;
                  case "desc": childElements.Add(new DescElement(Document, reader)); break;
                  case "metadata": childElements.Add(new MetadataElement(Document, reader)); break;
                  case "g": childElements.Add(new GroupElement(Document, reader)); break;
                  case "use": childElements.Add(new UseElement(Document, reader)); break;
                  // A nested svg element is built as its own SvgElement from the reader and this
                  // document's Host and Log, not under this Document.
                  case "svg": childElements.Add(new SvgElement(reader, Document.Host, Document.Log)); break;
                  case "defs": childElements.Add(new DefsElement(Document, reader)); break;
                  case "symbol": childElements.Add(new SymbolElement(Document, reader)); break;
                  case "switch": childElements.Add(new SwitchElement(Document, reader)); break;
                  case "image": childElements.Add(new ImageElement(Document, reader)); break;
                  case "text": childElements.Add(new SvgText(Document, reader)); break;
                  case "rect": childElements.Add(new RectElement(Document, reader)); break;
                  case "circle": childElements.Add(new CircleElement(Document, reader)); break;
                  case "ellipse": childElements.Add(new EllipseElement(Document, reader)); break;
                  case "line": childElements.Add(new LineElement(Document, reader)); break;
                  case "polyline": childElements.Add(new PolylineElement(Document, reader)); break;
                  case "polygon": childElements.Add(new PolygonElement(Document, reader)); break;
                  case "path": childElements.Add(new PathElement(Document, reader)); break;
                  case "marker": childElements.Add(new MarkerElement(Document, reader)); break;
                  case "color-profile": childElements.Add(new ColorProfileElement(Document, reader)); break;
                  case "linearGradient": childElements.Add(new LinearGradientElement(Document, reader)); break;
                  case "radialGradient": childElements.Add(new RadialGradientElement(Document, reader)); break;
                  case "pattern": childElements.Add(new PatternElement(Document, reader)); break;
                  case "clipPath": childElements.Add(new ClipPathElement(Document, reader)); break;
                  // Anchors nested in a marker go through AnchorElement, which throws SvgException
                  // if the reader is not on an `a` element.
                  case "a": childElements.Add(new AnchorElement(Document, reader)); break;
               }
            }
         }
         // Registers this element under the Id held in the core holder, whether or not the element
         // had attributes.
         Document.RegisterId(Core.Id.Value, this);
      }
      /// <summary>
      /// Defaults: overflow is hidden, markerWidth and markerHeight are 3, and the remaining
      /// holders are created without a value. childElements must exist before ReadAttributes adds
      /// to it.
      /// </summary>
      protected override void Initialize()
      {
         overflow = new OverflowAttribute(Document, "hidden");
         refX = new CoordinateAttribute(Document);
         refY = new CoordinateAttribute(Document);
         markerWidth = new CoordinateAttribute(Document, "3");
         markerHeight = new CoordinateAttribute(Document, "3");
         markerUnits = new MarkerUnitsAttribute(Document);
         orient = new OrientAttribute(Document);
         viewBox = new ViewBoxAttribute(Document);
         core = new CoreAttributes();
         childElements = new ArrayList();
         styling = new ElementListHolder();
         ElementTypeCode = 23;
      }

      public ElementListHolder Styling
      {
         get { return styling; }
      }

      public CoordinateAttribute RefX
      {
         get { return refX; }
      }
      public CoordinateAttribute RefY
      {
         get { return refY; }
      }
      public CoordinateAttribute MarkerHeight
      {
         get { return markerHeight; }
      }
      public CoordinateAttribute MarkerWidth
      {
         get { return markerWidth; }
      }
      public MarkerUnitsAttribute MarkerUnits
      {
         get { return markerUnits; }
      }
      public OrientAttribute Orient
      {
         get { return orient; }
      }
      public ViewBoxAttribute ViewBox
      {
         get { return viewBox; }
      }
      public OverflowAttribute Overflow
      {
         get { return overflow; }
      }
      public CoreAttributes Core
      {
         get { return core; }
      }
   }
   #endregion
}
