/*
 * Picks a font reader by matching the first bytes of a seekable stream against known signatures,
 * and subsets TrueType fonts to the glyphs that a list of character codes needs. Load reads a
 * 19-byte header once. The sfnt and OpenType cases return without further parsing. PFB, Type 1
 * text, Type 42 and bare CFF data are parsed first, and their dictionaries choose the subclass.
 * Subclasses supply names, metrics, outlines and table output through the abstract members, and
 * Load returns null when nothing matches.
 */
namespace Dalronia.Fonts.Programs
{
	using System;
	using System.IO;
	using Dalronia.Core;

    internal abstract class Font
	{
        public abstract FontKind Kind { get; }
		public abstract int[] GlyphIds { get;}
		public abstract string FontName { get;}
		public abstract double Scale { get;}
		public abstract System.IO.Stream DataStream { get;}
		public abstract int Version { get; set;}

		public abstract int DefaultUnits { get; }

		public abstract int MeasureGlyph(CffGlyphRef glyph);
		public abstract int FillGlyphIds(CffGlyphRef glyph, int[] bounds);
		public abstract int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink);
		public abstract int SaveTable(FontKind type, System.IO.Stream output);
		protected Font() {}
		
		public static Font Load(System.IO.Stream stream) 
		{
			byte[] trueTypeSignature = new byte[]{(byte)0,(byte)1,(byte)0,(byte)0};
			byte[] appleSignature = new byte[]{(byte)'t', (byte)'r', (byte)'u', (byte)'e'};
			byte[] otfSignature = new byte[]{(byte)'O', (byte)'T', (byte)'T', (byte)'O'};          					   	
			byte[] header = new byte[19];
			
			CffFont cffFont = null;
			JsonTokenReplayer parser = null;
			TrueTypeFont3 trueTypeFile = null;
			
			DictionaryValue fontDict = new DictionaryValue();
		
			// Check if this is a TrueType file					

			stream.Position = 0;			
			// 19 bytes covers the longest prefix tested below, the 17-byte Type 42 signature.
			stream.Read(header, 0, 19);					  

			bool flag = true;

			for(int i = 0; i < 4; i ++)
				if(header[i] != trueTypeSignature[i]) 
					flag = false;

			// Both the 0x00010000 version tag and the 'true' tag select the sfnt reader; that
			// choice is returned only after the OpenType test.
			if(flag == true) 
				trueTypeFile = new TrueTypeFont3(stream);

			// Check if this is a TrueType (Apple format) file					

			flag = true;			
			for(int i = 0; i < 4; i ++)			
				if(header[i] != appleSignature[i]) 
					flag = false;			

			if(flag == true) 
				trueTypeFile = new TrueTypeFont3(stream);

			// Check if this is an OpenType font containing CFF

			flag = true;
			for(int i = 0; i < 4; i ++)
				if(header[i] != otfSignature[i]) 
					flag = false;

			if(flag == true) 
				return new OpenTypeFont(stream);								

			// Choose the TrueType reader depending on the character map

			if(trueTypeFile != null) {							  
				// Without a cmap table, TrueTypeFont2 rereads the stream; otherwise TrueTypeFont
				// wraps the file already parsed.
				if(trueTypeFile.LoadTable("cmap") == null)
					return new TrueTypeFont2(stream);
				else
					return new TrueTypeFont(trueTypeFile);
			}

					
			// Read Type 1 font in PFB format

			byte[] adobeFontSignature = new byte[]{(byte)'%',(byte)'!',(byte)'P',(byte)'S',(byte)'-',(byte)'A',(byte)'d',(byte)'o',(byte)'b',(byte)'e',(byte)'F',(byte)'o',(byte)'n',(byte)'t'};
			byte[] fontType1Signature = new byte[]{(byte)'%',(byte)'!',(byte)'F',(byte)'o',(byte)'n',(byte)'t',(byte)'T',(byte)'y',(byte)'p',(byte)'e',(byte)'1',(byte)'-',(byte)'1',(byte)'.',(byte)'0'};
			byte[] cffSignature = new byte[]{(byte)0x01,(byte)0x00};
			byte[] pfbSignature = new byte[]{(byte)0x80, (byte)0x01};

			flag = true;

			for(int i = 0; i < 2; i ++)
				if(header[i] != (byte)(pfbSignature[i])) flag = false;

			// PFB data is a run of segments, each led by a six-byte header: 0x80, a type (1 for
			// ASCII, 2 for binary, 3 for end) and a little-endian length. The loop rebuilds plain
			// text in decoded, copying ASCII segments and writing binary ones as upper-case hex.
			if(flag == true) 
			{ 
				MemoryStream decoded = new MemoryStream();
				stream.Position = 0;
				bool endOfFile = false;

				stream.Read(header, 0, 6);
			
				byte[] buffer = new byte[2048];
				// Two hex digits per byte of a full chunk plus one carriage return: 2 × 2048 + 1.
				byte[] hexBuffer = new byte[4097];
				byte[] nibbles = new byte[2];
				
				bool afterBinary = false;
				bool skipNewlines = false;

				while( (header[0] == 0x80) && (header[1] != 3) && (endOfFile == false)) 
				{
					// Length bytes 10 27 00 00 give 0x2710 = 10000, which is read as four
					// 2048-byte chunks and one of 1808.
					int segmentLength = (int)header[2] + (header[3] << 8 )+ (header[4] << 16 )+ (header[5] << 24) ;

					// In an ASCII segment that follows a binary one, leading CR and LF bytes of
					// every chunk are skipped.
					skipNewlines = (afterBinary && (header[1] == 1));

					while (segmentLength > 0)  
					{
						int chunk = segmentLength > 2048 ? 2048: segmentLength;
						segmentLength = segmentLength - chunk;
						int bytesRead = stream.Read(buffer, 0, chunk);
						
						// A short read ends all decoding, but the bytes it did get are still
						// written first.
						if(bytesRead != chunk)
							endOfFile = true;
						int start = 0;

						if(header[1] == 1)
						{
							while( skipNewlines && (start < bytesRead) && (buffer[start] == 0x0d || buffer[start] == 0x0a))
								start ++;

							decoded.Write (buffer, start, bytesRead - start);
						}
						else
						{
							for (int i = 0; i < bytesRead; i++)
							{
								// A byte of 0xAF splits into 10 and 15 and is written as 'A' then
								// 'F'.
								nibbles[0] = (byte)(buffer [i] / 16);
								nibbles[1] = (byte)(buffer [i] % 16);

								for (int j = 0; j < 2; j ++)
								{
									if (nibbles[j] < 10)
										hexBuffer[2 * i + j] = (byte)(nibbles[j] + '0');
									else
										hexBuffer[2 * i + j] = (byte)(nibbles[j] + 'A' - 10) ;
								}
							}

							hexBuffer[2 * bytesRead] = (byte)0x0d;
							decoded.Write(hexBuffer, 0, 2 * bytesRead + 1);
						}

						if(endOfFile)
							break;
					}

					afterBinary = (header[1] == 2);

					// Fetches the next segment header; a type 3 header, a missing 0x80 marker or a
					// short read stops the loop.
					if(endOfFile == false && stream.Read(header, 0, 6) != 6)
						endOfFile = true;
				}

				decoded.Position = 0;
				// Parsing waits for Replay below, after the remaining signature checks.
				parser = new JsonTokenReplayer(fontDict, decoded);
			}

			// Read a bare CFF font

			flag = true;
			
			for(int i = 0; i < 2; i ++)
				if(header[i] != (byte)(cffSignature[i])) flag = false;

			if(flag == true)
				cffFont = new CffFont(stream);

			// Read Type 1 font in NT binary format

			flag = true;

			for(int i = 0; i < 15; i ++)
				if(header[i] != (byte)(fontType1Signature[i])) flag = false;

			if(flag == true)
				parser = new JsonTokenReplayer(fontDict, stream);

			// Read Type 1 font in Linux text format


			flag = true;

			for(int i = 0; i < 14; i ++)
				if(header[i] != (byte)(adobeFontSignature[i])) flag = false;

			if(flag == true)
				parser = new JsonTokenReplayer(fontDict, stream);

			// Read Type 42 font

			byte[] type42Signature = new byte[]{(byte)'%',(byte)'!',(byte)'P',(byte)'S',(byte)'-',(byte)'T',(byte)'r',(byte)'u',(byte)'e',(byte)'T',(byte)'y',(byte)'p',(byte)'e',(byte)'F',(byte)'o',(byte)'n',(byte)'t'};
			string t42string = System.Text.Encoding.ASCII.GetString(header, 0, 17);
			if(t42string.CompareTo(System.Text.Encoding.ASCII.GetString(type42Signature)) == 0)
				parser = new JsonTokenReplayer(fontDict, stream);

			if(cffFont != null)
			{
				// The first top dictionary decides the subclass: a MultipleMaster entry wins over
				// ROS, and a font with neither becomes CffFontFile.
				if(((DictionaryValue)cffFont.TopDicts[0])[PostScriptKeywords.MultipleMaster] != null)
					return new MultipleMasterFont(cffFont);
			  	if(((DictionaryValue)cffFont.TopDicts[0])[PostScriptKeywords.Ros] != null)
					return new CffFont2(cffFont);
				return new CffFontFile(cffFont);
			}
			
			if(parser != null) 
			{									
				// Replay fills fontDict only to pick the subclass; each subclass is then built
				// from the original stream.
				parser.Replay();
				DictionaryValue typefont = (DictionaryValue)fontDict["Font"];
				DictionaryValue maxkey = null;
				string max = "";
				// Walks the Font entry's keys in table order. Whenever a key's text sorts after
				// the text of the key seen just before it, that key's dictionary becomes the
				// candidate, and the last candidate is the one tested. The first key always sorts
				// after the empty start value.
				foreach(CffValue key in typefont.Keys)
				{
					if(max.CompareTo(key.ToString()) < 0)						
						maxkey = (DictionaryValue)typefont[key.ToString()];
					max = key.ToString();
				}

				// An sfnts entry means Type 42, a $Blend entry means a multiple master Type 1, and
				// anything else means plain Type 1.
				if(maxkey[PostScriptKeywords.SfntsOp] != null)
					return new Type42Font2(stream);
				if(maxkey["$Blend"] != null)
					return new MultipleMasterFont2(stream);
				return new Type1Font(stream);				
			}

			return null;
		}

