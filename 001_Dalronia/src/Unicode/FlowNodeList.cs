/*
 * Keeps an ordered list of ITextUnit items on top of CollectionBase, so callers can index, add,
 * find, insert and remove them by type without casting.
 */
using System;

namespace Dalronia.Unicode
{
	internal class FlowNodeList : System.Collections.CollectionBase
	{
		public ITextUnit this[int index]
		{
			get {return (ITextUnit)this.List[index];} 
			set {List[index]=value;}
		}

		public int Add(ITextUnit value)
		{
			// Returns the zero-based index the item landed at, which is the count before the add;
			// for example, adding to a list of three returns 3.
			return(this.List.Add(value));
		}

		public int IndexOf(ITextUnit value)
		{
			return(this.List.IndexOf(value));
		}

		public void Insert(int index, ITextUnit value)
		{
			this.List.Insert(index,value);
		}

		public void Remove(ITextUnit value)
		{
			this.List.Remove(value);
		}

		public bool Contains(ITextUnit value)
		{
			return(this.List.Contains(value));
		}
	}
}
