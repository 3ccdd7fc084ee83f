/*
 * Views three consecutive entries of a shared number array, starting at a given index, as X, Y and
 * Z; each setter writes both the cached value and the matching array slot.
 */
using Dalronia.n0001;
namespace Dalronia.Core
{
	class ArrayTriple : TripleBase
	{
		private PdfNumberArray m_array;
		private int m_index;
		
		internal ArrayTriple(PdfNumberArray arr, int index)
		{
			m_array = arr;
			m_index = index;
			
			// Values are cached once here, so getters never reread the array.
			base.X = m_array[m_index];
			base.Y = m_array[m_index + 1];
			base.Z = m_array[m_index + 2];
			
		}
		
		public override double X
		{
			get
			{
				return base.X;
			}
			
			set
			{
				base.X = value;
				m_array[m_index] = value;
			}
		}
		
		public override double Y
		{
			get
			{
				return base.Y;
			}
			
			set
			{
				base.Y = value;
				m_array[m_index + 1] = value;
			}
		}
		
		public override double Z
		{
			get
			{
				return base.Z;
			}
			
			set
			{
				base.Z = value;
				m_array[m_index + 2] = value;
			}
		}
	}

}
