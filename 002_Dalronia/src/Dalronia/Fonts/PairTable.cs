/*
 * Maps ordered pairs of 16-bit indices to int values, each pair packed into one key with the first
 * index in the high 16 bits, and holds them twice: a sorted list that GetPairs and Count expose,
 * and a lookup map that Add and FindValue consult. Remap rebuilds both through an index map.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts
{
	public class PairTable 
	{
		private SortedList<int, int> pairs = new SortedList<int,int>();
		private Dalronia.Collections.BoundsMap<int> lookup = new Dalronia.Collections.BoundsMap<int>();
		
		public void Remap(List<int> map) {
			int first, second, newFirst, newSecond;
			SortedList<int, int> newPairs = new SortedList<int,int>();
			Dalronia.Collections.BoundsMap<int> newLookup = new Dalronia.Collections.BoundsMap<int>();
			foreach( KeyValuePair<int,int> entry in pairs) {
				first = entry.Key>>16;
				second = entry.Key & 0x0000FFFF;
				// A pair is dropped if either index lies beyond the map or maps to -1.
				if( map.Count > first && map.Count > second ) {
					newFirst = map[first];
					newSecond = map[second];
					if( newFirst!=-1 && newSecond != -1) {
						newPairs.Add((newFirst << 16) | newSecond,entry.Value);
						newLookup.Set((newFirst << 16) | newSecond,entry.Value);
					}
				}
			}
			pairs = newPairs;
			lookup = newLookup;
		}
		
		public void Add(int key, int value) {
			// The first value added for a key wins; later adds of that key are ignored.
			if( !lookup.ContainsKey(key) ) {
				pairs.Add(key,value);
				lookup.Set(key,value);
			}
		}

		public int FindValue(int key) {
			int value;
			if( this.lookup.TryGetValue(key, out value) ) {
				return value;
			}
			// An unknown pair reads as 0.
			return 0;
		}

		public SortedList<int, int> GetPairs() {
			return pairs;
		}

		public int Count {
			get {return pairs.Count;}
		}
	}
}
