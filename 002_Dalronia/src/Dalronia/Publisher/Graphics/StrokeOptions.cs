/*
 * Holds stroke settings (color, join, cap, dash pattern, width and miter limit) behind getters
 * that throw once the object is disposed. Manual reference counting decides when that happens.
 * refCount starts at 0: AddRef raises it, Release lowers it and disposes on reaching 0, and
 * disposal sets it to DisposedCounter, which every guard checks. Clone builds a separate object
 * with a fresh count from the same field values, and Equals compares all six settings.
 */
using System;
using Dalronia.Publisher.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Publisher.Graphics
{

	public class StrokeOptions : ICloneable<StrokeOptions>, ICloneable, IReferenceCounted, IDisposable
	{
		/// <summary>
		/// Sentinel refCount for a disposed object; RefCount reports -1 afterwards.
		/// </summary>
		private const int DisposedCounter = -1;

		//#####################################################################
		#region Constructors ************************************************

		internal StrokeOptions(ColorValue color, LineJoin2 join, LineCap2 cap, 
			DashPattern dashStyle, double width, double miterLimit)
		{
			// Stores the color and passes it to Utils.ReleaseReference in one statement.
			Utils.ReleaseReference<ColorValue>(this.color = color);
			this.Join=join;
			this.Cap=cap;
			this.dashStyle=dashStyle;
			this.width=width;
			this.miterLimit=miterLimit;
		}
		internal StrokeOptions ()
		{
			// Defaults are black (three zero sRGB components), width 1, butt caps, miter joins,
			// miter limit 10 and a new DashPattern; the field initializers set the same values.
			color = new ColorValue (SRgbColorSpace.Instance, new double[3]);
			width = 1;
			Cap = LineCap2.Butt;
			Join = LineJoin2.Miter;
			miterLimit = 10;
			dashStyle = new DashPattern ();
		}
		
		#endregion Constructors *********************************************
		
		//#####################################################################
		#region Factory ******************************************************
		
		public static StrokeOptions Create(PenStyle style, GraphicsState state)
		{
			// Returns the state's StrokeStyle without adding a reference. A style lacking the
			// Stroke bit, such as Fill alone, gives null.
			if ((style & PenStyle.Stroke) != 0) return state.StrokeStyle;
			else return null;
		}
		
		#endregion Factory **************************************************
		
		//#####################################################################
		#region Propeties ****************************************************

		internal ColorValue color = new ColorValue (SRgbColorSpace.Instance, new double[3]);
		public ColorValue Color
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return color;
			}
		}

		/// <summary>
		/// Join and Cap are fields that internal code can set directly, without the disposal check
		/// that the Join2 and Cap2 getters make.
		/// </summary>
		internal LineJoin2 Join;
		public LineJoin2 Join2
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return Join;
			}
		}

		internal LineCap2 Cap;
		public LineCap2 Cap2
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return Cap;
			}
		}

		internal DashPattern dashStyle = new DashPattern ();
		public DashPattern DashStyle
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return dashStyle;
			}
		}
		
		internal double width = 1;
		public double Width
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return width;
			}
		}
		
		internal double miterLimit = 10;
		public double MiterLimit
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
				return miterLimit;
			}
		}

		#endregion Properties ***********************************************
		
		//#####################################################################
		#region Methods ******************************************************
		
		#region ICloneable<Stroke> Members

		public StrokeOptions Clone()
		{
			if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
			// The clone starts at refCount 0, whatever this object's count is.
			return new StrokeOptions(color, Join, Cap, dashStyle, width, miterLimit);
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		public void AddRef()
		{
			if (refCount == DisposedCounter) throw new ObjectDisposedException("StrokeOptions");
			refCount++;
		}

		public void Release()
		{
			if (refCount != DisposedCounter)
			{
				// Releasing an object that was never AddRef'd throws, so such an object must be
				// ended with Dispose instead. Release after disposal does nothing.
				if (refCount == 0) throw new InvalidOperationException();
				refCount--;
				// The last Release disposes: the count goes from 1 to 0, then Dispose(true) sets
				// it to -1.
				if (refCount == 0) this.Dispose (true);
			}
		}

		public int RefCount
		{
			get {return refCount;}
		}
		
		private int refCount;

		#region IDispose Members

		public void Dispose ()
		{
			this.Dispose (true);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (disposing && refCount != DisposedCounter)
			{
				// Marking first means the guards already treat the object as disposed when the
				// color is released. Dispose ignores any references still counted, and a second
				// call does nothing.
				refCount = DisposedCounter;
				Utils.ReleaseAndClear<ColorValue>(ref color);
			}
		}

		#endregion

		#region Equals ...

		public bool Equals (StrokeOptions other)
		{
			// other must not be null. width and miterLimit are compared exactly, so 1.0 and
			// 1.0000001 differ, and no disposal check is made.
			if (!color.Equals (other.color)) return false;
			if (Join != other.Join) return false;
			if (Cap != other.Cap) return false;
			if (!dashStyle.Equals (other.dashStyle)) return false;
			if (width != other.width) return false;
			if (miterLimit != other.miterLimit) return false;
			return true;
		}

		#endregion

		#endregion Methods **************************************************
	}
	
}
