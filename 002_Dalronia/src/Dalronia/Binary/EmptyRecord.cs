/*
 * Defines a type with no state; constructing it does nothing.
 */
using System.Security;
using System.Security.Cryptography;

namespace Dalronia.Binary
{
    internal class EmptyRecord
    {

        public EmptyRecord()
        {
        }
    }
}
