/*
 * Wraps an ArrayList of SelectorEntry rules for one style sheet; media assignment reaches every
 * entry, and ordering is left to the entries' own comparison.
 */
using System.Collections;
using System;

namespace Dalronia.XML.Css
{
	/// <summary>
	/// css stylesheet, only 1 level container
	/// </summary>
	internal class RuleCollection
	{
		#region constructors

		public RuleCollection()
		{
			rules = new ArrayList();
		}

		#endregion

		#region public methods

		public void Add(SelectorEntry entry)
		{
			rules.Add(entry);
		}

		public RuleCollection Clone(StyleSheetLoader.MediaTypes media)
		{
			RuleCollection result = new RuleCollection();
			// The clone takes over this list itself, so both collections hold the same entries,
			// and the media set below also shows through this one.
			result.rules = this.rules;
			foreach (SelectorEntry entry in result.RuleList)
			{
				entry.Selector.MediaTypes = media;				
			}
			return result;
		}

		public void ApplyMediaType(StyleSheetLoader.MediaTypes media)
		{
			foreach (SelectorEntry entry in rules)
			{
				entry.Selector.MediaTypes = media;				
			}
		}

		public void Clear()
		{
			rules.Clear();
		}

		#endregion

		internal SelectorEntry this[int index] 
		{
			get 
			{
				// Returns null for an element that is not a SelectorEntry.
				return rules[index]as SelectorEntry;
			}
		}

		internal void RemoveRange(int index, int count)
		{
			rules.RemoveRange(index, count);
		}


		internal ArrayList RuleList 
		{
			get
			{
				return rules;
			}
		}

		public void Sort(object argument)
		{
            // Sorts with the default comparer, so SelectorEntry's IComparable implementation
            // decides the order.
            rules.Sort();
		}

		#region private fields

		private ArrayList rules;

		#endregion
	}
}
