using System;
using Dalronia.n0001;
namespace Dalronia.Core
{
	
	/// <summary>
	/// A rectangle whose edges stay in sync with a four-element PDF array, in the order left,
	/// bottom, right, top.
	/// </summary>
	class ArrayRectangle : Bounds
	{
		private PdfGamma		m_array;

		/// <summary> Constructs a Rectangle.
		/// 
		/// </summary>
		/// <param name="arr">The array describing the rectangle.
		/// </param>
		internal ArrayRectangle(PdfArray arr)
		{
			m_array = new PdfGamma(arr, 4);

			try
			{
				// Assigning through the overriding setters also writes each value back into the
				// array.
				Left = m_array[0];
				Bottom = m_array[1];
				Right = m_array[2];
				Top = m_array[3];
			}
			catch (System.InvalidCastException cex)
			{
				// A non-numeric element is reported as an argument error on arr.
				throw new System.ArgumentOutOfRangeException("arr", arr, "Array describing rectangle should contain NUMERIC values");
			}
		}


		/// <summary> Constructs a Rectangle.
		/// 
		/// </summary>
		/// <param name="dictOwner">The Dictionary to own this manager.
		/// </param>
		/// <param name="dictKey">The key associated with this array.
		/// </param>
		/// <param name="list">The values of the array.
		/// </param>
		internal ArrayRectangle(PdfDictionary dictOwner, string dictKey, params double[] list)
		{
			m_array = new PdfGamma(dictOwner, dictKey, false, list);

			try
			{
				Left = m_array[0];
				Bottom = m_array[1];
				Right = m_array[2];
				Top = m_array[3];
			}
			catch (System.InvalidCastException cex)
			{
				throw new System.ArgumentOutOfRangeException("arr", dictOwner, "Array describing rectangle should contain NUMERIC values");
			}
		}
		
		
		/// <summary> Called whenever the Left of the rectangle changes.
		/// </summary>
		public override double Left
		{
			get
			{
				return base.Left;
			}

			set
			{
				// Every setter updates both the base value and the array slot, keeping the two
				// equal.
				base.Left = value;
				m_array[0] = value;
			}
		}

		/// <summary> Called whenever the Bottom of the rectangle changes.
		/// </summary>
		public override double Bottom
		{
			get
			{
				return base.Bottom;
			}

			set
			{
				base.Bottom = value;
				m_array[1] = value;
			}
		}

		/// <summary> Called whenever the Right of the rectangle changes.
		/// </summary>
		public override double Right
		{
			get
			{
				return base.Right;
			}

			set
			{
				base.Right = value;
				m_array[2] = value;
			}
		}

		/// <summary> Called whenever the Top of the rectangle changes.
		/// </summary>
		public override double Top
		{
			get
			{
				return base.Top;
			}

			set
			{
				base.Top = value;
				m_array[3] = value;
			}
		}
	}

}
