using System;

namespace Dalronia.SVG
{
	internal class ElementRenderer
	{
		private Dalronia.Drawing.Document.Page2 image;
		private Dalronia.Drawing.AffineMatrix matrix;
		private SvgRenderer img;
		private SvgElement parser;
		private SvgElementBase node;

		public ElementRenderer(SvgElement parser, SvgElementBase node, Dalronia.Drawing.Document.DocumentContext doc,
			Dalronia.Core.Rectangle2 pos, Dalronia.Drawing.AffineMatrix matrix, Uri baseUri)
		{
			// The page is created before the try, so DocumentPage has a value even if painting
			// fails.
			image = doc.CreatePage(pos);
			this.parser = parser;
			this.node = node;
			this.matrix = matrix;

			try
			{
				img = new SvgRenderer(parser, doc.Tracker, doc.Resources);
				img.BaseURI = baseUri;

				if(node is PatternElement ||
					node is MarkerElement ||
					node is MaskElement)
				{
					// Patterns, markers and masks take the caller's matrix ahead of the page transform.
					image.Writer.ConcatMatrix(matrix);
				}

				img.Paint(new PositionTarget(image, pos), node, pos);
			}
			catch(Exception err)
			{
				// On failure parser is cleared and the exception does not propagate.
				if(err != null)
					this.parser = null;
			}
		}

		public Dalronia.Drawing.Document.Page2 DocumentPage
		{
			get
			{
				return image;
			}
		}

		/// <summary>
		/// Output that sends every page request to one prepared page at a fixed position, ignoring
		/// the requested bounds.
		/// </summary>
		internal class PositionTarget : Dalronia.Drawing.Document.Faces.PageOutput
		{
			private Dalronia.Core.Rectangle2 position;
			private Dalronia.Drawing.Document.Page2 page;

			public PositionTarget(Dalronia.Drawing.Document.Page2 page, Dalronia.Core.Rectangle2 position)
			{
				this.page = page;
				this.position = position;
			}

			public override object BeginPage(Dalronia.Core.Rectangle2 bounds)
			{
				currentPage = page;
				currentBounds = position;
				layout = page.DefaultLayer;
				// As PageWriter does, the page's writer becomes its current level while the page is
				// drawn: placing a marker or symbol page (AddPosition) draws through that level.
				page.Writer.Begin();
				return null;
			}

			public override void ResumePage(object state)
			{
			}

			public override void EndPage(object state)
			{
				page.Writer.End();
			}
		}
	}
}