		public static Font Load(string path)
		{
			return Load(System.IO.File.OpenRead(path));
		}

		/// <summary>
		/// Maps each code through the cmap subtable with the given platform and encoding ids, marks
		/// the glyphs found, and saves a TrueType font reduced to them. With no matching subtable,
		/// nothing is written.
		/// </summary>
		public static void SubsetFont(System.IO.Stream source, int[] codes, int platformId, int encodingId, System.IO.Stream output, ref string subsetName, string prefix)
		{
			TrueTypeFont font = new TrueTypeFont(source);
			int glyphCount = font.GlyphCount;
			byte[] used = new byte[glyphCount];

			for(int i = 0; i < glyphCount; i ++)
				used[i] = 0;

			int glyph;
			System.Collections.IEnumerator tables = font.Subtables.GetEnumerator();
			CmapTable cmap = null;

			// If several subtables match, the last one wins.
			while(tables.MoveNext())
				if((tables.Current as CmapTable).PlatformId == platformId && (tables.Current as CmapTable).SpecificId == encodingId)
					cmap = tables.Current as CmapTable;

			if(cmap == null)
				return;

			for(int i = 0; i < codes.Length; i ++)
			{
				glyph = cmap.GetGlyphIndex(codes[i]);
				// Out-of-range indices, negative ones included, are skipped; repeated glyphs just
				// set the same flag.
				if(glyph >= 0 && glyph < glyphCount)
					used[glyph] = 1;
			}

			int count = 0;

			for(int i = 0; i < glyphCount; i ++)
				if(used[i] != 0)
					count ++;

			int[] glyphs = new int[count];
			count = 0;

			// Codes mapping to glyphs 5, 3 and 5 give the ascending list [3, 5].
			for(int i = 0; i < glyphCount; i ++)
				if(used[i] != 0) 
				{
					glyphs[count] = i;
					count ++;
				}

			font.Subset(glyphs, ref subsetName, prefix);
			font.Save(output);
		}		
    }
}
