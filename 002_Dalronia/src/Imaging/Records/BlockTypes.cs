/*
 * Declares binary record types. Each is tagged with the numeric block types it handles through
 * BlockTag. The header and footer blocks only pass their arguments to ArchiveBlock. The block
 * tagged with five type numbers reads its own fields from the reader it is given.
 */
using System.IO;

namespace Imaging.Records
{
    [BlockTag(new ushort[] { 61442 })]
    public class HeaderBlock : ArchiveBlock
    {
        public HeaderBlock(BinaryReader reader, uint length, uint type, uint instance, uint version)
            : base(reader, length, type, instance, version)
        { }
    }

    [BlockTag(new ushort[] { 61441 })]
    public class FooterBlock : ArchiveBlock
    {
        public FooterBlock(BinaryReader reader, uint length, uint type, uint instance, uint version)
            : base(reader, length, type, instance, version)
        { }
    }

    [BlockTag(new ushort[] { 61469, 61470, 61471, 61472, 61473 })]
    public class EncryptedBlock : BinaryRecord
    {
        public byte[] iv;
        public byte[] reserved;
        public byte version;
        public byte[] payload;
        public EncryptedBlock(BinaryReader reader, uint length, uint type, uint instance, uint version)
            : base(reader, length, type, instance, version)
        {
            // Reads 16 bytes, then 1 version byte, then length minus 17 bytes as the payload. For
            // a length of 100 the payload is 83 bytes. reserved is a zeroed 16-byte array and is
            // not read from the stream.
            iv = this.Reader.ReadBytes(16);
            reserved = new byte[16];
            this.version = this.Reader.ReadByte();
            // If length is below 17, the count is negative and BinaryReader.ReadBytes throws
            // ArgumentOutOfRangeException.
            payload = this.Reader.ReadBytes((int)length - 17);
        }
    }
}
