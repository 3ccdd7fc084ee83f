/*
 * Encrypts a fixed plaintext under a fixed key and compares the bytes with a known hex string. It
 * then runs the ciphertext through a second transform with the same key to get the plaintext back.
 */
using System.Text;
using Dalronia.Core;
using Xunit;

namespace Dalronia.Tests
{
    // The RC4 key stream that PDF encryption (StandardSecurityHandler) and the cipher stream rest on.
    public class CryptoTests
    {
        [Fact]
        public void Rc4EncryptsTheKnownVectorAndDecryptsItBack()
        {
            byte[] plain = Encoding.ASCII.GetBytes("Plaintext");
            byte[] cipher = new byte[plain.Length];
            new Rc4Transform(Encoding.ASCII.GetBytes("Key")).TransformBlock(plain, 0, plain.Length, cipher, 0);
            Assert.Equal("BBF316E8D940AF0AD3", System.BitConverter.ToString(cipher).Replace("-", ""));

            byte[] back = new byte[cipher.Length];
            // A fresh transform restarts the key stream, and RC4 decrypts by applying the same
            // XOR; continuing with the first instance would not restore the text.
            new Rc4Transform(Encoding.ASCII.GetBytes("Key")).TransformBlock(cipher, 0, cipher.Length, back, 0);
            Assert.Equal(plain, back);
        }
    }
}
