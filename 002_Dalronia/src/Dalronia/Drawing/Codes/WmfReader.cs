using System.IO;

namespace Dalronia.Drawing.Codes
{
    /// <summary>
    /// Reads the little-endian words of a Windows metafile and tells how far into the stream it
    /// is, so the parser can skip what is left of a record.
    /// </summary>
    internal class WmfReader : BinaryReader
    {
        public WmfReader(Stream input)
            : base(input)
        {
        }

        /// <summary>The offset of the next byte to read, from the start of the stream.</summary>
        public int Position
        {
            get { return (int)BaseStream.Position; }
        }
    }
}
