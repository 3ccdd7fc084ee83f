/*
 * Keeps a string only in DES-encrypted form, under a random key and IV that are generated for each
 * instance and held in its cipher object, and decrypts it on every ToString call. Null or empty
 * input stores nothing, and ToString then returns an empty string.
 */
using System.Text;
using System.Security.Cryptography;

namespace Dalronia.Arabic {
	internal class EncryptedText {
		private readonly DES cipher = DES.Create();
		private readonly byte[] value;
		public EncryptedText(string text) {
			if (!string.IsNullOrEmpty(text)) {
				var bytes = new byte[text.Length * 2];
				for (var i = 0; i < text.Length; i++) {
					var code = (int)text[i];
					bytes[i * 2] = (byte)((code >> 8) & 0xFF);
					bytes[(i * 2) + 1] = (byte)(code & 0xFF);
				}
				cipher.GenerateIV();
				cipher.GenerateKey();
				value = cipher.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
			}
		}
		
		public override string ToString() {
			if (value != null && value.Length > 0) {
				var decrypted = cipher.CreateDecryptor().TransformFinalBlock(value, 0, value.Length);
				var builder = new StringBuilder();
				for (var i = 0; i < decrypted.Length / 2; i++) {
					builder.Append((char)(decrypted[i * 2] * 0x100 + decrypted[(i * 2) + 1]));
				}
				return builder.ToString();
			}
			return string.Empty;
		}
	}
}
