/*
 * Records drawing calls into an in-memory tree of shape groups for the ALT document format, then
 * hands the finished document to a chosen writer. AltDocument owns one ResourceCache and passes it
 * to every AltPage and AltLayer it creates, and each outline level of a page gets its own
 * AltGraphicsRecorder that shares that cache. A recorder collects path segments in a PathData
 * buffer until PaintPath turns them into a shape or clip. It nests ShapeGroup nodes on a stack as
 * state saves, transforms, patterns and optional content begin, and RestoreState collapses trivial
 * groups again. Save runs the base save before the selected writer appends its output to the same
 * stream.
 */
namespace Dalronia.Drawing.Document.AltXml
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	#region Using directives

	using System;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;

	using Dalronia.Core;

	using Dalronia.Drawing.Fonts2;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Drawing.Document.Content;
	using Dalronia.Drawing.Document.AltXml.Graphics;
	using Dalronia.Drawing.Document.AltXml.Resources;
	using Dalronia.Drawing.Images;

	using DisplayNameAttribute = Dalronia.Core.DynamicTypeDescriptor.DisplayNameAttribute;
	using DescriptorPropertyAttribute = Dalronia.Core.DynamicTypeDescriptor.DescriptorPropertyAttribute;
	using DescriptorMethodAttribute = Dalronia.Core.DynamicTypeDescriptor.DescriptorMethodAttribute;
	using PropertyKind = Dalronia.Core.DynamicTypeDescriptor.PropertyKind;
	using ConverterMember = Dalronia.Core.DynamicTypeDescriptor.ConverterMember;
	using PropertyMember = Dalronia.Core.DynamicTypeDescriptor.PropertyMember;
	using PathData = Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathData;

	#endregion


	#region AltDocument Class

	internal class AltDocument : DocumentContext, IDocumentNode
	{
		/// <summary>
		/// Read in the constructor from the "alt-output" child of the font provider's
		/// configuration, and used there straight away.
		/// </summary>
		internal AltOutputSettings config;

		internal ResourceCache resources;
		/// <summary>
		/// Chosen by one of the SetOutput overloads; Save calls it unconditionally, so a writer
		/// must be set before Save.
		/// </summary>
		private ResourceVisitor writer;

		/// <summary>
		/// Set once by PlaceDocument; a second call throws.
		/// </summary>
		private DocumentContext placedDocument;
		private Source source;

		private string name = null;

		private IDictionary properties;
		private System.Collections.Hashtable attributes;
		private ArrayList children;
		private Bookmark context;

		#region Constructors

		/// <summary>
		/// Overflow is allowed only when system fonts are both embedded and subset, while clipping
		/// follows the embed setting alone. For example, EmbedSystemFonts true with MakeFontSubsets
		/// false gives ClipToPage true and AllowOverflow false.
		/// </summary>
		public AltDocument( FontProvider context, DocumentMerger options ) : base( context, options )
		{
			this.resources = new ResourceCache();
			this.config = context.Config.GetChild( "alt-output" ) as AltOutputSettings;
			context.AllowOverflow = this.config.EmbedSystemFonts && this.config.MakeFontSubsets;
			context.ClipToPage = this.config.EmbedSystemFonts;
			this.Resources.FontRequested += new NodePredicate( ShouldInclude );
		}

		#endregion 

		#region Output

		internal void SetOutput( ResourceVisitor visitor )
		{
			writer = visitor;
		}

		public void SetOutput( string format )
		{
			// Null or empty clears the writer. Matching is case-insensitive, and any other name
			// leaves the current writer unchanged.
			if( format == null || format.Length == 0 )
			{
				writer = null;
				return;
			}
			switch( format.ToLower() )
			{
				case "alt": writer = new AltDocumentWriter( this ); break;
				case "pdf": writer = new PdfWriter( this ); break;
			}
		}

		public void SetOutput( AltFormat format )
		{
			// Values other than these two leave the writer unchanged.
			switch( format )
			{
				case AltFormat.Alternate: writer = new AltDocumentWriter( this ); break;
				case AltFormat.PDF: writer = new PdfWriter( this ); break;
			}
		}

		public bool ShouldInclude( FontInfo e )
		{
			// True whenever EmbedSystemFontsAlways is off; when it is on, only fonts whose IsValid
			// is true are included.
			return false == this.config.EmbedSystemFontsAlways || e.IsValid;
		}

		#endregion 

		#region Document Members

		/// <summary>
		/// The layer shares the document's resource cache; unlike AddPage, it is not added to the
		/// page list.
		/// </summary>
		public override Page2 CreatePage( Rectangle2 rect )
		{
			return new AltLayer( this, rect, this.resources );
		}

		public override PageBase AddPage( Rectangle2 rect )
		{
			// The page number is the count before adding, so the first page is 0 and a document
			// with two pages numbers the next one 2.
			AltPage res = new AltPage( this, Pages.Count, rect, resources );
			this.pageList.Add( res );
			return res;
		}

		public override void Save( Stream stream, string path, DocumentEncryption options, bool last )
		{
			// The base save runs first, then the writer appends its content to the same stream.
			base.Save( stream, path, options, last );
			writer.WriteContent( stream );
		}

		#endregion 

		#region Public members

		public void PlaceDocument( DocumentContext doc, PageOutput query )
		{
			if( null != placedDocument ) throw new Exception( "Document is already placed." );
			placedDocument = doc;
		}

		public DocumentContext Document
		{
			get { return placedDocument; }
		}

		public Source Source
		{
			get { return source; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		#endregion 

		#region IDocumentNode Members

		System.Collections.IList IDocumentNode.Items
		{
			// Exposes the list that AddPage appends to, so node consumers see pages in creation
			// order.
			get { return pageList; }
		}

		public System.Collections.IDictionary Properties
		{
			get { return properties; }
		}

		public System.Collections.Hashtable Attributes
		{
			get { return attributes; }
		}

		public System.Collections.ArrayList Children
		{
			get { return children; }
		}
		public Bookmark Context
		{
			get { return context; }
		}
		#endregion
	}

	#endregion 

	#region Traverser

	#region Segment

	#region AltLayer Class

	internal class AltLayer : Page2
	{
		private ResourceCache resources;

		public AltLayer( AltDocument document, Rectangle2 rect, ResourceCache resources ) : base( document, rect )
		{
			this.resources = resources;
			// Makes the recorder for a default outline level the active writer, so drawing goes to
			// an AltGraphicsRecorder from the start.
			this.Writer = this[new OutlineLevel()];
		}

		protected override ContentWriter CreateLevel( OutlineLevel level )
		{
			return new AltGraphicsRecorder( this, level, resources );
		}

		#region Propagate

		/// <summary>
		/// The placement matrix is the writer's current transform multiplied by the map from the
		/// source's bounds to position. Cloning keeps the live transform unchanged, and the cloned
		/// state stack fixes the save depth at this moment. The visit is recorded on both the
		/// source and this layer.
		/// </summary>
		public override void AddPosition( Page2 global, Rectangle2 position, OutlineLevel level )
		{
			AffineMatrix m = this.Writer.State.Transform.Clone();
			m.Multiply( AffineMatrix.FromRectangles( global.Bounds, position ) );

			PageVisit pos = new PageVisit(
				this,
				m,
				this.Writer.Level,
				(System.Collections.Stack) stateStack.Clone() );

			global.Positions.Add( pos );
			entries.Add( pos );

			AltLayer src = global as AltLayer;

			// Only an AltLayer source has recorders to reference. Each of its levels becomes a
			// marker image in the matching level here, wrapped in Begin and End.
			if( null != src )
			{
				foreach( AltGraphicsRecorder val in src.LevelValues )
				{
					AltGraphicsRecorder original = (AltGraphicsRecorder) this[ResolveLevel( val, level )];
					original.Begin();
					original.AddMarker( val, position );
					original.End();
				}
			}
		}

		#endregion
	}

	#endregion

	#region AltGraphicsRecorder Class

	internal class AltGraphicsRecorder : ContentWriter
	{
		/// <summary>
		/// Bits for ShapeGroup.flags: FlagGroup marks a SaveState group, FlagPaint optional
		/// content, FlagTransform a matrix, FlagPath a clip path (PaintPath sets it as the literal
		/// 8) and FlagImage a pattern.
		/// </summary>
		internal const int FlagGroup = 1;
		internal const int FlagPaint = 2;
		internal const int FlagTransform = 4;
		internal const int FlagPath = 8;
		internal const int FlagImage = 16;

		/// <summary>
		/// Buffer that the segment methods append to; PaintPath consumes it and starts a new one.
		/// </summary>
		private PathData pd;
		internal ShapeGroup currentGroup;
		/// <summary>
		/// Parents of currentGroup, popped again by RestoreState or EndOptionalContent.
		/// </summary>
		private System.Collections.Stack stack;
		internal ResourceCache resources;

		public AltGraphicsRecorder( Page2 host, OutlineLevel level, ResourceCache resources ) : base( host, level )
		{
			currentGroup = new ShapeGroup();
			pd = new PathData();
			stack = new System.Collections.Stack();
			this.resources = resources;
		}

		#region Structure Accessor

		/// <summary>
		/// The segment methods only append to the buffer and return this for chaining. Nothing
		/// becomes a shape until PaintPath, and the two-point DrawLine forms add their segment
		/// through AddArc.
		/// </summary>
		public override ContentWriter MoveTo( double x, double y )
		{
			pd.AddMove( x, y );
			return this;
		}

		public override ContentWriter LineTo( double x, double y )
		{
			pd.AddLine( x, y );
			return this;
		}

		public override ContentWriter DrawLine( double x1, double y1, double x2, double y2 )
		{
			pd.AddArc( x1, y1, x2, y2 );
			return this;
		}

		public override ContentWriter DrawLine( Point2D p, Point2D o )
		{
			pd.AddArc( p.X, p.Y, o.X, o.Y );
			return this;
		}

		public override ContentWriter DrawLine( Dalronia.Core.Point p, Dalronia.Core.Point o )
		{
			pd.AddArc( p.X, p.Y, o.X, o.Y );
			return this;
		}

		public override ContentWriter PolyLine( params double[] values )
		{
			pd.AddPolyline( values );
			return this;
		}

		/// <summary>
		/// AddRectangle puts a rectangle into the path.
		/// </summary>
		public override ContentWriter AddRectangle( double x, double y, double width, double height )
		{
			pd.AddRect( x, y, width, height );
			return this;
		}

		public override ContentWriter CurveTo( double x1, double y1, double x2, double y2, double x3, double y3 )
		{
			pd.AddCurve( x1, y1, x2, y2, x3, y3 );
			return this;
		}

		/// <summary>
		/// AddEllipse puts an ellipse into the path.
		/// </summary>
		public override ContentWriter AddEllipse( double x, double y, double width, double height )
		{
			pd.AddEllipse( x, y, width, height );
			return this;
		}

		public override ContentWriter AddCircle( double cx, double cy, double r )
		{
			pd.AddCircle( cx, cy, r );
			return this;
		}

		public override ContentWriter ClosePath()
		{
			pd.AddClose();
			return this;
		}

		public override ContentWriter PaintPath( PageFlags mode )
		{
			// Any painting bit turns the buffered path into a shape under the current state; a
			// null result adds nothing.
			if( (mode & PageFlags.All) != 0 )
			{
				PathShape g = PathShape.Create( State, pd, mode, resources );
				if( null != g ) currentGroup.items.Add( g );
			}
			if( (mode & PageFlags.Framed) != 0 )
			{
				// A clip reuses the current group only if it is a bare SaveState group with no
				// items and no path. Otherwise a child group is opened, so content drawn earlier
				// is not clipped.
				if( currentGroup.items.Count > 0 || currentGroup.flags != 1 || currentGroup.pathData != null )
				{
					ShapeGroup cg = new ShapeGroup();
					currentGroup.items.Add( cg );
					stack.Push( currentGroup );
					currentGroup = cg;
				}
				// With Horizontal set and exactly one of Center or Shaded, the group gets its own
				// copy, which is ended when Shaded. In every other case it shares the buffer
				// object, so the AddEnd below for Center also reaches the group's path.
				if( (mode & PageFlags.Horizontal) != 0 && ((mode & PageFlags.Center) != 0 ^ (mode & PageFlags.Shaded) != 0) )
				{
					currentGroup.pathData = pd.Clone();
					if( (mode & PageFlags.Shaded) != 0 ) currentGroup.pathData.AddEnd();
				}
				else
				{
					currentGroup.pathData = pd;
				}
				currentGroup.flags |= 8;
			}
			if( (mode & PageFlags.Center) != 0 )
			{
				pd.AddEnd();
			}
			// A fresh buffer is needed because the new shape or clip group may still hold the old
			// one.
			pd = new PathData();
			return this;
		}

		public override ContentWriter SaveState()
		{
			ShapeGroup group = new ShapeGroup();
			// RestoreState stops at this bit, so one RestoreState unwinds every group opened since
			// this SaveState, including this one.
			group.flags |= FlagGroup;
			currentGroup.items.Add( group );
			stack.Push( currentGroup );
			currentGroup = group;
			return base.SaveState();
		}

		public override ContentWriter RestoreState()
		{
			ShapeGroup group;
			// Pops groups until one carrying FlagGroup is popped. An empty group is removed from
			// its parent, and a group whose flags are exactly FlagGroup is replaced by its items;
			// both remove the parent's last item. For example, SaveState, one filled path and
			// RestoreState leave the shape directly in the parent, with no group.
			do
			{
				group = currentGroup;
				currentGroup = stack.Pop() as ShapeGroup;
				if( group.items.Count == 0 ) currentGroup.items.RemoveAt( currentGroup.items.Count - 1 );
				else if( group.flags == FlagGroup )
				{
					currentGroup.items.RemoveAt( currentGroup.items.Count - 1 );
					currentGroup.items.AddRange( group.items );
				}
			} while( (group.flags & FlagGroup) == 0 );
			return base.RestoreState();
		}

		public override ContentWriter BeginOptionalContent( IVisibilityRule color )
		{
			ShapeGroup cg = new ShapeGroup();
			cg.softMask = resources[color];
			cg.flags |= FlagPaint;
			currentGroup.items.Add( cg );
			stack.Push( currentGroup );
			currentGroup = cg;
			return base.BeginOptionalContent( color );
		}

		public override ContentWriter EndOptionalContent( IVisibilityRule color )
		{
			// Steps out of any groups opened inside the optional content, then out of the
			// FlagPaint group itself; the groups stay in the tree.
			while( (currentGroup.flags & FlagPaint) == 0 )
			{
				currentGroup = stack.Pop() as ShapeGroup;
			}
			currentGroup = stack.Pop() as ShapeGroup;
			return base.EndOptionalContent( color );
		}

		/// <summary>
		/// An identity matrix adds no group and leaves base state alone. A bare SaveState group
		/// with no matrix and no items yet takes the matrix directly; any other group gets a new
		/// child group instead, so a matrix or flag already set is never replaced and content
		/// drawn before is not transformed.
		/// </summary>
		public override ContentWriter ConcatMatrix( AffineMatrix matrix )
		{
			if( matrix.IsIdentity ) return this;
			if( currentGroup.matrix != null ||
				currentGroup.flags != FlagGroup || currentGroup.items.Count > 0 )
			{
				ShapeGroup cg = new ShapeGroup();
				currentGroup.items.Add( cg );
				stack.Push( currentGroup );
				currentGroup = cg;
			}
			currentGroup.matrix = matrix;
			// On a bare SaveState group this makes the flags 5, so RestoreState keeps the group
			// rather than inlining it, but still stops there.
			currentGroup.flags |= FlagTransform;
			return base.ConcatMatrix( matrix );
		}

		public override ContentWriter DrawImage( System.Drawing.Image image, Rectangle2 rect )
		{
			ImageElement g = ImageElement.Create( resources[image], rect );
			if( null != g ) currentGroup.items.Add( g );
			return this;
		}

		public void Flatten()
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			// Only the current group's direct items are rewritten; each one writes its output into
			// a single flat list that replaces them.
			foreach( IAltGraphicsSink g in currentGroup.items ) g.WriteAll( list );
			currentGroup.items = list;
		}

		public override ContentWriter ShowText( string v )
		{
			TextShape g = TextShape.Create( State, resources, v );
			if( null != g ) currentGroup.items.Add( g );
			return this;
		}

		public override ContentWriter ShowText( System.Collections.ArrayList widths, System.Collections.ArrayList chars )
		{
			TextShape g = TextShape.Create( State, resources, chars, widths );
			if( null != g ) currentGroup.items.Add( g );
			return this;
		}

		/// <summary>
		/// Same reuse rule as SetTransform: only a bare SaveState group with no pattern and no
		/// items yet takes the pattern directly.
		/// </summary>
		public override ContentWriter SetImage( ImagePlacement placement )
		{
			if( currentGroup.pattern != null || currentGroup.flags != FlagGroup || currentGroup.items.Count > 0 )
			{
				ShapeGroup cg = new ShapeGroup();
				currentGroup.items.Add( cg );
				stack.Push( currentGroup );
				currentGroup = cg;
			}
			currentGroup.pattern = resources[placement];
			// As with the matrix, the extra bit stops RestoreState from inlining the group.
			currentGroup.flags |= FlagImage;
			return base.SetImage( placement );
		}

		#endregion

		internal void AddMarker( AltGraphicsRecorder original, Rectangle2 position )
		{
			// Places another recorder's content, looked up in the shared cache, as an image
			// element at position.
			ImageElement g = ImageElement.Create( resources[original], position );
			if( null != g ) currentGroup.items.Add( g );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( null != currentGroup ) currentGroup.Dispose();
				// Clearing the field keeps a second Dispose call from touching the group again.
				currentGroup = null;
			}
			base.Dispose( disposing );
		}
	}

	#endregion

	#endregion // Segment

	#region Extension

	internal class AltDocumentFactory : IDocumentFactory
	{
		#region IDocumentFactory Members

		public DocumentContext Create( ProgressTracker context, ConfigNode config )
		{
			// The font provider gets null as its first argument. The document is always set to the
			// ALT writer, whatever the configuration.
			FontProvider ctx = new FontProvider( null, context, config );
			AltDocument doc = new AltDocument( ctx, new DocumentMerger() );
			doc.SetOutput( new AltDocumentWriter( doc ) );
			return doc;
		}

		public string[] Extensions
		{
			// A new array is returned on every call, so changing it does not affect later calls.
			get { return new string[]{ ".alt" }; }
		}

		public string Name
		{
			get { return "ALT - Dalronia Xml Document"; }
		}

		/// <summary>
		/// Does nothing with its arguments.
		/// </summary>
		public void Configure( ConfigNode config, bool show, string arg )
		{}

		#endregion
	}

	#endregion // Extension

	#region Page

	#region AltPage Class

	/// <summary>
	/// Summary description for Page.
	/// </summary>
	internal class AltPage : PageBase, IDocumentView
	{
		private ResourceCache resources;

		internal string pageLabel;

		private Page2 renderer;
		private AffineMatrix layout;
		private OutlineLevel style;
		private IVisibilityRule visibility;

		private IList elements;

		public AltPage( AltDocument document, int pageNr, Rectangle2 rect, ResourceCache resources )
			:
			base( document, pageNr, rect )
		{
			this.resources = resources;
			this.Writer = this[new OutlineLevel()];
		}

		protected override ContentWriter CreateLevel( OutlineLevel level )
		{
			return new AltGraphicsRecorder( this, level, resources );
		}

		#region Propagate

		/// <summary>
		/// Same placement as in AltLayer: the transform is cloned and multiplied by the
		/// bounds-to-position map, the visit is recorded on both sides, and an AltLayer source's
		/// levels become marker images here.
		/// </summary>
		public override void AddPosition( Page2 global, Rectangle2 position, OutlineLevel level )
		{
			AffineMatrix m = this.Writer.State.Transform.Clone();
			m.Multiply( AffineMatrix.FromRectangles( global.Bounds, position ) );

			PageVisit pos = new PageVisit(
				this,
				m,
				this.Writer.Level,
				(System.Collections.Stack) stateStack.Clone() );

			global.Positions.Add( pos );
			entries.Add( pos );

			AltLayer src = global as AltLayer;

			if( null != src )
			{
				foreach( AltGraphicsRecorder val in src.LevelValues )
				{
					AltGraphicsRecorder original = (AltGraphicsRecorder) this[ResolveLevel( val, level )];
					original.Begin();
					original.AddMarker( val, position );
					original.End();
				}
			}
		}

		#endregion

		#region Interface

		public IDocumentNode Node
		{
			// The node is looked up through the document's default placed document on each access,
			// not stored on the page.
			get { return Document.DefaultPlacedDoc; }
		}

		public Page2 Renderer
		{
			get { return renderer; }
		}

		public AffineMatrix Layout
		{
			get { return layout; }
		}

		public OutlineLevel Style
		{
			get { return style; }
		}

		public IVisibilityRule Visibility
		{
			get { return visibility; }
		}

		public IList Elements
		{
			get { return elements; }
		}

		public int ZOrder
		{
			// Stacking order follows the page number.
			get { return PageNumber; }
		}

		public bool ApplyChange( bool apply )
		{
			// Always reports the change as applied, whatever the argument.
			return true;
		}

		#endregion

	}

	#endregion

	#endregion // Page

	#endregion // Traverser
}
