/*
 * Holds the GDI+ drawing state for one path: a Pen, two Paint objects, the GraphicsPath itself,
 * and the bounds and rotation used to lay out pattern and gradient paints. Pen and paints are
 * copy-on-write. Reading Pen or Brush marks the object as shared, and every setter that must
 * change a shared pen clones it first. Dispose leaves shared objects to whoever took them. The pen
 * is created only by the Fill setter or CopyFrom, so Fill must be assigned before Width,
 * DashArray, MiterLimit, LineJoin or LineCap, which all read the pen without a null check.
 */
using System;
using System.Drawing.Drawing2D;

using Dalronia.Drawing.Document.Faces;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.Content;

namespace Dalronia.Drawing.Document.Rendering
{
	internal class PathStyle : PenStyle, IDisposable
	{				
		protected GraphicsPath path;
		protected Dalronia.Drawing.Document.Content.IVisibilityRule owner;
		protected System.Drawing.Pen pen = null;
		/// <summary>
		/// Set by the Pen getter. While true, pen setters clone the pen before changing it, and
		/// Dispose frees neither the pen nor strokeBrush.
		/// </summary>
		protected bool penShared;
		protected Paint fillBrush = null;
		/// <summary>
		/// Set by the Brush getter and cleared when Stroke builds a new fillBrush. While true, the
		/// old fillBrush is not disposed on replacement or in Dispose.
		/// </summary>
		protected bool brushShared = false;
		protected float x;
		protected float y;			
		private Dalronia.Core.Rectangle2 bounds;
		private double rotation;
		internal Paint strokeBrush = null;
	
		public Dalronia.Core.Rectangle2 Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public double Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public float X
		{
			get { return x; }
			set { x = value; }
		}
		
		public float Y
		{
			get { return y; }
			set { y = value; }
		}
		
		public System.Drawing.Pen Pen
		{
			get
			{
				penShared = true;
				return pen;
			}
		}

		public Paint Brush
		{
			get
			{
				brushShared = true;
				return fillBrush;
			}
		}
		
		public System.Drawing.Drawing2D.GraphicsPath Path
		{
			get
			{				
				// Created lazily, so reading Path on a fresh style never yields null.
				if( path == null )
					path = new GraphicsPath();
                
				return path;
			}
			set { path = value; }
		}

		public Dalronia.Drawing.Document.Content.IVisibilityRule Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// Gives this style its own copies of the source's paints, pen and path, falling back to
		/// black or an empty path where the source has none. The shared flags are not copied, so
		/// the copy owns its pen, paints and path. A source that is not a PathStyle only reaches
		/// the base copy.
		/// </summary>
		public override void CopyFrom( PenStyle source )
		{
			PathStyle context = source as PathStyle;
			if( context != null )
			{
				strokeBrush = context.strokeBrush == null ? new Paint.Solid( System.Drawing.Color.Black ) : context.strokeBrush.Clone();
				fillBrush = context.fillBrush == null ? new Paint.Solid( System.Drawing.Color.Black ) : context.fillBrush.Clone();
				pen = context.pen == null ? System.Drawing.Pens.Black.Clone() as System.Drawing.Pen : context.pen.Clone() as System.Drawing.Pen;
				path = context.path == null ? new GraphicsPath() : context.path.Clone() as GraphicsPath;
				bounds = context.Bounds; // do not clone!
				rotation = context.Rotation;
			}
			base.CopyFrom( source );
		}

		public override PenStyle Clone()
		{
			PathStyle result = new PathStyle();
			result.CopyFrom( this );
			return result;
		}

