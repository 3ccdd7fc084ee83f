/*
 * Pairs a compound selector with two declaration collections, one filled by the alternate path and
 * one by the other, and orders entries by the selector's Weight so that sorting entries runs from
 * lowest to highest weight.
 */
namespace Dalronia.XML.Css
{
	using System;

	internal class SelectorEntry : IComparable
	{
		private CompoundSelector selector;

		private ValueCollection values;

		private ValueCollection alternateValues;

		/// <summary>
		/// Only selector is checked, so either collection may be null; the one-argument constructor
		/// leaves both null.
		/// </summary>
		internal SelectorEntry(CompoundSelector selector, ValueCollection alternateValues, ValueCollection values)
        {
			if (object.ReferenceEquals(selector, (object)null))
            {
				throw new System.ArgumentNullException("selector");
			}
			this.selector = selector;
			this.values = values;
			this.alternateValues = alternateValues;
		}

		internal SelectorEntry(CompoundSelector selector) : this(selector, (ValueCollection)null, (ValueCollection)null)
        {
		}

		public ValueCollection Declarations
        {
			get
			{
				return this.values;
			}
			
		}

		/// <summary>
		/// Returns the same collection as Declarations, not the alternate one.
		/// </summary>
		public ValueCollection EffectiveValues
        {
			get
			{
				return this.values;
			}
		}

		/// <summary>
		/// The declarations marked !important, kept apart from the others.
		/// </summary>
		public ValueCollection ImportantDeclarations
        {
			get
			{
				return this.alternateValues;
			}
		}

		/// <summary>
		/// Replaces rather than merges, so a second call with the same flag discards the earlier
		/// collection.
		/// </summary>
		public void AddDeclarations(ValueCollection newValues, bool alternate)
        {
			if (alternate)
            {
				this.alternateValues = newValues;
			}
			else
            {
				this.values = newValues;
			}
		}

		public CompoundSelector Selector
        {
			get
			{
				return this.selector;
			}
		}

		/// <summary>
		/// Null or non-SelectorEntry input throws; equal weights return 0, leaving their relative
		/// sort order unset.
		/// </summary>
		public int CompareTo(object obj)
        {
			SelectorEntry other = obj as SelectorEntry;
			if (other == null)
            {
				throw new System.ArgumentException();
			}
			return this.selector.Weight.CompareTo(other.selector.Weight);
		}
	}
}
