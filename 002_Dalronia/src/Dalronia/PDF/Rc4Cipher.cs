/*
 * Derives an owner entry, a user entry and a 16-byte document key from two passwords, the
 * permission flags and the document ID, then encrypts strings, byte arrays and streams with
 * per-object keys. The constructor runs the three derivations in a fixed order because each reads
 * the result of the one before, and one MD5 instance and the padding table serve all of them.
 * Rc4Transform supplies the keystream, and each encrypt call builds a fresh one.
 */
namespace Dalronia.Pdf {
	using Dalronia.IO;
	using System;
	using System.IO;
	using System.Security.Cryptography;
	internal class Rc4Cipher {
		private String userPassword;
		private String ownerPassword;
		private uint flags;
		private Byte[] encryptionKey;
		private Byte[] documentId;
		private Byte[] ownerEntry;
		private Byte[] userEntry;
		public uint Flags {
			get {
				return flags;
			}
		}
		public Byte[] OwnerEntry {
			get {
				return ownerEntry;
			}
		}
		public Byte[] UserEntry {
			get {
				return userEntry;
			}
		}
		private MD5CryptoServiceProvider instance = new MD5CryptoServiceProvider();
		private Byte[] padding = new Byte[] {
						0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 
						0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08, 
						0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 
						0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A 
		};
		/// <summary>
		/// Order matters: the encryption key hashes ownerEntry and the user entry uses
		/// encryptionKey, so swapping these calls leaves a null array that makes Concat or the key
		/// loop throw.
		/// </summary>
		public  Rc4Cipher( String userPassword, String ownerPassword, uint flags, Byte[] documentId ) {
			this.userPassword = userPassword;
			this.ownerPassword = ownerPassword;
			this.flags = flags;
			this.documentId = documentId;
			computeOwnerEntry();
			computeEncryptionKey();
			computeUserEntry();
		}
		/// <summary>
		/// Always returns 32 bytes. A three-character password fills the last 29 slots with
		/// padding[0] to padding[28], and a password over 32 characters is cut to its first 32,
		/// each char cast to a byte.
		/// </summary>
		private Byte[] getSaltedPassword( String pass ) {
			Byte[] newKey = new Byte[32];
			if (pass.Length <= 32) {
				Utils.StringToBytes( pass ).CopyTo( newKey, 0 );
				for (Int32 i = 0; i < 32 - pass.Length; i++) {
					newKey[pass.Length + i] = padding[i];
				}
			} else {
				for (Int32 i = 0; i < 32; i++) {
					newKey[i] = (Byte)pass[i];
				}
			}
			return newKey;
		}
		/// <summary>
		/// Hashes the 16-byte key plus the first three BitConverter bytes of blockId and the first
		/// two of KeyLength, 21 bytes in all, and keeps min(16 + 5, 16) = 16 bytes, so the output
		/// length never depends on KeyLength.
		/// </summary>
		private Byte[] createObjectKey( Int32 blockId, Int32 KeyLength ) {
			Byte[] converted = BitConverter.GetBytes( blockId );
			Byte[] workspace = Concat( encryptionKey, new Byte[] {
						converted[0], converted[1], converted[2] } );

			Byte[] bl = BitConverter.GetBytes( KeyLength );
			workspace = Concat( workspace, new Byte[] { bl[0], bl[1] } );
			workspace = instance.ComputeHash( workspace );
			Byte[] ahas = new Byte[Math.Min( encryptionKey.Length + 5, 16 )];
			for (int i = 0; i < ahas.Length; i++)
				ahas[i] = workspace[i];
			return ahas;
		}

