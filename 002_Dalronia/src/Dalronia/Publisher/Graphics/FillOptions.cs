using System;
using Dalronia.Publisher.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

namespace Dalronia.Publisher.Graphics
{
	/// <summary>
	/// The fill of the graphics state, shared by the items drawn with it (the partner of
	/// StrokeOptions). The state clones it before a change while an item still holds it; a
	/// refCount of -1 marks it disposed.
	/// </summary>
	public class FillOptions : ICloneable<FillOptions>, ICloneable, IReferenceCounted, IDisposable, IEquatable<FillOptions>
	{
		private const int DisposedCounter = -1;

		//#####################################################################
		#region Constructors ************************************************

		internal FillOptions(ColorValue color)
		{
			Utils.ReleaseReference<ColorValue>(this.color = color);
		}
		internal FillOptions ()
		{
			color = new ColorValue (SRgbColorSpace.Instance, new double[3]);
		}

		#endregion Constructors *********************************************

		//#####################################################################
		#region Factory ******************************************************

		/// <summary>
		/// The state's own fill, not a copy; null when the style does not fill.
		/// </summary>
		public static FillOptions Create(PenStyle style, GraphicsState state)
		{
			if ((style & PenStyle.Fill) != 0) return state.FillStyle;
			else return null;
		}

		#endregion Factory **************************************************

		//#####################################################################
		#region Properties ***************************************************

		private ColorValue color;
		/// <summary>The fill color, as StrokeOptions.Color gives the stroke's (the writers read both names).</summary>
		public ColorValue Color
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("FillOptions");
				return color;
			}
		}

		/// <summary>The fill color; the graphics state sets it (after cloning a shared fill).</summary>
		public ColorValue FillColor
		{
			get
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("FillOptions");
				return color;
			}
			set
			{
				if (refCount == DisposedCounter) throw new ObjectDisposedException("FillOptions");
				color = value;
			}
		}

		#endregion Properties ***********************************************

		//#####################################################################
		#region Methods ******************************************************

		public FillOptions Clone()
		{
			if (refCount == DisposedCounter) throw new ObjectDisposedException("FillOptions");
			return new FillOptions(color);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public void AddRef()
		{
			if (refCount == DisposedCounter) throw new ObjectDisposedException("FillOptions");
			refCount++;
		}

		public void Release()
		{
			if (refCount != DisposedCounter)
			{
				if (refCount == 0) throw new InvalidOperationException();
				refCount--;
				if (refCount == 0) this.Dispose (true);
			}
		}

		public int RefCount
		{
			get {return refCount;}
		}
		private int refCount;

		public void Dispose ()
		{
			this.Dispose (true);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (disposing && refCount != DisposedCounter)
			{
				refCount = DisposedCounter;
				Utils.ReleaseAndClear<ColorValue>(ref color);
			}
		}

		public bool Equals (FillOptions other)
		{
			if (other == null) return false;
			return color.Equals (other.color);
		}

		#endregion Methods **************************************************
	}
}
