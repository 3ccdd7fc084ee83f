/*
 * Serializable exception reporting that the named item contains a cycle; the name begins the
 * message, so "X" gives "X contains a cycle."
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class CycleException : Exception
    {
        public CycleException(String name) :
            base(name + " contains a cycle.")
        {
        }

        protected CycleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
