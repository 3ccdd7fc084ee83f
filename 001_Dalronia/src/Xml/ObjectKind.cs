/*
 * Holds negative integer constants for the kinds of attribute values; the private constructor
 * stops instances, so the class serves only as a set of constants.
 */
using System;

namespace Dalronia.Xml {
	// Defines the kinds of attribute values
	internal sealed class ObjectKind {
		public const int Length = -1;
		public const int Number = -2;
		public const int Array = -3;
		public const int Dictionary = -4;
		public const int Name = -5;
		public const int String = -6;
		public const int Color = -7;
		public const int Boolean = -8;
		public const int List = -9;
		public const int Unknown = -10;
		private ObjectKind() { }
	}
}
