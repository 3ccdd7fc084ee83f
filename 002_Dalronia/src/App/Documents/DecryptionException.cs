/*
 * Exception for a failed decryption that carries only a message, passed unchanged to the base
 * Exception.
 */
using System;

namespace App.Documents
{
    public class DecryptionException : Exception
    {
        public DecryptionException(string message) : base(message)
        {

        }
    }
}
