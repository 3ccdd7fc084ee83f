/*
 * Serializable exception whose fixed message reports that a sector chain could not be built
 * because of an invalid sector id; it takes no arguments.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class InvalidSectorChainException : Exception
    {
        public InvalidSectorChainException() : base("Chain could not be build due to an invalid sector id.")
        {
        }
        protected InvalidSectorChainException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
