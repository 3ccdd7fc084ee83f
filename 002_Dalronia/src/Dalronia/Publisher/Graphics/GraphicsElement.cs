/*
 * Defines a disposable base for graphics items and a text item whose fill and stroke options are
 * derived from a pen style and graphics state. The constructor registers the fill, the stroke and
 * the text range's buffer through the ResourceTracker alias. The Dispose(bool) override releases
 * all three before the base sets the disposed flag. After that, the Layout, Surface, Text, Fill
 * and Stroke getters throw ObjectDisposedException.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Text;

namespace Dalronia.Publisher.Graphics
{
	using ResourceTracker = Dalronia.Utils;
	using TextLayout = Dalronia.PathCommandKind;
	public abstract class GraphicsElement : IGraphicsItem, IDisposable
	{
		protected bool disposed;

		public void Dispose()
		{
			Dispose( true );
		}

		protected virtual void Dispose( bool dispose )
		{
			if ( dispose && !disposed )
			{
				disposed = true;
			}
		}

		public abstract GraphicsItemKind Kind { get; }
	}

	public class TextGraphic : GraphicsElement
	{
		private readonly TextLayout layout;
		private TextRange text;
		private FillOptions fill;
		private StrokeOptions stroke;
		private readonly Matrix2 transform;
		private PenStyle surface;
		private double width;

		internal TextGraphic( TextRange text, PenStyle surface, GraphicsState state, TextLayout layout, Matrix2 transform )
		{
			// Each assignment inside an AddRef call stores the new options in the field and
			// registers them in one step. The buffer is reached through the parameter text,
			// because the field is assigned only afterwards.
			ResourceTracker.AddRef<FillOptions>( fill = FillOptions.Create( surface, state ) );
			ResourceTracker.AddRef<StrokeOptions>( stroke = StrokeOptions.Create( surface, state ) );
			ResourceTracker.AddRef<TextBuffer>( text.StartCursor.Buffer );

			this.text = text;
			this.layout = layout;
			this.transform = transform;
			this.surface = surface;
		}

		public double Width
		{
			get { return width; }

			set
			{
				// Zero is accepted and only negative widths throw; a new instance starts at zero,
				// since the constructor never sets width.
				if ( value < 0 )
					throw new ArgumentException( "Width less then zero.", "value" );

				width = value;
			}
		}

		public TextLayout Layout
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrText" );

				return layout;
			}
		}

		public PenStyle Surface
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrText" );

				return surface;
			}
		}

		internal TextRange Text
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrText" );

				return text;
			}

			set
			{
				text = value;
			}
		}

		public FillOptions Fill
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrText" );

				return fill;
			}
		}

		public StrokeOptions Stroke
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrText" );

				return stroke;
			}
		}

		public Matrix2 Transform
		{
			get { return transform; }
		}

		public override GraphicsItemKind Kind
		{
			get { return GraphicsItemKind.Text; }
		}

		protected override void Dispose( bool dispose )
		{
			// The disposed check stops a second Dispose call from releasing the fill, stroke and
			// buffer twice.
			if ( dispose && !disposed )
			{
				ResourceTracker.Release<FillOptions>( ref fill );
				ResourceTracker.Release<StrokeOptions>( ref stroke );
				text.StartCursor.Buffer.Release();
			}

			base.Dispose( dispose );
		}
	}
}
