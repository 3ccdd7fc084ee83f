/*
 * Holds a maximum profile table: the glyph count plus, for version 1.0, thirteen 16-bit limits.
 * The constructor reads a fixed 32-byte block, accepts only versions 1.0 and 0.5, and fills the
 * limits only for 1.0. The limit getters return -1 unless the version is 1.0, while their setters
 * store values at any version. The glyph count can be changed through GlyphCount or SetGlyphCount.
 * Save writes the version and count, then the limits only when the version is exactly 1.
 */
using System.IO;

namespace Dalronia.Fonts
{
    /// <summary>
    /// «Maximum Profile» (maxp) TrueType/OpenType Table
    /// Original Name:  Maximum Profile
    /// Type :          «maxp»
    /// Description:    Memory-usage requirements etc.
    /// </summary>
    internal class MaximumProfileTable : IFontWriter
    {
        #region variables...

        /// <summary>
        /// Kept as a double; 1.0 and 0.5 are exact in binary floating point, so the equality tests
        /// against them match exactly.
        /// </summary>
        private double version;
        /// <summary>
        /// The glyph count, which is the only value after the version that a version 0.5 table
        /// writes.
        /// </summary>
        private int numberOfGlyphs;
        /// <summary>
        /// This and the limits below stay zero unless the stream holds version 1.0 or a setter
        /// assigns them.
        /// </summary>
        private int maxPoints;
        private int maxContours;
        private int maxCompositePoints;
        private int maxCompositeContours;
        private int maxZones;
        private int maxTwilightPoints;
        private int maxStorage;
        private int maxFunctionDefs;
        private int maxInstructionDefs;
        private int maxStackElements;
        private int maxSizeOfInstructions;
        private int maxComponentElements;
        private int maxComponentDepth;
        #endregion
        #region constructors...

        /// <summary>
        /// Leaves every field zero, version included, so Save would write the version and glyph
        /// count but no limits until Version is set to 1.0.
        /// </summary>
        public MaximumProfileTable()
        {
        }

        public MaximumProfileTable(Stream stream)
        {
            // Always reads 32 bytes, the size of a version 1.0 table; for version 0.5 only the
            // first 6 matter and the rest are ignored.
            var data = new byte[32];
            stream.Read(data, 0, 32);
            // Read the fixed point format version number
            version = FontReader.n4581(data);
            // Any other version throws before further fields are decoded.
            if (this.version != 1 && this.version != 0.5)
                throw new System.Exception("Unknown MAXP table format");
            // Set # of glyphs
            numberOfGlyphs = (int)FontReader.ReadUInt16(data, 4);

            // The limits sit at even offsets from 6 to 30, one 16-bit value each.
            if (version == 1.0)
            {
                /*
                 * Read memory usage info - all zeros if version = 0.5
                 */
                maxPoints = (int)FontReader.ReadUInt16(data, 6);
                maxContours = (int)FontReader.ReadUInt16(data, 8);
                maxCompositePoints = (int)FontReader.ReadUInt16(data, 10);
                maxCompositeContours = (int)FontReader.ReadUInt16(data, 12);
                maxZones = (int)FontReader.ReadUInt16(data, 14);
                maxTwilightPoints = (int)FontReader.ReadUInt16(data, 16);
                maxStorage = (int)FontReader.ReadUInt16(data, 18);
                maxFunctionDefs = (int)FontReader.ReadUInt16(data, 20);
                maxInstructionDefs = (int)FontReader.ReadUInt16(data, 22);
                maxStackElements = (int)FontReader.ReadUInt16(data, 24);
                maxSizeOfInstructions = (int)FontReader.ReadUInt16(data, 26);
                maxComponentElements = (int)FontReader.ReadUInt16(data, 28);
                // The last limit ends at byte 32, filling the buffer exactly.
                maxComponentDepth = (int)FontReader.ReadUInt16(data, 30);
            }
        }
        #endregion
        #region Methods...

        /// <summary>
        /// Has the same effect as the GlyphCount setter.
        /// </summary>
        public void SetGlyphCount(int glyphCount)
        {
            numberOfGlyphs = glyphCount;
        }
        #endregion
        #region Properties...

        [CffMember]
        public double Version
        {
            get { return version; }
            // Changing the version decides both what the limit getters return and whether Save
            // writes the limits.
            set { version = value; }
        }

        /// <summary>
        /// # Glyphs, incl. the ".notdef" glyph
        /// </summary>
        [CffMember]
        public int GlyphCount
        {
            // Holds the same field that SetGlyphCount writes.
            get { return numberOfGlyphs; }
            set { numberOfGlyphs = value; }
        }

