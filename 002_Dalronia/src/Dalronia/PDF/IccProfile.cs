/*
 * Reads an ICC profile header from a stream, front to back, into read-only fields exposed by
 * properties. The constructor takes big-endian fields in header order and rejects nonzero reserved
 * version bytes or a missing "acsp" signature. It then scans the tag table for the "desc" tag,
 * skips forward to it, and decodes the description either as a big-endian UTF-16 "mluc" record or
 * as an ASCII "desc" string. Every helper throws when the stream runs out, so a truncated profile
 * ends in an exception.
 */
namespace Dalronia.Pdf{
using System;
using System.IO;
using System.Text;
using FilterKind = Dalronia.PDF.RenderingIntent;

	public sealed class IccProfile{
		private readonly ProfileAttributeFlags attributes;
		private readonly int profileId;
		private readonly string cmmType;
		private readonly string colorSpace;
		private readonly string connectionSpace;
		private readonly string creator;
		private readonly string description;
		private readonly string profileClass;
		private readonly string deviceManufacturer;
		private readonly string deviceModel;
		private readonly ProfileFlags flags;
		private readonly float illuminantX;
		private readonly float illuminantY;
		private readonly float illuminantZ;
		private readonly string primaryPlatform;
		private readonly DateTime creationDate; /* Date & time of profile creation */
		private readonly FilterKind renderingIntent;
		private readonly int size; /* Size in bytes */
		private readonly int versionMajor; /* Major version */
		private readonly int versionMinor; /* Minor version */
		private Stream sourceStream;

		/// <summary>
		/// The stream must be positioned at the first byte of the profile, because every skip and
		/// offset below counts bytes from there.
		/// </summary>
		public IccProfile(Stream stream){
			sourceStream = stream;
			size = ReadUInt32(stream);
			cmmType = ReadString(stream, 4);
			versionMajor = ReadByte(stream);
			versionMinor = ReadByte(stream);
			int reserved1 = ReadByte(stream);
			int reserved2 = ReadByte(stream);
			if(reserved1 != 0 || reserved2 != 0){
				throw new Exception("Invalid ICC profile.");
			}
			profileClass = ReadString(stream, 4);
			colorSpace = ReadString(stream, 4);
			connectionSpace = ReadString(stream, 4);
			// The six 16-bit fields feed the DateTime constructor directly, so out-of-range values
			// such as month 0 make it throw ArgumentOutOfRangeException.
			creationDate = new DateTime(
				ReadUInt16(stream), //creationYear
				ReadUInt16(stream), //creationMonth
				ReadUInt16(stream), //creationDay
				ReadUInt16(stream), //creationHour
				ReadUInt16(stream), //creationMinute
				ReadUInt16(stream) //creationSecond
			);
			string signature = ReadString(stream, 4);
			if(!string.Equals(signature, "acsp")){
				throw new Exception("Invalid ICC profile.");
			}
			primaryPlatform = ReadString(stream, 4);
			flags = (ProfileFlags)ReadUInt32(stream);
			deviceManufacturer = ReadString(stream, 4);
			deviceModel = ReadString(stream, 4);
			// Four bytes are skipped so that the attribute flags come from the 32-bit field after
			// them.
			Skip(stream, 4);
			attributes = (ProfileAttributeFlags)ReadUInt32(stream);
			// A value outside 0 to 3 matches no case and leaves renderingIntent at its default.
			switch(ReadUInt32(stream)){
			case 0: renderingIntent = FilterKind.Perceptual;
				break;
			case 1: renderingIntent = FilterKind.RelativeColorimetric;
				break;
			case 2: renderingIntent = FilterKind.Saturation;
				break;
			case 3: renderingIntent = FilterKind.AbsoluteColorimetric;
				break;
			}
			illuminantX = ReadFixed(stream);
			illuminantY = ReadFixed(stream);
			illuminantZ = ReadFixed(stream);
			creator = ReadString(stream, 4);
			profileId = ReadUInt32(stream);
			// The 40 skipped bytes bring the stream to the 32-bit tag count, which ends 132 bytes
			// into the profile; that 132 reappears in the offset formula below.
			Skip(stream, 40);
			int tagCount = ReadUInt32(stream);
			int descriptionOffset = 0,
				descriptionLength = 0;
			// Each tag entry is 12 bytes: a four-character signature, a 32-bit offset and a 32-bit
			// length. Entries that don't match skip their remaining 8 bytes.
			for(int i = 0; i < tagCount; i++){
				if(string.Equals("desc", ReadString(stream, 4))){
					// The stored offset counts from the start of the profile, so the bytes already
					// consumed are subtracted to give a skip count: 132 for the header and tag
					// count, plus 12 for each entry up to and including this one. Example: with
					// "desc" as the first entry (i = 0) and a stored offset of 240, the skip is
					// 240 − 12 − 132 = 96 bytes.
					descriptionOffset = ReadUInt32(stream) - 12 * (i + 1) - 132;
					descriptionLength = ReadUInt32(stream);
					break;
				}
				Skip(stream, 8);
			}
			// A tag count of zero, no "desc" entry, a zero length, or an offset that works out to
			// zero all end here.
			if(descriptionOffset == 0 || descriptionLength == 0){
				throw new Exception("Invalid ICC profile - can not find profile description.");
			}
			Skip(stream, descriptionOffset);
			string descriptionType = ReadString(stream, 4);
			if(string.Equals("mluc", descriptionType)){
				// Reserved bytes, record count, record size and the first record's language and
				// country codes; its string length and offset (from the tag start, 28 bytes read) follow.
				Skip(stream, 16);
				descriptionLength = ReadUInt32(stream);
				Skip(stream, ReadUInt32(stream) - 28);
				// The length is in bytes, not characters: 10 bytes decode to 5 UTF-16 characters.
				// The method returns right after, so the "desc" branch below is not reached.
				byte[] text = new byte[descriptionLength];
				for(int i = 0; i < descriptionLength; i++){
					text[i] = (byte)ReadByte(stream);
				}
				description = Encoding.BigEndianUnicode.GetString(text);
				return;
			}
			if(!string.Equals("desc", descriptionType)){
				throw new Exception("Invalid ICC profile - can not find profile description.");
			}
			// For a "desc" tag, four bytes after the type are skipped and the next 32-bit field is
			// the ASCII count. The string is read one byte short of that count, which leaves out
			// its last byte (the terminator in the ICC layout).
			Skip(stream, 4);
			descriptionLength = ReadUInt32(stream);
			// Counts above 256 are rejected, which also bounds the buffer ReadString allocates.
			if(descriptionLength > 256){
				throw new Exception("Invalid ICC profile - description is too long");
			}
			description = ReadString(stream, descriptionLength - 1);
		}

