/*
 * Keeps a password only in DES-encrypted form, under a key and IV generated for each instance, and
 * decrypts it back to a string in ToString.
 */
using System.Security.Cryptography;
using System.Text;

namespace Dalronia.Geometry {
	internal class PasswordHolder {
		private readonly byte[] value;

		private readonly DES cipher = DES.Create();

		public PasswordHolder(string password) {
			if (!string.IsNullOrEmpty(password)) {
				// Each character is stored as two bytes, high byte first, so 'A' becomes 0x00
				// 0x41.
				var buffer = new byte[password.Length * 2];
				for (int i = 0; i < password.Length; i++) {
					var code = (int)password[i];
					buffer[i * 2] = (byte)((code >> 8) & 255);
					buffer[i * 2 + 1] = (byte)(code & 255);
				}

				cipher.GenerateIV();
				cipher.GenerateKey();
				value = cipher.CreateEncryptor().TransformFinalBlock(buffer, 0, buffer.Length);
			}
		}

		public override string ToString() {
			if (value != null && value.Length != 0) {
				var finalBuffer = cipher.CreateDecryptor().TransformFinalBlock(value, 0, value.Length);
				var result = new StringBuilder();
				for (int i = 0; i < finalBuffer.Length / 2; i++) {
					result.Append((char)(finalBuffer[i * 2] * 256 + finalBuffer[i * 2 + 1]));
				}

				return result.ToString();
			}

			// A null or empty password leaves value null, so an empty string comes back.
			return string.Empty;
		}
	}
}
