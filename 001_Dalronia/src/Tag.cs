/*
 * Tags compare by numeric id and fall back to comparing names only when both ids are zero. Hashing
 * follows the same split, so tags that are equal also hash alike. Many of the properties return
 * the same numeric id.
 */
using System;

namespace Dalronia
{
	public sealed class Tag : IEquatable<Tag>
	{
		internal Tag(int numericId, string name)
		{
			this.numericId = numericId;
			this.name = name;
		}

		public bool Equals(Tag other)
		{
			if (other == null || other.numericId != this.numericId)
				return false;
			// Matching nonzero ids decide equality whatever the names are. For example, two tags
			// with id 5 are equal, while two tags with id 0 are equal only if their names match.
			return this.numericId != 0 ? true : this.name == other.name;
		}

		public override bool Equals(object obj)
		{ return this.Equals(obj as Tag); }

		public static bool operator ==(Tag left, Tag right)
		{
			// Checking the reference first means Equals is never called on a null left operand,
			// and two nulls compare equal.
			if (object.ReferenceEquals((object)left, (object)null))
				return object.ReferenceEquals((object)right, (object)null);
			return left.Equals(right);
		}

		public static bool operator !=(Tag left, Tag right)
		{ return !(left == right); }

		public override int GetHashCode()
		{ return this.numericId != 0 ? this.numericId : this.name.GetHashCode(); }

		public override string ToString()
		{ return this.name; }

		public static explicit operator int(Tag left)
		{ return left.numericId; }

		public bool HasNumericId
		{ get { return (int)this != 0; } }

		public int NumericId
		{ get { return (int)this; } }

		public int Id
		{ get { return numericId; } }

		public int HashValue
		{ get { return GetHashCode(); } }

		public int Code
		{ get { return numericId; } }

		public string Name
		{ get { return name; } }

		public int Length
		{ get { return numericId; } }

		public int Int
		{ get { return numericId; } }

		public int TypeId
		{ get { return numericId; } }

		internal string name;
		internal int numericId;
	}
}
