using System;
using System.IO;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.PDF
{
    /// <summary>
    /// ICC profile header.
    /// </summary>
    internal sealed class IccProfile
    {
        #region Private fields

        private readonly ProfileAttributes attributes;
        private readonly int extraAttributes;
        private readonly string cmmType;
        private readonly string colorSpace;
        private readonly string connectionSpace;
        private readonly string creator;
        private readonly string description;
        private readonly string deviceClass;
        private readonly string manufacturer;
        private readonly string model;
        private readonly ProfileFlags flags;
        private readonly float illuminantX;
        private readonly float illuminantY;
        private readonly float illuminantZ;
        private readonly string platform;
        private readonly DateTime creationDate;
        private readonly RenderingIntent intent;

        private readonly int size;
        private readonly int majorVersion;
        private readonly int minorVersion;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the IccProfile class.
        /// </summary>
        /// <param name="stream">Stream to read data from.</param>
        public IccProfile(Stream stream)
        {
            // Header fields are read strictly in stream order with no seeking, so every read below
            // depends on the exact count of bytes consumed before it; reordering or dropping any
            // read shifts all later fields.
            size = ReadInt32(stream);
            cmmType = ReadString(stream, 4);
            majorVersion = ReadByte(stream);
            minorVersion = ReadByte(stream);

            int reserved1 = ReadByte(stream);
            int reserved2 = ReadByte(stream);

            if (reserved1 != 0 || reserved2 != 0)
            {
                throw new Exception("Invalid ICC profile.");
            }

            deviceClass = ReadString(stream, 4);
            colorSpace = ReadString(stream, 4);
            connectionSpace = ReadString(stream, 4);
            // Six big-endian 16-bit values in year, month, day, hour, minute, second order;
            // DateTime throws when any of them is out of range, such as a zero month.
            creationDate = new DateTime(
                ReadUInt16(stream),
                ReadUInt16(stream),
                ReadUInt16(stream),
                ReadUInt16(stream),
                ReadUInt16(stream),
                ReadUInt16(stream));

            string signature = ReadString(stream, 4);

            // Only a stream carrying "acsp" at this fixed position is accepted; anything else is
            // rejected before the remaining header is read.
            if (!string.Equals(signature, "acsp"))
            {
                throw new Exception("Invalid ICC profile.");
            }

            platform = ReadString(stream, 4);
            flags = (ProfileFlags)ReadInt32(stream);
            manufacturer = ReadString(stream, 4);
            model = ReadString(stream, 4);
            extraAttributes = ReadInt32(stream);
            attributes = (ProfileAttributes)ReadInt32(stream);

            // Values outside 0..3 match no case and leave intent at the enum's default value.
            switch (ReadInt32(stream))
            {
                case 0:
                    intent = RenderingIntent.Perceptual;
                    break;
                case 1:
                    intent = RenderingIntent.RelativeColorimetric;
                    break;
                case 2:
                    intent = RenderingIntent.Saturation;
                    break;
                case 3:
                    intent = RenderingIntent.AbsoluteColorimetric;
                    break;
            }

            illuminantX = ReadFloat(stream);
            illuminantY = ReadFloat(stream);
            illuminantZ = ReadFloat(stream);
            creator = ReadString(stream, 4);

            // go to tags
            SkipBytes(stream, 44);
            int tagCount = ReadInt32(stream);
            int offset = 0;
            int length = 0;

            for (int i = 0; i < tagCount; ++i)
            {
                string tag = ReadString(stream, 4);

                if (string.Equals("desc", tag))
                {
                    // The tag offset is measured from the start of the profile, but the stream is
                    // read forward only. Bytes consumed so far are 128 header bytes, the 4-byte
                    // tag count and 12 bytes per tag entry up to and including this one, so for
                    // the third entry (i = 2) an offset of 300 becomes 300 - 132 - 36 = 132 bytes
                    // still to skip.
                    offset = ReadInt32(stream) - 132 - (12 * (i + 1));
                    length = ReadInt32(stream);
                    break;
                }

                // Each tag entry is 12 bytes: the 4-byte signature just read plus 8 bytes of
                // offset and size, which are skipped here.
                SkipBytes(stream, 8);
            }

            // A zero offset or length here means no "desc" entry was found, or that it points
            // exactly at the current position, and both are rejected.
            if (offset == 0 || length == 0)
            {
                throw new Exception("Invalid ICC profile - can not find profile description.");
            }

            SkipBytes(stream, offset);

            string descType = ReadString(stream, 4);

            if (string.Equals("mluc", descType))
            {
                // Skips reserved bytes, record count, record size and the first record's language
                // and country codes; the first record's string length and offset follow.
                SkipBytes(stream, 16);
                length = ReadInt32(stream);
                // The string offset is measured from the tag start, of which 28 bytes are consumed.
                SkipBytes(stream, ReadInt32(stream) - 28);
                byte[] text = new byte[length];
                for (int j = 0; j < length; ++j)
                {
                    text[j] = (byte)ReadByte(stream);
                }
                description = System.Text.Encoding.BigEndianUnicode.GetString(text);
                return;
            }

            if (!string.Equals("desc", descType))
            {
                throw new Exception("Invalid ICC profile - can not find profile description.");
            }

            // Skips the 4 bytes after the "desc" signature so the next read is the description
            // byte count.
            SkipBytes(stream, 4);
            length = ReadInt32(stream);

            // The length is capped at 256 so a corrupt count cannot force a large allocation in
            // ReadString.
            if (length > 256)
            {
                throw new Exception("Invalid ICC profile - description is too long");
            }

            // The declared length includes a trailing terminator, which is not read into the
            // string; a length of 0 would ask for -1 bytes and fail when the buffer is allocated.
            description = ReadString(stream, length - 1);
        }

        /// <summary>
        /// Reads one byte and returns it as integer.
        /// </summary>
        /// <param name="stream">Stream to read byte from.</param>
        /// <returns>Integer that represents byte read from the stream.</returns>
        private static int ReadByte(Stream stream)
        {
            int value = stream.ReadByte();

            if (value < 0)
            {
                throw new Exception("More bytes expected while reading ICC profile");
            }

            return value;
        }

        /// <summary>
        /// Skips the specified number of bytes from stream.
        /// </summary>
        /// <param name="stream">Stream to skip bytes from.</param>
        /// <param name="count">Number of bytes to skip.</param>
        private static void SkipBytes(Stream stream, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                ReadByte(stream);
            }
        }

        /// <summary>
        /// Reads 32-bit integer from the specified stream.
        /// </summary>
        /// <param name="stream">Stream to read integer from.</param>
        /// <returns>Integer read from the stream.</returns>
        private static int ReadInt32(Stream stream)
        {
            // Big-endian; a top byte of 0x80 or more gives a negative result.
            return (ReadByte(stream) << 24) | (ReadByte(stream) << 16) | (ReadByte(stream) << 8) | ReadByte(stream);
        }

        /// <summary>
        /// Reads 16-bit unsigned integer from the specified stream.
        /// </summary>
        /// <param name="stream">Stream to read integer from.</param>
        /// <returns>Integer read from the stream.</returns>
        private static int ReadUInt16(Stream stream)
        {
            return (ReadByte(stream) << 8) | ReadByte(stream);
        }

        /// <summary>
        /// Reads 32-bit fixed point number (16.16) from the specified stream.
        /// </summary>
        /// <param name="stream">Stream to read number from.</param>
        /// <returns>Number read from the stream.</returns>
        private static float ReadFloat(Stream stream)
        {
            // The 16-bit integer part is signed, so 0xFFFF reads as -1, while the fraction stays
            // unsigned.
            short integerPart = (short)ReadUInt16(stream);
            ushort fractionPart = (ushort)ReadUInt16(stream);
            // The fraction is divided by 65535 rather than 65536, so 0x8000 gives about 0.500008
            // instead of exactly 0.5.
            float result = (float)(integerPart + fractionPart / 65535.0);
            return result;
        }

        /// <summary>
        /// Reads a string of specified length from the stream.
        /// </summary>
        /// <param name="stream">Stream to read data from.</param>
        /// <param name="count">Length of string to read.</param>
        /// <returns>String read from the stream.</returns>
        private static string ReadString(Stream stream, int count)
        {
            byte[] buffer = new byte[count];

            // A single Read call may return fewer bytes than asked for even when the stream has
            // more, and that case is reported as truncation too.
            if (count != stream.Read(buffer, 0, count))
            {
                throw new Exception("More bytes expected while reading ICC profile");
            }

            return System.Text.Encoding.ASCII.GetString(buffer);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Color profile platform.
        /// </summary>
        public string Platform
        {
            get
            {
                return platform;
            }
        }

        /// <summary>
        /// Device class.
        /// </summary>
        public string DeviceClass
        {
            get
            {
                return deviceClass;
            }
        }

        /// <summary>
        /// Profile flags.
        /// </summary>
        public ProfileFlags Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Manufacturer of device.
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }
        }

        /// <summary>
        /// Model of device.
        /// </summary>
        public string Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Color space of data.
        /// </summary>
        public string ColorSpace
        {
            get
            {
                // Colour space signatures are padded to four characters with spaces, which are
                // trimmed only for this property.
                return colorSpace.Trim();
            }
        }

        /// <summary>
        /// Date/time of creation.
        /// </summary>
        public DateTime CreationDate
        {
            get
            {
                return creationDate;
            }
        }

        /// <summary>
        /// Profile connection space.
        /// </summary>
        public string ConnectionSpace
        {
            get
            {
                return connectionSpace;
            }
        }

        /// <summary>
        /// Profile minor version.
        /// </summary>
        public int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        /// <summary>
        /// Profile major version.
        /// </summary>
        public int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        /// <summary>
        /// Cmm type.
        /// </summary>
        public string CmmType
        {
            get
            {
                return cmmType;
            }
        }

        /// <summary>
        /// Profile size.
        /// </summary>
        public int Size
        {
            get
            {
                return size;
            }
        }

        /// <summary>
        /// Device attributes.
        /// </summary>
        public ProfileAttributes Attributes
        {
            get
            {
                return attributes;
            }
        }

        /// <summary>
        /// Remaining device attributes.
        /// </summary>
        public int ExtraAttributes
        {
            get
            {
                return extraAttributes;
            }
        }

        /// <summary>
        /// Rendering intent.
        /// </summary>
        public RenderingIntent Intent
        {
            get
            {
                return intent;
            }
        }

        /// <summary>
        /// PCS illuminant X.
        /// </summary>
        public float IlluminantX
        {
            get
            {
                return illuminantX;
            }
        }

        /// <summary>
        /// PCS illuminant Y.
        /// </summary>
        public float IlluminantY
        {
            get
            {
                return illuminantY;
            }
        }

        /// <summary>
        /// PCS illuminant Z.
        /// </summary>
        public float IlluminantZ
        {
            get
            {
                return illuminantZ;
            }
        }

        /// <summary>
        /// Profile creator.
        /// </summary>
        public string Creator
        {
            get
            {
                return creator;
            }
        }

        /// <summary>
        /// Profile description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
        }

        #endregion

        #region Private types

        /// <summary>
        /// Represents the device attributes.
        /// </summary>
        [Flags]
        public enum ProfileAttributes
        {
            Transparency = 0x1,
            Matte = 0x2
        }

        /// <summary>
        /// Represents the profile flags.
        /// </summary>
        [Flags]
        public enum ProfileFlags
        {
            Embedded = 0x1,
            NotIndependent = 0x2
        }

        #endregion
    }
}
