/*
 * Wraps a SEQUENCE (tag 48) holding an object identifier (tag 6) and an optional context-specific
 * [0] element (tag 160). The Asn1Element constructor checks that shape and keeps the [0] element
 * as Content, and Encode builds a new sequence from the type string and that content.
 */
using System;

namespace Dalronia.Cryptography
{
	internal class ContentInfo
	{
		private string contentType;

		private Asn1Element content;

		public Asn1Element Encoded
		{
			get
			{
				return this.Encode();
			}
		}

		public ContentInfo()
		{
			// The default content is an empty constructed [0] element to which callers can add
			// children.
			this.content = new Asn1Element(160);
		}

		public ContentInfo(string contentType) : this()
		{
			this.contentType = contentType;
		}

		public ContentInfo(byte[] encoded) : this(new Asn1Element(encoded))
		{
		}

		public ContentInfo(Asn1Element element)
		{
			if (element.Tag != 48 || (element.Count < 1 || element.Count > 2))
			{
				throw new ArgumentException("Invalid ASN1");
			}
			if (element[0].Tag != 6)
			{
				throw new ArgumentException("Invalid contentType");
			}
			this.contentType = Asn1Strings.DecodeObjectIdentifier(element[0]);
			// With only one child, the content stays null.
			if (element.Count > 1)
			{
				if (element[1].Tag != 160)
				{
					throw new ArgumentException("Invalid content");
				}
				this.content = element[1];
			}
		}

		public Asn1Element Content
		{
			get
			{
				return this.content;
			}
		}

		public string ContentType
		{
			get
			{
				return this.contentType;
			}
			set
			{
				this.contentType = value;
			}
		}

		internal Asn1Element Encode()
		{
			Asn1Element element = new Asn1Element(48);
			element.Add(Asn1Strings.EncodeObjectIdentifier(this.contentType));
			// Content with no children is left out, including the default empty [0].
			if (this.content != null && this.content.Count > 0)
			{
				element.Add(this.content);
			}
			return element;
		}

		public byte[] GetBytes()
		{
			return this.Encode().GetBytes();
		}
	}
}
