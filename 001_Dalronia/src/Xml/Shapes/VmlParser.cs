/*
 * Builds a tree of drawing elements from VML-style markup by filling the base XmlTreeParser's
 * handler tables and supplying the element handlers those tables dispatch to. Load calls
 * VmlSchema.BuildSchema and then registers two kinds of routes: element handlers keyed by an
 * enclosing id and a child id, and attribute parsers keyed by element id and attribute id. Parse
 * points the reader at VmlSchema.SchemaTable, moves to the first element and invokes its handler
 * with no parent; Load maps both 279 and 535 to ParseRoot there. The root becomes the owner of the
 * returned ElementInfo. The inherited ParseChildren then walks nested elements, and each one is
 * routed through the same tables to ParseElement, ParseShape, ParseGroup, ParseTextBox or
 * ParseImageData.
 */
using System;
using System.Xml;
using Dalronia.XML;
using Dalronia.Collections;
using System.IO;
using Dalronia.XML.Shapes;
using NameTable = Dalronia.Collections.NameTable;
using VmlArc = Dalronia.XML.Shapes.PathElement;
using PathBuilder2 = Dalronia.XML.Shapes.PathBuilder2;
using VmlBinaryData = Dalronia.XML.Shapes.GradientSettings;

namespace Dalronia.XML.Shapes
{
	internal class VmlParser : XmlTreeParser
	{
		/// <summary>
		/// Passes Lenient handler mode and no name table to the base parser; no element or
		/// attribute handler exists until Load runs.
		/// </summary>
		public VmlParser() : base(XmlTreeParser.HandlerMode.Lenient, (NameTable)null) {}

		/// <summary>
		/// Shared handler for child elements that need no special treatment. The case numbers are
		/// Load's element ids plus 0x8000000, the value Load passes with every child route; for
		/// example, a 483 child becomes a PolylineShape. Ids with no case, such as 258, 287, 306,
		/// 196, 280, and 309 when it is routed here, become a plain DrawingElement.
		/// </summary>
		private void ParseElement( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			DrawingElement element;

			switch( reader.Element.Id )
			{
				case 0x8000000 + 223:
					element = new ShapeFill(reader.Element, parent, info);
					break;
				case 0x8000000 + 573:
					element = new LineStyle(reader.Element, parent, info);
					break;
				case 0x8000000 + 533:
					element = new ShadowEffect(reader.Element, parent, info);
					break;
				case 0x8000000 + 346:
					element = new ArrowShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 499:
					element = new VmlArc(reader.Element, parent, info);
					break;
				case 0x8000000 + 449:
					element = new PathBuilder2(reader.Element, parent, info);
					break;
				case 0x8000000 + 150:
					element = new CurveShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 483:
					element = new PolylineShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 516:
					element = new BevelShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 33:
					element = new ArcShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 464:
					element = new PathShape(reader.Element, parent, info);
					break;
				case 0x8000000 + 612:
					element = new TextPathElement(reader.Element, parent, info);
					break;
				case 0x8000000 + 613:
					element = new RotatedTextBox(reader.Element, parent, info);
					break;
				case 0x8000000 + 585:
					element = new BehaviorSettings(reader.Element, parent, info);
					break;
				default:
					element = new DrawingElement(reader.Element, parent, info);
					break;
			}

			((XmlTreeElement)parent).AddChild( element );
			// Attributes and children are read only after the element is attached, so nested
			// handlers receive a parent that is already in the tree; the cast throws
			// InvalidCastException if the parent is not an XmlTreeElement.
			ParseAttributes( reader, info, element );
			ParseChildren( reader, info, element );
		}

		/// <summary>
		/// Keeps a text box's inner markup as raw text instead of parsing it into child nodes.
		/// ParseChildren is never called here; the markup string becomes the content of
		/// ImageStream.
		/// </summary>
		private void ParseTextBox( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			RotatedTextBox textBox = new RotatedTextBox(reader.Element, parent, info );
			ParseAttributes( reader, info, textBox );

			string innerXml = reader.ReadInnerXml();

			// A StreamWriter built on a Stream writes UTF-8 without a byte order mark, and Flush
			// moves the buffered text into the memory stream before it is rewound.
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter( stream );
			
			writer.Write( innerXml );
			writer.Flush();
			// Rewinding lets whoever reads ImageStream start at the first byte instead of at the
			// end where the writer stopped.
			stream.Position = 0;

			((XmlTreeElement)parent).AddChild( textBox);
			textBox.ImageStream = stream;
		}

