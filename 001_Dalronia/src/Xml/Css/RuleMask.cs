namespace Dalronia.Core
{
	using System;

	/// <summary>
	/// The set of style rules an element matches, one bit per rule. It is a value: a copy made
	/// when the mask is stored as a key keeps its bits, because Reset gives the mask a fresh bit
	/// array instead of clearing the shared one. Two masks are equal when the same bits are set.
	/// </summary>
	internal struct RuleMask
	{
		private int[] bits;
		private int count;

		public static RuleMask Create(int size)
		{
			RuleMask mask = new RuleMask();
			mask.bits = new int[(Math.Max(size, 0) + 31) / 32];
			return mask;
		}

		public void Reset()
		{
			bits = new int[bits.Length];
			count = 0;
		}

		public bool this[int index]
		{
			get { return (bits[index >> 5] & (1 << (index & 31))) != 0; }
			set
			{
				int flag = 1 << (index & 31);
				bool set = (bits[index >> 5] & flag) != 0;
				if (value && !set)
				{
					bits[index >> 5] |= flag;
					count++;
				}
				else if (!value && set)
				{
					bits[index >> 5] &= ~flag;
					count--;
				}
			}
		}

		/// <summary>
		/// The number of rules set in the mask.
		/// </summary>
		public int Length
		{
			get { return count; }
		}

		public override bool Equals(object obj)
		{
			if (!(obj is RuleMask))
			{
				return false;
			}
			RuleMask other = (RuleMask)obj;
			if (other.count != count || other.bits.Length != bits.Length)
			{
				return false;
			}
			for (int i = 0; i < bits.Length; i++)
			{
				if (bits[i] != other.bits[i])
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hash = count;
			for (int i = 0; i < bits.Length; i++)
			{
				hash = (hash * 31) ^ bits[i];
			}
			return hash;
		}
	}
}
