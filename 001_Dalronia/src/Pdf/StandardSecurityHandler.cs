/*
 * Implements password-based PDF encryption with MD5 and RC4. The owner value O is derived from the
 * owner and user passwords. The document key is derived from the user password, O, the permission
 * bits and the document id, and the user value U is derived from that key. Each object's key comes
 * from the document key plus bytes of its object and generation numbers, and every string or
 * stream is run through a fresh RC4 transform. Create builds a handler for writing, where O, key
 * and U are computed lazily and cached. The dictionary constructor reads O and U and checks the
 * user password at once. O is needed before the key, and the key before U.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

	using Dalronia.Core;
	using AccessPermissions = Dalronia.Xml2PDF.AccessPermissions;

	/// <summary>
	/// Represents the standard security handler of a <b>Document</b>.
	/// </summary>
	internal class StandardSecurityHandler : EncryptionOptions
	{
		/// <summary>
		/// One MD5 instance per handler, reused for every hash it computes.
		/// </summary>
		private MD5CryptoServiceProvider _md5csp;
		/// <summary>
		/// Null for handlers made by Create.
		/// </summary>
		private PdfDictionary _edict;

		/// <summary>
		/// Creates a handler for encrypting a document.
		/// </summary>
		public static StandardSecurityHandler Create(string ownerPassword,
			string userPassword, AccessPermissions permissions, int keyLength, bool encryptMetadata)
		{
			// Null passwords are treated as empty, so PadPassword fills them entirely with padding
			// bytes.
			if (ownerPassword == null)
				ownerPassword = string.Empty;
			if (userPassword == null)
				userPassword = string.Empty;

			StandardSecurityHandler eh = new StandardSecurityHandler();
			eh._userPassword = userPassword;
			eh._ownerPassword = ownerPassword;
			// Revision 3 turns on the 50 extra MD5 rounds and the 20 RC4 passes in the value
			// computations. keyLength is in bits.
			eh._p = (uint)permissions;
			eh._length = keyLength;
			eh._r = 3;
			eh._v = 2;
			eh._encryptMetadata = encryptMetadata;
			return eh;
		}

		/// <summary>
		/// Indicates whether metadata are encrypted for the associated document.
		/// </summary>
		public bool EncryptMetadata { get { return _encryptMetadata; } }
		/// <summary>
		/// Stays true unless the dictionary or Create sets it false. When it is false at revision 3
		/// or above, four 0xFF bytes are added to the key input.
		/// </summary>
		private bool _encryptMetadata = true;

		/// <summary>
		/// Defines permissions of the associated document.
		/// </summary>
		private uint _p;

		/// <summary>
		/// Gets the name of the security handler that should be used
		/// to decrypt the document.
		/// </summary>
		public string Filter
		{
			get { return "Standard"; }
		}

		/// <summary>
		/// Creates a handler for the specified encryption dictionary, or
		/// returns null when the dictionary is not for the standard handler.
		/// </summary>
		public static EncryptionOptions Factory(PdfDictionary enc, PasswordProvider passwordProvider)
		{
			// Returns null when Filter is missing, is not a name, or is not Standard.
			PdfName flt = enc["Filter"] as PdfName;
			if (flt == null)
				return null;
			if (flt.Value != "Standard")
				return null;
			StandardSecurityHandler eh = new StandardSecurityHandler(enc, passwordProvider);
			return eh;
		}

		private int _v = -1;
		private int _r = -1;

		/// <summary>
		/// Initialize a new instance.
		/// </summary>
		internal StandardSecurityHandler()
		{
			_md5csp = new MD5CryptoServiceProvider();
		}

		/// <summary>
		/// Initialize a new instance with an encryption dictionary.
		/// </summary>
		internal StandardSecurityHandler(PdfDictionary dict, PasswordProvider passwordProvider)
		{
			_md5csp = new MD5CryptoServiceProvider();
			_edict = dict;

			// R and P must be present as numbers. Length and V fall back to 40 and 0 when absent.
			_r = ((PdfNumber2)_edict["R"]).AsInt;

			if (_edict["Length"] is PdfNumber2)
				_length = ((PdfNumber2)_edict["Length"]).AsInt;
			else
				_length = 40;

			if (_edict["V"] is PdfNumber2)
				_v = ((PdfNumber2)_edict["V"]).AsInt;
			else
				_v = 0;

			// P is stored as a signed number. Re-reading its bytes keeps the bit pattern, so -4
			// becomes 0xFFFFFFFC.
			_p = BitConverter.ToUInt32(BitConverter.GetBytes(
				((PdfNumber2)_edict["P"]).AsInt), 0);
			// O and U come straight from the dictionary, so OValue and UValue return them instead
			// of recomputing.
			_oValue = (_edict["O"] as PdfString).Bytes;
			_uValue = (_edict["U"] as PdfString).Bytes;

			// Try to extract the optional "EncryptMetadata" value,
			// if missing, it defaults to the "true" value
			PdfBoolean pdfbool = _edict["EncryptMetadata"] as PdfBoolean;
			if (pdfbool != null)
				_encryptMetadata = pdfbool.Value;

			// Must be set before CheckUserPassword, which copies it into the trial handler for key
			// derivation.
			_documentId = _edict.OwnerDocument.RawContent;

			_ownerPassword = "";
			if (passwordProvider != null)
			{
				// The provider is asked for a password only when the empty user password does not
				// match U.
				if (!CheckUserPassword(""))
					_userPassword = passwordProvider.GetName();
				else
					_userPassword = "";
			}
			else
			{
				_userPassword = "";
			}

			// Checks the chosen password once more and rejects the document when it fails.
			if (!CheckUserPassword(_userPassword))
				throw new System.Security.SecurityException(
					"Wrong PDF Document user password"
				);
		}

		/// <summary>
		/// Gets the encryption dictionary the handler was created from.
		/// </summary>
		public PdfDictionary EncryptDictionary
		{
			get { return _edict; }
		}

		private string UserPassword
		{
			get { return _userPassword; }
		}

		private string OwnerPassword
		{
			get { return _ownerPassword; }
		}

		/// <summary>
		/// Gets the key length in bits.
		/// </summary>
		public int KeyLength { get { return _length; } }
		private int _length = 40;

		/// <summary>
		/// Gets the permissions of the associated document.
		/// </summary>
		public uint Permissions { get { return _p; } }

		/// <summary>
		/// Gets the revision number of the standard security handler.
		/// </summary>
		public int RevisionNumber
		{
			get { return _r; }
		}

		/// <summary>
		/// Gets the version of the encryption algorithm.
		/// </summary>
		public int Version
		{
			get { return _v; }
		}

		private byte[] DocumentId { get { return _documentId; } }

		/// <summary>
		/// Decrypts the specified string of the specified object.
		/// </summary>
		public byte[] Decrypt(PdfString baseString, int objID, int genNum)
		{
			byte[] binaryString = baseString.Bytes;

			// A new RC4 transform per call makes every string start from a fresh keystream. RC4 is
			// symmetric, so Encrypt below performs the same operation.
			Rc4Transform rc4 = new Rc4Transform(ComputeObjectKey(objID, genNum));
			return rc4.TransformFinalBlock(binaryString, 0, binaryString.Length);
		}

		/// <summary>
		/// Encrypts the specified string of the specified object.
		/// </summary>
		public byte[] Encrypt(PdfString baseString, int objID, int genNum)
		{
			byte[] binaryString = baseString.Bytes;

			Rc4Transform rc4 = new Rc4Transform(ComputeObjectKey(objID, genNum));
			return rc4.TransformFinalBlock(binaryString, 0, binaryString.Length);
		}

		/// <summary>
		/// Gets decryption stream.
		/// </summary>
		public Stream CreateDecryptStream(Stream stream, int objID, int genNum)
		{
			return new DecryptStream(stream, ComputeObjectKey(objID, genNum));
		}

		/// <summary>
		/// Gets encryption stream.
		/// </summary>
		public Stream CreateEncryptStream(Stream stream, int objID, int genNum)
		{
			return new DecryptStream(stream, ComputeObjectKey(objID, genNum));
		}

		/// <summary>
		/// Gets a dictionary containing the fields associated
		/// with this handler and their values.
		/// </summary>
		public PdfDictionary CreateDictionary(Document doc)
		{
			PdfDictionary enc = PdfFactory.CreateDictionary();
			// The document id is taken from doc before U is built, because U depends on the key
			// and the key includes this id.
			_documentId = doc.RawContent;
			enc["V"] = PDF.CreateNumber(2);
			enc["O"] = (PdfObject)PDF.CreateString(OValue);
			enc["U"] = (PdfObject)PDF.CreateString(UValue);
			enc["R"] = PDF.CreateNumber(RevisionNumber);
			// The unchecked cast writes the permission bits back as a signed number, the reverse
			// of the conversion in the reading constructor.
			enc["P"] = PDF.CreateNumber(unchecked((int)Permissions));
			enc["Length"] = PDF.CreateNumber(KeyLength);
			enc["Filter"] = (PdfObject)PDF.CreateName("Standard");
			return enc;
		}

		private byte[] OValue
		{
			get
			{
				if (_oValue == null)
				{
					// The key length in bytes: 128 bits gives 16, and revisions 2 and below force
					// 5.
					int length = KeyLength / 8;

					// The RC4 key is the MD5 of the padded owner password, rehashed 50 more times
					// at revision 3 and above.
					byte[] hashCode = _md5csp.ComputeHash(PadPassword(OwnerPassword));
					if (RevisionNumber >= 3)
					{
						for (int i = 0; i < 50; i++)
							hashCode = _md5csp.ComputeHash(hashCode);
					}

					if (RevisionNumber <= 2)
						length = 5;
					byte[] hashCode2 = PadPassword(UserPassword);
					int v = RevisionNumber >= 3 ? 20 : 1;
					// Encrypts the padded user password in place. At revision 2 and below this
					// happens once. At revision 3 and above it runs 20 passes, with each key byte
					// XORed with the pass number 0 to 19.
					for (byte i = 0;
						i < v;
						i++)
					{
						byte[] key = new byte[length];
						for (int j = 0; j < length; j++)
							key[j] = (byte)(hashCode[j] ^ i);
						Rc4Transform rc4 = new Rc4Transform(key);
						rc4.TransformBlock(
							hashCode2, 0, hashCode2.Length, hashCode2, 0);
					}
					_oValue = hashCode2;
				}
				return _oValue;
			}
		}

		private byte[] EncryptionKey
		{
			get
			{
				// The key is cut from a 16-byte MD5 hash, so KeyLength must not exceed 128 bits.
				int length = KeyLength / 8;
				if (_encryptionKey == null)
				{
					if (RevisionNumber <= 2)
						length = 5;

					byte[] pwd = PadPassword(UserPassword);
					pwd = CodecUtils.Concat(pwd, OValue);
					// BitConverter writes the permissions in machine byte order, which is
					// little-endian on common platforms.
					pwd = CodecUtils.Concat(pwd, BitConverter.GetBytes((uint)Permissions));
					pwd = CodecUtils.Concat(pwd, DocumentId);
					if (RevisionNumber >= 3 && EncryptMetadata == false)
						pwd = CodecUtils.Concat(pwd, new byte[] { 0xff, 0xff, 0xff, 0xff });
					byte[] hash = _md5csp.ComputeHash(pwd);
					if (RevisionNumber >= 3)
						for (int i = 0; i < 50; i++)
							hash = _md5csp.ComputeHash(hash);
					// Keeps the leading bytes of the final hash: 5 at revision 2, or 16 for a
					// 128-bit key.
					_encryptionKey = new byte[length];
					for (int i = 0; i < length; i++)
						_encryptionKey[i] = hash[i];
				}
				return _encryptionKey;
			}
		}

		/// <summary>
		/// Padding string used for passwords shorter than 32 bytes.
		/// </summary>
		private static byte[] PasswordPadding =
		{
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
			0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
			0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
		};

		/// <summary>
		/// Pads or truncates the password to exactly 32 bytes.
		/// </summary>
		private static byte[] PadPassword(string password)
		{
			// A shorter password keeps its bytes and takes the first 32 minus length padding
			// bytes, so a 5-character password gets 27. The fill assumes GetBytes returns one byte
			// per character.
			byte[] pwd = new byte[32];
			if (password.Length <= 32)
			{
				CodecUtils.GetBytes(password).CopyTo(pwd, 0);
				for (int i = 0; i < 32 - password.Length; i++)
					pwd[password.Length + i] = PasswordPadding[i];
			}
			else
			{
				// A longer password is cut to 32 characters, and the cast reduces each one to its
				// low byte.
				for (int i = 0; i < 32; i++)
					pwd[i] = (byte)password[i];
			}
			return pwd;
		}

		private byte[] ComputeObjectKey(int objID, int genNum)
		{
			byte[] oID = BitConverter.GetBytes(objID);
			byte[] key = EncryptionKey;
			// Appends the three low bytes of the object number and the two low bytes of the
			// generation number. On little-endian machines these are the first bytes from
			// BitConverter.
			key = CodecUtils.Concat(key, new[] { oID[0], oID[1], oID[2] } );

			byte[] gID = BitConverter.GetBytes(genNum);
			key = CodecUtils.Concat(key, new[] { gID[0], gID[1] } );

			key = _md5csp.ComputeHash(key);

			// Uses the key length plus 5, capped at 16: a 5-byte key gives 10 bytes and a 16-byte
			// key gives 16.
			byte[] encryptKey = new byte[System.Math.Min(EncryptionKey.Length + 5, 16)];
			for (int i = 0; i < encryptKey.Length; i++)
				encryptKey[i] = key[i];
			return encryptKey;
		}

		private bool CheckUserPassword(string pass)
		{
			// The trial handler gets the same parameters and stored O but the candidate password,
			// so its computed U can be compared with the stored one.
			StandardSecurityHandler eh = new StandardSecurityHandler();
			eh._r = _r;
			eh._documentId = _documentId;
			eh._length = _length;
			eh._oValue = _oValue;
			eh._p = _p;
			eh._v = _v;
			eh._encryptMetadata = _encryptMetadata;

			eh._userPassword = pass;

			// Here UValue returns the U read from the dictionary, while eh computes its own.
			byte[] hashCode1 = UValue;
			byte[] hashCode2 = eh.UValue;
			// At revision 3 and above only the first 16 bytes are compared, because the computed
			// value ends in 16 filler bytes.
			int count = _r >= 3 ? 16 : hashCode1.Length;
			if (hashCode2.Length != hashCode1.Length)
				return false;
			for (int i = 0; i < count; i++)
			{
				if (hashCode1[i] != hashCode2[i])
					return false;
			}
			return true;
		}

		private byte[] UValue
		{
			get
			{
				int length = KeyLength / 8;
				if (_uValue == null)
				{
					// Revisions 2 and below encrypt the padding bytes with the document key.
					if (RevisionNumber <= 2)
					{
						Rc4Transform rc4 = new Rc4Transform(EncryptionKey);
						_uValue = rc4.TransformFinalBlock(
							PasswordPadding, 0, PasswordPadding.Length
						);
					}
					else if (RevisionNumber >= 3)
					{
						byte[] hashCode = PasswordPadding.Clone() as byte[];
						hashCode = CodecUtils.Concat(hashCode, DocumentId);
						// Takes the MD5 of the padding plus the document id, then runs 20 in-place
						// RC4 passes with the key XORed by the pass number.
						hashCode = _md5csp.ComputeHash(hashCode);
						byte[] key = new byte[length];
						for (byte i = 0; i < 20; i++)
						{
							for (int j = 0; j < length; j++)
								key[j] = (byte)(EncryptionKey[j] ^ i);
							Rc4Transform rc4 = new Rc4Transform(key);
							rc4.TransformBlock(
								hashCode, 0, hashCode.Length, hashCode, 0);
						}
						// Appends 16 zero bytes to the 16-byte hash, giving a 32-byte result.
						_uValue = CodecUtils.Concat(hashCode, new byte[16]);
					}
				}
				return _uValue;
			}
		}
		/// <summary>
		/// Lazily filled caches, each computed once from the fields current at its first use.
		/// </summary>
		private byte[] _encryptionKey;
		private byte[] _oValue;
		private byte[] _uValue;
		private string _userPassword;
		private string _ownerPassword;
		private byte[] _documentId;
	}
}
