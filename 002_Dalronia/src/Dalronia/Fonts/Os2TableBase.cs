/*
 * Parses a fixed 36-byte record of font style metrics and writes it back, while subclasses add
 * property access over the protected fields. Bytes 24 to 31 are not kept: reading skips them and
 * Save writes eight zero bytes in their place, so only the parsed fields survive a round trip.
 * SetFirstCharIndex is the only way to change a field that the base itself offers.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;

namespace Dalronia.Fonts
{
    internal abstract class Os2TableBase : IFontWriter
    {
        protected double version;
        protected int averageWidth;
        protected int weight;
        protected int widthClass;
        protected int fsType;
        protected int subscriptXSize;
        protected int subscriptYSize;
        protected int subscriptXOffset;
        protected int subscriptYOffset;
        protected int superscriptXSize;
        protected int superscriptYSize;
        protected int firstCharIndex;
        protected int familyClass;

        public Os2TableBase(System.IO.Stream stream)
        {
            byte[] buffer = new byte[36];
            // Offsets: a Fixed version at 0, signed 16-bit values every two bytes from 4 to 22
            // with fsType read unsigned at 10, then familyClass at 32 and firstCharIndex,
            // unsigned, at 34.
            stream.Read(buffer, 0, 36);
            this.version = BigEndianReader.ReadFixed(buffer);
            this.averageWidth = BigEndianReader.ReadInt16(buffer, 4);
            this.weight = BigEndianReader.ReadInt16(buffer, 6);
            this.widthClass = BigEndianReader.ReadInt16(buffer, 8);
            this.fsType = (int)BigEndianReader.ReadUInt16(buffer, 10);
            this.subscriptXSize = BigEndianReader.ReadInt16(buffer, 12);
            this.subscriptYSize = BigEndianReader.ReadInt16(buffer, 14);
            this.subscriptXOffset = BigEndianReader.ReadInt16(buffer, 16);
            this.subscriptYOffset = BigEndianReader.ReadInt16(buffer, 18);
            this.superscriptXSize = BigEndianReader.ReadInt16(buffer, 20);
            this.superscriptYSize = BigEndianReader.ReadInt16(buffer, 22);
            this.familyClass = BigEndianReader.ReadInt16(buffer, 32);
            this.firstCharIndex = (int)BigEndianReader.ReadUInt16(buffer, 34);
        }
        /// <summary>
        /// Leaves every field at zero for subclasses that build a record by setting properties.
        /// </summary>
        public Os2TableBase() { }
        public void SetFirstCharIndex(int firstCharIndex)
        {
            this.firstCharIndex = firstCharIndex;
        }
        #region Имп. IFont


        public void Save(System.IO.Stream stream, IFontInfo info)
        {
            BigEndianWriter.WriteFixed(stream, version);                 //Fixed 4
            BigEndianWriter.WriteInt16(stream, averageWidth);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, weight);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, widthClass);                          // FWORD 2
            BigEndianWriter.WriteUInt16(stream, (uint)fsType);             //uint16 2 
            BigEndianWriter.WriteInt16(stream, subscriptXSize);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, subscriptYSize);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, subscriptXOffset);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, subscriptYOffset);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, superscriptXSize);                  // FWORD 2
            BigEndianWriter.WriteInt16(stream, superscriptYSize);                  // FWORD 2
            byte[] buffer;
            // Eight zero bytes fill offsets 24 to 31, so familyClass and firstCharIndex land at 32
            // and 34, where the constructor reads them.
            byte[] reck = new byte[8];
            buffer = reck;
            stream.Write(buffer, 0, 8);
            BigEndianWriter.WriteInt16(stream, familyClass);
            BigEndianWriter.WriteUInt16(stream, (uint)firstCharIndex);
        }

        /// <summary>
        /// This property is not virtual; subclasses hide it with new, but every version reads the
        /// same field.
        /// </summary>
        public double Version
        {
            get { return version; }
        }
        #endregion
    }
}
