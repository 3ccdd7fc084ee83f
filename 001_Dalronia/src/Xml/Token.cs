/*
 * Pairs an integer type code with its text; equality and hashing use both, and ToString gives back
 * the text.
 */
using System;

namespace Dalronia.XML
{
	internal class Token : IXmlValue
	{
			private int type;
			private string value;

			public Token(int type, string value)
			{
					this.type = type;
					this.value = value;
			}

			public override bool Equals(object obj)
			{
					Token that = obj as Token;
					// value must be non-null, since Equals and GetHashCode call methods on it
					// directly.
					return that != null && this.type == that.type && this.value.Equals (that.value);
			}

			public override int GetHashCode()
			{
					return this.type ^ this.value.GetHashCode ();
			}

			public override string ToString()
			{
					return value;
			}

			public int Type
			{
					get
					{
							return type;
					}
			}
	}
}
