/*
 * Assembly attribute holding a key decoded from Base64.
 */
using System;

namespace Dalronia.Pdf
{
	[AttributeUsage( AttributeTargets.Assembly )]
    internal class EncodedKeyAttribute : Attribute
    {
        public readonly byte[] Key;
		public EncodedKeyAttribute( string encodedKey )
		{
			try
			{
				Key =
					Convert.FromBase64String( encodedKey );
			}
			catch
			{
				// Invalid Base64 yields a one-byte array instead of throwing.
				Key = new byte[1];
			}
		}
    }
}