		/// <summary>
		/// Wraps Stream.ReadByte, which returns −1 at end of stream, so every caller gets either a
		/// value from 0 to 255 or an exception.
		/// </summary>
		private static int ReadByte(Stream stream){
			int value = stream.ReadByte();
			if(value < 0){
				throw new Exception("More bytes expected while reading ICC profile");
			}
			return value;
		}

		/// <summary>
		/// Skips by reading and discarding bytes one at a time, so it needs no seeking; a zero or
		/// negative count skips nothing.
		/// </summary>
		private static void Skip(Stream stream, int count){
			for(int i = 0; i < count; i++){
				ReadByte(stream);
			}
		}

		/// <summary>
		/// Big-endian: bytes 00 00 01 F4 give 500. The result is a signed int, so a field with the
		/// top bit set comes back negative.
		/// </summary>
		private static int ReadUInt32(Stream stream){
			return ReadByte(stream) << 24 | ReadByte(stream) << 16 | ReadByte(stream) << 8 | ReadByte(stream);
		}

		private static int ReadUInt16(Stream stream){
			return ReadByte(stream) << 8 | ReadByte(stream);
		}

		/// <summary>
		/// A signed 16-bit whole part plus a 16-bit fraction divided by 65535.0. For example, bytes
		/// 00 01 80 00 give 1 + 32768/65535 ≈ 1.5.
		/// </summary>
		private static float ReadFixed(Stream stream){
			short integerPart = (short)ReadUInt16(stream);
			ushort fractionPart = (ushort)ReadUInt16(stream);
			return (float)(integerPart + fractionPart / 65535.0);
		}

		/// <summary>
		/// A single Stream.Read call must return all count bytes, or this throws; the bytes are
		/// then decoded as ASCII.
		/// </summary>
		private static string ReadString(Stream stream, int count){
			byte[] buffer = new byte[count];
			if(count != stream.Read(buffer, 0, count)){
				throw new Exception("More bytes expected while reading ICC profile");
			}
			return System.Text.Encoding.ASCII.GetString(buffer);
		}

		public string PrimaryPlatform{
			get{
				return primaryPlatform;
			}
		}

		public string ProfileClass{
			get{
				return profileClass;
			}
		}

		/// <summary>
		/// This enum and ProfileFlags are bit flags cast straight from 32-bit header fields, so any
		/// other set bits stay in the value without a name.
		/// </summary>
		[Flags]
		public enum ProfileAttributeFlags{
			Transparency = 0x1, 
			Matte = 0x2, 
		}

		[Flags]
		public enum ProfileFlags{
			Embedded = 0x1, 
			Independent = 0x2, 
		}

		public ProfileFlags Flags{
			get{
				return flags;
			}
		}

		public string DeviceManufacturer{
			get{
				return deviceManufacturer;
			}
		}

		public string DeviceModel{
			get{
				return deviceModel;
			}
		}

		public string ColorSpace{
			get{
				// Trims padding, so a signature such as "RGB " comes back as "RGB"; the other
				// signature properties are returned untrimmed.
				return colorSpace.Trim();
			}
		}

		public DateTime CreationDate{
			get{
				return creationDate;
			}
		}

		public string ConnectionSpace{
			get{
				return connectionSpace;
			}
		}

		public int VersionMinor{
			get{
				return versionMinor;
			}
		}

		public int VersionMajor{
			get{
				return versionMajor;
			}
		}

		public string CmmType{
			get{
				return cmmType;
			}
		}

		public int Size{
			get{
				return size;
			}
		}

		public ProfileAttributeFlags Attributes{
			get{
				return attributes;
			}
		}

		public int ProfileId{
			get{
				return profileId;
			}
		}

		public FilterKind RenderingIntent{
			get{
				return renderingIntent;
			}
		}

		public float IlluminantX{
			get{
				return illuminantX;
			}
		}

		public float IlluminantY{
			get{
				return illuminantY;
			}
		}

		public float IlluminantZ{
			get{
				return illuminantZ;
			}
		}

		public string Creator{
			get{
				return creator;
			}
		}

		public string Description{
			get{
				return description;
			}
		}

		public Stream SourceStream{
			get{
				return sourceStream;
			}
		}
	}
}
