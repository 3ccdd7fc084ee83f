/*
 * Renders formatted area boxes onto the page output. For each box it skips invisible content, may
 * save a rotated graphics state and an overflow state, registers link and index targets, and
 * paints the background. It then hands the box to the next stage or draws the content itself,
 * draws borders, and restores the saved states in reverse order. Before the document body, it
 * builds bookmark entries from the root element. An optional debug file, parsed once in the
 * constructor, adds extra painting around each box.
 */
using ContentNode = Dalronia.Xml.IDocumentElement;
using RgbColor = Dalronia.Drawing.Colors.RgbColor;
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using System;
using System.IO;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.FO.Debug.Painting;

namespace Dalronia.Xml.FO.Core.Formatting.Backgrounds
{
	internal class ContentFormatter : FormattingStage
	{
		/// <summary>
		/// Used only at the end of Render, through DrawCellBorder, after the box content is drawn.
		/// </summary>
		private BorderRenderer m_sourceHelper;
		/// <summary>
		/// Passed to PaintBackground in Render; ProcessSource forwards a source to it.
		/// </summary>
		private BackgroundPainter m_drawHelper;
		/// <summary>
		/// Null unless the debug file was found and parsed; every use in Render checks for null
		/// first.
		/// </summary>
		protected DebugInfo debugTracer;

		public ContentFormatter( PageOutput document, FoDocumentRenderer renderer, AreaRenderer settings, string asm_file_name ) : 
				base( document, settings )
		{
			m_sourceHelper = new BorderRenderer(document);
			m_drawHelper = new BackgroundPainter(document, renderer);
			// Any failure opening or parsing the debug file is caught and leaves debugTracer null,
			// so rendering goes on without debug painting.
			try
			{
				if( asm_file_name != null && File.Exists(asm_file_name) )
				{
					System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(asm_file_name);
					// With no resolver, the reader does not fetch external entities or DTDs that
					// the file references.
					reader.XmlResolver = null;
					this.debugTracer = DebugInfo.Parse(reader);
				}
			}
			catch
			{
				this.debugTracer = null;
			}
		}

		public void ProcessSource( Source source )
		{
			this.m_drawHelper.SetSource(source);
		}

		public override void BeginDocument( ContentNode node )
		{
			// Bookmarks are built before the base stage starts the document.
			this.ProcessBookmarks(node);
			base.BeginDocument(node);
		}

		protected virtual void CollectLinkTargets( AlignmentContext box, Point2D parent_state )
		{
			if( box != null && box.Element != null )
			{
				//register index and id targets of all parents up to the parent box's element
				FoElement cur = box.Element;
				// The walk stops at the parent box's element, so ancestors shared with the parent
				// box are left to the parent's own pass.
				FoElement stop = (box.Parent == null) ? null : box.Parent.Element;
				while( cur != stop && cur != null )
				{
					FoTextAttribute id = cur[XslFoSchema.IndexKeyAttribute] as FoTextAttribute;
					FoTextAttribute ns = cur[XslFoSchema.IndexClassAttribute] as FoTextAttribute;
					if( id != null )
					{
						object index_obj = cur.Get(XslFoSchema.NumberInDocumentAttribute);
						// With key "a", no class attribute and number 3, the registered name is "a
						// #3", with two spaces because the empty class still adds its separator.
						string id_val = id.Value + " " + ((ns == null) ? "" : ns.Value) + " #" + ((int)index_obj).ToString();
						this.output.AddPosition( id_val, box.FlowRange.GetBoundsAt(parent_state) );
					}
					ImageMarker id_ref = cur[XslFoSchema.IdAttribute] as ImageMarker;
					// Ids whose text is empty are not registered.
					if( id_ref != null  && id_ref.ToString().Length > 0 )
					{
						this.output.AddPosition( id_ref.ToString(), box.FlowRange.GetBoundsAt(parent_state) );
					}
					cur = cur.Parent as FoElement;
				}
			}

			FoElement link = null;
			// A link applies when the box's element is a basic link or sits directly inside one.
			if( box.Element != null )
			{
				if( box.Element.Parent != null && box.Element.Parent.Name == XslFoSchema.BasicLinkElement )
					link = box.Element.Parent as FoElement;
				else if( box.Element.Name == XslFoSchema.BasicLinkElement )
					link = box.Element;
			}

			if( box.Element != null && box.Element.Name == XslFoSchema.IndexEntryElement )
			{
				PageReference page_ref = box.Element as PageReference;
				string name = page_ref.ReferenceText;

				output.Layout.Elements.Add(
					output.CreateIdElement( box.FlowRange.GetBoundsAt(parent_state),
					name));
			}

			if( link != null )
			{
				FoTextAttribute internal_dest = link[XslFoSchema.InternalDestinationAttribute] as FoTextAttribute;
				FoTextAttribute external_dest = link[XslFoSchema.ExternalDestinationAttribute] as FoTextAttribute;
				// The internal destination is used when it is non-empty; otherwise an external
				// destination is used if present.
				if( internal_dest.Value.Length > 0 )
				{
					output.Layout.Elements.Add(
						output.CreateIdElement( box.FlowRange.GetBoundsAt(parent_state),
						internal_dest.Value));
				}
				else if( external_dest != null )
				{
					output.Layout.Elements.Add(
						output.CreateUriElement( box.FlowRange.GetBoundsAt(parent_state),
						external_dest.Value));
				}
			
			}
		}

