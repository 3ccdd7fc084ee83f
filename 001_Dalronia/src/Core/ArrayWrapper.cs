/*
 * Holds an Array and exposes it through a private integer indexer that reads and writes elements
 * with GetValue and SetValue, so only one-dimensional arrays work.
 */
using System;

namespace Dalronia.Core
{
	/// <summary>
	/// Indexed access to an array.
	/// </summary>
	internal class ArrayWrapper
	{
        private Array array;

		internal ArrayWrapper(Array arrayList)
		{
            this.array = arrayList;
		}
        private object this[int index]
        {
            get
            {
                return array.GetValue(index);
            }
            set
            {
                array.SetValue(value, index);
            }
        }

	}
}
