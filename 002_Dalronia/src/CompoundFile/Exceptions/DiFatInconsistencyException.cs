/*
 * Serializable exception with a fixed message signalling an inconsistency met while writing the
 * DiFat; the protected constructor rebuilds it during deserialization.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class DiFatInconsistencyException : Exception
    {
        public DiFatInconsistencyException() : base("Inconsistancy found while writing DiFat.")
        {
        }

        protected DiFatInconsistencyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
