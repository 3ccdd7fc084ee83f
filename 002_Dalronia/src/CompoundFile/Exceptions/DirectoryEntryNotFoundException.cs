/*
 * Serializable exception naming a directory entry that could not be found; the name is quoted in
 * the message, and a null name leaves the quotes empty.
 */
using System;

namespace CompoundFile.Exceptions
{
    [Serializable]
    class DirectoryEntryNotFoundException : Exception
    {
        public DirectoryEntryNotFoundException(String name) : base("DirectoryEntry with name '" + name + "' not found.")
        {
        }

        protected DirectoryEntryNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
