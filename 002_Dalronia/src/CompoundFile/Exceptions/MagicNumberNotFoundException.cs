/*
 * Serializable exception with a fixed message reporting that the expected magic number was not
 * found in the file; it includes the standard deserialization constructor.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class MagicNumberNotFoundException : Exception
    {
        public MagicNumberNotFoundException() : base("Magic Number not found in file.")
        {

        }
        protected MagicNumberNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
