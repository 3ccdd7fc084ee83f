/*
 * Holds a byte array and writes all of it to a stream.
 */
using System.Security;
using System.Security.Cryptography;

namespace Dalronia.Binary
{
    internal class ByteBlob
    {
        public byte[] Bytes;


        public ByteBlob(byte[] bytes)
        {
            // Keeps the caller's array itself, not a copy.
            Bytes = bytes;
        }


        public void Save(System.IO.Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
        }
    }
}
