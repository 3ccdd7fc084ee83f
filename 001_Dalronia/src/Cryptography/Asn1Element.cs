/*
 * Models a tag-length-value element tree. The byte[] constructor parses an encoding into a tag and
 * a copy of the content. When tag bit 0x20 (constructed) is set, it also reads child elements
 * through ReadChildren and ReadHeader. Elements can also be built by hand from a tag and Add, and
 * GetBytes turns the tree back into bytes. GetBytes takes the content from contentBytes when
 * present, otherwise from the joined child encodings, which it then stores in contentBytes, so
 * children added after that call no longer reach the output. The indexer and Element return null
 * instead of throwing for a missing child.
 */
using System;
using System.Collections;

namespace Dalronia.Cryptography
{
	internal class Asn1Element
	{
		protected byte tag;

		/// <summary>
		/// Content bytes without tag and length; null until set, parsed, or filled by GetBytes from
		/// the children.
		/// </summary>
		protected byte[] contentBytes;

		/// <summary>
		/// Child elements in order; stays null until the first Add, and Count treats null as zero.
		/// </summary>
		protected ArrayList children;

		public Asn1Element() : this(0, null)
		{
		}

		public Asn1Element(byte tag) : this(tag, null)
		{
		}

		public Asn1Element(byte tag, byte[] data)
		{
			this.tag = tag;
			this.contentBytes = data;
		}

		public Asn1Element(byte[] encoded)
		{
			if (encoded == null || encoded.Length < 2)
			{
				throw new ArgumentException("Invalid ASN1");
			}
			this.tag = encoded[0];
			int lengthByteCount = 0;
			int contentLength = encoded[1];
			// A length byte above 128 gives the count of length bytes that follow, read
			// big-endian: for 0x82 0x01 0x2C that is 2 bytes and 1*256+44 = 300.
			if (contentLength > 128)
			{
				lengthByteCount = contentLength - 128;
				if (lengthByteCount > 4 || encoded.Length < 2 + lengthByteCount)
				{
					throw new ArgumentException("Invalid ASN1");
				}
				contentLength = 0;
				for (int i = 0; i < lengthByteCount; i++)
				{
					contentLength *= 256;
					contentLength += encoded[i + 2];
				}
			}
			// Four length bytes can overflow int into a negative value, which is rejected here
			// along with a length that runs past the input.
			if (contentLength < 0 || contentLength > encoded.Length - 2 - lengthByteCount)
			{
				throw new ArgumentException("Invalid ASN1");
			}
			this.contentBytes = new byte[contentLength];
			Array.Copy(encoded, 2 + lengthByteCount, this.contentBytes, 0, contentLength);
			if ((this.tag & 32) == 32)
			{
				// Children are read from the original array starting at the content offset, not
				// from the copied content.
				int position = 2 + lengthByteCount;
				this.ReadChildren(encoded, ref position, position + contentLength);
			}
		}

		public int Count
		{
			get
			{
				if (this.children == null)
				{
					return 0;
				}
				return this.children.Count;
			}
		}

		public byte Tag
		{
			get
			{
				return this.tag;
			}
		}

		public int Length
		{
			get
			{
				if (this.contentBytes != null)
				{
					return this.contentBytes.Length;
				}
				return 0;
			}
		}

		public byte[] Value
		{
			get
			{
				if (this.contentBytes == null)
				{
					// With no stored content, GetBytes builds it from the children and caches it
					// in contentBytes.
					this.GetBytes();
				}
				if (this.contentBytes == null)
				{
					return new byte[0];
				}
				// Returns a copy, so callers can't change the stored content; the setter also
				// stores a copy and ignores null.
				return (byte[])this.contentBytes.Clone();
			}
			set
			{
				if (value != null)
				{
					this.contentBytes = (byte[])value.Clone();
				}
			}
		}