		public override double Width
		{
			get
			{
				return width;
			}
			set
			{
				// The pen is written only when the width differs. A shared pen is cloned first, so
				// whoever holds the old instance keeps the previous width.
				if( pen.Width != (float)value )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}

					pen.Width = (float)value;
				}
				width = value;
			}
		}

		public override double[] DashArray
		{
			get
			{
				return dashArray;
			}
			set
			{
				bool equal;
				// In a non-empty array the last entry is the dash offset and the rest is the
				// pattern: {3, 2, 1.5} gives offset 1.5 and pattern {3, 2}. Null or empty means a
				// solid line. The checks here decide whether the pen already matches, so it is
				// cloned and changed only when needed.
				if( value == null || value.Length == 0 )
				{
					equal = pen.DashOffset == 0;
					
					if( equal && dashArray != null )
						for( int i=1; i<dashArray.Length-1; i+=2 )
							if( pen.DashPattern[ i ] != 0 )
								equal = false;
				}
				else
				{
					equal = ( pen.DashOffset == (float)value[ value.Length-1 ] ) && ( dashArray != null ) && ( dashArray.Length > 1 ) && ( value.Length > 1 );
					if( equal )
						for( int i=0; i<dashArray.Length-1 || i<value.Length-1; i++ )
							if( (float)value[ i % (value.Length-1) ] != dashArray[ i % pen.DashPattern.Length ] )
								equal = false;
				}

				if( !equal )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}
					
					if( value == null || value.Length == 0 )
					{
						pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;																
						pen.DashOffset = 0;
					}
					else
					{
						pen.DashOffset = (float)value[ value.Length-1 ];
					
						float[] pattern = new float[ value.Length-1 ];
						for( int i=0; i<value.Length-1; i++ )
							pattern[ i ] = Math.Max( (float)value[ i ], 0.001f ); // 0 -> solid line
					
						// An array holding only an offset gives an empty pattern, which is drawn
						// as a solid line.
						if( pattern.Length == 0 )
							pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
						else
							pen.DashPattern = pattern;
					}
				}
				
				dashArray = value;
			}
		}

		public override Dalronia.Drawing.Colors.IColor Fill
		{
			get
			{
				return fill;
			}
			set
			{
				// The RGB form sets the pen colour. The stroke paint is built at this moment from
				// the current rotation, and for gradients also from the current bounds, so Bounds
				// and Rotation must be set before Fill for the paint to use them.
				System.Drawing.Color color = (System.Drawing.Color)value.ToRgb();

				if( pen == null )
					pen = new System.Drawing.Pen( color, (float)Width );

				if( !value.Equals( fill ) || value.Alpha != fill.Alpha )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}

					pen.Color = color;					
					
					switch( value.ColorSpace.Name )
					{
						case "PatternCS":
							strokeBrush = new Paint.TexturePaint( value as Dalronia.Drawing.Colors.PatternColor, new AffineMatrix( 1, 0, 0, -1, 0, rotation ) );
						break;

						case "GradientCS":
							strokeBrush = new Paint.GradientPaint( value as Dalronia.Drawing.Colors.GradientFill, 
								new AffineMatrix( 1, 0, 0, -1, 0, rotation ), bounds );
						break;

						default:
							strokeBrush = new Paint.Solid( (System.Drawing.Color)value.ToRgb() );
						break;
					}
				}
				
				fill = value;
			}
		}

		public override Dalronia.Drawing.Colors.IColor Stroke
		{
			get
			{
				return stroke;
			}
			set
			{
				// Builds fillBrush from the colour space the same way Fill builds strokeBrush. The
				// previous fillBrush is disposed unless the Brush getter handed it out, and the
				// new one starts unshared.
				if( !value.Equals( stroke ) || value.Alpha != stroke.Alpha )
				{
					if( !brushShared && fillBrush != null )
						fillBrush.Dispose();

					switch( value.ColorSpace.Name )
					{
						case "PatternCS":
							fillBrush = new Paint.TexturePaint( value as Dalronia.Drawing.Colors.PatternColor, new AffineMatrix( 1, 0, 0, -1, 0, rotation ) );
						break;

						case "GradientCS":
							fillBrush = new Paint.GradientPaint( value as Dalronia.Drawing.Colors.GradientFill,
								new AffineMatrix( 1, 0, 0, -1, 0, rotation ), bounds );
						break;

						default:
							fillBrush = new Paint.Solid( (System.Drawing.Color)value.ToRgb() );
						break;
					}

					brushShared = false;
				}
				
				stroke = value;
			}
		}

		public override double MiterLimit
		{
			get
			{
				return miterLimit;
			}
			set
			{
				if( pen.MiterLimit != (float)value )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}
					pen.MiterLimit = (float)value;
				}
				miterLimit = value;
			}
		}

		public override System.Drawing.Drawing2D.LineJoin LineJoin
		{
			get
			{
				return lineJoin;
			}
			set
			{
				if( pen.LineJoin != value )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}
					pen.LineJoin = value;
				}
				lineJoin = value;
			}
		}

		public override System.Drawing.Drawing2D.LineCap LineCap
		{
			get
			{
				return lineCap;
			}
			set
			{
				if( pen.StartCap != value || pen.EndCap != value )
				{
					if( penShared )
					{
						pen = pen.Clone() as System.Drawing.Pen;
						penShared = false;
					}
					pen.StartCap = pen.EndCap = value;
				}
				lineCap = value;
			}
		}

		
		/// <summary>
		/// The path is disposed unconditionally, since no getter marks it shared.
		/// </summary>
		public void Dispose()
		{
			if( pen != null && !penShared )
				pen.Dispose();

			if( strokeBrush != null && !penShared )
				strokeBrush.Dispose();

			if( fillBrush != null && !brushShared )			
				fillBrush.Dispose();
			
			if( path != null )			
				path.Dispose();

			GC.SuppressFinalize( this );
		}
	}
}
