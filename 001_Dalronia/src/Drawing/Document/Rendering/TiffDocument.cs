/*
 * Turns a document's pages into image files. Each page is rendered into a white GDI+ bitmap sized
 * from its bounds in 1/72-inch units at the requested resolution, with a transform that maps page
 * bounds onto pixels. The bitmap is then encoded in the format named at construction.
 * Whole-document saves first mark physical page counts on all sources and call
 * FlushDeferred(true), so deferred content is laid out before any page is drawn. TIFF puts all
 * pages into one multi-frame file; the other formats write one file per page. The nested factory
 * builds these documents under a given format name.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

using Dalronia;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Fonts;
using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Fonts2;
using Dalronia.Drawing.Document.Rendering.Preview;
using Dalronia.Drawing.Document.Content;



namespace Dalronia.Drawing.Document.Rendering
{
	using Graphics = System.Drawing.Graphics;
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class TiffDocument : DocumentContext
	{		
		/// <summary>
		/// Selects the encoder in Save and must equal one of the format strings matched there.
		/// While it is null, the whole-document Save overloads return without writing.
		/// </summary>
		private string formatName = null;		
		/// <summary>
		/// Read only by the stream Save; the file Save without an explicit resolution renders at
		/// 300 dpi instead.
		/// </summary>
		private float dpi = 96;

		public TiffDocument( FontProvider fonts, DocumentMerger documentMerger ) : base( fonts, documentMerger ) { }

		public TiffDocument( FontProvider fonts, DocumentMerger documentMerger, string format ) : base( fonts, documentMerger ) { formatName = format; }

		public float Dpi
		{
			get { return dpi; }
			set { dpi = value; }
		}

		public override bool IsSupported( IFont font )
		{
			return true;
		}

		public override PageBase AddPage( Rectangle2 bounds )
		{
			PageBase page = new PoweredByBadge( this, pages.Count, bounds );
			pageList.Add( page );
			return page;
		}

		public override PenStyle CreateStrokeStyle( bool initial )
		{
			// The chained assignment sets Fill before Stroke, and Fill is where the pen is
			// created. That is why it has to come before the MiterLimit, Width, LineCap and
			// LineJoin setters, which modify that pen.
			PathStyle style = new PathStyle();
			style.Transform = new AffineMatrix();
			style.X = style.Y = 0;
			style.Stroke = style.Fill = (RgbColor)System.Drawing.Color.Black;
			style.MiterLimit = 10;
			style.Width = 1;
			style.LineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
			style.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
			style.Text.RenderMode = PageFlags.Right;
			style.Text.HorizontalScale = 1;
			style.Text.Matrix = new AffineMatrix();
			return style;
		}

		public override Page2 CreatePage( Rectangle2 bounds )
		{
			Page2 group = new TiffGroup( this, bounds );
			this.pageObjects.Add( group );
			return group;
		}

		public override void Save( string path, DocumentEncryption config, bool optimize )
		{
			// Renders at a fixed 300 dpi regardless of the Dpi property.
			Save( path, config, optimize, 300 );
		}

		public override void Save( Stream stream, string path, DocumentEncryption config, bool optimize )
		{
			// An empty document is an error here, while a missing format name only makes the
			// method return. Only the TIFF name produces output; any other format writes nothing
			// to the stream.
			if( this.pages.Count == 0 )
				throw new Core.Error( "Can not save empty TIFF document.", null );
			
			if( formatName == null )
				return;

			// Physical page counts must be marked before FlushDeferred so that layout can use the
			// final page total.
			foreach( PageOutput output in this.sources )
				output.MarkPhysicalPageCount();
						
			FlushDeferred( true );			
						
			switch( this.formatName )
			{
				case "TIFF - Tag Image File Format":

					if( pages.Count == 0 )
						return;
					
					// Page 0 is rendered at the Dpi property's resolution on both axes. For a
					// multi-page document it is also the container that the other frames are
					// appended to.
					Bitmap bitmap = RenderPage( 0, dpi, dpi ) ;
					try
					{
						if( pages.Count > 1 )
						{
							//init encoders
							ImageCodecInfo[] encoders;
							encoders = ImageCodecInfo.GetImageEncoders();
							ImageCodecInfo tiffCodec = null;
							
							// The multi-frame path needs the TIFF encoder object itself, found by
							// MIME type, because the Save overload that takes encoder parameters
							// requires an ImageCodecInfo.
							foreach( ImageCodecInfo codec in encoders )
							{
								if( codec.MimeType == "image/tiff" )
								{
									tiffCodec = codec;
									break;
								}
							}
					
							System.Drawing.Imaging.Encoder saveFlag = System.Drawing.Imaging.Encoder.SaveFlag;
							EncoderParameters parameters = new EncoderParameters( 1 );
							// GDI+ multi-frame saving takes three steps: save the first frame with
							// MultiFrame, append each further frame with FrameDimensionPage, then
							// close the file with Flush.
							EncoderParameter parameter = new EncoderParameter( saveFlag, (long)EncoderValue.MultiFrame );
							parameters.Param[0] = parameter;

							bitmap.Save( stream, tiffCodec, parameters );
						
							parameter.Dispose();
							parameter = new EncoderParameter( saveFlag, (long)EncoderValue.FrameDimensionPage );
							parameters.Param[0] = parameter;

							for( int page=1; page<this.pages.Count; page++ )
							{
								// Each frame is disposed right after it is appended, so at most
								// the first page and one other page are held as bitmaps at a time.
								Bitmap frame = RenderPage( page, dpi, dpi );
								try
								{
									bitmap.SaveAdd( frame, parameters );
								}
								finally
								{
									if( frame != null )
										frame.Dispose();
								}
							}
						
							parameter.Dispose();
							parameter = new EncoderParameter( saveFlag, (long)EncoderValue.Flush );
							parameters.Param[0] = parameter;
							bitmap.SaveAdd( parameters );

							parameter.Dispose();
							parameters.Dispose();
						}
						else
						{
							bitmap.Save( stream, ImageFormat.Tiff );			
						}
					}
					finally
					{
						if( bitmap != null )
							bitmap.Dispose();
					}
					break;
			}			
		}
		
		/// <summary>
		/// The dpi parameter hides the field, so the Dpi property has no effect here. Output names
		/// come from the path minus its extension: for out.png the pages go to out.png, out1.png,
		/// out2.png and so on. TIFF instead writes all pages into the given path.
		/// </summary>
		public void Save( string path, DocumentEncryption config, bool optimize, float dpi )
		{
			if( formatName == null )
				return;
			
			FileInfo info = new FileInfo( path );
			// Extension includes its leading dot, so file is the path with only that suffix
			// removed.
			string file = path.Substring( 0, path.Length - info.Extension.Length );

			foreach( PageOutput output in this.sources )
				output.MarkPhysicalPageCount();
						
			FlushDeferred( true );

			switch( this.formatName )
			{
				case "BMP - Bitmap Image Format":

					// These per-page saves go through the overload that caps each bitmap side at
					// 10000 pixels.
					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Bmp, page, dpi, dpi );										
					break;

				case "EMF - Enhanced Windows Metafile":

					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Emf, page, dpi, dpi );					
					break;

				case "GIF - Graphics Interchange Format":

					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Gif, page, dpi, dpi );				
					break;

				case "JPEG - Joint Photographic Experts Group":

					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Jpeg, page, dpi, dpi );					
					break;

				case "PNG - W3C Portable Network Graphics":

					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Png, page, dpi, dpi );				
					break;

				case "TIFF - Tag Image File Format":

					// Same three-step multi-frame sequence as the stream Save, but written to the
					// path itself.
					if( pages.Count == 0 )
						return;
					
					Bitmap bitmap = RenderPage( 0, dpi, dpi ) ;
					try
					{
						if( pages.Count > 1 )
						{
							//init encoders
							ImageCodecInfo[] encoders;
							encoders = ImageCodecInfo.GetImageEncoders();
							ImageCodecInfo tiffCodec = null;
							
							foreach( ImageCodecInfo codec in encoders )
							{
								if( codec.MimeType == "image/tiff" )
								{
									tiffCodec = codec;
									break;
								}
							}
					
							System.Drawing.Imaging.Encoder saveFlag = System.Drawing.Imaging.Encoder.SaveFlag;
							EncoderParameters parameters = new EncoderParameters( 1 );
							EncoderParameter parameter = new EncoderParameter( saveFlag, (long)EncoderValue.MultiFrame );
							parameters.Param[0] = parameter;

							bitmap.Save( path, tiffCodec, parameters );
						
							parameter.Dispose();
							parameter = new EncoderParameter( saveFlag, (long)EncoderValue.FrameDimensionPage );
							parameters.Param[0] = parameter;

							for( int page=1; page<this.pages.Count; page++ )
							{
								Bitmap frame = RenderPage( page, dpi, dpi );
								try
								{
									bitmap.SaveAdd( frame, parameters );
								}
								finally
								{
									if( frame != null )
										frame.Dispose();
								}
							}
						
							parameter.Dispose();
							parameter = new EncoderParameter( saveFlag, (long)EncoderValue.Flush );
							parameters.Param[0] = parameter;
							bitmap.SaveAdd( parameters );

							parameter.Dispose();
							parameters.Dispose();
						}
						else
						{
							bitmap.Save( path, ImageFormat.Tiff );			
						}
					}
					finally
					{
						if( bitmap != null )
							bitmap.Dispose();
					}
					break;

				case "WMF - Windows Metafile":

					for( int page=0; page<this.pages.Count; page ++ )
						this.Save( file + (page > 0 ? page.ToString() : "") + info.Extension, ImageFormat.Wmf, page, dpi, dpi );					
					break;
			}
		}
		
		/// <summary>
		/// Returns a bitmap the caller must dispose. Its size is page bounds times dpi/72,
		/// truncated: an A4 page of 595 by 842 points at 300 dpi gives 2479 by 3508 pixels. Unlike
		/// the single-page file Save with a format, no size cap is applied.
		/// </summary>
		private Bitmap RenderPage( int pageNr, double dpiX, double dpiY )
		{
			// The page at pageNr must be a PoweredByBadge, as pages made by AddPage are; otherwise
			// first is null.
			PoweredByBadge first = this.pages[ pageNr ] as PoweredByBadge;

			VisibilityOptions ops = new VisibilityOptions();
			ops.Print2 = true;

			Bitmap bitmap = new Bitmap( (int)(first.Bounds.Width * (dpiX / 72)), (int)(first.Bounds.Height * (dpiY / 72)) );
			Graphics graphics = Graphics.FromImage( bitmap );
			
			graphics.FillRectangle( Brushes.White, 0, 0, bitmap.Width, bitmap.Height );

			// Maps the page bounds onto the full pixel rectangle, so drawing code works in page
			// units. The Transform setter copies the matrix, which is why it can be disposed at
			// once.
			System.Drawing.Drawing2D.Matrix m = (System.Drawing.Drawing2D.Matrix)AffineMatrix.FromRectangles( first.Bounds, new Rectangle2( 0, 0, (double)bitmap.Width, (double)bitmap.Height ) );
			graphics.Transform = m;
			m.Dispose();
			
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			
			// Reading Transform returns a new Matrix copy, which is handed to Render as the
			// starting matrix and then disposed.
			System.Drawing.Drawing2D.Matrix original = graphics.Transform;
			first.Render( graphics, (AffineMatrix)original, ops );
			original.Dispose();

			graphics.Flush();
			graphics.Dispose();

			bitmap.SetResolution( (float)dpiX, (float)dpiY );

			return bitmap;
		}

		public void ShowPreview()
		{
			PreviewForm viewer = new PreviewForm();
			viewer.SetPages( pageList );
			viewer.ShowDialog();			
		}
		
		public DocumentContext Load( string fileName )
		{
			// Creates a new document for the file through the format registry, passing this
			// document's tracker and configuration.
			DocumentContext result = FormatRegistry.Create( fileName, Tracker, Config );
			return result;
		}
		
		public void CollectNamedItems( IViewer viewer, bool showFirst )
		{
			foreach( PageOutput output in this.sources )
				output.MarkPhysicalPageCount();
						
			FlushDeferred( true );
			
			// Maps each anchor location's name to its PageLocation across all placed documents.
			// When two locations share a name, the one seen last wins.
			System.Collections.Hashtable table = new System.Collections.Hashtable();
			foreach( IDocumentNode node in placedDocs )
			{
				foreach( NamedAnchor anchor in node.Properties.Values )
				{
					PageLocation[] locations = options.MergeAnchors( anchor );
					foreach( PageLocation location in locations )
						table[ location.Name ] = location;
				}
			}

			// The viewer receives the name table, a selection host and the pages; with showFirst
			// set it is also given rotation 0.
			viewer.Context = table;
			viewer.Selection = new PreviewHost( viewer );
			viewer.SetPages( pageList );
			if( showFirst )
				viewer.SetRotation( 0 );
		}

		/// <summary>
		/// Does nothing when pageNr is -1. Deferred content is not flushed here, and the graphics
		/// is disposed only after the bitmap has been saved.
		/// </summary>
		public void Save( Stream output, ImageFormat outputFormat, int pageNr, double dpiX, double dpiY )
		{
			if( pageNr != -1 )
			{
				PoweredByBadge first = this.pages[ pageNr ] as PoweredByBadge;

				VisibilityOptions ops = new VisibilityOptions();
				ops.Print2 = true;

				Bitmap bitmap = new Bitmap( (int)(first.Bounds.Width * (dpiX / 72)), (int)(first.Bounds.Height * (dpiY / 72)) );
				Graphics graphics = Graphics.FromImage( bitmap );
			
				graphics.FillRectangle( Brushes.White, 0, 0, bitmap.Width, bitmap.Height );

				System.Drawing.Drawing2D.Matrix m = (System.Drawing.Drawing2D.Matrix)AffineMatrix.FromRectangles( first.Bounds, new Rectangle2( 0, 0, (double)bitmap.Width, (double)bitmap.Height ) );
				graphics.Transform = m;
				m.Dispose();
			
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			
				System.Drawing.Drawing2D.Matrix original = graphics.Transform;
				first.Render( graphics, (AffineMatrix)original, ops );
				original.Dispose();
				
				graphics.Flush();
				bitmap.SetResolution( (float)dpiX, (float)dpiY );
			
				bitmap.Save( output, outputFormat );
				graphics.Dispose();
				bitmap.Dispose();
			}						
		}
				
		public void Save( string fileName, ImageFormat outputFormat, int pageNr, double dpiX, double dpiY )
		{
			if( pageNr != -1 )
			{
				PoweredByBadge first = this.pages[ pageNr ] as PoweredByBadge;

				VisibilityOptions ops = new VisibilityOptions();
				ops.Print2 = true;

				// Caps each side at 10000 pixels by lowering that axis's dpi. A page 2000 points
				// wide at 600 dpi would be 16666 pixels, so dpiX becomes 10000 / 2000 * 72 = 360,
				// giving exactly 10000. The lowered dpi is also written as the image resolution.
				if( first.Bounds.Width * (dpiX / 72) > 10000 )
					dpiX = 10000 / first.Bounds.Width * 72;
				
				if( first.Bounds.Height * (dpiY / 72) > 10000 )
					dpiY = 10000 / first.Bounds.Height * 72;

				Bitmap bitmap = new Bitmap( (int)(first.Bounds.Width * (dpiX / 72)), (int)(first.Bounds.Height * (dpiY / 72)) );
				Graphics graphics = Graphics.FromImage( bitmap );
			
				graphics.FillRectangle( Brushes.White, 0, 0, bitmap.Width, bitmap.Height );

				System.Drawing.Drawing2D.Matrix m = (System.Drawing.Drawing2D.Matrix)AffineMatrix.FromRectangles( first.Bounds, new Rectangle2( 0, 0, (double)bitmap.Width, (double)bitmap.Height ) );
				graphics.Transform = m;
				m.Dispose();
			
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			
				System.Drawing.Drawing2D.Matrix original = graphics.Transform;
				first.Render( graphics, (AffineMatrix)original, ops );
				original.Dispose();

				graphics.Flush();
				bitmap.SetResolution( (float)dpiX, (float)dpiY );
				
				bitmap.Save( fileName, outputFormat );
				graphics.Dispose();
				bitmap.Dispose();
			}
		}
		
		/// <summary>
		/// Unlike the other single-page saves, this one marks page counts and flushes deferred
		/// content before rendering.
		/// </summary>
		public void Save( string fileName, int pageNr, double dpiX, double dpiY )
		{	
			foreach( PageOutput output in this.sources )
				output.MarkPhysicalPageCount();
						
			FlushDeferred( true );
			
			if( pageNr != -1 )
			{
				PoweredByBadge first = this.pages[ pageNr ] as PoweredByBadge;

				VisibilityOptions ops = new VisibilityOptions();
				ops.Print2 = true;

				Bitmap bitmap = new Bitmap( (int)(first.Bounds.Width * (dpiX / 72)), (int)(first.Bounds.Height * (dpiY / 72)) );
				Graphics graphics = Graphics.FromImage( bitmap );
			
				graphics.FillRectangle( Brushes.White, 0, 0, bitmap.Width, bitmap.Height );

				System.Drawing.Drawing2D.Matrix m = (System.Drawing.Drawing2D.Matrix)AffineMatrix.FromRectangles( first.Bounds, new Rectangle2( 0, 0, (double)bitmap.Width, (double)bitmap.Height ) );
				graphics.Transform = m;
				m.Dispose();
			
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			
				System.Drawing.Drawing2D.Matrix original = graphics.Transform;
				// Render receives a clone of the transform, and both the clone and the copy read
				// from Transform are disposed after rendering.
				System.Drawing.Drawing2D.Matrix copy = original.Clone();
				first.Render( graphics, (AffineMatrix)copy, ops );
				copy.Dispose();
				original.Dispose();

				graphics.Flush();
				bitmap.SetResolution( (float)dpiX, (float)dpiY );
				
				bitmap.Save( fileName );
				graphics.Dispose();
				bitmap.Dispose();
			}
		}
		
		public class TiffDocumentFactory : IDocumentFactory
		{
			private string name;
			private string[] extensions;

			public TiffDocumentFactory( string name, string[] extensions )
			{
				this.name = name;
				this.extensions = extensions;
			}

			public DocumentContext Create( ProgressTracker progress, ConfigNode config )
			{
				// The factory name becomes the document's format name, so it must match one of the
				// strings Save switches on for anything to be written. Fonts are served with no
				// matcher.
				return new TiffDocument( new FontProvider( (FontMatcher)null, progress, config ), new DocumentMerger(), name );			
			}

			public void Configure( ConfigNode config, bool enabled, string option )
			{
				// nothing to do
			}

			public string Name
			{ 
				get
				{
					return name;
				}
			}
			
			public string[] Extensions
			{
				get
				{
					return extensions;
				}
			}
		}
	}
}