		private bool BytesEqual(byte[] first, byte[] second)
		{
			// Arrays of different length are unequal; otherwise every byte must match.
			bool flag = first.Length == second.Length;
			if (flag)
			{
				for (int i = 0; i < first.Length; i++)
				{
					if (first[i] != second[i])
					{
						return false;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Compares the whole encoding, tag and length included, whereas MatchesContent compares
		/// the content bytes only.
		/// </summary>
		public bool Equals(byte[] other)
		{
			return this.BytesEqual(this.GetBytes(), other);
		}

		public bool MatchesContent(byte[] content)
		{
			return this.BytesEqual(this.contentBytes, content);
		}

		/// <summary>
		/// Null is ignored; the argument is returned so the caller can go on filling the new child.
		/// </summary>
		public virtual Asn1Element Add(Asn1Element element)
		{
			if (element != null)
			{
				if (this.children == null)
				{
					this.children = new ArrayList();
				}
				this.children.Add(element);
			}
			return element;
		}

		public virtual byte[] GetBytes()
		{
			byte[] content = null;
			if (this.contentBytes != null)
			{
				content = this.contentBytes;
			}
			else if (this.Count > 0)
			{
				int totalLength = 0;
				ArrayList childEncodings = new ArrayList();
				foreach (Asn1Element child in this.children)
				{
					byte[] bytes = child.GetBytes();
					childEncodings.Add(bytes);
					totalLength += bytes.Length;
				}
				content = new byte[totalLength];
				int offset = 0;
				for (int i = 0; i < this.children.Count; i++)
				{
					byte[] childBytes = (byte[])childEncodings[i];
					Array.Copy(childBytes, 0, content, offset, childBytes.Length);
					offset += childBytes.Length;
				}
			}
			byte[] encoded;
			int lengthByte = 0;
			int contentLength;
			if (content != null)
			{
				contentLength = content.Length;
				// Up to 127 fits in the length byte itself; 128 to 255 uses 0x81 plus one byte;
				// larger lengths use 0x82 plus two big-endian bytes, so 300 becomes 0x82 0x01
				// 0x2C.
				if (contentLength > 127)
				{
					if (contentLength < 256)
					{
						encoded = new byte[3 + contentLength];
						Array.Copy(content, 0, encoded, 3, contentLength);
						lengthByte += 129;
						encoded[2] = (byte)contentLength;
					}
					else
					{
						encoded = new byte[4 + contentLength];
						Array.Copy(content, 0, encoded, 4, contentLength);
						lengthByte += 130;
						encoded[2] = (byte)(contentLength / 256);
						encoded[3] = (byte)(contentLength % 256);
					}
				}
				else
				{
					encoded = new byte[2 + contentLength];
					Array.Copy(content, 0, encoded, 2, contentLength);
					lengthByte = contentLength;
				}
				if (this.contentBytes == null)
				{
					this.contentBytes = content;
				}
			}
			else
			{
				// With neither content nor children the result is just the tag and a zero length.
				encoded = new byte[2];
			}
			encoded[0] = this.tag;
			encoded[1] = (byte)lengthByte;
			return encoded;
		}

		protected void ReadChildren(byte[] data, ref int pos, int total)
		{
			// At least two bytes must remain, for a tag and a length byte, before another child is
			// read.
			while (pos < total - 1)
			{
				byte childTag;
				int len;
				byte[] content;
				this.ReadHeader(data, ref pos, out childTag, out len, out content);
				Asn1Element child = this.Add(new Asn1Element(childTag, content));
				if ((childTag & 32) == 32)
				{
					// A copy of pos is passed so the recursion doesn't move this loop's position;
					// pos instead skips the child's content by len.
					int childPos = pos;
					child.ReadChildren(data, ref childPos, childPos + len);
				}
				pos += len;
			}
		}

		protected void ReadHeader(byte[] data, ref int pos, out byte elementTag, out int len, out byte[] content)
		{
			// On return pos points at the first content byte, past the tag and length bytes.
			int tagByte = data[pos++];
			elementTag = (byte)tagByte;
			int lengthByte = data[pos++];
			len = lengthByte;
			if ((len & 128) == 128)
			{
				byte lengthByteCount = (byte)(len & 127);
				if (lengthByteCount > 4 || pos + lengthByteCount > data.Length)
				{
					throw new ArgumentException("Invalid ASN1");
				}
				len = 0;
				for (int i = 0; i < lengthByteCount; i++)
				{
					len *= 256;
					// Parsing the byte's decimal text yields the byte's own value, 0 to 255.
					len += int.Parse(data[pos++].ToString());
				}
			}
			// The content must fit between pos and the end of data.
			if (len < 0 || len > data.Length - pos)
			{
				throw new ArgumentException("Invalid ASN1");
			}
			content = new byte[len];
			Array.Copy(data, pos, content, 0, len);
		}

		public Asn1Element this[int index]
		{
			get
			{
				try
				{
					// A null children list or a negative index throws inside the try and ends as
					// null.
					if (index >= this.children.Count)
					{
						return null;
					}
					return (Asn1Element)this.children[index];
				}
				catch
				{
				}
				return null;
			}
		}

		public Asn1Element Element(int index, byte expectedTag)
		{
			try
			{
				if (index >= this.children.Count)
				{
					return null;
				}
				Asn1Element element = (Asn1Element)this.children[index];
				if (element.Tag == expectedTag)
				{
					return element;
				}
				return null;
			}
			catch
			{
			}
			return null;
		}
	}
}