        /// <summary>
        /// Max. number of points in an individual glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxPoints
        {
            // -1 marks a value that does not exist at this version; the same rule holds for every
            // limit getter below.
            get { return version != 1.0 ? -1 : maxPoints; }
            // Stored even when the version is 0.5; the value only becomes visible and saved once
            // the version is 1.0, and the same holds for every limit setter below.
            set { maxPoints = value; }
        }

        /// <summary>
        /// Max. number of contours in an individual glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxContours
        {
            get { return version != 1.0 ? -1 : maxContours; }
            set { maxContours = value; }
        }

        /// <summary>
        /// Max. number of points in a composite glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxCompositePoints
        {
            get { return version != 1.0 ? -1 : maxCompositePoints; }
            set { maxCompositePoints = value; }
        }

        /// <summary>
        /// Max. number of contours in a composite glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxCompositeContours
        {
            get { return version != 1.0 ? -1 : maxCompositeContours; }
            set { maxCompositeContours = value; }
        }

        /// <summary>
        /// Max. number of zones
        /// </summary>
        [CffMember(1.0)]
        public int MaxZones
        {
            get { return version != 1.0 ? -1 : maxZones; }
            set { maxZones = value; }
        }

        /// <summary>
        /// Max. number of points used in the twilight zone
        /// </summary>
        [CffMember(1.0)]
        public int MaxTwilightPoints
        {
            get { return version != 1.0 ? -1 : maxTwilightPoints; }
            set { maxTwilightPoints = value; }
        }

        /// <summary>
        /// # of storage area locations
        /// </summary>
        [CffMember(1.0)]
        public int MaxStorage
        {
            get { return version != 1.0 ? -1 : maxStorage; }
            set { maxStorage = value; }
        }

        /// <summary>
        /// # of function defs needed by cvt/glyfs
        /// </summary>
        [CffMember(1.0)]
        public int MaxFunctionDefs
        {
            get { return version != 1.0 ? -1 : maxFunctionDefs; }
            set { maxFunctionDefs = value; }
        }

        /// <summary>
        /// Max instruction defs in fpgm/cvt/glyphs
        /// </summary>
        [CffMember(1.0)]
        public int MaxInstructionDefs
        {
            get { return version != 1.0 ? -1 : maxInstructionDefs; }
            set { maxInstructionDefs = value; }
        }

        /// <summary>
        /// Maximum instruction stack depth required
        /// </summary>
        [CffMember(1.0)]
        public int MaxStackElements
        {
            get { return version != 1.0 ? -1 : maxStackElements; }
            set { maxStackElements = value; }
        }

        /// <summary>
        /// Max. byte count of glyph instructions
        /// </summary>
        [CffMember(1.0)]
        public int MaxSizeOfInstructions
        {
            get { return version != 1.0 ? -1 : maxSizeOfInstructions; }
            set { maxSizeOfInstructions = value; }
        }

        /// <summary>
        /// Max. number of components in any composite glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxComponentElements
        {
            get { return version != 1.0 ? -1 : maxComponentElements; }
            set { maxComponentElements = value; }
        }

        /// <summary>
        /// Max levels of recursion in any composite glyph
        /// </summary>
        [CffMember(1.0)]
        public int MaxComponentDepth
        {
            get { return version != 1.0 ? -1 : maxComponentDepth; }
            set { maxComponentDepth = value; }
        }
        #endregion
        #region public methods...

        public void Save(Stream stream, IFontStamp stamp)
        {
            // The version is cast to float before being written; 1.0 and 0.5 come through the cast
            // unchanged.
            FontWriter.n4B26(stream, (float)version);
            // The count follows the version as an unsigned 16-bit value.
            FontWriter.WriteUInt16(stream, (uint)numberOfGlyphs);
            // A version 0.5 table ends after the glyph count.
            if (version == 1)
            {
                FontWriter.WriteUInt16(stream, (uint)maxPoints);
                FontWriter.WriteUInt16(stream, (uint)maxContours);
                FontWriter.WriteUInt16(stream, (uint)maxCompositePoints);
                FontWriter.WriteUInt16(stream, (uint)maxCompositeContours);
                FontWriter.WriteUInt16(stream, (uint)maxZones);
                FontWriter.WriteUInt16(stream, (uint)maxTwilightPoints);
                FontWriter.WriteUInt16(stream, (uint)maxStorage);
                FontWriter.WriteUInt16(stream, (uint)maxFunctionDefs);
                FontWriter.WriteUInt16(stream, (uint)maxInstructionDefs);
                FontWriter.WriteUInt16(stream, (uint)maxStackElements);
                FontWriter.WriteUInt16(stream, (uint)maxSizeOfInstructions);
                FontWriter.WriteUInt16(stream, (uint)maxComponentElements);
                // The thirteen limits go out in the same order the constructor read them from
                // offsets 6 to 30.
                FontWriter.WriteUInt16(stream, (uint)maxComponentDepth);
            }
        }
        #endregion
    }
}
