/*
 * Base child collection that enumerates nothing: derived collections override GetEnumerator, and
 * Empty stands for a box without children.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Formatting.Layout
{
	internal class ChildCollection2 : IEnumerable<LayoutBox>
	{
		protected ChildCollection2 () { }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public virtual IEnumerator<LayoutBox> GetEnumerator ()
		{
			return EmptyEnumerator.Instance;
		}

		public static ChildCollection2 Empty = new ChildCollection2 ();

		private class EmptyEnumerator : IEnumerator<LayoutBox>
		{
			public EmptyEnumerator () { }

			/// <summary>
			/// The enumerator holds no state, so one shared instance serves every enumeration.
			/// MoveNext always returns false and reading Current throws.
			/// </summary>
			public static ChildCollection2.EmptyEnumerator Instance = new ChildCollection2.EmptyEnumerator ();

			#region IEnumerator<LayoutBox> Members

			public void Dispose () { }
			public bool MoveNext () { return false; }
			public void Reset () { }

			object System.Collections.IEnumerator.Current
			{
				get { throw new InvalidOperationException (); }
			}

			public LayoutBox Current
			{
				get { throw new InvalidOperationException (); }
			}

			#endregion
		}
	}
}