		/// <summary>
		/// Turns an image element into a VmlBinaryData node whose ImageData stream holds the
		/// referenced picture; when there is no source, no node is created at all.
		/// </summary>
		private void ParseImageData( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			// http://www.w3.org/TR/VML#imagedata
			string source = null;
			
			if( reader.MoveToFirstAttribute() ) 
			{
				do
				{
					// Tags are compared by reference with VmlSchema.Src, which relies on the tag
					// cache set in Parse; if the attribute occurs more than once, the last value
					// wins.
					if( object.ReferenceEquals( reader.CurrentAttributeTag, VmlSchema.Src ) ) 
					{
						source = reader.AttributeValue.ToString();
					}
				} 
				while( reader.MoveToNextAttribute() );
			}

			// When the source is missing or empty, the element is passed over via Skip and Read
			// and the parent gets no child.
			if( source == null || source == "" ) 
			{
				if( reader.IsEmptyElement == false )
				{
					reader.Skip();
				}
				reader.Read();
				return;
			}

			Stream stream;

			// A source containing "base64:" anywhere is decoded from the text after its first
			// seven characters into a rewound memory stream. Convert.FromBase64String throws
			// FormatException on malformed text.
			if( source.IndexOf( "base64:" ) != -1 )
			{
				byte[] bytes = System.Convert.FromBase64String( source.Substring( 7 ) );
				stream = new System.IO.MemoryStream();
				stream.Write( bytes, 0, bytes.Length );
				stream.Flush();
				stream.Position = 0;
			} else {
				// Any other source is opened as a file path for reading, and FileStream throws if
				// the path cannot be opened.
				stream = new FileStream( source, System.IO.FileMode.Open, System.IO.FileAccess.Read );
			}

			VmlBinaryData imageData = new VmlBinaryData(reader.Element, parent, info);
			((XmlTreeElement)parent).AddChild( imageData );
			
			// The stream is attached right after the node joins the tree and before its attributes
			// are parsed; no child elements of the image element are parsed.
			imageData.ImageData = stream;
			ParseAttributes( reader, info, imageData );

			// Same end-of-element handling as the empty-source branch: content is skipped, then
			// the reader advances past the element.
			if( reader.IsEmptyElement == false )
				reader.Skip();
			reader.Read();
		}

		/// <summary>
		/// Handles 535 and 537 inside a 279 container and builds each one as a FormulaShape with
		/// its attributes and children.
		/// </summary>
		private void ParseShape( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			FormulaShape shape = new FormulaShape(reader.Element, parent, info);

			if( parent is XmlTreeElement ){
				((XmlTreeElement)parent).AddChild( shape);
			} else {
				// Any parent that is not an XmlTreeElement, null included, raises
				// ArgumentNullException.
				throw new System.ArgumentNullException("parent");
			}
			ParseAttributes( reader, info, shape );
			ParseChildren( reader, info, shape );

			// Registration with ParentGroup happens only after attributes and children are parsed,
			// so the registered shape already holds them; other shape names are only added as
			// children.
			if( shape.Name.Id == VmlSchema.ShapeType.Id ) 
			{
				shape.ParentGroup.RegisterChild( shape );
			}
		}

		/// <summary>
		/// Top-level handler. An element reference-equal to VmlSchema.Shape becomes a FormulaShape,
		/// and anything else becomes a ShapeContainer.
		/// </summary>
		private void ParseRoot( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			DrawingElement shape;

			if (object.ReferenceEquals (reader.Element, VmlSchema.Shape)) {
				shape = new FormulaShape (reader.Element, parent, info);
			} else {
				shape = new ShapeContainer (reader.Element, parent, info);
			}
			// Valid only as the first call of a parse: parent must be null and the ElementInfo
			// must have no owner. SetOwner makes this element the result's root, and any other
			// call throws ArgumentException before attributes are read.
			if(parent == null && info.Owner == null ) 
			{
				info.SetOwner( shape );
			} else {
				throw new System.ArgumentException("illegal invokation; parent");
			}
			ParseAttributes( reader, info, shape );
			ParseChildren( reader, info, shape );
		}

