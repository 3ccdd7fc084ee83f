/*
 * Serializable exception whose fixed message reports that the number of bytes read differs from
 * the amount specified; the protected constructor restores it from serialized data.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class ByteCountMismatchException : Exception
    {
        public ByteCountMismatchException() : base("The number of bytes read mismatches the specified amount.")
        {
        }

        protected ByteCountMismatchException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
