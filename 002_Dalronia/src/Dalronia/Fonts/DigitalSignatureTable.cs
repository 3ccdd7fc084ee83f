/*
 * Reads and rewrites a digital signature table. The table has a header of version, signature count
 * and flags, then a directory of 12-byte entries (format, a length, an offset), then one block per
 * entry holding two 16-bit reserved values, a 32-bit length and the raw signature bytes. The
 * constructor walks the directory, jumps to each block and returns to the next entry, keeping
 * every block in Signatures. Save lays the table out again from scratch: all directory entries
 * first with recomputed offsets, then the blocks in the same order.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    internal class DigitalSignatureTable : IFontWriter
    {
        /// <summary>
        /// One parsed signature block; Format comes from the directory entry and the other fields
        /// come from the block itself.
        /// </summary>
        public struct SignatureBlock
        {
            public int Format;
            public int Reserved1;
            public int Reserved2;
            public int SignatureLength;
            public byte[] Sign;
        }
        #region Variables...

        private int version;        
        private int signatureCount;
        private int flags;

        private List<SignatureBlock> signatures = new List<SignatureBlock>();
        #endregion
        #region Constructors...

        public DigitalSignatureTable(Stream stream)
        {
            version = (int)FontReader.ReadUInt32(stream);
            signatureCount = (int)FontReader.ReadUInt16(stream);
            flags = (int)FontReader.ReadUInt16(stream);
            for (int i = 0; i < SignatureCount; i++)
            {
                var table = new SignatureBlock();
                table.Format = (int)FontReader.ReadUInt32(stream);
                // The directory's length field is skipped; Save recomputes it from the signature
                // bytes.
                FontReader.ReadUInt32(stream);
                int offset = (int)FontReader.ReadUInt32(stream);
                int position = (int)stream.Position;
                // The offset is applied from the stream's beginning, so the stream has to start
                // where the table starts.
                stream.Seek(offset, SeekOrigin.Begin);
                table.Reserved1 = (int)FontReader.ReadUInt16(stream);
                table.Reserved2 = (int)FontReader.ReadUInt16(stream);
                table.SignatureLength = (int)FontReader.ReadUInt32(stream);
                // Rejects a negative length, or one longer than the bytes left in the stream,
                // before the buffer is allocated.
                if (table.SignatureLength < 0 || table.SignatureLength > stream.Length - stream.Position)
                    throw new System.Exception("Incorrect DSIG Table");
                table.Sign = new byte[table.SignatureLength];
                stream.Read(table.Sign, 0, table.SignatureLength);
                Signatures.Add(table);
                // Returns to the directory so the next entry is read from where this one ended.
                stream.Seek(position, SeekOrigin.Begin);
            }
        }
        #endregion
        #region Properties...

        [CffMember]
        public int FormatVersion { get { return version; } }

        [CffMember]
        public int SignatureCount { get { return signatureCount; } }

        [CffMember]
        public int Flags { get { return flags; } }

        [CffMember]
        public List<SignatureBlock> Signatures { get { return signatures; } }
        #endregion
        #region Public methods...

        public void Save(Stream stream, IFontStamp stamp)
        {
            FontWriter.n4901(stream, (uint)version);
            FontWriter.WriteUInt16(stream, (uint)signatureCount);
            FontWriter.WriteUInt16(stream, (uint)flags);
            // The table header takes 8 bytes and each directory entry 12, so the first block
            // starts after them: with 2 signatures it starts at 32.
            uint offset = (uint)(8 + signatureCount * 12);
            for (int i = 0; i < signatureCount; i++)
            {
                var table = signatures[i];
                uint l = new uint();
                // Each block is 8 bytes of header plus the signature, so a 100-byte signature
                // gives 108 and the next block starts at 140.
                l = (uint)(table.Sign.Length + 8);
                FontWriter.n4901(stream, (uint)table.Format);
                FontWriter.n4901(stream, l);
                FontWriter.n4901(stream, offset);
                offset += l;
            }

            for (int i = 0; i < signatureCount; i++)
            {
                var table = signatures[i];
                FontWriter.WriteUInt16(stream, (uint)table.Reserved1);
                FontWriter.WriteUInt16(stream, (uint)table.Reserved2);
                FontWriter.n4901(stream, (uint)table.SignatureLength);
                stream.Write(table.Sign, 0, table.SignatureLength);
            }
        }

        /// <summary>
        /// Returns the integer version read from the table as a double.
        /// </summary>
        public double Version
        {
            get { return version; }
        }
        #endregion
    }



}
