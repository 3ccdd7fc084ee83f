/*
 * Wraps an identifier string and a case-sensitivity flag as an XML value; the one-argument
 * constructors default the flag to false.
 */
using System;
using Dalronia.Core;
namespace Dalronia.XML
{
	internal class IdentifierValue : IXmlValue
	{
		private string value;
		private bool caseSensitive;
		public IdentifierValue(string value, bool isCaseSensitive)
		{
			this.value = value;
			caseSensitive = isCaseSensitive;
		}
		public IdentifierValue(string value) :
			this(value, false) {}
		public IdentifierValue(TextSlice slice) :
			this(slice.ToString()) {}
		public string String { get { return value; } }
  		public bool IsCaseSensitive { get { return caseSensitive; } }
		public override string ToString() { return value; }
		/// <summary>
		/// Strings compare ordinally, so values differing only in case are unequal even when the
		/// flag is false; the flags must also match.
		/// </summary>
		public override bool Equals(object obj)
		{
			IdentifierValue other = obj as IdentifierValue;
			return other != null
			       && value.Equals(other.value)
			       && caseSensitive == other.caseSensitive;
		}
		/// <summary>
		/// Hashing only the string stays consistent with Equals, because equal instances always
		/// share their string.
		/// </summary>
		public override int GetHashCode() { return value.GetHashCode(); }
		public int Type {
			get {
				return -4;
			}
		}
	}
}
