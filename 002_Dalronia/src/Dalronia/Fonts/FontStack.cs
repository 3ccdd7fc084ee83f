/*
 * Models an ordered list of font families that compares by value. A nested builder collects
 * families and turns them into a finished stack. When the builder has a set, Create interns the
 * result, so equal stacks share one instance and the set counts how often each is requested;
 * without a set, each call returns a fresh copy. Each Create empties the builder, so it can be
 * reused straight away.
 */
using System.Collections.Generic;
using Dalronia.Collections;

namespace Dalronia.Fonts
{
	// Класс описывает последовательность наборов шрифтов
	public class FontStack : System.IEquatable<FontStack>
	{
		private List<FontFamily> families = new List<FontFamily>();

		public FontStack()
		{
		}
		/// <summary>
		/// Copies the family references into this instance's own new list, so a stack made from a
		/// builder is not changed by later builder edits.
		/// </summary>
		private FontStack( FontStack other )
		{
			families.AddRange( other.families );
		}

		public FontStack( string name )
		{
			families.Add( new FontFamily( name ) );
		}
		public FontStack( FontCharset charset )
		{
			families.Add( new FontFamily( charset ) );
		}

		public FontFamily this[ int index ]
		{
			get
			{
				return families[ index ];
			}
		}
		public int Count
		{
			get
			{
				return families.Count;
			}
		}

		/// <summary>
		/// Two stacks are equal only when they hold equal families in the same order.
		/// </summary>
		public bool Equals( FontStack other )
		{
			if ( ReferenceEquals( null, other ) )
			{
				return false;
			}
			if ( ReferenceEquals( this, other ) )
			{
				return true;
			}
			if ( families.Count != other.families.Count )
			{
				return false;
			}
			for ( int i = 0 ; i < families.Count ; i++ )
			{
				if ( !families[ i ].Equals( other.families[ i ] ) )
				{
					return false;
				}
			}
			return true;
		}
		public override bool Equals( object other )
		{
			if ( ReferenceEquals( null, other ) )
			{
				return false;
			}
			if ( ReferenceEquals( this, other ) )
			{
				return true;
			}
			return Equals( other as FontStack );
		}
		/// <summary>
		/// Folds the family hashes in order, so the order changes the result. For example, hashes 3
		/// then 5 give 29*3+5 = 92, and an empty stack hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 0;
			for ( int i = 0 ; i < families.Count ; i++ )
			{
				hash	= 29 * hash + families[ i ].GetHashCode();
			}
			return hash;
		}

		// Помощник для создания значений
		public class Builder : FontStack
		{
			/// <summary>
			/// May be null; Create then skips interning.
			/// </summary>
			private Set<FontStack> @set;

			public Builder( Set<FontStack> @set )
			{
				this.@set	= @set;
			}

			public void Reset()
			{
				base.families.Clear();
			}
			public void Add( FontFamily family )
			{
				base.families.Add( family );
			}
			public void Add( string name )
			{
				base.families.Add( new FontFamily( name ) );
			}
			public void Add( FontCharset charset )
			{
				base.families.Add( new FontFamily( charset ) );
			}
			public void Set( FontStack other )
			{
				base.families.Clear();
				base.families.AddRange( other.families );
			}

			public FontStack Create()
			{
				FontStack	result;
				if ( @set != null )
				{
					int		hash	= @set.GetHashCode( this );
					// The builder itself is the lookup key; this works because Builder is a
					// FontStack and Equals compares only the families.
					int		index	= @set.FindEntry( (FontStack)this, hash );
					if ( index == -1 )
					{
						// Такое значение не найдено. Добавляем
						result = new FontStack( this );
						// A new entry starts with a count of 1 and stores a copy, never the
						// builder.
						@set.AddEntry( hash, result, 1 );
					}
					else
					{
						// Такое значение уже есть в словаре. Увеличиваем счётчик и возвращаем ссылку
						result = @set.Entries[ index ].Key;
						// An equal stack already exists, so the shared instance is returned and
						// its request count goes up by one.
						@set.Entries[ index ].value++;
					}
				}
				else
				{
					result = new FontStack( this );
				}
				// Clears the builder only after the copy or lookup, because both read its current
				// families.
				Reset();
				return result;
			}
		}
	}
}
