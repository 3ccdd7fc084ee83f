/*
 * Stores an XML element's attribute values in a chained hash table keyed by attribute factory. The
 * table is created only on the first indexer write or EnsureCapacity call, so reads, Count,
 * Remove, Clear and enumeration treat its absence as empty. Integer lookups skip the key object
 * and match entries by hash code instead.
 */
using System.Collections;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Collections
{
	public class AttributeCollection2 : IEnumerable<KeyValuePair<AttributeFactory, IAttribute>>
	{
		private const int InitialSize = 5;
		private const double FillRatio = 1.5;

		private class Table : ChainedDictionary<AttributeFactory, IAttribute>
		{
			public Table( int capacity )
				: base( capacity )
			{ }

			/// <summary>
			/// Walks the chain of the bucket picked by hashCode until a negative Next. An entry
			/// matches only when both its stored hash code and its key's current GetHashCode agree;
			/// if none matches, the result is -1.
			/// </summary>
			internal int FindEntry( int hash, int hashCode )
			{
				int bucket = hashCode % Buckets.Length;
				int index = Buckets[bucket];

				while ( index >= 0 )
				{
					if ( hashCode == Entries[index].HashCode && hash == Entries[index].Key.GetHashCode() )
						return index;

					index = Entries[index].Next;
				}

				return -1;
			}

			public bool TryGetValue( int hash, out IAttribute value )
			{
				// Masking clears the sign bit, so the modulo in FindEntry never yields a negative
				// bucket, while the unmasked hash is still compared with GetHashCode.
				int index = FindEntry( hash, hash & 0x7FFFFFFF );

				if ( index == -1 )
				{
					value = null;
					return false;
				}
				else
				{
					value = Entries[index].value;
					return true;
				}
			}

			public Table Clone()
			{
				Table d = new Table( Count );

				foreach ( KeyValuePair<AttributeFactory, IAttribute> pair in this )
				{
					d.Add( pair.Key, pair.Value );
				}

				return d;
			}
		}

		public static readonly AttributeCollection2 Empty = new AttributeCollection2( null );

		private Table dic;
		private readonly IXmlNode element;

		public AttributeCollection2( IXmlNode element )
		{
			this.element = element;
		}

		/// <summary>
		/// Copies only the reference, so both collections share one table, and a write through
		/// either is visible in the other.
		/// </summary>
		public AttributeCollection2( AttributeCollection2 other, IXmlNode element )
		{
			dic = other == null ? null : other.dic;
			this.element = element;
		}

		private AttributeCollection2( Table dic, IXmlNode element )
		{
			this.dic = dic;
			this.element = element;
		}

		public IAttribute Get( Tag owner, Tag tag )
		{
			if ( dic != null )
			{
				IAttribute value;

				// The lookup key is the sum of the type ids; for example, owner 10 with tag 3
				// searches for 13, and a null tag adds 0.
				if ( dic.TryGetValue( owner.TypeId + (tag == null ? 0 : tag.TypeId), out value ) )
				{
					return value;
				}
			}

			return null;
		}

		public void EnsureCapacity( int count )
		{
			if ( dic == null )
			{
				// Count 4 gives capacity 6; an existing table is never resized here.
				dic = new Table( (int)(count * FillRatio) );
			}
		}

		public IAttribute Get( Tag owner )
		{
			return Get( owner, null );
		}

		public IAttribute Get( int owner )
		{
			IAttribute value;

			if ( dic != null && dic.TryGetValue( owner, out value ) )
			{
				return value;
			}

			return null;
		}

		public IAttribute Get( AttributeFactory tag )
		{
			IAttribute value;

			if ( dic != null && dic.TryGetValue( tag, out value ) )
			{
				return value;
			}

			return null;
		}

		public IAttribute this[AttributeFactory tag]
		{
			// Reads do not look in this table; they return what the factory's GetEffectiveValue
			// gives for the owning element.
			get { return tag.GetEffectiveValue( element ); }

			set
			{
				if ( dic == null )
				{
					dic = new Table( InitialSize );
				}

				dic[tag] = value;
			}
		}

		public IAttribute this[int owner] { get { return Get( owner ); } }

		public void Remove( AttributeFactory tag )
		{
			if ( dic != null && dic.ContainsKey( tag ) )
			{
				dic.Remove( tag );
			}
		}

		public int Count
		{
			get
			{
				if ( dic == null )
					return 0;

				return dic.Count;
			}
		}

		public void Clear()
		{
			if ( dic != null )
				dic.Clear();
		}

		public AttributeCollection2 Clone()
		{
			if ( dic != null )
				return new AttributeCollection2( dic.Clone(), element );

			// With no table the result is null, not an empty collection, so callers must check.
			return null;
		}

		IEnumerator<KeyValuePair<AttributeFactory, IAttribute>> IEnumerable<KeyValuePair<AttributeFactory, IAttribute>>.GetEnumerator()
		{
			if ( ReferenceEquals( dic, null ) )
				return ChainedDictionary<AttributeFactory, IAttribute>.Empty.GetEnumerator();

			return dic.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<KeyValuePair<AttributeFactory, IAttribute>>)this).GetEnumerator();
		}
	}
}
