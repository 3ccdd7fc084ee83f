/*
 * Reads and writes a cmap format 0 subtable, with one glyph-index byte for each of the 256
 * single-byte codes. Save calls Load first, so both work from the same mapping and language.
 */
namespace Dalronia.Fonts
{
	internal class CmapFormat0:CmapSubtable
	{
        public CmapFormat0(System.IO.Stream stream,int PlatformId,int EncodingId, int Offset):base(stream,PlatformId,EncodingId, Offset)
        {
        }

        public CmapFormat0(int platformId,int encodingId):base(platformId,encodingId)
        {
        }

        public override void Load()
        {
            lock(this)
            {
                // Later calls return here, and the lock stops two threads from filling the mapping
                // twice.
                if( isLoaded )
                    return;
                
                	// Skips the two-byte format field to reach the length.
                	stream.Seek(offset + 2, System.IO.SeekOrigin.Begin);
                    int length = (int) FontReader.ReadUInt16( stream );
                    // 262 is six header bytes plus 256 mapping bytes. Any other length leaves the
                    // table unloaded, so a later Load tries again.
                    if( length != 262 )
                        return;
                    language = (int) FontReader.ReadUInt16( stream );
                    
                    byte[] data = new byte[256];
                    stream.Read(data,0,256);

                	for(int i=0;i<256;i++)
                    {
                        Add(data[i],i);
                    }
                    Add(0,0);
                    isLoaded = true;
            }
        }

        public override Dalronia.Fonts.CmapFormat Format
        {
            get
            {
                return CmapFormat.Format0;
            }
        }        

        public override void Save(System.IO.Stream stream)
        {
            Load();

            FontWriter.WriteUInt16( stream, 0 ); //format
            FontWriter.WriteUInt16( stream, 262 ); //length
            FontWriter.WriteUInt16( stream, (uint) language );
            
            for(int i=0;i<256;i++)
            {
                // The cast keeps only the low byte, so glyph index 300 is written as 44.
                stream.WriteByte( (byte) GetGlyphIndex((int) i));
            }
        }
	}
}
