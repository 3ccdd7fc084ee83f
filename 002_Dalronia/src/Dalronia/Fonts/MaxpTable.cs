/*
 * Reads a maximum-profile table whose version selects its size: version 0.5 carries only the glyph
 * count, and version 1 adds thirteen 16-bit limits. Values can be changed through setters or
 * SetGlyphCount and written back with Save, which emits the short or the full form by the same
 * version test. Getters of the version 1 fields report -1 for any other version, so callers can
 * tell absent values from zero.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;

namespace Dalronia.Fonts
{
    internal class MaxpTable : IFontWriter
    {
        double version;
        int glyphCount;
        int maxPoints;
        int maxContours;
        int maxCompositePoints;
        int maxCompositeContours;
        int maxZones;
        int maxTwilightPoints;
        int maxStorage;
        int maxFunctionDefs;
        int maxInstructionDefs;
        int maxStackElements;
        int maxSizeOfInstructions;
        int maxComponentElements;
        int maxComponentDepth;
        /// <summary>
        /// Leaves version at 0, so the version 1 getters return -1 and Save writes only the version
        /// and glyph count until Version is set.
        /// </summary>
        public MaxpTable() { }
        public MaxpTable(System.IO.Stream stream)
        {
            // 32 bytes are read up front whatever the version, since the longest form is 32 bytes;
            // for version 0.5 only the first 6 are used.
            byte[] buffer = new byte[32];
            stream.Read(buffer, 0, 32);
            version = BigEndianReader.ReadFixed(buffer);
            // Any version other than exactly 1 or 0.5 stops loading with an exception.
            if (version != 1 && version != 0.5)
                throw new Exception("Unknown MAXP table format");
            glyphCount = (int)BigEndianReader.ReadUInt16(buffer, 4);
            // Each limit is an unsigned 16-bit value at a fixed offset, two bytes apart from
            // offset 6 to 30, so the values run from 0 to 65535.
            if (version == 1)
            {
                maxPoints = (int)BigEndianReader.ReadUInt16(buffer, 6);
                maxContours = (int)BigEndianReader.ReadUInt16(buffer, 8);
                maxCompositePoints = (int)BigEndianReader.ReadUInt16(buffer, 10);
                maxCompositeContours = (int)BigEndianReader.ReadUInt16(buffer, 12);
                maxZones = (int)BigEndianReader.ReadUInt16(buffer, 14);
                maxTwilightPoints = (int)BigEndianReader.ReadUInt16(buffer, 16);
                maxStorage = (int)BigEndianReader.ReadUInt16(buffer, 18);
                maxFunctionDefs = (int)BigEndianReader.ReadUInt16(buffer, 20);
                maxInstructionDefs = (int)BigEndianReader.ReadUInt16(buffer, 22);
                maxStackElements = (int)BigEndianReader.ReadUInt16(buffer, 24);
                maxSizeOfInstructions = (int)BigEndianReader.ReadUInt16(buffer, 26);
                maxComponentElements = (int)BigEndianReader.ReadUInt16(buffer, 28);
                maxComponentDepth = (int)BigEndianReader.ReadUInt16(buffer, 30);
            }
        }
        /// <summary>
        /// Has the same effect as the GlyphCount setter.
        /// </summary>
        public void SetGlyphCount(int glyphCount)
        {
            this.glyphCount = glyphCount;
        }
        [SinceVersion]
        public double Version
        {
            get { return version; }
            set { version = value; }
        }
        [SinceVersion]
        public int GlyphCount
        {
            get { return glyphCount; }
            set { glyphCount = value; }
        }

        [SinceVersion(1.0)]
        public int MaxPoints
        {
            // The -1 is only what the getter reports; setters always store, and a stored value
            // reappears if Version is set back to 1.
            get { return (version == 1) ? maxPoints : -1; }
            set { maxPoints = value; }
        }
        [SinceVersion(1.0)]
        public int MaxContours
        {
            get { return (version == 1) ? maxContours : -1; }
            set { maxContours = value; }
        }
        [SinceVersion(1.0)]
        public int MaxCompositePoints
        {
            get { return (version == 1) ? maxCompositePoints : -1; }
            set { maxCompositePoints = value; }
        }
        [SinceVersion(1.0)]
        public int MaxCompositeContours
        {
            get { return (version == 1) ? maxCompositeContours : -1; }
            set { maxCompositeContours = value; }
        }
        [SinceVersion(1.0)]
        public int MaxZones
        {
            get { return (version == 1) ? maxZones : -1; }
            set { maxZones = value; }
        }
        [SinceVersion(1.0)]
        public int MaxTwilightPoints
        {
            get { return (version == 1) ? maxTwilightPoints : -1; }
            set { maxTwilightPoints = value; }
        }
        [SinceVersion(1.0)]
        public int MaxStorage
        {
            get { return (version == 1) ? maxStorage : -1; }
            set { maxStorage = value; }
        }
        [SinceVersion(1.0)]
        public int MaxFunctionDefs
        {
            get { return (version == 1) ? maxFunctionDefs : -1; }
            set { maxFunctionDefs = value; }
        }
        [SinceVersion(1.0)]
        public int MaxInstructionDefs
        {
            get { return (version == 1) ? maxInstructionDefs : -1; }
            set { maxInstructionDefs = value; }
        }
        [SinceVersion(1.0)]
        public int MaxStackElements
        {
            get { return (version == 1) ? maxStackElements : -1; }
            set { maxStackElements = value; }
        }
        [SinceVersion(1.0)]
        public int MaxSizeOfInstructions
        {
            get { return (version == 1) ? maxSizeOfInstructions : -1; }
            set { maxSizeOfInstructions = value; }
        }
        [SinceVersion(1.0)]
        public int MaxComponentElements
        {
            get { return (version == 1) ? maxComponentElements : -1; }
            set { maxComponentElements = value; }
        }
        [SinceVersion(1.0)]
        public int MaxComponentDepth
        {
            get { return (version == 1) ? maxComponentDepth : -1; }
            set { maxComponentDepth = value; }
        }

        public void Save(System.IO.Stream stream, IFontInfo info)
        {
            BigEndianWriter.WriteFixed(stream, (float)version);
            // The glyph count is written as an unsigned 16-bit value, so it must stay within 0 to
            // 65535 to fit the field.
            BigEndianWriter.WriteUInt16(stream, (uint)glyphCount);
            // Version 1 gets the full 32-byte form; every other version, including 0 from the
            // parameterless constructor, gets only the 6 bytes above.
            if (version == 1.0)
            {
                BigEndianWriter.WriteUInt16(stream, (uint)maxPoints);
                BigEndianWriter.WriteUInt16(stream, (uint)maxContours);
                BigEndianWriter.WriteUInt16(stream, (uint)maxCompositePoints);
                BigEndianWriter.WriteUInt16(stream, (uint)maxCompositeContours);
                BigEndianWriter.WriteUInt16(stream, (uint)maxZones);
                BigEndianWriter.WriteUInt16(stream, (uint)maxTwilightPoints);
                BigEndianWriter.WriteUInt16(stream, (uint)maxStorage);
                BigEndianWriter.WriteUInt16(stream, (uint)maxFunctionDefs);
                BigEndianWriter.WriteUInt16(stream, (uint)maxInstructionDefs);
                BigEndianWriter.WriteUInt16(stream, (uint)maxStackElements);
                BigEndianWriter.WriteUInt16(stream, (uint)maxSizeOfInstructions);
                BigEndianWriter.WriteUInt16(stream, (uint)maxComponentElements);
                BigEndianWriter.WriteUInt16(stream, (uint)maxComponentDepth);
            }
        }
    }
}
