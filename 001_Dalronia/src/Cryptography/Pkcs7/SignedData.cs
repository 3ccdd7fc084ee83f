/*
 * Reads a parsed SignedData structure lazily: the encapsulated content comes from child 2 and each
 * signer from the last child. Both are wrapped only on first request and then cached.
 * EncapsulatedContent exposes its first three children as two type strings and the raw data bytes.
 */
using Dalronia.Cryptography;
using System;
using System.Collections;

namespace Dalronia.Cryptography.Pkcs7
{
	internal class SignedData
	{
		private Asn1Element asn;

		private EncapsulatedContent encapsulated;

		public SignedData(byte[] data) : this(new Asn1Element(data))
		{
		}

		public SignedData(Asn1Element data)
		{
			this.asn = data;
			// Reserves one empty slot per child of data's last child (the signer set), so SignerCount
			// equals that set's child count.
			while (this.signerInfos.Count < data[data.Count - 1].Count)
			{
				this.signerInfos.Add(null);
			}
		}

		public EncapsulatedContent Encapsulated
		{
			get
			{
				if (this.encapsulated == null)
				{
					// Child 2 is used as is; its tag isn't checked.
					this.encapsulated = new EncapsulatedContent(this.asn[2]);
				}
				return this.encapsulated;
			}
		}

		public int SignerCount
		{
			get
			{
				return this.signerInfos.Count;
			}
		}

		public SignerInfo GetSignerInfo(int index)
		{
			if (this.signerInfos[index] == null)
			{
				// A signer's wrapper is built once and kept in its reserved slot; an index beyond
				// SignerCount throws from ArrayList.
				this.signerInfos[index] = new SignerInfo(this.asn[this.asn.Count - 1][index]);
			}
			return this.signerInfos[index] as SignerInfo;
		}

		/// <summary>
		/// Field initializers run before the constructor body, so the list exists when the
		/// constructor fills it.
		/// </summary>
		private ArrayList signerInfos = new ArrayList();
	}

	internal class EncapsulatedContent
	{
		private Asn1Element asn;

		public EncapsulatedContent(byte[] data) : this(new Asn1Element(data))
		{
		}

		public EncapsulatedContent(Asn1Element data)
		{
			this.asn = data;
		}

		public string ContentType
		{
			get
			{
				return Asn1Strings.DecodeObjectIdentifier(this.asn[0]);
			}
		}

		public string SecondaryContentType
		{
			get
			{
				return Asn1Strings.DecodeObjectIdentifier(this.asn[1]);
			}
		}

		public byte[] Data
		{
			get
			{
				return this.asn[2].Value;
			}
		}

		public byte[] ComputeDigest(byte[] data)
		{
			string secondaryContentType = this.SecondaryContentType;
			return null;
		}
	}

	internal class SignerInfo
	{
		public SignerInfo(Asn1Element data)
		{
			this.asn = data;
		}

		public SignerInfo(byte[] data) : this(new Asn1Element(data))
		{
		}

		private Asn1Element asn;
	}
}
