using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;

namespace Dalronia.Publisher.Graphics
{
	/// <summary>
	/// A recorded path with the fill and stroke that were current when it was drawn; either is
	/// null when the pen style leaves it out. It holds a reference on the path, fill and stroke
	/// until it is disposed.
	/// </summary>
	public class PathItem : GraphicsElement
	{
		private ClipPath<double> path;
		private FillOptions fill;
		private StrokeOptions stroke;

		public PathItem( ClipPath<double> path, PenStyle style, GraphicsState state )
		{
			this.path = path;
			// Taking a reference makes later changes of the state clone its fill and stroke, so
			// this item keeps the colors it was drawn with.
			Utils.AddRef<FillOptions>( fill = FillOptions.Create( style, state ) );
			Utils.AddRef<StrokeOptions>( stroke = StrokeOptions.Create( style, state ) );
		}

		public PathItem( ClipPath<double> path, FillOptions fill, StrokeOptions stroke )
		{
			this.path = path;
			Utils.AddRef<FillOptions>( this.fill = fill );
			Utils.AddRef<StrokeOptions>( this.stroke = stroke );
		}

		public ClipPath<double> Path
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrPath" );

				return path;
			}
		}

		public FillOptions Fill
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrPath" );

				return fill;
			}
		}

		public StrokeOptions Stroke
		{
			get
			{
				if ( disposed )
					throw new ObjectDisposedException( "GrPath" );

				return stroke;
			}
		}

		public override GraphicsItemKind Kind
		{
			get { return GraphicsItemKind.Path; }
		}

		protected override void Dispose( bool dispose )
		{
			if ( dispose && !disposed )
			{
				Utils.Release<FillOptions>( ref fill );
				Utils.Release<StrokeOptions>( ref stroke );
				path = null;
			}

			base.Dispose( dispose );
		}
	}
}
