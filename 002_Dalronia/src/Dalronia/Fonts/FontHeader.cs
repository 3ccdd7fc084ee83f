/*
 * Parses a fixed 54-byte header from a stream into read-only fields, and Save writes the same
 * fields back in the same order and widths, so the header keeps its layout when it is read and
 * saved again. The CffMember properties expose each field, and Save does not use its stamp
 * argument.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
	internal class FontHeader : IFontWriter
	{

		double version;
		int dataLength;
		int flags;
		int xHeight;
		int style;
		int weight;
		int capHeight;
		int leading;
		string fontName;
		string fontCode;
		string fileName;
		int extraA;
		int extraB;
		int reservedA;
		int reservedB;

		public FontHeader(Stream stream)
		{
			// The fields sit back to back. The value at offset 0 takes four bytes because the next
			// field starts at 4, six 16-bit words fill offsets 8 to 19, the three strings run 20
			// to 35, 36 to 43 and 44 to 49, and bytes 50 to 53 hold the four single-byte values.
			byte[] aBytes = new byte[54];
			stream.Read(aBytes, 0, 54);

			version = FontReader.n4581(aBytes);
			dataLength = (int)FontReader.ReadUInt32(aBytes, 4);
			flags = (int)FontReader.ReadUInt16(aBytes, 8);
			xHeight = (int)FontReader.ReadUInt16(aBytes, 10);
			style = (int)FontReader.ReadUInt16(aBytes, 12);
			weight = (int)FontReader.ReadUInt16(aBytes, 14);
			capHeight = (int)FontReader.ReadUInt16(aBytes, 16);
			leading = (int)FontReader.ReadUInt16(aBytes, 18);
			fontName = Utils.n43F7(aBytes, 20, 16);
			fontCode = Utils.n43F7(aBytes, 36, 8);
			fileName = Utils.n43F7(aBytes, 44, 6);
			extraA = FontReader.n4B25(aBytes, 50);
			extraB = FontReader.n4B25(aBytes, 51);
			reservedA = aBytes[52];
			reservedB = aBytes[53];
		}

		[CffMember]
		public double Version
		{
			get { return version; }
		}

		[CffMember]
		public int DataLength
		{
			get { return dataLength; }
		}

		[CffMember]
		public int Flags
		{
			get { return flags; }
		}

		[CffMember]
		public int XHeight
		{
			get { return xHeight; }
		}

		[CffMember]
		public int Style
		{
			get { return style; }
		}

		[CffMember]
		public int Weight
		{
			get { return weight; }
		}

		[CffMember]
		public int CapHeight
		{
			get { return capHeight; }
		}

		[CffMember]
		public int Leading
		{
			get { return leading; }
		}

		[CffMember]
		public string FontName
		{
			get { return fontName; }
		}

		[CffMember]
		public string FontCode
		{
			get { return fontCode; }
		}

		[CffMember]
		public string FileName
		{
			get { return fileName; }
		}

		[CffMember]
		public int ExtraA
		{
			get { return extraA; }
		}

		[CffMember]
		public int ExtraB
		{
			get { return extraB; }
		}

		[CffMember]
		public int ReservedA
		{
			get { return reservedA; }
		}

		[CffMember]
		public int ReservedB
		{
			get { return reservedB; }
		}

		public void Save(Stream stream, IFontStamp stamp)
		{

			// This order must match the constructor's reads exactly. The (uint) casts keep the bit
			// pattern of the int fields.
			FontWriter.n4B26(stream, version);
			FontWriter.n4901(stream, (uint)dataLength);
			FontWriter.WriteUInt16(stream, (uint)flags);
			FontWriter.WriteUInt16(stream, (uint)xHeight);
			FontWriter.WriteUInt16(stream, (uint)style);
			FontWriter.WriteUInt16(stream, (uint)weight);
			FontWriter.WriteUInt16(stream, (uint)capHeight);
			FontWriter.WriteUInt16(stream, (uint)leading);
			byte[] aBytes = Utils.n2103(fontName);
			stream.Write(aBytes, 0, aBytes.Length);
			aBytes = Utils.n2103(fontCode);
			stream.Write(aBytes, 0, aBytes.Length);
			aBytes = Utils.n2103(fileName);
			stream.Write(aBytes, 0, aBytes.Length);
			FontWriter.n21BB(stream, extraA);
			FontWriter.n21BB(stream, extraB);
			stream.WriteByte((byte)reservedA);
			stream.WriteByte((byte)reservedB);

		}

	}

}
