/*
 * Serializable exception reporting that the named value must be zero; the argument begins the
 * message, so "Reserved" gives "Reserved must be zero."
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class ValueNotZeroException : Exception
    {
        public ValueNotZeroException(string value) : base(value + " must be zero.")
        {
        }

        protected ValueNotZeroException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
