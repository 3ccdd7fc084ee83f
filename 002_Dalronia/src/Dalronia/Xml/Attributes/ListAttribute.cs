/*
 * Holds an ordered list of attributes that prints as its stored source text when one is set,
 * otherwise as its non-null items joined by single spaces. It behaves like ArrayAttribute but is
 * public, reports type code -5, and adds an indexer that views items as lengths. Equality and
 * hashing consider only the items, not Text.
 */
using System.Collections.Generic;

namespace Dalronia.Xml.Attributes {
	using ParseInput = Dalronia.Xml.ParseContext;
	
	
	
	public class ListAttribute : IAttribute, System.IEquatable<IAttribute> {
		
		private readonly List<IAttribute> items;
		
		private string value;
		
		public ListAttribute(int capacity) {
			items = new List<IAttribute>(capacity);
		}
		
		public ListAttribute(int capacity, ParseInput value) {
			items = new List<IAttribute>(capacity);
			this.value = value.ToString();
		}
		
		/// <summary>
		/// Keeps the given list by reference, so changes the caller makes to it afterwards are
		/// visible here.
		/// </summary>
		public ListAttribute(List<IAttribute> items, ParseInput value) {
			this.items = items;
			this.value = value.ToString();
		}
		
		public ListAttribute()
			: this(8) {
		}
		
		public ListAttribute(params IAttribute[] items) {
			// Copies the params array into a new list.
			this.items = new List<IAttribute>(items);
		}

		#region Public Properties
		
		public List<IAttribute> Items {
			get {
				return items;
			}
		}
		
		/// <summary>
		/// Returns null for items that are not LengthAttribute.
		/// </summary>
		public LengthAttribute this[int index] {
			get {
				return items[index] as LengthAttribute;
			}
		}
		
		public string Text {
			get {
				return this.value;
			}
			set {
				this.value = value;
			}
		}
		
		public int Type {
			get {
				return -5;
			}
		}

		#endregion Public Properties

		#region Public Methods and Operators
		
		public void ToString(TextBuilder builder) {
			// A non-null Text, including one assigned after construction, overrides the items
			// entirely.
			if (value != null)
			{
				builder.Append(value);
				return;
			}
			
			// Nulls are skipped and separators go only between written items, e.g. a, null, b
			// prints as "a b".
			bool isBegin = false;
			foreach (IAttribute item in items)
			{
				if (ReferenceEquals(item, null))
					continue;
				if (isBegin)
					builder.Append(' ');
				isBegin = true;
				item.ToString(builder);
			}
		}
		
		public bool Equals(ListAttribute other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			
			if (other.items.Count != items.Count)
				return false;
			// Items are compared pairwise in order through Utils.Equals, so the same items in a
			// different order are unequal.
			for (int i = 0; i < items.Count; ++i)
				if (!Utils.Equals(items[i], other.items[i]))
					return false;
			return true;
		}
		
		public override bool Equals(object obj) {
			return this.Equals(obj as ListAttribute);
		}
		
		public override int GetHashCode() {
			int hash = 0;
			foreach(IAttribute attr in items)
				hash ^= ReferenceEquals(attr, null) ? 0 : attr.GetHashCode();
			return hash;
		}
		
		public override string ToString() {
			TextBuilder sb = new TextBuilder();
			ToString(sb);
			return sb.ToString();
		}
		
		public bool Equals(IAttribute other) {
			return this.Equals(other as ListAttribute);
		}

		#endregion
	}
}
