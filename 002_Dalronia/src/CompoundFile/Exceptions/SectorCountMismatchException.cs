/*
 * Serializable exception reporting that the number of sectors used by the named item does not
 * match its specified size; the name goes unquoted into a fixed sentence.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class SectorCountMismatchException : Exception
    {
        public SectorCountMismatchException(String name) :
            base("The number of sectors used by " + name + " does not match the specified size.")
        { 
        }

        protected SectorCountMismatchException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
