/*
 * Paints one SVG element into a fresh n0099 document and exposes that document as the result. The
 * constructor does all the work. It takes the document from owner.n00A2(bounds) and builds an
 * SvgRenderer over the context with the given base URI. It passes a clip-path or gradient matrix
 * to document.n024F.n0168, then renders through the nested PaintTarget, which binds the paint
 * surface to the same document and bounds.
 */
using System;
using Dalronia.Drawing.Document.n0062;
using Dalronia.Drawing.Document;
using Dalronia.Drawing;

namespace Dalronia.SVG
{
	internal class ElementPainter
	{
		private n0099 document;
		private AffineMatrix gradientTransform;
		private SvgRenderer renderer;

		private	SvgElement context;
		private SvgElementBase element;
		private AffineMatrix clipTransform;

		public ElementPainter(SvgElement context, SvgElementBase element, n0070 owner, Bounds bounds,
			AffineMatrix transform, Uri baseUri)
		{
			// document is assigned before the try block, so ResultDocument returns it even when
			// the painting below fails.
			document = owner.n00A2(bounds);

			this.context = context;
			this.element = element;
			gradientTransform = transform;

			try
			{
				renderer = new SvgRenderer(context, owner.Log, owner.Resources);

				renderer.BaseURI = baseUri;

				// Clip paths pass clipTransform only when it is non-null, linear and radial
				// gradients always pass the constructor's transform, and other elements pass no
				// matrix.
				if(this.element is	ClipPathElement)
				{
					if(clipTransform != null)
					{
						document.n024F.n0168(clipTransform);
					}
				}
				else if(this.element is LinearGradientElement || this.element is RadialGradientElement)
				{
					document.n024F.n0168(gradientTransform);
				}

				renderer.Paint(new PaintTarget(document, bounds), this.element, bounds);
			}
			catch(Exception e)
			{
				if(e != null)
				{
					this.context = null;
				}
			}

		}// ctor



		public	AffineMatrix ClipPaint
		{
			set{clipTransform = value;}
		}

		public	n0099 ResultDocument
		{
			get 
			{
				return document;
			}
		}

		internal class PaintTarget: PaintSurface
		{
			private	Bounds position;
			private	n0099 document;

			public PaintTarget(n0099 document, Bounds bounds)
			{
				this.document = document;
				position = bounds;
			}

			/// <summary>
			/// Ignores area, binds the base fields n00A1, n00A0 and n009D to the stored document,
			/// the constructor bounds and document.n0DC7, and returns null as the paint state.
			/// </summary>
			public	override object BeginPaint(Bounds area)
			{
				n00A1 = document;
				n00A0 = position;
				n009D = document.n0DC7;

				return null;
			}	//BeginPaint

			public	override void EndElement(object state)
			{
			}//EndElement

			public	override void ResetPaint(object state)
			{}//ResetPaint
		} //PaintTarget
	} //ElementPainter
}