		public override void Render( AlignmentContext box, Point2D parent_state )
		{
			//      skip content that is not visible
			if( box.Element != null && 
				(int)box.Element[XslFoSchema.VisibilityAttribute].Type != 1 )
			{

				return;
			}

			// Inline-level boxes that are not positioned and are marked dirty are left out.
			if( (box.Element != null && box.Element.IsInlineLevel) && !box.IsPositioned && ((AreaBase)box).IsDirty )
				return;

			AffineMatrix mat = null;
			if( box.ChildCount != 0 )
			{
				// The angle in degrees comes from ChildCount and is negated, then rotated about
				// parent_state. For example, 90 gives -π/2 radians; an identity result is dropped,
				// so no state is saved.
				mat = AffineMatrix.CreateRotation( -box.ChildCount * Math.PI / 180, parent_state.X, parent_state.Y );
				if( mat.IsIdentity )
					mat = null;
			}
			if( mat != null )
				this.output.CurrentDocument.SaveState().ConcatMatrix( mat );
			// The overflow state is saved after the rotation state, so it must be restored first.
			if ((int)box.Properties.Overflow == 2)
				this.output.CurrentDocument.SaveState().AddRectangle(box.FlowRange.GetBoundsAt(parent_state)).PaintPath(PageFlags.Bordered);

			this.CollectLinkTargets( box, parent_state );
			if( debugTracer != null )
				this.debugTracer.ApplyWith( box, parent_state, this.output );

			box.PaintBackground( this.m_drawHelper, parent_state );

			// When a later stage exists, it takes over content rendering; this stage draws content
			// only as the last stage.
			if( this.NextStage != null )
			{
				this.NextStage.Render(box, parent_state);
			}
			else
			{
				this.RenderContent(box, parent_state);
			}
			// Restores the overflow state before the border is drawn and before the rotation state
			// is restored, keeping saves and restores nested.
			if ((int)box.Properties.Overflow == 2)
				this.output.CurrentDocument.RestoreState();
			box.DrawCellBorder( this.m_sourceHelper, parent_state );

			if( this.debugTracer != null )
				this.debugTracer.Apply( box, parent_state, this.output );

			if( mat != null )
				this.output.CurrentDocument.RestoreState();

		}

		public void ProcessBookmarks( ContentNode content )
		{
			FoElement tree = content as FoElement;
			// Runs only when the root has a bookmark-tree child; the loop then takes bookmark
			// elements straight from the root's own contents.
			if( tree != null && tree.Count(XslFoSchema.BookmarkTreeElement) > 0 )
			{
				foreach( FoElement item in tree.Contents )
				{
					if( item.Name == XslFoSchema.BookmarkElement )
					{
						BuildBookmark( item, null );
					}
				}

			}
		}
		protected void BuildBookmark( FoElement bookmark, Bookmark parent )
		{
			string temp = null;
			// Only the first title element is read, and its first non-empty text child becomes the
			// label.
			FoElement block = bookmark[ 0, XslFoSchema.BookmarkTitleElement ];	//first title only

			foreach( FoElement cur in block.Contents )
			{
				if( cur is TextElement && cur.Text.Length > 0 )
				{
					temp = cur.Text;
					break;
				}
			}
			{
				// Without title text, no bookmark is made and its child bookmarks are skipped as
				// well.
				if( temp != null )
				{
					Bookmark.Style style = Bookmark.Style.Normal;
					// Font-style type codes 27 and 28 add the italic flag.
					if( (int)block[XslFoSchema.FontStyle].Type == 27 || (int)block[XslFoSchema.FontStyle].Type == 28 )
						style |= Bookmark.Style.Italic;

					switch( (int)block[XslFoSchema.FontWeightAttribute].Type )
					{
						case 31:
						case 32:
							style |= Bookmark.Style.Bold;
							break;
						default:
							// Other weights are bold when their numeric value is 700 or more; for
							// example, 600 stays normal and 700 turns bold.
							if( block[XslFoSchema.FontWeightAttribute].ToLength( (IContext)null, 0 ).Value >= 700.0 )
								style |= Bookmark.Style.Bold;
							break;
					}

					Bookmark line = new Bookmark(temp, style);
					// The bookmark target follows the same rule as links: internal destination
					// first, external only when the internal value is empty.
					if( ((FoTextAttribute)bookmark[XslFoSchema.InternalDestinationAttribute]).Value.Length > 0 )
					{
						line.Target = this.output.CreateIdElement( null, ((FoTextAttribute)bookmark[XslFoSchema.InternalDestinationAttribute]).Value );
					}
					else if( bookmark[XslFoSchema.ExternalDestinationAttribute] != null )
					{
						line.Target = this.output.CreateUriElement( null, ((FoTextAttribute)bookmark[XslFoSchema.ExternalDestinationAttribute]).Value );
					}
					if( parent != null )
						parent.Items.Add(line);
			
					if( line != null )
					{
						ColorAttribute line_color = (ColorAttribute)block[XslFoSchema.Color];
						// The title's color, alpha included, is copied onto the bookmark.
						line.Color = new RgbColor( line_color.R, line_color.G, line_color.B, line_color.A );
						// Nested bookmark children are built depth-first, with this entry passed
						// as their parent.
						foreach( FoElement child in bookmark.Contents )
						{
							if( child.Name == XslFoSchema.BookmarkElement )
							{
								BuildBookmark( child, line );
							}
						}
					}
				}

			}
		}
	}
}