		/// <summary>
		/// The padded owner password is hashed with MD5 and rehashed 50 more times; the padded user
		/// password is then RC4-encrypted in place 20 times, with pass i using that hash with every
		/// byte XORed with i.
		/// </summary>
		private void computeOwnerEntry() {
			if (ownerEntry == null) {
				int KeyLength = 16;
				Byte[] hash;
				hash = instance.ComputeHash( getSaltedPassword( ownerPassword ) );
				for (Int32 i = 0; i < 50; i++) {
					hash = instance.ComputeHash( hash );
				}
				Byte[] buf1 = getSaltedPassword( userPassword );
				for (Byte blockid = 20, i = 0; i < blockid; i++) {
					Byte[] Key = new Byte[KeyLength];
					for (int j = 0; j < KeyLength; j++) {
						Key[j] = (Byte)(hash[j] ^ i);
					}

					Rc4Transform crypto = new Rc4Transform( Key );
					crypto.TransformBlock( buf1, 0, buf1.Length, buf1, 0 );
				}
				ownerEntry = buf1;

			}
		}
		/// <summary>
		/// MD5 of padding followed by the document ID is encrypted in place 20 times with
		/// encryptionKey XORed by the pass number, then 16 zero bytes are appended, giving a
		/// 32-byte entry.
		/// </summary>
		private void computeUserEntry() {
			int keyLength = 16;
			if (userEntry == null) {
				Byte[] k = (Byte[])padding.Clone();
				k = Concat( k, this.documentId );
				k = instance.ComputeHash( k );

				Byte[] initialCode = new Byte[keyLength];
				for (Byte blockid = 0; blockid < 20; blockid++) {
					for (int i = 0; i < keyLength; i++) {
						initialCode[i] = (Byte)(encryptionKey[i] ^ blockid);
					}
					Rc4Transform RC4 = new Rc4Transform( initialCode );
					RC4.TransformBlock( k, 0, k.Length, k, 0 );
				}
				userEntry = Concat( k, new Byte[keyLength] );
			}
		}
		/// <summary>
		/// Input is 32 padded user bytes, 32 owner-entry bytes, the 4 flag bytes from BitConverter
		/// and the document ID; after 51 MD5 rounds, all 16 hash bytes become the key.
		/// </summary>
		private void computeEncryptionKey() {
			int keyLength = 16;
			if (encryptionKey == null) {
				Byte[] buf = getSaltedPassword( userPassword );
				buf = Concat( buf, ownerEntry );
				buf = Concat( buf, BitConverter.GetBytes( flags ) );
				buf = Concat( buf, documentId );
				buf = instance.ComputeHash( buf );
				for (Int32 i = 0; i < 50; i++) {
					buf = instance.ComputeHash( buf );
				}
				this.encryptionKey = new Byte[keyLength];
				for (int i = 0; i < keyLength; i++) {
					this.encryptionKey[i] = buf[i];
				}
			}
		}
		public Stream CreateStream( Stream st, int dataBlock, int actualKeySize ) {
			return new EnStream( st, createObjectKey( dataBlock, actualKeySize ) );
		}
		public Byte[] encrypt( String input, Int32 dataBlock, Int32 actualKeySize ) {
			Byte[] buf = Utils.StringToBytes( input );
			Rc4Transform rc4 = new Rc4Transform( createObjectKey( dataBlock, actualKeySize ) );
			return rc4.TransformFinalBlock( buf, 0, buf.Length );
		}
		public Byte[] encrypt( Byte[] input, Int32 dataBlock, Int32 actualKeySize ) {
			Rc4Transform rc4 = new Rc4Transform( createObjectKey( dataBlock, actualKeySize ) );
			return rc4.TransformFinalBlock( input, 0, input.Length );
		}



		public static Byte[] Concat( Byte[] headerBuffer, Byte[] bytes ) {
			byte[] actualSalt = new Byte[headerBuffer.Length + bytes.Length];
			headerBuffer.CopyTo( actualSalt, 0 );
			bytes.CopyTo( actualSalt, headerBuffer.Length );
			return actualSalt;
		}
	}

	public class Rc4Transform : System.Security.Cryptography.ICryptoTransform, IDisposable {
		private Byte[] S;
		private int I;
		private int J;
		/// <summary>
		/// Initialization of the RC4-Class
		/// </summary>
		/// <param name="Key">Der Schlüssel wird als Byte-Array angegeben</param>
		public Rc4Transform( Byte[] Key ) {
			S = new Byte[256];
			for (int i = 0; i < 256; i++)
				S[i] = (Byte)i;
			I = 0;
			J = 0;
			int temp1 = 0, temp2 = 0;
			for (int i = 0; i < 256; i++) {
				temp2 = (Key[temp1] + S[i] + temp2) % 256;
				Byte SaveS = S[i];
				S[i] = S[temp2];
				S[temp2] = SaveS;
				temp1 = (temp1 + 1) % Key.Length % 256;
			}
		}

		public int InputBlockSize {
			get { return 1024; }
		}

		public int OutputBlockSize {
			get { return 1024; }
		}

		public bool CanReuseTransform {
			get { return false; }
		}

		public bool CanTransformMultipleBlocks {
			get {
				return true;
			}
		}
		/// <summary>
		/// I, J and the permuted S persist across calls, so successive calls continue one
		/// keystream, which is why the derivation loops build a new transform on every pass.
		/// Working in place with equal offsets is fine, because each byte is read before its slot
		/// is written.
		/// </summary>
		public int TransformBlock( Byte[] inputBuffer, int inputOffset, int inputCount, Byte[] outputBuffer, int outputOffset ) {
			for (int i = 0; i < inputCount; i++) {
				I		= (I + 1) % 256;
				int ISInt32ated = S[I];
				J		= (J + ISInt32ated) % 256;
				int JSInt32ated = S[J];
				S[J] = (Byte)ISInt32ated;
				ISInt32ated = (ISInt32ated + JSInt32ated) % 256;
				S[I] = (Byte)JSInt32ated;
				outputBuffer[i + outputOffset] = (Byte)(inputBuffer[i + inputOffset] ^ S[ISInt32ated]);
			}
			return inputCount;
		}

		public Byte[] TransformFinalBlock( Byte[] inputBuffer, int inputOffset, int inputCount ) {
			Byte[] temp = new Byte[inputCount];
			this.TransformBlock( inputBuffer, inputOffset, inputCount, temp, 0 );
			return temp;
		}

		public void Dispose() {
			S = null;
		}
	}
}
