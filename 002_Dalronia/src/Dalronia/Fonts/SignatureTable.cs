/*
 * Reads a signature table header, its array of 12-byte records and the signature blocks those
 * records point to, and writes them back with recomputed lengths and offsets. Reading seeks to
 * each block by its offset from the stream start and then returns to the record array. Save lays
 * out the header, all records, then all blocks back to back.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{

    internal class SignatureTable : IFontWriter
    {
        int version;
        int signatureCount;
        int flags;
        List<SignatureBlock> signatures = new List<SignatureBlock>();
        public SignatureTable(Stream s)
        {
            version = (int)BigEndianReader.ReadUInt32(s);
            signatureCount = (int)BigEndianReader.ReadUInt16(s);
            flags = (int)BigEndianReader.ReadUInt16(s);
            for (int i = 0; i < SignatureCount; i++)
            {
                SignatureBlock block = default(SignatureBlock);
                block.Format = (int)BigEndianReader.ReadUInt32(s);
                // The record's length field is skipped on read; Save rebuilds it from the
                // signature size.
                BigEndianReader.ReadUInt32(s);
                int offset = (int)BigEndianReader.ReadUInt32(s);
                int position = (int)s.Position;
                s.Seek(offset, SeekOrigin.Begin);
                block.Reserved1 = (int)BigEndianReader.ReadUInt16(s);
                block.Reserved2 = (int)BigEndianReader.ReadUInt16(s);
                block.SignatureLength = (int)BigEndianReader.ReadUInt32(s);
                // SignatureLength is a 32-bit unsigned value cast to int, so lengths above
                // int.MaxValue turn negative and are rejected, along with any length longer than
                // the bytes left in the stream.
                if (block.SignatureLength < 0 || block.SignatureLength > s.Length - s.Position)
                    throw new Exception("Incorrect DSIG table format");
                block.Sign = new byte[block.SignatureLength];
                s.Read(block.Sign, 0, block.SignatureLength);
                Signatures.Add(block);
                s.Seek(position, SeekOrigin.Begin);
            }
        }
        public struct SignatureBlock
        {
            public int Format;
            public int Reserved1;
            public int Reserved2;
            public int SignatureLength;
            public byte[] Sign;
        }
        #region Имп. IFont
        [SinceVersion]
        public int FormatVersion
        {
            get { return version; }
        }
        [SinceVersion]
        public int SignatureCount
        {
            get { return signatureCount; }
        }
        [SinceVersion]
        public int Flags
        {
            get { return flags; }
        }
        [SinceVersion]
        public List<SignatureBlock> Signatures
        {
            get { return signatures; }
        }
        public void Save(Stream s, IFontInfo info)
        {
            BigEndianWriter.WriteUInt32(s, (uint)version);
            BigEndianWriter.WriteUInt16(s, (uint)signatureCount);
            BigEndianWriter.WriteUInt16(s, (uint)flags);
            // Blocks start after the 8-byte header and 12 bytes per record; with two signatures of
            // 100 and 50 bytes the offsets are 32 and 140, since each block is its signature plus
            // 8 header bytes.
            int offset = 8 + signatureCount * 12;
            // Both loops run to signatureCount, so the list must hold at least that many blocks.
            for (int i = 0; i < signatureCount; i++)
            {
                SignatureBlock block = signatures[i];
                int length = block.Sign.Length + 8;
                BigEndianWriter.WriteUInt32(s, (uint)block.Format);
                BigEndianWriter.WriteUInt32(s, (uint)length);
                BigEndianWriter.WriteUInt32(s, (uint)offset);
                offset += length;
            }
            for (int i = 0; i < signatureCount; i++)
            {
                SignatureBlock block = signatures[i];
                BigEndianWriter.WriteUInt16(s, (uint)block.Reserved1);
                BigEndianWriter.WriteUInt16(s, (uint)block.Reserved2);
                // The stored SignatureLength is written and that many bytes are copied, while the
                // offsets above used Sign.Length, so the two must be equal for each block to sit
                // where its record says.
                BigEndianWriter.WriteUInt32(s, (uint)block.SignatureLength);
                s.Write(block.Sign, 0, block.SignatureLength);
            }
        }
        public double Version
        {
            get { return version; }
        }
        #endregion
    }
}