		/// <summary>
		/// Handles the nested container route that Load sets for 279 inside 279, so containers can
		/// nest to any depth.
		/// </summary>
		private void ParseGroup( XmlReaderBase reader, ElementInfo info, IXmlNode parent )
		{
			DrawingElement group;

			// The id check is redundant with the route but guards direct calls; any other element
			// stops the whole parse with a general Exception.
			if( reader.Element.Id == VmlSchema.Group.Id )
			{
				group = new ShapeContainer( reader.Element, parent, info );
				((XmlTreeElement)parent).AddChild( group);
				ParseAttributes( reader, info, group );
				ParseChildren( reader, info, group );
			}
			else
			{
				string msg = "Error parsing group "+
					"element";
				throw new System.Exception( msg );
			}
		}

		/// <summary>
		/// Registers the ten attribute parsers shared by non-formula shape elements: seven ids are
		/// kept as raw strings, 139 and 137 are read as single coordinate pairs, and 680 is read as
		/// a list of pairs.
		/// </summary>
		private void RegisterCommonAttributes( int id )
		{
			SetAttributeHandler( 
				id,
				303, 
				0x8000000, 
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				109,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				585,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				619,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				297,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				598,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				20,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				139,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				id,
				137,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				id,
				680,
				0x8000000,
				0x0,
				CoordinatePair.PairListReader
				);
		}

		/// <summary>
		/// Registers the second shared set: 436 and 583 as unit values, 106, 581 and 226 as
		/// colours, and 573, 698, 223, 699 and 489 as booleans.
		/// </summary>
		private void RegisterShapeAttributes( int id )
		{
			SetAttributeHandler( 
				id,
				436, 
				0x8000000, 
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				id,
				106,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				573,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				id,
				698,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				id,
				581,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				583,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				id,
				223,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				id,
				699,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				id,
				226,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				489,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);
		}

		/// <summary>
		/// Uses the same ids as RegisterCommonAttributes, but 139 and 137 go to
		/// FormulaShape.ReadExtent and ReadPosition instead of CoordinatePair.PairReader. It is
		/// used only for 535 and 537, which ParseShape builds as FormulaShape.
		/// </summary>
		private void RegisterFormulaCommonAttributes( int id )
		{
			SetAttributeHandler( 
				id,
				303, 
				0x8000000, 
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				109,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				585,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				619,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				297,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				598,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				20,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				id,
				139,
				0x8000000,
				0x0,
				FormulaShape.ReadExtent
				);

			SetAttributeHandler(
				id,
				137,
				0x8000000,
				0x0,
				FormulaShape.ReadPosition
				);

			SetAttributeHandler(
				id,
				680,
				0x8000000,
				0x0,
				CoordinatePair.PairListReader
				);
		}

		/// <summary>
		/// Mirrors RegisterShapeAttributes except that 573 and 698 go to FormulaShape.ReadFilled
		/// and 223 and 699 to FormulaShape.ReadStroked; 489 stays a plain boolean.
		/// </summary>
		private void RegisterFormulaShapeAttributes( int id )
		{
			SetAttributeHandler(
				id,
				436, 
				0x8000000, 
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				id,
				106,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				573,
				0x8000000,
				0x0,
				FormulaShape.ReadFilled
				);

			SetAttributeHandler(
				id,
				698,
				0x8000000,
				0x0,
				FormulaShape.ReadFilled
				);

			SetAttributeHandler(
				id,
				581,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				583,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				id,
				223,
				0x8000000,
				0x0,
				FormulaShape.ReadStroked
				);

			SetAttributeHandler(
				id,
				699,
				0x8000000,
				0x0,
				FormulaShape.ReadStroked
				);

			SetAttributeHandler(
				id,
				226,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				id,
				489,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);
		}

		protected override ElementInfo Parse(XmlReaderBase reader)
		{
			if (reader == null) {
				throw new System.ArgumentNullException("xml");
			}

			// Load begins with VmlSchema.BuildSchema, and the handler tables it fills must also be
			// in place before anything is dispatched.
			if (VmlSchema.SchemaTable == null) {
				throw new XmlParseException("VmlParser haven't been loaded.");
			}

			reader.TagCache = VmlSchema.SchemaTable;

			// Leading non-element nodes are skipped; a document with no element at all yields null
			// rather than an empty ElementInfo.
			while (reader.NodeType != System.Xml.XmlNodeType.Element) {
				if (!reader.Read()) {
					return (null);
				}
			}

			ElementInfo result = new ElementInfo();
			QualifiedName element = reader.Element;
			// The only handlers Load registers under 0 are ParseRoot entries, and ParseRoot
			// accepts nothing but a null parent, which fills result through SetOwner.
			GetElementHandler( null, element ).Invoke( reader, result, null );
			return result;
		}

