/*
 * Identifies a font family either by name or by a GenericFamily value. Each constructor sets one
 * of the two, and isGeneric records which. Equality and hashing follow the same split, so a
 * generic family never equals a named one.
 */
using System;
using Dalronia.Fonts;

namespace Dalronia.Fonts 
{
    internal class FontFamily : IEquatable<FontFamily> 
    {
		private bool isGeneric;
		private Dalronia.Fonts.GenericFamily generic;
        private string name;

		public FontFamily(string name) 
        {
			this.name = name;
			isGeneric = false;
			generic = Dalronia.Fonts.GenericFamily.None;
		}

		public FontFamily(Dalronia.Fonts.GenericFamily generic) 
        {
			name = null;
			isGeneric = true;
			this.generic = generic;
		}

		public virtual bool IsGeneric 
        {
			get 
            {
				return isGeneric;
			}
		}

		public virtual string Name 
        {
			get 
            {
				return name;
			}
		}

		public virtual Dalronia.Fonts.GenericFamily Generic 
        {
			get 
            {
				return generic;
			}
		}

		public virtual bool IsUriBased 
        {
			get 
            {
				return false;
			}
		}

		#region IEquatable<FontFamily> Members

		/// <summary>
		/// other must not be null. Its values are read through virtual properties, so a subclass
		/// that overrides them changes the result. Names compare with string ==, which is ordinal
		/// and case-sensitive.
		/// </summary>
		public bool Equals(Dalronia.Fonts.FontFamily other) 
        {
			if (isGeneric) 
            {
				if (!other.IsGeneric) 
                {
					return false;
				}
				return generic == other.Generic;
			}
			if (other.IsGeneric)
            {
				return false;
			}
			return this.name == other.Name;
		}

		#endregion

		/// <summary>
		/// A generic family hashes to its enum value and a named one to its name's hash, so equal
		/// families get equal hashes.
		/// </summary>
		public override int GetHashCode() 
        {
			if (this.isGeneric) 
            {
				return (int)generic;
			}
			return this.Name.GetHashCode();
		}
	}
}
