/*
 * Serializable exception with a fixed message signalling an inconsistency found while writing a
 * sector; it carries no detail beyond that message.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class SectorWriteInconsistencyException : Exception
    {
        public SectorWriteInconsistencyException() : base("Inconsistancy found while writing a sector.")
        {
        }

        protected SectorWriteInconsistencyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