		/// <summary>
		/// Builds the schema from Names first, then registers element routes, then attribute
		/// parsers. Each SetElementHandler call gives an enclosing id, a child id, two further
		/// values (0x0 or 0x8000000) and the handler.
		/// </summary>
		public void Load() {
			VmlSchema.BuildSchema( Names );

			// Only 279 and 535 are registered as top-level elements, and both go to ParseRoot.
			SetElementHandler(
				0,
				279,
				0x0,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseRoot )
				);

			SetElementHandler(
				0,
				535,
				0x0, 
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseRoot )
				);

			// One delegate instance serves every route that needs no special handling.
			XmlTreeParser.ElementParseHandler childHandler = new XmlTreeParser.ElementParseHandler( this.ParseElement );

			// Inside 535, the children 464, 258, 287, 223, 573, 533 and 612 go to ParseElement,
			// 613 goes to ParseTextBox and 309 goes to ParseImageData.
			SetElementHandler(
				535,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				535,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				535,
				309,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseImageData )
				);

			// 537 accepts the same children as 535, except that 309 goes to ParseElement, which
			// has no case for it and so makes a plain DrawingElement with no image stream.
			SetElementHandler(
				537,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				537,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				537,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			// Inside 279, a nested 279 goes to ParseGroup and 535 or 537 go to ParseShape; 346,
			// 483, 150, 499, 516, 449, 33, 306 and 585 go to ParseElement.
			SetElementHandler(
				279,
				279,
				0x8000000, 
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseGroup )
				);

			SetElementHandler(
				279,
				535,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseShape )
				);

			SetElementHandler(
				279,
				537,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseShape )
				);

			SetElementHandler(
				279,
				346,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				483,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				150,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				499,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				516,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				449,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				33,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				306,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				279,
				585,
				0x8000000,
				0x8000000,
				childHandler
				);

			// 46 may contain 223, 258 may contain 196 and 287 may contain 280, and all three
			// children are built by ParseElement.
			SetElementHandler(
				46,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				258,
				196,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				287,
				280,
				0x8000000,
				0x8000000,
				childHandler
				);

			// 346, 483, 150, 499, 516, 449, 33 and 306 each get the same nine child routes as 537,
			// with 613 always going to ParseTextBox.
			SetElementHandler(
				346,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				346,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				346,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				483,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				483,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				150,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				150,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				499,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				499,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			// Besides 535, 499 is the only enclosing id whose 309 children reach ParseImageData.
			SetElementHandler(
				499,
				309,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseImageData )
				);

			SetElementHandler(
				516,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				516,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				516,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				449,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				449,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				33,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				33,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				464,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				258,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				287,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				223,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				573,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				533,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				613,
				0x8000000,
				0x8000000,
				new XmlTreeParser.ElementParseHandler( ParseTextBox )
				);

			SetElementHandler(
				306,
				612,
				0x8000000,
				0x8000000,
				childHandler
				);

			SetElementHandler(
				306,
				309,
				0x8000000,
				0x8000000,
				childHandler
				);

			// 535 and 537 receive the formula variants of both shared sets, followed by their own
			// extra entries.
			RegisterFormulaCommonAttributes( 535 );
			RegisterFormulaShapeAttributes( 535 );

			// 628 as a raw string is registered for 535 only; 537 has no parser for it.
			SetAttributeHandler(
				535,
				628,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			// Both formula elements read 14 through FormulaShape.ReadAdjust and 464 through
			// PathData2.PathParser.
			SetAttributeHandler(
				535,
				14,
				0x8000000,
				0x0,
				FormulaShape.ReadAdjust
				);

			SetAttributeHandler(
				535,
				464,
				0x8000000,
				0x0,
				PathData2.PathParser
				);

			RegisterFormulaCommonAttributes( 537 );
			RegisterFormulaShapeAttributes( 537 );

			SetAttributeHandler(
				537,
				14,
				0x8000000,
				0x0,
				FormulaShape.ReadAdjust
				);

			SetAttributeHandler(
				537,
				464,
				0x8000000,
				0x0,
				PathData2.PathParser
				);

			// 279 gets only the common set, not the shape set, plus 701 as a boolean and 677
			// through ExpressionParser.
			RegisterCommonAttributes( 279 );

			SetAttributeHandler(
				279,
				701,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				279,
				677,
				0x8000000, 
				0x0,
				CssValueParser.ExpressionParser
				);

			// The three entries for 46 pass 0x8000000 as the fourth value, where other attribute
			// entries mostly pass 0x0.
			SetAttributeHandler(
				46,
				303,
				0x8000000,
				0x8000000,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				46,
				223,
				0x8000000,
				0x8000000,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				46,
				226,
				0x8000000,
				0x8000000, 
				CssValueParser.ColorParser
				);

			// Attributes of 464: 303 as a raw string, 641 as path data, 345 via
			// FormulaShape.ReadHandle, 614 as an inset rectangle, and the rest as booleans.
			SetAttributeHandler(
				464,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				464,
				641,
				0x8000000,
				0x0,
				PathData2.PathParser
				);

			SetAttributeHandler(
				464,
				345,
				0x8000000,
				0x0,
				FormulaShape.ReadHandle
				);

			SetAttributeHandler(
				464,
				227,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				582,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				534,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				38,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				277,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				615,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				464,
				614,
				0x8000000,
				0x0,
				InsetRectangle.Parser
				);

			SetAttributeHandler(
				464,
				406,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			// 196 has one list attribute, 193; 280 takes an adjust value 484, pairs 481 and 356,
			// booleans 317, 318 and 591, and length pairs 688, 694 and 497.
			SetAttributeHandler(
				196,
				193,
				0x8000000,
				0x0, 
				ListValueParser.Parser
				);

			SetAttributeHandler(
				280,
				484,
				0x8000000,
				0x0,
				AdjustValueParser.Parser
				);

			SetAttributeHandler(
				280,
				481,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				280,
				356,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				280,
				317,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				280,
				318,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				280,
				591,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				280,
				688,
				0x8000000,
				0x0,
				CoordinatePair.LengthPairReader
				);

			SetAttributeHandler(
				280,
				694,
				0x8000000,
				0x0,
				CoordinatePair.LengthPairReader
				);

			SetAttributeHandler(
				280,
				497,
				0x8000000,
				0x0,
				CoordinatePair.LengthPairReader
				);

			// Attributes of 223: colours 122 and 123, unit values 436, 26 and 238, and coordinate
			// pairs 539, 443, 484, 240 and 239, plus parsers specific to 628 and 384.
			SetAttributeHandler(
				223,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				223,
				628,
				0x8000000,
				0x0,
				FillTypeParser.Parser
				);

			SetAttributeHandler(
				223,
				406,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				223,
				122,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				223,
				123,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				223,
				436,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				223,
				553,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				223,
				539,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				223,
				443,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				223,
				484,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				223,
				17,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			// Unlike every other entry, 128 is given null instead of a parser delegate.
			SetAttributeHandler(
				223,
				128,
				0x8000000,
				0x0,
				null
				);

			SetAttributeHandler(
				223,
				26,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				223,
				238,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				223,
				240,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				223,
				239,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				223,
				384,
				0x8000000,
				0x0,
				BlurOptionsParser.Parser
				);

			// Attributes of 573: arrowhead type, width and length each have two entries,
			// 558/560/559 and 189/191/190, using the same three parsers.
			SetAttributeHandler(
				573,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				573,
				406,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				573,
				674,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				573,
				122,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				573,
				123,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				573,
				436,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			// Here 585 is an attribute of 573 read by CompoundLineParser, while the 585 element
			// registered further down keeps a raw-string 585 attribute.
			SetAttributeHandler(
				573,
				585,
				0x8000000,
				0x0,
				CompoundLineParser.Parser
				);

			SetAttributeHandler(
				573,
				389,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				573,
				321,
				0x8000000,
				0x0,
				LineJoinParser.Parser
				);

			SetAttributeHandler(
				573,
				192,
				0x8000000,
				0x0,
				LineCapKeywords.Parser
				);

			SetAttributeHandler(
				573,
				154,
				0x8000000,
				0x0,
				DashStyleKeywords.Parser
				);

			SetAttributeHandler(
				573,
				228,
				0x8000000,
				0x0,
				FillTypeKeywords.Parser
				);

			SetAttributeHandler(
				573,
				553,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				573,
				310,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				573,
				308,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				573,
				558,
				0x8000000,
				0x0,
				ArrowheadTypeParser.Parser
				);

			SetAttributeHandler(
				573,
				560,
				0x8000000,
				0x0,
				ArrowWidthParser.Parser
				);

			SetAttributeHandler(
				573,
				559,
				0x8000000,
				0x0,
				ArrowLengthParser.Parser
				);

			SetAttributeHandler(
				573,
				189,
				0x8000000,
				0x0,
				ArrowheadTypeParser.Parser
				);

			SetAttributeHandler(
				573,
				191,
				0x8000000,
				0x0,
				ArrowWidthParser.Parser
				);

			SetAttributeHandler(
				573,
				190,
				0x8000000,
				0x0,
				ArrowLengthParser.Parser
				);

			SetAttributeHandler(
				585,
				585,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			// Attributes of 533: 628 through ShadowTypeParser, 374 through MatrixTransformParser,
			// colours 122 and 123, and coordinate pairs 403, 404 and 443.
			SetAttributeHandler(
				533,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				533,
				406,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				533,
				628,
				0x8000000,
				0x0,
				ShadowTypeParser.Parser
				);

			SetAttributeHandler(
				533,
				402,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				533,
				122,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				533,
				436,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				533,
				403,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				533,
				123,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				533,
				404,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				533,
				443,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				533,
				374,
				0x8000000,
				0x0,
				MatrixTransformParser.Parser
				);

			// 613 and 612 share raw-string 303 and 585; 613 adds a list under 700, while 612 adds
			// five booleans and raw-string 572.
			SetAttributeHandler(
				613,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				613,
				585,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				613,
				700,
				0x8000000,
				0x0,
				CssValueParser.ListParser
				);

			SetAttributeHandler(
				612,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				612,
				585,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				612,
				406,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				612,
				233,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				612,
				232,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				612,
				625,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				612,
				689,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				612,
				572,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			// Attributes of 309: raw-string 553, unit values 143, 145, 144, 142, 268, 64 and 269,
			// colour 106, and booleans 278 and 63.
			SetAttributeHandler(
				309,
				303,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				309,
				553,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				309,
				143,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				145,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				144,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				142,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				268,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				64,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				269,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				309,
				106,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				309,
				278,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				309,
				63,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			// 346 takes both shared sets plus pairs 262 and 620 and boolean 296, whose fourth
			// value is 0x9000000, as it also is for 296 on 499.
			RegisterCommonAttributes( 346 );
			RegisterShapeAttributes( 346 );

			SetAttributeHandler(
				346,
				262,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				346,
				620,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				346,
				296,
				0x8000000,
				0x9000000,
				BoolParser.ParseDelegate
				);

			// 483 elements, which ParseElement builds as PolylineShape, add a pair-list parser for
			// 477.
			RegisterCommonAttributes( 483 );
			RegisterShapeAttributes( 483 );

			SetAttributeHandler(
				483,
				477,
				0x8000000,
				0x0,
				CoordinatePair.PairListReader
				);

			// 150 adds four single coordinate pairs: 262, 135, 136 and 620.
			RegisterCommonAttributes( 150 );
			RegisterShapeAttributes( 150 );

			SetAttributeHandler(
				150,
				262,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				150,
				135,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				150,
				136,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			SetAttributeHandler(
				150,
				620,
				0x8000000,
				0x0,
				CoordinatePair.PairReader
				);

			RegisterCommonAttributes( 499 );
			RegisterShapeAttributes( 499 );

			SetAttributeHandler(
				499,
				296,
				0x8000000,
				0x9000000,
				BoolParser.ParseDelegate
				);

			// 516 adds a unit value under 36, while 449 takes only the two shared sets.
			RegisterCommonAttributes( 516 );
			RegisterShapeAttributes( 516 );

			SetAttributeHandler(
				516,
				36,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			RegisterCommonAttributes( 449 );
			RegisterShapeAttributes( 449 );

			RegisterCommonAttributes( 33 );
			RegisterShapeAttributes( 33 );

			// 33 adds unit values 557 and 188 on top of the shared sets.
			SetAttributeHandler(
				33,
				557,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				33,
				188,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			// 306 repeats most of 309's set, adds colour 183, and gets 106 and 303 through the
			// shared sets instead.
			RegisterCommonAttributes( 306 );
			RegisterShapeAttributes( 306 );

			SetAttributeHandler(
				306,
				553,
				0x8000000,
				0x0,
				CssValueParser.RawStringParser
				);

			SetAttributeHandler(
				306,
				143,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				145,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				144,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				142,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				183,
				0x8000000,
				0x0,
				CssValueParser.ColorParser
				);

			SetAttributeHandler(
				306,
				268,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				64,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				269,
				0x8000000,
				0x0,
				CssValueParser.UnitValueParser
				);

			SetAttributeHandler(
				306,
				278,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);

			SetAttributeHandler(
				306,
				63,
				0x8000000,
				0x0,
				BoolParser.ParseDelegate
				);
		}
	}
}
