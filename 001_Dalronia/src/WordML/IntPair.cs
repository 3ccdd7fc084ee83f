/*
 * Holds two integers parsed from strings; ToString joins them with a plus, so 3 and 5 give '3+5'.
 */
using System;
namespace Dalronia.WordML 
{
	internal class IntPair
	{
		public int First;
		public int Second;

		public IntPair(string first, string second)
		{
			// A failed parse is swallowed: a field parsed before it keeps its value, and the rest
			// stay 0.
			try
			{
				First = Convert.ToInt32(first);
				Second= Convert.ToInt32(second);
			}
			catch
			{
			}
		}
		public IntPair(string first, int second)
		{
			try
			{
				First = Convert.ToInt32(first);
				Second= second;
			}
			catch
			{
			}
		}
		public override string ToString()
		{
			return First.ToString() + "+" + Second.ToString();
		}
	}
}
