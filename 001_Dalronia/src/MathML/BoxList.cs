/*
 * An ArrayList of layout boxes whose indexer returns BoxBase, and gives null for any stored item
 * that is not one.
 */
using System.Collections;

namespace Dalronia.MathML
{
	internal class BoxList : ArrayList
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BoxList() : base() {}

		/// <summary>
		/// Indexer
		/// </summary>
		public new BoxBase this[int index]
		{
			get
			{ 
				return base[index] as BoxBase;
			}
			set
			{
				base[index] = value;
			}
		}
	}
}
