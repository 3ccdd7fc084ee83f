/*
 * Represents a font family either as one of five generic kinds, each with one shared static
 * instance, or as a custom name. Create maps the exact generic keywords to the shared instances
 * and any other non-empty name to a new custom instance; FromKind does the same from a kind code.
 * Equality, hashing and ordering compare the kind and then the name, and the operators route
 * through Equals with null handling.
 */
using System;
namespace Dalronia.Drawing.Fonts
{
	internal class FontFamily : IComparable
	{
		/// <summary>
		/// Kind codes; Custom (0) means the stored name is used as given, and FromKind returns null
		/// for it.
		/// </summary>
		public const byte Custom = 0;
		public const byte Serif = 1;
		public const byte Sans = 2;
		public const byte Cursive = 3;
		public const byte Fantasy = 4;
		public const byte Monospace = 5;
		private string	_family;
		private byte	_type;
		public static readonly FontFamily Serif2 = new FontFamily("serif", Serif);
		public static readonly FontFamily SansSerif = new FontFamily("sans-serif", Sans);
		public static readonly FontFamily Cursive2 = new FontFamily("cursive", Cursive);
		public static readonly FontFamily Fantasy2 = new FontFamily("fantasy", Fantasy);
		public static readonly FontFamily Monospace2 = new FontFamily("monospace", Monospace);
		private const string serif = "serif";
		private const string sansSerif = "sans-serif";
		private const string monospace = "monospace";
		private const string cursive = "cursive";
		private const string fantasy = "fantasy";
		/// <summary>
		/// Always Custom, even for "serif": new FontFamily("serif") differs in kind from the shared
		/// serif instance, so the two are not equal.
		/// </summary>
		public FontFamily(string family)
		{
			_family = family;
			_type = Custom;
		}
		private FontFamily(string family, byte type)
		{
			_family = family;
			_type = type;
		}
		public static FontFamily FromKind(byte type)
		{
			byte by = type;
			switch (by)
			{
			case Serif:
				return Serif2;
			case Sans:
				return SansSerif;
			case Cursive:
				return Cursive2;
			case Fantasy:
				return Fantasy2;
			case Monospace:
				return Monospace2;
			default:
				return null;
			}
		}
		public override string ToString()
		{
			switch (_type)
			{
			case Serif:
				return serif;
			case Sans:
				return sansSerif;
			case Monospace:
				return monospace;
			case Cursive:
				return cursive;
			case Fantasy:
				return fantasy;
			default:
				return _family;
			}
		}
		/// <summary>
		/// Keyword matching is exact and case-sensitive, so "Serif" becomes a custom family. A null
		/// or empty name returns null.
		/// </summary>
		public static FontFamily Create(string family)
		{
			if (family != null && family.Length > 0)
			{
				string text = family;
				if (text != null)
				{
					if (text == serif)
					{
						return Serif2;
					}
					if (text == sansSerif)
					{
						return SansSerif;
					}
					if (text == cursive)
					{
						return Cursive2;
					}
					if (text == monospace)
					{
						return Monospace2;
					}
					if (text == fantasy)
					{
						return Fantasy2;
					}
				}
				return new FontFamily(family);
			}
			return null;
		}
		public string Name
		{
			get
			{
				return _family;
			}
		}
		public byte Kind
		{
			get
			{
				return _type;
			}
		}
		public override int GetHashCode()
		{
			return _type.GetHashCode() ^ _family.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			FontFamily fontFamily = obj as FontFamily; return fontFamily != null && fontFamily._type == _type && fontFamily._family == _family;
		}
		/// <summary>
		/// The casts to object avoid calling this operator again; two nulls compare equal.
		/// </summary>
		public static bool operator == (FontFamily v1, FontFamily v2)
		{
            if (((object)v1) != null)
			    return v1.Equals(v2);
            return ((object) v2) == null;
        }
		public static bool operator != (FontFamily v1, FontFamily v2)
		{
            if (((object)v1) != null)
			    return !v1.Equals(v2);
            return ((object) v2) != null;
        }
		/// <summary>
		/// The kind is compared first, so custom families (0) sort before every generic one. Within
		/// a kind, names compare with string.CompareTo. A null argument gives 0.
		/// </summary>
		public int CompareTo(object obj)
		{
			FontFamily ff = obj as FontFamily;
			if (obj != null)
			{
				int k = _type.CompareTo(ff._type);
				if (k != 0)
				{
					return k;
				}
				return _family.CompareTo(ff._family);
			}
			return 0;
		}
	}
}
