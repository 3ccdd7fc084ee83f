/*
 * Parses a versioned table of font metrics and flags from a stream in several sequential reads,
 * keeps each value in a field or in the shared FontMetricsBlock, and Save writes them back in the
 * same order. The version decides how much of the tail exists: version 0 stops after the three
 * words that follow the vendor bytes, version 1 adds WinAscent through CodePageRanges, and version
 * 2 or higher adds five more words. Getters for these later fields return -1, or null for
 * CodePageRanges, when the version is too low, while the setters always store the value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EmbeddingLicense = Dalronia.Fonts.FontEmbeddingPermissions;

namespace Dalronia.Fonts
{
	internal class OS2Table : IFontWriter
	{
		/// <summary>
		/// Read from an unsigned 16-bit word and held as a double. Save truncates it back to an
		/// integer, so a fractional value is not kept.
		/// </summary>
		double version;
		int avgCharWidth = 0;
		int weightClass;
		int widthClass;
		EmbeddingLicense embedding;
		int familyClass;
		Panose panose;
		VendorId vendor;
		int typoAscender;
		int typoDescender;
		int typoLineGap;
		int winAscent;
		int winDescent;
		int codePageLow;
		int codePageHigh;
		int lastCharIndex;
		/// <summary>
		/// Holds the ten signed words from offsets 10 to 28. The Subscript, Superscript and
		/// Strikeout properties read and write its fields directly, so replacing it through Metrics
		/// changes all ten values at once.
		/// </summary>
		FontMetricsBlock metrics = new FontMetricsBlock();
		uint[] unicodeRanges = new uint[4];
		uint[] codePageRanges = new uint[2];
		int xHeight;
		int capHeight;
		int defaultChar;
		int breakChar;
		int maxContext;

		public OS2Table(Stream stream)
		{

			// One 34-byte buffer is reused: the first read fills 32 bytes, a later read puts 16
			// bytes of ranges at its front, and then a new array replaces it for the vendor and
			// the tail.
			byte[] aBytes = new byte[34];

			stream.Read(aBytes, 0, 32);

			version = (int)FontReader.ReadUInt16(aBytes);
			avgCharWidth = FontReader.ReadInt16(aBytes, 2);
			weightClass = (int)FontReader.ReadUInt16(aBytes, 4);
			widthClass = (int)FontReader.ReadUInt16(aBytes, 6);
			embedding = new EmbeddingLicense(FontReader.ReadInt16(aBytes, 8));
			metrics.n208F = FontReader.ReadInt16(aBytes, 10);
			metrics.n2090 = FontReader.ReadInt16(aBytes, 12);
			metrics.n2091 = FontReader.ReadInt16(aBytes, 14);
			metrics.n2092 = FontReader.ReadInt16(aBytes, 16);
			metrics.n2093 = FontReader.ReadInt16(aBytes, 18);
			metrics.n2094 = FontReader.ReadInt16(aBytes, 20);
			metrics.n2095 = FontReader.ReadInt16(aBytes, 22);
			metrics.n2096 = FontReader.ReadInt16(aBytes, 24);
			metrics.n2097 = FontReader.ReadInt16(aBytes, 26);
			metrics.n2098 = FontReader.ReadInt16(aBytes, 28);
			familyClass = FontReader.ReadInt16(aBytes, 30);

			byte[] panoseBytes = new byte[10];
			stream.Read(panoseBytes, 0, 10);
			panose = new Panose(panoseBytes);

			stream.Read(aBytes, 0, 16);

			unicodeRanges[0] = FontReader.ReadUInt32(aBytes); ;
			unicodeRanges[1] = FontReader.ReadUInt32(aBytes, 4);
			unicodeRanges[2] = FontReader.ReadUInt32(aBytes, 8);
			unicodeRanges[3] = FontReader.ReadUInt32(aBytes, 12);

			aBytes = new byte[4];
			stream.Read(aBytes, 0, 4);
			vendor = new VendorId(aBytes);

			// The tail is 34 bytes, which fits version 2: three words at 0 to 5, five words at 6
			// to 15, two 32-bit ranges at 16 to 23 and five words at 24 to 33. All 34 bytes are
			// read before any version check.
			aBytes = new byte[34];
			stream.Read(aBytes, 0, 34);

			// The first three words are unsigned: fsSelection, first and last char index (see
			// FontConverter.CreateOS2Table); the signed typographic metrics follow from offset 6.
			typoAscender = (int)FontReader.ReadUInt16(aBytes);
			typoDescender = (int)FontReader.ReadUInt16(aBytes, 2);
			typoLineGap = (int)FontReader.ReadUInt16(aBytes, 4);


			// Returning here leaves the later fields at 0, and for version 0 their getters report
			// -1 rather than that 0.
			if (version == 0) return;

			winAscent = FontReader.ReadInt16(aBytes, 6);
			winDescent = FontReader.ReadInt16(aBytes, 8);
			codePageLow = FontReader.ReadInt16(aBytes, 10);
			codePageHigh = FontReader.ReadInt16(aBytes, 12);
			lastCharIndex = FontReader.ReadInt16(aBytes, 14);

			codePageRanges[0] = FontReader.ReadUInt32(aBytes, 16);
			codePageRanges[1] = FontReader.ReadUInt32(aBytes, 20);

			// Any version above 1, including 3 or 4, continues and reads the version 2 fields.
			if (version == 1) return;

			xHeight = FontReader.ReadInt16(aBytes, 24);
			capHeight = FontReader.ReadInt16(aBytes, 26);
			defaultChar = FontReader.ReadInt16(aBytes, 28);
			breakChar = FontReader.ReadInt16(aBytes, 30);
			maxContext = FontReader.ReadInt16(aBytes, 32);
		}

		/// <summary>
		/// Leaves panose, vendor and embedding null, so all three must be set before Save. The
		/// range arrays and the metrics block start at zero.
		/// </summary>
		public OS2Table()
		{ }

		public FontMetricsBlock Metrics
		{
			get { return metrics; }
			set { metrics = value; }
		}

		[CffMember]
		public double Version
		{
			get { return version; }
			set { version = value; }
		}

		[CffMember]
		public int AvgCharWidth
		{
			get { return avgCharWidth; }
			set { avgCharWidth = value; }
		}

		[CffMember]
		public int WeightClass
		{
			get { return weightClass; }
			set { weightClass = value; }
		}

		[CffMember]
		public int WidthClass
		{
			get { return widthClass; }
			set { widthClass = value; }
		}

		[CffMember]
		public EmbeddingLicense Embedding
		{
			get { return embedding; }
			set { embedding = value; }
		}

		[CffMember]
		public int SubscriptXSize
		{
			get { return metrics.n208F; }
			set { metrics.n208F = value; }
		}

		[CffMember]
		public int SubscriptYSize
		{
			get { return metrics.n2090; }
			set { metrics.n2090 = value; }
		}

		[CffMember]
		public int SubscriptXOffset
		{
			get { return metrics.n2091; }
			set { metrics.n2091 = value; }
		}

		[CffMember]
		public int SubscriptYOffset
		{
			get { return metrics.n2092; }
			set { metrics.n2092 = value; }
		}

		[CffMember]
		public int SuperscriptXSize
		{
			get { return metrics.n2093; }
			set { metrics.n2093 = value; }
		}

		[CffMember]
		public int SuperscriptYSize
		{
			get { return metrics.n2094; }
			set { metrics.n2094 = value; }
		}

		[CffMember]
		public int SuperscriptXOffset
		{
			get { return metrics.n2095; }
			set { metrics.n2095 = value; }
		}

		[CffMember]
		public int SuperscriptYOffset
		{
			get { return metrics.n2096; }
			set { metrics.n2096 = value; }
		}

		[CffMember]
		public int StrikeoutSize
		{
			get { return metrics.n2097; }
			set { metrics.n2097 = value; }
		}

		[CffMember]
		public int StrikeoutPosition
		{
			get { return metrics.n2098; }
			set { metrics.n2098 = value; }
		}

		[CffMember]
		public int FamilyClass
		{
			get { return familyClass; }
			set { familyClass = value; }
		}

		[CffMember]
		public Panose PanoseNumber
		{
			get { return panose; }
			set { panose = value; }
		}

		[CffMember]
		public uint[] UnicodeRanges
		{
			get { return unicodeRanges; }
			set { unicodeRanges = value; }
		}

		[CffMember]
		public VendorId Vendor
		{
			get { return vendor; }
			set { vendor = value; }
		}

		[CffMember]
		public int TypoAscender
		{
			get { return typoAscender; }
			set { typoAscender = value; }
		}

		[CffMember]
		public int TypoDescender
		{
			get { return typoDescender; }
			set { typoDescender = value; }
		}

		[CffMember]
		public int TypoLineGap
		{
			get { return typoLineGap; }
			set { typoLineGap = value; }
		}

		[CffMember(1)]
		public int WinAscent
		{
			get
			{
				if (version > 0)
					return winAscent;
				return -1;
			}

			// Setting this on a version 0 table is accepted, but Save never writes it; Version
			// must be 1 or higher for it to be saved.
			set { winAscent = value; }
		}

		[CffMember(1)]
		public int WinDescent
		{
			get
			{
				if (version > 0)
					return winDescent;
				return -1;
			}

			set { winDescent = value; }
		}

		[CffMember(1)]
		public int CodePageLow
		{
			get
			{
				if (version > 0)
					return codePageLow;
				return -1;
			}

			set { codePageLow = value; }
		}

		[CffMember(1)]
		public int CodePageHigh
		{
			get
			{
				if (version > 0)
					return codePageHigh;
				return -1;
			}

			set { codePageHigh = value; }
		}

		[CffMember(1)]
		public int LastCharIndex
		{
			get
			{
				if (version > 0)
					return lastCharIndex;
				return -1;
			}

			set { lastCharIndex = value; }
		}

		[CffMember(1)]
		public uint[] CodePageRanges
		{
			get
			{
				if (version > 0)
					return codePageRanges;
				// Returns null rather than the array, so callers need a null check when the
				// version is 0.
				return null;
			}

			set { codePageRanges = value; }
		}

		[CffMember(2)]
		public int XHeight
		{
			get
			{
				if (version < 2)
					return -1;
				return xHeight;
			}

			// As with the other version 2 fields, the stored value stays in memory whatever the
			// version, but Save writes it only when the version is 2 or higher.
			set { xHeight = value; }
		}

		[CffMember(2)]
		public int CapHeight
		{
			get
			{
				if (version < 2)
					return -1;
				return capHeight;
			}

			set { capHeight = value; }
		}

		[CffMember(2)]
		public int DefaultChar
		{
			get
			{
				if (version < 2)
					return -1;
				return defaultChar;
			}

			set { defaultChar = value; }
		}

		[CffMember(2)]
		public int BreakChar
		{
			get
			{
				if (version < 2)
					return -1;
				return breakChar;
			}

			set { breakChar = value; }
		}

		[CffMember(2)]
		public int MaxContext
		{
			get
			{
				if (version < 2)
					return -1;
				return maxContext;
			}

			set { maxContext = value; }
		}

		public void Save(Stream stream, IFontStamp stamp)
		{
			// For version 0 the output is 68 bytes: 32 of words, 10 of panose, 16 of ranges, 4 of
			// vendor and 6 of words. Version 1 adds 18 bytes for 86, and version 2 or higher adds
			// 10 more for 96, the same total the constructor reads.
			FontWriter.WriteUInt16(stream, (UInt32)version);
			FontWriter.WriteInt16(stream, avgCharWidth);
			FontWriter.WriteUInt16(stream, (uint)weightClass);
			FontWriter.WriteUInt16(stream, (uint)widthClass);
			// Writes the Permissions value of the object the constructor built from the signed
			// word at offset 8.
			FontWriter.WriteInt16(stream, embedding.Permissions);
			FontWriter.WriteInt16(stream, metrics.n208F);
			FontWriter.WriteInt16(stream, metrics.n2090);
			FontWriter.WriteInt16(stream, metrics.n2091);
			FontWriter.WriteInt16(stream, metrics.n2092);
			FontWriter.WriteInt16(stream, metrics.n2093);
			FontWriter.WriteInt16(stream, metrics.n2094);
			FontWriter.WriteInt16(stream, metrics.n2095);
			FontWriter.WriteInt16(stream, metrics.n2096);
			FontWriter.WriteInt16(stream, metrics.n2097);
			FontWriter.WriteInt16(stream, metrics.n2098);
			FontWriter.WriteInt16(stream, familyClass);
			stream.Write(panose.GetValue(), 0, 10);
			// The setters accept any array, but these fixed indexes need unicodeRanges to hold at
			// least four entries and codePageRanges at least two.
			FontWriter.n4901(stream, unicodeRanges[0]); ;
			FontWriter.n4901(stream, unicodeRanges[1]);
			FontWriter.n4901(stream, unicodeRanges[2]);
			FontWriter.n4901(stream, unicodeRanges[3]);
			// Writes four bytes from IdBytes, which VendorId keeps as the same array it was given,
			// so an identifier shorter than four bytes throws here.
			stream.Write(vendor.IdBytes, 0, 4);
			FontWriter.WriteUInt16(stream, (uint)typoAscender);
			FontWriter.WriteUInt16(stream, (uint)typoDescender);
			FontWriter.WriteUInt16(stream, (uint)typoLineGap);
			if (version == 0) return;
			FontWriter.WriteInt16(stream, winAscent);
			FontWriter.WriteInt16(stream, winDescent);
			FontWriter.WriteInt16(stream, codePageLow);
			FontWriter.WriteInt16(stream, codePageHigh);
			FontWriter.WriteInt16(stream, lastCharIndex);
			FontWriter.n4901(stream, codePageRanges[0]);
			FontWriter.n4901(stream, codePageRanges[1]);
			if (version == 1) return;
			FontWriter.WriteInt16(stream, xHeight);
			FontWriter.WriteInt16(stream, capHeight);
			FontWriter.WriteInt16(stream, defaultChar);
			FontWriter.WriteInt16(stream, breakChar);
			FontWriter.WriteInt16(stream, maxContext);
		}

		/// <summary>
		/// Pairs the raw identifier bytes with a name found in a static table, and uses "[ unknown
		/// ]" when no entry matches.
		/// </summary>
		public class VendorId
		{
			public byte[] IdBytes;
			public string Name;

			/// <summary>
			/// Keys are four characters long, except for the few three-character ones. The static
			/// constructor fills the table once, and after that it is only read.
			/// </summary>
			private static Dictionary<string, string> knownVendors;

			static VendorId()
			{
				knownVendors = new Dictionary<string, string>();
				knownVendors["ACG "] = "AGFA Compugraphic";
				knownVendors["Adbe"] = "Adobe";
				knownVendors["Appl"] = "Apple";
				knownVendors["Alts"] = "Altsys";
				knownVendors["B? "] = "Bigelow & Holmes";
				knownVendors["Bert"] = "Berthold";
				knownVendors["Bits"] = "Bitstream";
				knownVendors["DTC "] = "Digital Typeface Corp.";
				knownVendors["HP "] = "Hewlett-Packard";
				knownVendors["IBM "] = "IBM";
				knownVendors["KATF"] = "Kingsley/ATF";
				knownVendors["Lans"] = "Lanston Type Co., Ltd.";
				knownVendors["LETR"] = "Letraset";
				knownVendors["Lino"] = "Linotype";
				knownVendors["Mono"] = "Monotype";
				knownVendors["MS "] = "Microsoft";
				knownVendors["QMSI"] = "QMS/Imagen";
				knownVendors["URW "] = "URW";
				knownVendors["ZSFT"] = "ZSoft";
			}

			public VendorId(byte[] idBytes)
			{
				IdBytes = idBytes;
				Name = LookupName(idBytes);
				if (Name == null)
					Name = "[ unknown ]";
			}

			private static string LookupName(byte[] idBytes)
			{
				string s;

				// Tries the string made from four bytes first, then the one made from three. A
				// three-character key therefore matches any identifier that starts with it; when
				// neither lookup matches, the result is null.
				string s1 = Utils.n43F7(idBytes, 0, 4);
				if (knownVendors.TryGetValue(s1, out s))
					return s;

				s1 = Utils.n43F7(idBytes, 0, 3);
				knownVendors.TryGetValue(s1, out s);
				return s;
			}

		}

	}

}
