/*
 * Wraps a CFF-flavoured OpenType font. A TrueTypeFont3 holds the sfnt table directory and the raw
 * tables, and the CFF table is parsed into one of three outline objects (plain CFF, CID-keyed or
 * multiple master) that answer width, bounds and outline queries. Character-code queries first
 * find a cmap subtable by platform and encoding ID, map the code to a glyph index, and then go to
 * the glyph-index overload. Edits to glyphs, horizontal metrics, post and cmap stay in memory
 * behind dirty flags. FlushChanges, which runs first in every save or conversion, writes them back
 * as replacement tables. The same data can be written out as OpenType, TrueType outlines, Type 1,
 * bare CFF, or TrueType with post names.
 */
using System;
using System.IO;
using GlyphReference = Dalronia.Fonts.CffGlyphRef;

namespace Dalronia.Fonts {
	/// <summary>
	/// This class represents OpenType font type.
	/// Extends <see cref="Dalronia.Fonts.Font"/> class.
	/// </summary>
	internal class OpenTypeFont:Programs.Font {
		/// <summary>
		/// Set by OnCmapListChanged when the subtable list itself changes; FlushChanges reads and
		/// clears it, and it also rebuilds cmap when any single subtable reports Modified.
		/// </summary>
		private bool cmapListChanged=false;
		/// <summary>
		/// Owns the font stream and table directory; every table read and replacement in this class
		/// goes through it.
		/// </summary>
		private TrueTypeFont3 fontFile;
		/// <summary>
		/// cffFont, cidFont and multipleMasterFont hold the parsed CFF table; Init leaves exactly
		/// one of them set, and most dispatching members test cidFont first, then cffFont, then
		/// multipleMasterFont.
		/// </summary>
		private CffFontFile cffFont=null;
		private CffFont2 cidFont=null;
		private MultipleMasterFont multipleMasterFont=null;
		/// <summary>
		/// numGlyphs from maxp; GetAdvanceWidth rejects indices at or beyond it, glyph additions
		/// raise it, RemoveGlyph lowers it, and FlushChanges writes it back into maxp.
		/// </summary>
		private int glyphCount=0;
		/// <summary>
		/// Cached parse of the post table, filled at most once by the Post property; stays null
		/// when the table is absent.
		/// </summary>
		private Programs.PostTable postTable=null;
		/// <summary>
		/// Parsed hmtx entries, null until LoadHorizontalMetrics runs; glyph edits insert, set or
		/// remove entries here, and FlushChanges rewrites hhea and hmtx from it.
		/// </summary>
		private Programs.LocaTable horizontalMetrics=null;
		/// <summary>
		/// Number of full advance/bearing pairs at the start of hmtx; glyphs past this count share
		/// the last advance width.
		/// </summary>
		private int numberOfHMetrics=0;
		/// <summary>
		/// True when outlines changed since the last flush; it triggers re-serialising CFF and
		/// maxp, plus hhea and hmtx when metrics are loaded.
		/// </summary>
		private bool cffModified=false;
		/// <summary>
		/// Guards the one-time LoadHorizontalMetrics call; once true, later edits reuse
		/// horizontalMetrics without reading hmtx again.
		/// </summary>
		private bool metricsLoaded=false;
		/// <summary>
		/// True once Post has tried to load, whether or not the table existed, so a missing post
		/// warns only once.
		/// </summary>
		private bool postLoaded=false;
		/// <summary>
		/// One CmapTable per encoding record of the cmap table, in file order; the handlers
		/// attached in LoadCmapSubtables mark the list dirty on any change.
		/// </summary>
		private Dalronia.Core.ObservableList cmapSubtables=new Dalronia.Core.ObservableList();

		public OpenTypeFont(string path) { // by path: path - path to OpenType font.
			fontFile=new TrueTypeFont3(path);
			// Init needs the table directory already open, so it runs after fontFile is set; it
			// throws FontErrorException without a CFF table and MissingTableException without hhea
			// or maxp.
			Init();
		}
		public OpenTypeFont(System.IO.Stream stream) { // by Stream: stream - OpenType font stream.
			fontFile=new TrueTypeFont3(stream);
			Init();
		}
		public OpenTypeFont(System.IO.Stream stream, bool isCid) { // by Stream: stream - CID OpenType font stream; isCid - unused parameter. 
			// This path parses for itself instead of calling Init: cmapSubtables is never filled
			// and no change handlers are attached, so code-based lookups find no subtable and
			// return -1, and multipleMasterFont stays null.
			fontFile=new TrueTypeFont3(stream);

			byte[] buffer=new byte[4];

			// Get number of hMetrics from hhea
			int offset=fontFile.FindTableOffset("hhea");

			if(offset == -1)
				throw new MissingTableException("hhea", FontKind.OpenType);

			// numberOfHMetrics is the big-endian 16-bit field 34 bytes into hhea; FindTableOffset
			// gives an absolute file offset, so the read goes directly to BaseStream.
			fontFile.BaseStream.Position=offset+34;
			fontFile.BaseStream.Read(buffer,0,2);
			numberOfHMetrics=buffer[0]<<8 | buffer[1];

			// Get number of glyphs from maxp

			offset=fontFile.FindTableOffset("maxp");
			if(offset!=-1) {
				// numGlyphs sits 4 bytes into maxp, right after the 32-bit version field.
				fontFile.BaseStream.Position=offset+4;
				fontFile.BaseStream.Read(buffer,0,2);
				glyphCount=buffer[0]<<8 | buffer[1];
			}
			else
				throw new MissingTableException("maxp", FontKind.OpenType);

			// Get CFF table
			Stream cffStream=fontFile.LoadTable("CFF ");
			if(cffStream==null)
				throw new FontErrorException("Bad file for an OpenType font!");
			// A top DICT holding the ROS operator marks a CID-keyed CFF, which is wrapped as
			// CffFont2; any other CFF becomes a CffFontFile. Both get the glyph count read from
			// maxp.
			CffFont cff=new CffFont(cffStream, true);
			if(cff!=null) {
				if(((DictionaryValue)cff.TopDicts[0])[PostScriptKeywords.Ros]!=null) cidFont=new CffFont2(cff,true,glyphCount);
				else cffFont=new CffFontFile(cff,true,glyphCount);
			}
			else
				throw new FontErrorException("Bad file for an OpenType font!");
		}
		internal OpenTypeFont(TrueTypeFont3 fontFile) {
			this.fontFile=fontFile;
			Init();
		}

		internal OpenTypeFont(bool empty) { // by Tag: empty - unused parameter.
			cffFont=null;
			cidFont=null;
			// Creates a container with no CFF outline object; metricsLoaded starts true, so the
			// edit methods skip LoadHorizontalMetrics on this object.
			fontFile=new TrueTypeFont3();
			metricsLoaded=true;
			glyphCount=0;
			cffModified=false;
			postLoaded=false;
		}

		/// <summary>
		/// Constructs OpenType Font Object from Template in Memory.
		/// </summary>
		public OpenTypeFont() {
			// The template that TrueTypeFont.WriteScaledFont writes is parsed back from memory and
			// goes through the same Init as a file font, so it needs CFF, hhea and maxp tables or
			// construction throws.
			System.IO.MemoryStream ms=new System.IO.MemoryStream();
			new TrueTypeFont().WriteScaledFont(ms);
			fontFile=new TrueTypeFont3(ms);
			Init();
		}

		#region public
		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.DataStream"/>.
		/// </summary>
		public override System.IO.Stream DataStream {
			// The shared font stream; the constructors and Scale seek on it, so callers should not
			// rely on its position.
			get { return fontFile.BaseStream;}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.Scale"/>.
		/// </summary>
		public override double Scale {
			// Reads the 16.16 fixed value 4 bytes into the post table; only when post is missing
			// does it ask the parsed CFF object, trying the multiple-master font first.
			get{
				// Get tableStart of Post Table
				int tableStart=fontFile.FindTableOffset("post");
				if(tableStart==-1) {
					if(multipleMasterFont!=null) return multipleMasterFont.Scale;
					if(cidFont!=null) return cidFont.Scale;
					if(cffFont!=null) return cffFont.Scale;
				}
				Stream s=fontFile.BaseStream;
				s.Position=tableStart+4;
				return (double)StreamReader.ReadFixed(s);
			}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.Version"/>.
		/// </summary>
		public override int Version {
			// Returns the big-endian unsigned 16-bit value 8 bytes into OS/2; SubsetFont tests bit
			// 8 (value 256) of it. Without OS/2 the value comes from the CFF object.
			get{
				// Get tableStart of OS/2 Table 
				Stream table=fontFile["OS/2"];
				if(table==null) {
					if(multipleMasterFont!=null) return multipleMasterFont.Version;
					if(cidFont!=null) return cidFont.Version;
					if(cffFont!=null) return cffFont.Version;
				}
				// Get fsType
				var buffer=new byte[2];
				table.Position=8;
				table.Read(buffer,0,2);
				ByteSwapper.SwapBytes(ref buffer);
				return Convert.ToInt32(BitConverter.ToUInt16(buffer,0));
			}
			// Assignments are ignored; the value is always read from the font data.
			set{}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.FontName"/>.
		/// </summary>
		public override string FontName {
			// Scans name records for a Macintosh Roman (platform 1, encoding 0) PostScript name
			// (name ID 6) and decodes it as ASCII; otherwise it falls back to the CFF FontName,
			// and then to an empty string.
			get{
				// Get PostScript name from name table
				Stream table=fontFile["name"];
				if(table==null) {
					FontErrorException.HandleOrThrow(new MissingTableException("name", FontKind.OpenType));
				}
				else {
					byte[] buffer=new byte[2];
					// Name table header: format at 0, record count at 2, string storage offset at
					// 4; 12-byte records begin at 6, which is where the stream stands after these
					// two reads.
					table.Position=2;
					table.Read(buffer,0,2);
					int count=buffer[0]<<8 | buffer[1];
					table.Read(buffer,0,2);
					int stringOffset=buffer[0]<<8 | buffer[1];
					int platformId,encodingId;
					for(int i=0;i<count;i++) {
						table.Read(buffer,0,2);
						platformId=buffer[0]<<8 | buffer[1];
						table.Read(buffer,0,2);
						encodingId=buffer[0]<<8 | buffer[1];
						// Each branch consumes exactly 12 bytes per record: platform and encoding
						// (4), then either language, name ID and 4 skipped bytes, or 8 skipped
						// bytes, so the next pass starts on the next record.
						if(platformId==1 && encodingId==0) {
							table.Seek(2,SeekOrigin.Current);
							table.Read(buffer,0,2);
							int nameId=buffer[0]<<8 | buffer[1];
							if(nameId==6) { // PostScript Name
								table.Read(buffer,0,2);
								int length=buffer[0]<<8 | buffer[1];
								table.Read(buffer,0,2);
								int offset=buffer[0]<<8 | buffer[1];
								byte[] name=new byte[length];
								// Record offsets are relative to the storage area, so stringOffset
								// is added; for example, storage at 150 and a record offset of 20
								// read from byte 170 of the table.
								table.Position=stringOffset+offset;
								table.Read(name,0,length);
								return System.Text.Encoding.ASCII.GetString(name);
							}
							else table.Seek(4,SeekOrigin.Current);
						}
						else table.Seek(8,SeekOrigin.Current);
					}
				}
				// Reached when the name table is missing and HandleOrThrow returns, or when no Mac
				// Roman name ID 6 record exists.
				if(cidFont!=null) return cidFont.FontName;
				if(cffFont!=null) return cffFont.FontName;
				return "";
			}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.GlyphIds"/>.
		/// </summary>
		public override int[] GlyphIds {
			// Reads xMin, yMin, xMax and yMax as signed 16-bit values 36 bytes into head;
			// SaveAsCff and SaveAsCidCff use them as FontBBox.
			get{
				Stream table=fontFile["head"];
				if(table ==null) {
					FontErrorException.HandleOrThrow(new MissingTableException("head", FontKind.OpenType));
					if(cidFont!=null) return cidFont.GlyphIds;
					if(cffFont!=null) return cffFont.GlyphIds;
				}
				int[] result=new int[4];
				var buffer=new byte[8];
				table.Position=36;
				table.Read(buffer,0,8);
				for(int i=0;i<4;i++) 
					result[i]=(short)(buffer[2*i] << 8| buffer[2*i+1]);
				return result;
			}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.Kind"/>.
		/// </summary>
		public override FontKind Kind {
			get {
				return FontKind.OpenType;
			}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.DefaultUnits"/>.
		/// </summary>
		public override int DefaultUnits {
			get {
				// unitsPerEm is the unsigned 16-bit field 18 bytes into head; its reciprocal
				// becomes the FontMatrix scale in SaveAsCff and SaveAsCidCff.
				Stream table=fontFile.LoadTable("head");
				if(table==null) {
					WarningHandler.Instance().RaiseWarning(261, "Required table 'head' is missing in CIDFontType2 font.", false);
					// When head is missing, a warning is raised and 1000 units are assumed.
					return 1000;
				}
				var buffer=new byte[2];
				table.Seek(18, SeekOrigin.Begin);
				table.Read(buffer,0,2);
				return (int)StreamReader.ReadUInt16(buffer);
			}
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.MeasureGlyph(GlyphReference)"/>.
		/// </summary>
		public override int MeasureGlyph( GlyphReference glyph ) {
			// ByIndex references carry a character code plus platform and encoding, and go through
			// cmap; ByGlyphId references carry a glyph index directly; any other kind gives -1.
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByIndex ) return GetAdvanceWidth( glyph.Index, glyph.PlatformId, glyph.EncodingId );
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByGlyphId ) return GetAdvanceWidth( glyph.Index );
			return -1;
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.FillGlyphIds(GlyphReference, int[])"/>.
		/// </summary>
		public override int FillGlyphIds( GlyphReference glyph, int[] bounds ) {
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByIndex ) return GetGlyphBounds( glyph.Index, glyph.PlatformId, glyph.EncodingId, bounds );
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByGlyphId ) return GetGlyphBounds( glyph.Index, bounds );
			return -1;
		}

		/// <summary>
		/// Overrided <see cref="Dalronia.Fonts.Font.GetGlyphOutline(GlyphReference, CharStringSink)"/>.
		/// </summary>
		public override int GetGlyphOutline( GlyphReference glyph, CharStringSink sink ) {
			// The sink receives the outline commands; the return value is the underlying drawer's
			// result, or -1 for an unknown reference kind.
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByIndex ) return DrawGlyph( glyph.Index, glyph.PlatformId, glyph.EncodingId, sink );
			if( glyph.Kind==GlyphReference.GlyphReferenceKind.ByGlyphId ) return DrawGlyph( glyph.Index, sink );
			return -1;
		}

		/// <summary>
		/// Return glyph width, by glyphIndex, platformID and encodingID.
		/// </summary>
		/// <param name="code">Glyph Index.</param>
		/// <param name="platformId">Platform ID.</param>
		/// <param name="encodingId">Encoding ID.</param>
		/// <returns>Glyph Width.</returns>
		public int GetAdvanceWidth(int code, int platformId, int encodingId) {
			// The first subtable matching both IDs is used, and -1 means none matched; the mapped
			// index then goes through the index overload, which also gives -1 past glyphCount.
			int count=cmapSubtables.Count;
			Programs.CmapTable cmap;
			for(int i=0;i<count;i++) {
				cmap=(Programs.CmapTable)cmapSubtables[i];
				if(cmap.PlatformId==platformId && cmap.SpecificId==encodingId)
					return GetAdvanceWidth(cmap.GetGlyphIndex(code));
			}
			return -1;
		}

		/// <summary>
		/// Return hMetric from hmtx table for glyph with specified index.
		/// </summary>
		/// <param name="glyphIndex">Glyph index.</param>
		/// <returns>Glyph width.</returns>
		public int GetAdvanceWidth(int glyphIndex) {
			// Indices at or beyond glyphCount return -1 before hmtx is touched.
			if(glyphIndex >= glyphCount) return -1;
			byte[] buffer=new byte[2];
			Stream table=fontFile.LoadTable("hmtx");
			if(table==null) {
				// When hmtx is missing and HandleOrThrow returns, the width comes from the CFF
				// charstrings instead.
				FontErrorException.HandleOrThrow(new MissingTableException("hmtx", FontKind.TrueType));
				if(cidFont!=null) return cidFont.GetGlyphWidth(glyphIndex);
				if(cffFont!=null) return cffFont.GetGlyphWidth(glyphIndex);
				if(multipleMasterFont!=null) return multipleMasterFont.GetGlyphWidth(glyphIndex);
				return -1;
			}
			// hmtx stores 4-byte pairs (advance, left side bearing) for the first numberOfHMetrics
			// glyphs, and later glyphs reuse the last advance. With numberOfHMetrics 3, glyph 7
			// reads position 8 (the third pair) and glyph 1 reads position 4.
			if(glyphIndex > numberOfHMetrics-1) table.Position=(numberOfHMetrics-1)*4;
			else table.Position=glyphIndex*4;
			table.Read(buffer,0,2);
			return buffer[0]<<8 | buffer[1];
		}

		/// <summary>
		/// Overrided, wrapper around GetGlyphBounds(int, int[])
		/// </summary>
		/// <param name="code">Glyph Index in Font</param>
		/// <param name="platformId">Platform ID to use</param>
		/// <param name="encodingId">Encoding ID to use</param>
		/// <returns>Glyph BBox points</returns>
		public int GetGlyphBounds(int code, int platformId, int encodingId, int[] bounds) {
			// Uses the same first-match cmap lookup as GetAdvanceWidth; bounds is filled by the
			// index overload, and -1 means no matching subtable.
			int count=cmapSubtables.Count;
			Programs.CmapTable cmap;
			for(int i=0;i<count;i++) {
				cmap=(Programs.CmapTable)cmapSubtables[i];
				if(cmap.PlatformId==platformId && cmap.SpecificId==encodingId)
					return GetGlyphBounds(cmap.GetGlyphIndex(code), bounds);
			}
			return -1;
		}
		
		/// <summary>
		/// Return glyph BBox of glyph with specified glyph index.
		/// </summary>
		/// <param name="glyphIndex">Glyph Index.</param>
		/// <param name="bounds">Receives Xmin, Ymin, Xmax, Ymax 
		/// coordinates of glyph with specified index.</param>
		public int GetGlyphBounds(int glyphIndex, int[] bounds) {
			// The CFF helpers take a ref int output that this wrapper does not need, and their
			// result is cast to int; without a CID or plain CFF font, the multiple-master object
			// answers.
			int unused=0;
			if(cidFont!=null) return (int)cidFont.GetGlyphOffsets(glyphIndex,bounds,ref unused);
			if(cffFont!=null) return (int)cffFont.GetGlyphBounds(glyphIndex,bounds,ref unused);
			return (int)multipleMasterFont.GetGlyphBounds(glyphIndex,bounds,ref unused);
		}

		/// <summary>
		/// Reads glyph bounds from CFF 'charstrings'
		/// </summary>
		/// <param name="glyphIndex">Glyph Index</param>
		/// <returns>-1 if the font holds no CFF data</returns>
		public int GetCffGlyphBounds( int glyphIndex, int[] bounds ) {
			// Bounds here come from the charstring data, not from the routines GetGlyphBounds
			// uses; multiple-master fonts are not handled and give -1.
			if (cidFont!=null) return cidFont.ReadGlyphHints(glyphIndex,bounds);
			if (cffFont!=null) return cffFont.GetGlyphBoundsFromData(glyphIndex,bounds);
			return -1;
		}

		/// <summary>
		/// Overrided wrapper
		/// </summary>
		/// <param name="code">Gllyph Index in Font</param>
		/// <param name="platformId">Platform ID to use as CMap base</param>
		/// <param name="encodingId">Encoding ID to use as CMap encoding</param>
		/// <param name="sink">TT output stream</param>
		/// <returns>Success</returns>
		public int DrawGlyph( int code, int platformId, int encodingId, CharStringSink sink ) {
			int count=cmapSubtables.Count;
			Programs.CmapTable cmap;
			for(int i=0;i<count;i++) {
				cmap=(Programs.CmapTable)cmapSubtables[i];
				if(cmap.PlatformId==platformId && cmap.SpecificId==encodingId)
					return DrawGlyph(cmap.GetGlyphIndex(code), sink);
			}
			return -1;
		}

		/// <summary>
		/// Write glyph outline to output stream
		/// </summary>
		/// <param name="glyphIndex">Glyph index</param>
		/// <param name="sink">TT output object</param>
		/// <returns>Success(to use in union)</returns>
		public int DrawGlyph( int glyphIndex, CharStringSink sink ) {
			// Every outline conversion in this class (TrueType, Type 1 and CFF output) draws
			// glyphs through this method, with the multiple-master font as the last choice.
			if (cidFont!=null) return cidFont.GetGlyphOutline(glyphIndex,sink);
			if (cffFont!=null) return cffFont.DrawGlyph(glyphIndex,sink);
			return multipleMasterFont.DrawGlyph(glyphIndex,sink);
		}

		/// <summary>
		/// Returns Width of Single Letter Pair (in 1/1000), from 'kern'(Format1)
		/// and/or 'GPOS'(Format1,2) tables
		/// </summary>
		public int GetKerningPairValue(int left,int right) {
			// Only plain CFF and CID fonts give a base value; otherwise Int32.MaxValue is
			// returned, which BuildKerningTable takes to mean the font has no kerning support.
			int value;
			if(cffFont!=null) value=cffFont.GetMinimumStemGap(left,right);
			else if(cidFont!=null) value=cidFont.GetMinimumSpacing(left,right);
			else return Int32.MaxValue;

			// hmtx entries supply the advance width and left side bearing of both glyphs; the
			// boxes come from GetGlyphBounds.
			if(horizontalMetrics==null) LoadHorizontalMetrics();
			HorizontalMetric leftMetric=horizontalMetrics.Get(left);
			HorizontalMetric rightMetric=horizontalMetrics.Get(right);
			int[] leftBounds=new int[4];
			int[] rightBounds=new int[4];
			GetGlyphBounds(left,leftBounds);
			GetGlyphBounds(right,rightBounds);
			// int.MinValue from the font helper selects the first formula, which uses only the
			// left glyph's box. Example: right LSB 50, left advance 600, left LSB 40, left xMin 40
			// and xMax 560 give 50+600-40-560+40 = 90. Otherwise the helper's value gets the right
			// LSB, the left advance and the left xMin added, and the left LSB and right xMin
			// subtracted.
			if(value==int.MinValue)
				value=rightMetric.LeftSideBearing+leftMetric.AdvanceWidth-leftMetric.LeftSideBearing-leftBounds[2]+leftBounds[0];
			else
				value+=rightMetric.LeftSideBearing+leftMetric.AdvanceWidth+leftBounds[0]-leftMetric.LeftSideBearing-rightBounds[0];

			return value;
		}

		/// <summary>
		/// Saves KERN(Format1) table with specified glyphs and kerning values.
		/// </summary>
		/// <param name="glyphs">List of unique glyph Indexes to apply pairs.</param>
		/// <param name="kerning">Global Kerning Value.</param>
		/// <param name="addCoverage">Indicates whether to add coverage table(TRUE) or not(FALSE)</param>
		public void BuildKerningTable(System.Collections.ArrayList glyphs, int kerning, bool addCoverage) {
			// An existing kern table is loaded and extended; otherwise a new one is started.
			KerningTable kern=null;
			if(GetTableStream("kern")!=null)
				kern=new KerningTable(GetTableStream("kern"));
			else
				kern=new KerningTable();
			
			// Specifies all used KERN(Format1) tables has coverage table
			if(addCoverage) kern.RemoveSubtable(1); 

			// Every ordered pair is set, including a glyph paired with itself, so n glyphs give
			// n*n entries, each worth the global kerning plus the font's pair value.
			for(int i=0;i<glyphs.Count;i++) {
				for(int j=0;j<glyphs.Count;j++) {
					int leftGlyph=(int)glyphs[i];
					int rightGlyph=(int)glyphs[j];
					int val=kerning;
					int pairValue=GetKerningPairValue(leftGlyph,rightGlyph);
					// An unsupported pair returns at once, so no kern table is written at all.
					if(pairValue==Int32.MaxValue) return; // kern - unsupported by font
					val+=pairValue;
					// The key packs the left glyph into the high 16 bits and the right into the
					// low 16: left 3 and right 5 give 0x30005 (196613).
					kern.SetValue((uint)(leftGlyph*0x10000+rightGlyph),val,1);
				}
			}
			Stream s=new MemoryStream(); // Save KERN(Format1) table
			kern.Save(s);
			ReplaceTable(s,"kern");
		}

		/// <summary>
		/// Removes specified table from OpenType object
		/// </summary>
		public void DeleteTable(string name) {
			fontFile.AddEmptyTable(name);
		}
		/// <summary>
		/// GetTableStream gives null for a missing table, which the callers in this class test for;
		/// GetTableOffset gives -1 in that case.
		/// </summary>
		public Stream GetTableStream(string name) {
			return fontFile.LoadTable(name);
		}
		public Int32 GetTableOffset(string name) {
			return fontFile.FindTableOffset(name);
		}

		/// <summary>
		/// Saves specified stream by specified table name
		/// </summary>
		public void ReplaceTable(Stream table, string name) {
			fontFile.SetTable(table,name);
		}

		/// <summary>
		/// A Hashtable keyed by four-character table tag; SaveAsTrueType copies tables by iterating
		/// its keys.
		/// </summary>
		public System.Collections.Hashtable TableDirectory {
			get {
				return fontFile.TableOffsets;
			}
		}

		public Programs.PostTable Post {
			get {
				Stream table=null;
				// postLoaded is set before the read, so a missing table warns once and later calls
				// return null without retrying.
				if(!postLoaded) {
					postLoaded=true;
					table=GetTableStream("post");
					if(table==null)
						WarningHandler.Instance().RaiseWarning(264, "Required table 'post' is missing.", false);
					else
						postTable=new Programs.PostTable(table);
				}
				return postTable;
			}
		}
		/// <summary>
		/// Number of GLYPHS
		/// </summary>
		public int GlyphCount {
			get {
				return glyphCount;
			}
		}
		/// <summary>
		/// The live list; adding to it or removing from it marks cmap for rebuilding on the next
		/// flush, as EnsureUnicodeNames does when it adds a Unicode subtable.
		/// </summary>
		public System.Collections.ArrayList CmapSubtables {
			get {
				return cmapSubtables;
			}
		}
		/// <summary>
		/// Performs font subsetting without modifying any external data
		/// </summary>
		public bool SubsetFont(int[] glyphs, ref string tag, string prefix)
		{
			// Can't subset fonts that forbid it
			if( (Version & 256) !=0 ) return false;

			// Glyph indices stay stable: unwanted glyphs are emptied, not removed. Subsetting is
			// refused with false when bit 8 (value 256) of the Version value is set.
			ArrayValue charStrings=null;
			if (cffFont!=null) charStrings=cffFont[PostScriptKeywords.CharStrings] as ArrayValue;
			else if (cidFont!=null) charStrings=cidFont[PostScriptKeywords.CharStrings] as ArrayValue;
			else charStrings=multipleMasterFont[PostScriptKeywords.CharStrings] as ArrayValue;
			if(charStrings==null)
				throw new FontErrorException("CFF table inside OpenType doesn't contain charstrings.");

			System.Collections.Hashtable set=new System.Collections.Hashtable();
			int i;
			for(i=0;i<glyphs.Length;i++)
				set[glyphs[i]]=1;
			// Glyph 0 is always kept, and duplicate requests collapse in the hashtable. Every
			// other glyph below GlyphCount gets the one-byte charstring 0x0E, the Type 2 endchar
			// operator, so it draws nothing.
			set[0]=1;

			// Making unused glyphs empty
			for(i=0;i<GlyphCount;i++)
				if(!set.ContainsKey(i))
					charStrings[i]=new SubStream2("\x0E");
			// Writing is not removing
			cffModified=true;

			// Generate random name
			System.Random rand = new System.Random();
			char[] pack = new char[6];
			if(prefix.Length == 0){
				// Without a prefix, the tag is six random capitals; rand.Next(25) gives 0 to 24,
				// so the letters run from A to Y.
				for(i=0;i<6;i++) pack[i]=(char)(65+rand.Next(25));
				tag=new string(pack);
			}
			else {
				tag = prefix;
			}
			// Builds the tag plus '+' as 14 bytes, each character as a zero high byte followed by
			// its ASCII code; "ABCDEF" gives 00 41 00 42 … 00 2B.
			var nameBytes=new byte[14];
			for(i=0;i<6;i++) {
				nameBytes[2*i]=0;
				nameBytes[2*i+1]=(byte)tag[i];
			}
			nameBytes[12]=0;
			nameBytes[13]=0x2B; // '+'

			// Only PostScript name records (name ID 6) are prefixed, so "MyFont" with tag ABCDEF
			// becomes "ABCDEF+MyFont".
			NameTable nameTable = new NameTable(GetTableStream("name"));
			NameRecord record = null;
			for(int j=0;j<nameTable.Count;j++) {
				record=nameTable.Get(j);
				if(record.NameIdentifier==6) {
					// Platform 3 records get the prefix built from nameBytes; records on other
					// platforms get the plain tag and '+'.
					if(record.PlatformId==3)
						record.value=Dalronia.Core.CodecUtils.BytesToString(nameBytes)+record.value;
					else
						record.value=tag+"+"+record.value;
				}
			}

			// Writing is not removing
			cffModified=true;

			// The tag reaches the caller through the ref parameter; cffModified makes the next
			// flush rewrite CFF with the emptied charstrings.
			return true;
		}

		/// <summary>
		/// Performs font subsetting for CFF table from specified charmap
		/// </summary>
		public bool SubsetFont(int[] codes, int platformId, int encodingId, ref string tag, string prefix) {
			// Can't subset fonts that forbid it
			if( (Version & 256) !=0 ) return false;

			// results flags each glyph reached, and k counts hits including duplicates; glyphs may
			// therefore hold repeats, which the index overload collapses.
			byte[] results=new byte[GlyphCount];
			Programs.CmapTable source=null;
			// When several subtables match both IDs, the last one wins; none at all gives false.
			foreach(Programs.CmapTable cmap in CmapSubtables)
				if(cmap.PlatformId==platformId && cmap.SpecificId==encodingId)
					source=cmap;

			if(source == null) return false;

			int cnt=codes.Length;
			int i=0;
			int j=0;
			int k=0;

			for(j=0;j<cnt;j++) {
				i=source.GetGlyphIndex(codes[j]);
				// Codes that map to indices at or beyond GlyphCount are dropped in both passes, so
				// the count and the fill agree.
				if(i < GlyphCount) {
					results[i]=1;
					k++;
				}
			}

			int[] glyphs=new int[k];
			k=0;
			for(j=0;j<cnt;j++) {
				i=source.GetGlyphIndex(codes[j]);
				if(i < GlyphCount) {
					glyphs[k]=i;
					k++;
				}
			}

			// Delegates to the glyph-index overload, which checks the subsetting bit again.
			return SubsetFont(glyphs, ref tag, prefix);
		}

		/// <summary>
		/// Rebuilds the CharStrings INDEX from the raw CFF bytes, keeping glyph 0 followed by the
		/// glyphs in subset, in the order their values give, and returns a new random six-letter
		/// tag. The INDEX position is taken from the first CharStrings entry.
		/// </summary>
		public string BuildSubsetIndex(System.Collections.Hashtable subset) {
			Stream data=new MemoryStream();
			int offset;
			ArrayValue charStrings=null;
			if(cidFont!=null) {
				data=cidFont.DataStream;
				charStrings=cidFont[PostScriptKeywords.CharStrings] as ArrayValue; // CharStrings
				offset=(charStrings[0] as NumericBase).AsInt;
			}
			else {
				data=cffFont.DataStream;
				charStrings=cffFont[PostScriptKeywords.CharStrings] as ArrayValue; // CharStrings
				offset=(charStrings[0] as NumericBase).AsInt;
			}
			if(charStrings==null) throw new FontErrorException("CFF table inside OpenType doesn't contain charstrings.");
			// INDEX layout: count (2 bytes), offSize (1 byte), then count+1 offsets of offSize
			// bytes each, then the data; offsets are 1-based from the byte before the data.
			data.Seek(offset,SeekOrigin.Begin);
			int count; // count
			byte offSize; // offSize
			byte[] buffer=new byte[4];
			data.Read(buffer,0,2);
			count=(buffer[0]<<8 | buffer[1]);
			data.Read(buffer,0,1);
			offSize=buffer[0];
			if(offSize<1 || offSize>4)
				throw new FontErrorException("CFF table inside OpenType has an invalid CharStrings index.");
			ArrayValue selected = new ArrayValue();

			data.Read(buffer,0,offSize);
			int start=0;
			int end,j;
			// Offsets are big-endian integers of offSize bytes; offSize 2 with bytes 01 2C gives
			// 300.
			for(j=0;j<offSize;j++) {
				start*=256;
				start+=buffer[j];
			}
			data.Read(buffer,0,offSize);
			end=0;
			for(j=0;j<offSize;j++) {
				end*=256;
				end+=buffer[j];
			}
			if(end<start)
				throw new FontErrorException("CFF table inside OpenType has an invalid CharStrings index.");
			// The data starts at offset+3+(count+1)*offSize, and an offset value of 1 names its
			// first byte, hence offset+2+…+start. INDEX at 100, count 3, offSize 1 and start 1
			// give 100+2+4+1 = 107, the first data byte.
			selected.Add(new SubStream2(data,(offset+2+(count+1)*offSize+start),end-start));

			int[] requested=new int[subset.Count];
			// subset maps each glyph index to its 1-based new slot, so the values must run from 1
			// to subset.Count without gaps; {5→1, 9→2} gives requested [5, 9].
			foreach(int glyph in subset.Keys)
				requested[(int)subset[glyph]-1]=glyph;
			// Adding required Charstrings from source CFF
			for(int k=0;k<requested.Length;k++) {
				int glyphIndex=requested[k];
				// Indices outside 0 to count-1 are rejected as a malformed index instead of
				// reading past the offset array.
				if(glyphIndex<0 || glyphIndex>=count)
					throw new FontErrorException("CFF table inside OpenType has an invalid CharStrings index.");
				// Taking n-th offset of Charstring
				data.Seek(offset+3+glyphIndex*offSize, SeekOrigin.Begin);
				data.Read(buffer,0,offSize);
				start=0;
				for(j=0;j<offSize;j++) { start*=256; start+=buffer[j]; }
				// Taking n-th offset of next Charstring
				data.Read(buffer,0,offSize);
				end=0;
				for(j=0;j<offSize;j++) { end*=256; end+=buffer[j]; }
				if(end<start)
					throw new FontErrorException("CFF table inside OpenType has an invalid CharStrings index.");
				// Adding Charstring
				selected.Add(new SubStream2(data,(offset+2+(count+1)*offSize+start),end-start));
			}

			// Saving Charstrings to CharStrings table
			charStrings.Clear();
			// The array now holds glyph 0 and then the requested glyphs, in new-slot order.
			for(int i=0;i<selected.Count;i++)
				charStrings.Add(selected[i]);
			// Writing is not removing
			cffModified=true;

			// Generate random name
			System.Random rand = new System.Random();
			char[] pack = new char[6];
			// This tag is generated independently of SubsetFont, from the same A to Y range.
			for(int i=0;i<6;i++) pack[i]=(char)(65+rand.Next(25));
			return new string(pack);
		}

		/// <summary>
		/// Adds a new CMap table with specified platformID, encodingID and based CMap table mapping
		/// </summary>
		/// <returns>Returns new CMAP table</returns>
		public Programs.CmapTable CreateCmapSubtable(int platformId,int encodingId,int newPlatformId,int newEncodingId) {
			// First of all, cmap
			Programs.CmapTable source=null;
			// The last subtable matching the source pair becomes the source, and an existing
			// subtable with the target pair throws. The source pair must be present, since the
			// branches below read source directly. The new subtable is returned but not added to
			// the list; callers add it.
			for( int i = 0; i<cmapSubtables.Count; i++ ) {
				if((cmapSubtables[i] as Programs.CmapTable).PlatformId==platformId && (cmapSubtables[i] as Programs.CmapTable).SpecificId==encodingId)
					source=cmapSubtables[i] as Programs.CmapTable;
				if((cmapSubtables[i] as Programs.CmapTable).PlatformId==newPlatformId && (cmapSubtables[i] as Programs.CmapTable).SpecificId==newEncodingId)
					throw new System.Exception("This encoding already exist.");
			}

			// Create CMAP Subtable
			Programs.CmapTable subtable=new Programs.CmapTable();
			subtable.PlatformId=newPlatformId;
			subtable.SpecificId=newEncodingId;

			// Variables
			int glyph=0;
			int code=0;
			int mapped=0;

			// Supported targets are Unicode (platform 0, encodings 0 to 3), Macintosh Roman (1,0),
			// Microsoft Symbol (3,0) and Microsoft Unicode (3,1); platform 0 with another encoding
			// warns and returns null.
			switch(newPlatformId) {
			case 0: // Unicode
				if(newEncodingId>=0 && newEncodingId<=3) {
					if(source.PlatformId==0 || source.PlatformId==3) {
						// LastKey gives the highest mapped code and FirstKey the lowest, each
						// passing its glyph back through the ref argument. The do/while copies
						// every code below the last one, and the SetGlyph after the loop copies
						// the last.
						mapped=source.LastKey(ref glyph);
						code=source.FirstKey(ref glyph);
						do {
							subtable.SetGlyph(code,glyph);
							code=source.NextKey(code,ref glyph);
						} while(code < mapped);
						subtable.SetGlyph(code,glyph);
						return subtable;
					}
					// A Mac Roman source has each code c stored under MacRomanToUnicode[c], with
					// the same glyph.
					if(source.PlatformId==1 && source.SpecificId==0) { // Macintosh => Unicode
						mapped=source.LastKey(ref glyph);
						code=source.FirstKey(ref glyph);
						do {
							subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
							code=source.NextKey(code,ref glyph);
						} while(code < mapped);
						subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId!=0)
						throw new System.Exception("Only ROMAN Script of Macintosh encoding is supported.");
				}
				else {
					WarningHandler.Instance().RaiseWarning(277, "This platformID and specificID assign incorrect.", false);
					return null;
				}
				break;
			case 1: // Macintosh
				switch(newEncodingId) {
				case 0: // ROMAN Script
					// && binds tighter than ||, so this accepts platform 0 with any encoding, or
					// platform 3 with encoding 1.
					if(source.PlatformId==0 || source.PlatformId==3 && source.SpecificId==1) { // Unicode && Microsoft.Unicode-BMP
						// The font name picks the 8-bit table: exactly SYMBOL (case-insensitive)
						// uses SymbolToUnicode, names containing DINGBATS use DingbatsToUnicode,
						// and others use MacRomanToUnicode. Each code 0 to 255 is converted and
						// looked up, and only glyphs above 0 are stored.
						if(FontName.ToUpper()=="SYMBOL") { // Unicode => Symbol
							for(glyph=0;glyph < 256;glyph++) {
								code=StandardStrings.SymbolToUnicode[glyph];
								mapped=source.GetGlyphIndex(code);
								if(mapped > 0)
									subtable.SetGlyph(glyph,mapped);
							}
						}
						else if(FontName.ToUpper().IndexOf("DINGBATS") != -1) { // Unicode => Dingbats
							for(int i=0;i<256;i++) {
								code=StandardStrings.DingbatsToUnicode[i];
								mapped=source.GetGlyphIndex(code);
								if(mapped > 0)
									subtable.SetGlyph(i,mapped);
							}
						}
						else { // Unicode[Symbol=>Latin] => Roman
							for(int i=0;i<256;i++) {
								code=StandardStrings.MacRomanToUnicode[i];
								mapped=source.GetGlyphIndex(code);
								if(mapped > 0)
									subtable.SetGlyph(i,mapped);
							}
						}
						return subtable;
					}
					// A Microsoft Symbol source keeps its 8-bit codes at 0xF000 to 0xF0FF; for
					// symbol and dingbats fonts each code moves straight down, so 0xF041 becomes
					// 0x41.
					if(source.PlatformId==3 && source.SpecificId==0) { // Microsoft.Symbol->Unicode[Symbol]=>Roman
						if(FontName.ToUpper()=="SYMBOL" || FontName.ToUpper().IndexOf("DINGBATS") != -1) {
							for(int i=0xf000;i<0xf100;i++) {
								mapped=source.GetGlyphIndex(i);
								if(mapped > 0)
									subtable.SetGlyph(i-0xf000,mapped);
							}
						}
						else {
							// Other fonts go from symbol code to Unicode to Mac Roman: each
							// SymbolToUnicode value is searched among MacRomanToUnicode entries 1
							// to 255, and the glyph goes to the first Mac code with the same
							// value; codes without a match are dropped.
							for(glyph=0xf000;glyph < 0xf100;glyph++) { // Microsoft.Symbol->Unicode[->Symbol]=>Roman
								code=StandardStrings.SymbolToUnicode[glyph-0xf000];
								mapped=source.GetGlyphIndex(glyph);
								if(mapped > 0) {
									for(int i=1;i<256;i++) {
										if(StandardStrings.MacRomanToUnicode[i] == code) {
											subtable.SetGlyph(i,mapped);
											break;
										}
									}
								}
							}
						}
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId!=0)
						throw new System.Exception("Only ROMAN Script of Macintosh encoding is supported.");
				 break;
				default:
					throw new System.Exception("Only ROMAN Script of Macintosh encoding is supported.");
				}
				break;
			case 3: // Microsoft
				switch(newEncodingId) {
				case 0: // Symbol
					if(source.PlatformId==0 || source.PlatformId==3 && source.SpecificId==1) { // Unicode && Microsoft.Unicode-BMP
						// Each code from 0xF000 to 0xF0FF is looked up in the source as it is, and
						// kept at the same code when it maps to a glyph above 0.
						for(glyph=0xf000;glyph < 0xf100;glyph++) {
							code=StandardStrings.SymbolToUnicode[glyph-0xf000];
							mapped=source.GetGlyphIndex(glyph);
							if(mapped > 0)
								subtable.SetGlyph(glyph,mapped);
						}
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId==0) { // Macintosh
						// For symbol and dingbats fonts, Mac code c moves to 0xF000+c; for
						// example, 0x41 becomes 0xF041.
						if(FontName.ToUpper()=="SYMBOL" || FontName.ToUpper().IndexOf("DINGBATS") != -1) {
							for(glyph=0xf000;glyph < 0xf100;glyph++) {
								mapped=source.GetGlyphIndex(glyph-0xf000);
								if(mapped > 0)
									subtable.SetGlyph(glyph,mapped);
							}
							return subtable;
						}
						// Symbol<-Latin->Roman
						for(glyph=0xf000;glyph < 0xf100;glyph++) {
							// Each symbol slot's Unicode value is searched in the Mac Roman table;
							// the first matching Mac code supplies the glyph, and a missing glyph
							// leaves the slot empty.
							code=StandardStrings.SymbolToUnicode[glyph-0xf000];
							for(int i=1;i<256;i++) {
								if(StandardStrings.MacRomanToUnicode[i] == code) {
									mapped=source.GetGlyphIndex(i);
									if(mapped <= 0) break;
									subtable.SetGlyph(glyph,mapped);
									break;
								}
							}
						}
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId!=0)
						throw new System.Exception("Only ROMAN Script of Macintosh encoding is supported.");
				  break;
				case 1: // Unicode
					// Only a platform-0 source is copied directly here; a Microsoft Symbol source
					// is handled further down.
					if(source.PlatformId==0) {
						mapped=source.LastKey(ref glyph);
						code=source.FirstKey(ref glyph);
						do {
							subtable.SetGlyph(code,glyph);
							code=source.NextKey(code,ref glyph);
						} while(code < mapped);
						subtable.SetGlyph(code,glyph);
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId==0) {
						// A Mac Roman source is translated code by code through the table the font
						// name selects, with the same SYMBOL and DINGBATS tests as above.
						if(FontName.ToUpper()=="SYMBOL") {
							mapped=source.LastKey(ref glyph);
							code=source.FirstKey(ref glyph);
							do {
								subtable.SetGlyph(StandardStrings.SymbolToUnicode[code],glyph);
								code=source.NextKey(code,ref glyph);
							} while(code < mapped);
							subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
						}
						else if(FontName.ToUpper().IndexOf("DINGBATS") != -1) {
							mapped=source.LastKey(ref glyph);
							code=source.FirstKey(ref glyph);
							do {
								subtable.SetGlyph(StandardStrings.DingbatsToUnicode[code],glyph);
								code=source.NextKey(code,ref glyph);
							} while(code < mapped);
							subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
						}
						else {
							mapped=source.LastKey(ref glyph);
							code=source.FirstKey(ref glyph);
							do {
								subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
								code=source.NextKey(code,ref glyph);
							} while(code < mapped);
							subtable.SetGlyph(StandardStrings.MacRomanToUnicode[code],glyph);
						}
						return subtable;
					}
					// A Symbol source has each 0xF0xx code re-keyed to
					// SymbolToUnicode[code−0xF000], keeping glyphs above 0.
					if(source.PlatformId==3 && source.SpecificId==0) { // Symbol
						for(glyph=0xf000;glyph < 0xf100;glyph++) {
							code=StandardStrings.SymbolToUnicode[glyph-0xf000];
							mapped=source.GetGlyphIndex(glyph);
							if(mapped > 0)
								subtable.SetGlyph(code,mapped);
						}
						return subtable;
					}
					if(source.PlatformId==1 && source.SpecificId!=0)
						throw new System.Exception("Only ROMAN Script of Macintosh encoding is supported.");
				 break;
				}
			  break;
			}
			
			// Reached by every pair not returned or thrown above, such as a target on platform 2
			// or Microsoft encoding 10.
			throw new System.Exception("This encoding is not supported.");
		}

		/// <summary>
		/// The outline is replaced through the CID or plain CFF object. On success the hmtx entry
		/// takes the path width, with Bounds[0] as the left side bearing. cffModified is combined
		/// with |=, so a failed replace does not clear an earlier change.
		/// </summary>
		public bool ReplaceGlyph(int glyphIndex,PathCommandList path) {
			bool replaced=false;
			if(cidFont!=null)
				replaced=cidFont.ReplaceCharString(glyphIndex,path);
			else
				replaced=cffFont.ReplaceGlyphData(glyphIndex,path);
			if(replaced) {
				HorizontalMetric metric;
				// Short-circuit: once metricsLoaded is true, LoadHorizontalMetrics is not called
				// again; a failed load leaves it false, so the next edit tries again.
				if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
					metric.AdvanceWidth=path.Width;
					metric.LeftSideBearing=path.Bounds[0];
					horizontalMetrics.Set(metric,glyphIndex);
				}
			}
			cffModified |= replaced;
			return replaced;
		}

		public CharStringBase GetGlyph( int glyphIndex ) {
			if (cidFont!=null) return cidFont.GetCharString(glyphIndex);
			return cffFont.OpenCharString(glyphIndex);
		}

		/// <summary>
		/// The new glyph is named "glyph" plus the current count as four hex digits: a count of 300
		/// gives "glyph012C". A metrics entry is inserted at the same index, and glyphCount grows
		/// only on success.
		/// </summary>
		public bool AddGlyph(int glyphIndex,CharStringBase charString,int advanceWidth,int leftSideBearing) {
			bool added=false;
			if(cidFont!=null)
				added=cidFont.InsertCharString(glyphIndex,charString,"glyph"+glyphCount.ToString("X4"),0);
			else
				added=cffFont.InsertGlyphReader(glyphIndex,charString,"glyph"+glyphCount.ToString("X4"));
			if(added) {
				HorizontalMetric metric;
				if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
					metric.AdvanceWidth=advanceWidth;
					metric.LeftSideBearing=leftSideBearing;
					horizontalMetrics.Insert(metric,glyphIndex);
				}
			}
			cffModified |= added;
			if(added)
				glyphCount++;
			return added;
		}

		/// <summary>
		/// Same as the charstring overload, but the advance width and left side bearing are taken
		/// from the path's Width and Bounds[0].
		/// </summary>
		public bool AddGlyph(int glyphIndex, PathCommandList path) {
			bool added=false;
			if(cidFont!=null)
				added=cidFont.InsertCharString(glyphIndex,path,"glyph"+glyphCount.ToString("X4"),0);
			else
				added=cffFont.InsertGlyphData(glyphIndex,path,"glyph"+glyphCount.ToString("X4"));
			if(added) {
				HorizontalMetric metric;
				if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
					metric.AdvanceWidth=path.Width;
					metric.LeftSideBearing=path.Bounds[0];
					horizontalMetrics.Insert(metric,glyphIndex);
				}
			}
			cffModified |= added;
			if(added)
				glyphCount++;
			return added;
		}

		/// <summary>
		/// Like the path overload of ReplaceGlyph, but the metrics come from the arguments instead
		/// of the path.
		/// </summary>
		public bool ReplaceGlyph(int glyphIndex,CharStringBase charString,int advanceWidth,int leftSideBearing) {
			bool replaced=false;
			if(cidFont!=null)
				replaced=cidFont.ReplaceCharString(glyphIndex,charString);
			else
				replaced=cffFont.ReplaceGlyphReader(glyphIndex,charString);
			if(replaced) {
				HorizontalMetric metric;
				if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
					metric.AdvanceWidth=advanceWidth;
					metric.LeftSideBearing=leftSideBearing;
					horizontalMetrics.Set(metric,glyphIndex);
				}
			}
			cffModified |= replaced;
			return replaced;
		}

		/// <summary>
		/// Appends after the last glyph, named "glyf" plus the count in hex. With no success result
		/// to test, glyphCount and cffModified always change, and the metrics entry is added at the
		/// end.
		/// </summary>
		public void AppendGlyph(CharStringBase charString,int advanceWidth,int leftSideBearing) {
			if(cidFont!=null)
				cidFont.AddCharString(charString,"glyf"+glyphCount.ToString("X4"),0);
			else
				cffFont.AppendGlyphReader(charString,"glyf"+glyphCount.ToString("X4"));
			HorizontalMetric metric;
			if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
				metric.AdvanceWidth=advanceWidth;
				metric.LeftSideBearing=leftSideBearing;
				horizontalMetrics.Add(metric);
			}
			cffModified=true;
			glyphCount++;
		}

		/// <summary>
		/// Path form of AppendGlyph, with the same naming and the same unconditional count and flag
		/// updates.
		/// </summary>
		public void AppendGlyph(PathCommandList path,int advanceWidth, int leftSideBearing) {
			if(cidFont!=null)
				cidFont.AddCharString(path, "glyf"+glyphCount.ToString("X4"),0);
			else
				cffFont.AppendGlyphData(path, "glyf"+glyphCount.ToString("X4"));
			HorizontalMetric metric;
			if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
				metric.AdvanceWidth=advanceWidth;
				metric.LeftSideBearing=leftSideBearing;
				horizontalMetrics.Add(metric);
			}
			cffModified=true;
			glyphCount++;
		}

		/// <summary>
		/// The metrics entry is removed once metrics can be loaded; the outline result decides the
		/// rest.
		/// </summary>
		public bool RemoveGlyph(int glyphIndex) {
			bool removed=false;
			if(cidFont!=null)
				removed=cidFont.RemoveCharString(glyphIndex);
			else
				removed=cffFont.RemoveGlyph(glyphIndex);
			if(metricsLoaded || ( metricsLoaded=LoadHorizontalMetrics() )) {
				horizontalMetrics.RemoveEntry(glyphIndex);
			}
			// On success, every cmap subtable drops its mappings to glyphIndex, glyphCount falls
			// by one, and the CFF is marked for rewriting.
			if(removed) {
				for(int i=0;i<cmapSubtables.Count;i++)
					(cmapSubtables[i] as Programs.CmapTable).RemoveValue(glyphIndex);
				glyphCount--;
				cffModified=true;
				return true;
			}
			return removed;
		}

		/// <summary>
		/// Makes sure the font has a Microsoft cmap subtable and Windows (3,1,1033) name records.
		/// The result goes out through output: the untouched DataStream when nothing was added,
		/// otherwise a freshly saved copy. Returns false when there are no cmap subtables at all.
		/// </summary>
		public bool EnsureUnicodeNames( ref Stream output ) {
			if(CmapSubtables==null || CmapSubtables.Count==0) return false;

			int sourcePlatform=int.MinValue;
			int sourceEncoding=int.MinValue;
			bool hasMicrosoftCmap=false;
			// Any (3,1) or (3,0) subtable ends the scan. Otherwise (0,3) is the preferred source
			// and is never replaced, then (1,0), then the first subtable seen. Subtables (1,0)
			// then (0,3) end on (0,3); (0,3) then (1,0) stay on (0,3).
			foreach(Programs.CmapTable cmap in CmapSubtables) {
				if(cmap != null) {
					if(cmap.PlatformId==3 && cmap.SpecificId==1) {
						hasMicrosoftCmap=true;
						break;
					}
					else if(cmap.PlatformId==3 && cmap.SpecificId==0) {
						hasMicrosoftCmap=true;
						break;
					}
					else if(sourcePlatform!=0 || sourceEncoding!=3) {
						if(cmap.PlatformId==0 && cmap.SpecificId==3) {
							sourcePlatform=0;
							sourceEncoding=3;
						}
						else if(cmap.PlatformId==1 && cmap.SpecificId==0) {
							sourcePlatform=1;
							sourceEncoding=0;
						}
						else if(sourcePlatform==int.MinValue && sourceEncoding==int.MinValue) {
							sourcePlatform=cmap.PlatformId;
							sourceEncoding=cmap.SpecificId;
						}
					}
				}
			}
			if(!hasMicrosoftCmap) {
				// A (3,1) subtable is built from the chosen source and appended; the list change
				// makes Save below rebuild the cmap table.
				Programs.CmapTable unicodeCmap = CreateCmapSubtable(sourcePlatform,sourceEncoding,3,1);
				CmapSubtables.Add(unicodeCmap);
			}

			#region Get name properties from OpenType
			/*
			 * ------------------------------ VALUE INDEX 1, 1033 ------------------------------
			 * 0	Copyright notice.
			 * 1	Font Family name.
			 * 2	Font Subfamily name..
			 * 3	Unique font identifier.
			 * 4	Full font name that reflects all family and relevant subfamily descriptors.
			 * 5	Version string. 
			 * 6	PostScript name for the font; Note: The same full name is used for all localizations.
			 */
			bool namesAdded=false;
			NameTable names=new NameTable(GetTableStream("name"));
			int index=0;
			int firstPlatform=3;
			int firstEncoding=1;
			int firstLanguage=1033;
			int secondPlatform=1;
			int secondEncoding=0;
			int language=0;
			int thirdPlatform=0;
			int thirdEncoding=0;
			string tempStr;
			// For name IDs 0 to 19 that have no record found by the first lookup, the value is
			// copied from a (1,0) record, or failing that a (0,0) record, into a new (3,1,1033)
			// record; empty strings are skipped.
			for(int i=0;i<20;i++) {
				if((index=names.FindRecordIndex(i,7,ref firstPlatform,ref firstEncoding,ref firstLanguage))==-1) {
					tempStr="";
					if((index=names.FindRecordIndex(i,3,ref secondPlatform,ref secondEncoding,ref language))!=-1)
						tempStr=names.GetValue(index);
					else if((index=names.FindRecordIndex(i,0,ref thirdPlatform,ref thirdEncoding,ref language))!=-1)
						tempStr=names.GetValue(index);
					if(tempStr.Length > 0) {
						namesAdded=true;
						var tempData=new NameRecord();
						tempData.PlatformId=3;
						tempData.EncodingId=1;
						tempData.LanguageId=1033;
						tempData.NameIdentifier=i;
						tempData.value=tempStr;
						names.AddRecord(tempData);
					}
				}
			}
			#endregion

			Stream s;
			// The rewritten name table replaces the old one before Save below serialises the font,
			// so the new records are included.
			if(namesAdded) {
				s=new MemoryStream();
				names.Save(s);
				ReplaceTable(s,"name");
			}

			// output is DataStream only when a Microsoft cmap already existed and no names were
			// added; otherwise the whole font is saved into a new memory stream through Save,
			// which also flushes the new cmap subtable.
			if(hasMicrosoftCmap && !namesAdded) output=DataStream;
			else {
				s=new MemoryStream();
				Save(s);
				output=s;
			}

			if(output.CanSeek) output.Position=0;

			// With an existing Microsoft cmap, the result says whether names were added; otherwise
			// it is true, because a cmap was created.
			if(hasMicrosoftCmap) return namesAdded;
			return true;
		}

		/// <summary>
		/// Serializes the font to the specified stream
		/// </summary>
		/// <param name="output">Specified Stream</param>
		/// <returns>1 if successes. Exception otherwise.</returns>
		public int Save(System.IO.Stream output) {
			// Pending CFF, metrics, maxp, post and cmap edits must reach the tables before
			// writing; the four bytes then spell 'OTTO', the sfnt version for CFF outlines. The
			// return is always 1, and failures surface as exceptions.
			FlushChanges();

			fontFile.SfntVersion[0]=0x4f;
			fontFile.SfntVersion[1]=0x54;
			fontFile.SfntVersion[2]=0x54;
			fontFile.SfntVersion[3]=0x4f;
			fontFile.WriteFontOrdered(output,Dalronia.Core.CodecUtils.StringToBytes("OTTO"));
			return 1;
		}

		/// <summary>
		/// Re-serialises only the CFF table (SaveToStream or SaveRaw) and leaves hmtx, maxp, post
		/// and cmap as they are; clearing cffModified keeps a later FlushChanges from writing CFF
		/// again.
		/// </summary>
		public void WriteFontData(System.IO.Stream output) {
			if(cffModified) {
				cffModified=false;
				System.IO.Stream cffData=new System.IO.MemoryStream();
				if(cidFont!=null) cidFont.SaveToStream(cffData);
				else cffFont.SaveRaw(cffData);
				ReplaceTable(cffData,"CFF ");
			}
			fontFile.WriteCffTable(output);
		}

		/// <summary>
		/// Serializes the font to the file with specified path.
		/// </summary>
		/// <param name="path">Specified path to File</param>
		/// <returns>1 if successes. Exception otherwise.</returns>
		public int Save(string path) {
			FlushChanges();
			// FileMode.Create creates the file or truncates an existing one; pending edits were
			// flushed just before.
			var file=new System.IO.FileStream(path,FileMode.Create);
			file.SetLength(0);
			fontFile.WriteFontOrdered(file,Dalronia.Core.CodecUtils.StringToBytes("OTTO"));
			file.Close();
			return 1;
		}

		/// <summary>
		/// Serializes the font to the stream as TrueType,
		/// deletes all postscript-specific tables.
		/// </summary>
		/// <param name="output">Target Stream</param>
		/// <returns>1 if success. Exception otherwise.</returns>
		public int SaveAsTrueType(System.IO.Stream output) {
			// Copies the tables that need no change, builds post glyph names, draws every glyph as
			// TrueType outlines into glyf and loca, and regenerates maxp and head around them.
			FlushChanges();
			TrueTypeFont2 trueType=new TrueTypeFont2();
			System.Collections.Hashtable sizes=TableDirectory;
			foreach(string key in sizes.Keys) {
				// CFF, fvar, MMSD, MMFX and DSIG are not carried over; maxp, post and head are
				// regenerated below.
				if(key!="CFF " && key!="fvar" && key!="MMSD" && key!="MMFX" && key!="DSIG"
					&& key!="maxp" && key!="post" && key!="head")
					trueType.WriteTable(GetTableStream(key),key);
			}

			int count=GlyphCount;
			Programs.CmapTable unicodeCmap=null;
			System.Collections.IEnumerator cmaps=cmapSubtables.GetEnumerator();
			cmaps.Reset();
			while(cmaps.MoveNext()) {
				// Prefers the last (3,1) or (3,0) subtable, then the last platform-0 subtable, and
				// leaves unicodeCmap null when neither exists.
				if((cmaps.Current as Programs.CmapTable).PlatformId==3) {
					if((cmaps.Current as Programs.CmapTable).SpecificId==1 || (cmaps.Current as Programs.CmapTable).SpecificId==0) {
						unicodeCmap=cmaps.Current as Programs.CmapTable;
					}
				}
			}
			if(unicodeCmap==null) {
				cmaps.Reset();
				while(cmaps.MoveNext()) {
					if((cmaps.Current as Programs.CmapTable).PlatformId==0) {
						unicodeCmap=cmaps.Current as Programs.CmapTable;
					}
				}
			}

			Stream postStream=null;
			Programs.PostTable post=new Programs.PostTable(postStream=GetTableStream("post"));

			// An existing post gets its glyph names from unicodeCmap. Without post, the fields
			// come from the CFF top DICT, defaulting to 0, 0, -100 and 50, and names come from the
			// CFF charset for non-CID fonts, or from unicodeCmap when ROS is present.
			if(postStream!=null) {
				post=new Programs.PostTable(postStream);
				PostTableWriter.FillGlyphNames(post,(uint)count,null,unicodeCmap);
			}
			else {
				post=new Programs.PostTable();
				CffFont cff = new CffFont(GetTableStream("CFF "));
				DictionaryValue topDict=(DictionaryValue)cff.TopDicts[0];
				CffValue value=topDict[PostScriptKeywords.ItalicAngle];
				if(value!=null && value.Type==CffValueType.Array) post.ItalicAngle=((value as ArrayValue)[0] as NumericBase).AsDouble;
				else post.ItalicAngle=0;
				value=topDict[PostScriptKeywords.IsFixedPitch];
				if(value!=null && value.Type==CffValueType.Array) post.FixedPitch=(value as ArrayValue)[0].IsTrue?1:0;
				else post.FixedPitch=0;
				value=topDict[PostScriptKeywords.UnderlinePosition];
				if(value!=null && value.Type==CffValueType.Array) post.UnderlinePosition=((value as ArrayValue)[0] as NumericBase).AsInt;
				else post.UnderlinePosition=-100;
				value=topDict[PostScriptKeywords.UnderlineThickness];
				if(value!=null && value.Type==CffValueType.Array) post.UnderlineThickness=((value as ArrayValue)[0] as IntegerValue).AsInt;
				else post.UnderlineThickness=50;

				if(topDict[PostScriptKeywords.Ros]==null) {
					CffFontFile cffFile = new CffFontFile(cff);
					PostTableWriter.FillGlyphNames(post,(uint)count,cffFile,null);
				}
				else
					PostTableWriter.FillGlyphNames(post,(uint)count,null,unicodeCmap);
			}

			Programs.MaxpTable maxp=new Programs.MaxpTable(new MemoryStream());
			// maxp starts from an empty stream with these fixed limits; MaxContours and MaxPoints
			// are raised per glyph below.
			maxp.NumGlyphs=count;maxp.MaxStorage=512;maxp.MaxZones=2;maxp.Version=1;
			postStream=new MemoryStream();
			post.Save(postStream);
			trueType.WriteTable(postStream,"post");

			TableSet glyphs=new TableSet();
			MemoryStream glyphStream;
			PathEncoder encoder=new PathEncoder(null,1.0,true);
			// Each glyph is drawn from its CFF outline into its own stream starting at the origin,
			// then zero-padded to a 4-byte multiple, so 37 bytes become 40.
			for(int i=0;i<count;i++) {
				glyphStream=new MemoryStream();
				encoder.SetOutputStream(glyphStream);
				encoder.SetAnchor(0,0);
				DrawGlyph(i,encoder);
				glyphStream.Seek(0,SeekOrigin.End);
				while(glyphStream.Length%4!=0)
					glyphStream.WriteByte(0);
				maxp.MaxContours=(maxp.MaxContours < encoder.ContourCount)?encoder.ContourCount:maxp.MaxContours;
				maxp.MaxPoints=(maxp.MaxPoints < encoder.PointCount)?encoder.PointCount:maxp.MaxPoints;
				glyphs.Add(Programs.Glyph.Create(glyphStream));
			}

			MemoryStream maxpData=new MemoryStream();
			MemoryStream locaData=new MemoryStream();
			MemoryStream glyfData=new MemoryStream();
			MemoryStream headData=new MemoryStream();

			HeadTable2 head=new HeadTable2(GetTableStream("head"));
			// WriteOffsetTable writes loca and returns the offset format that head records, so
			// head must be saved after it.
			head.IndexToLocFormat=glyphs.WriteOffsetTable(locaData);
			glyphs.WriteTo(glyfData);

			head.Save(headData);
			maxp.Save(maxpData);
			trueType.WriteTable(maxpData,"maxp");
			trueType.WriteTable(locaData,"loca");
			trueType.WriteTable(glyfData,"glyf");
			trueType.WriteTable(headData,"head");

			// The result of TrueTypeFont2.Save is returned unchanged.
			return trueType.Save(output);
		}

		/// <summary>
		/// Converts OTF to CFF (PostScript Type 1 or Type 0 Font)
		/// </summary>
		public int SaveAsCff(System.IO.Stream output, Programs.Type1Font.SaveFormat format) {
			return SaveAsCff(output,format,true);
		}
		/// <summary>
		/// Converts OTF to CFF (PostScript Type 1 or Type 0 Font)
		/// </summary>
		public int SaveAsCff(System.IO.Stream output, Programs.Type1Font.SaveFormat format, bool allGlyphs) {
			// Converts to a Type 1 font: a dictionary with a 256-entry Encoding, FontInfo,
			// FontMatrix, FontBBox, a fixed Private dict and encrypted CharStrings is built and
			// handed to Type1Font.Save.
			FlushChanges();
			DictionaryValue fontDict=new DictionaryValue();
			DictionaryValue fontInfo=new DictionaryValue();
			ArrayValue encoding=new ArrayValue();
			Programs.CmapTable cmap=null;

			// cmap preference: (1,0), then (3,0) or (3,1), then the first subtable in the list.
			System.Collections.IEnumerator m_Enum=cmapSubtables.GetEnumerator();
			while (m_Enum.MoveNext()) {
				cmap=m_Enum.Current as Programs.CmapTable;
				if(cmap.PlatformId==1 && cmap.SpecificId==0) break;
				cmap=null;
			}
			if(cmap==null) {
				m_Enum.Reset();
				while (m_Enum.MoveNext()) {
					cmap=m_Enum.Current as Programs.CmapTable;
					if(cmap.PlatformId==3 && (cmap.SpecificId==0 || cmap.SpecificId==1)) break;
					cmap=null;
				}
			}
			if(cmap==null && cmapSubtables.Count!=0) cmap=cmapSubtables[0] as Programs.CmapTable;

			Programs.PostTable post=new Programs.PostTable(GetTableStream("post"));

			NameValue pair;

			Programs.Font source=Programs.Font.Load(GetTableStream("CFF "));
			CffFontFile cffFile=source as CffFontFile;
			// When the CFF parses as a plain CffFontFile its charset names the glyphs; otherwise
			// post names are used. The Encoding and the CharStrings keys use the same source, so
			// the names match.
			GlyphEncodingTable charset=cffFile!=null?cffFile.Charset:null;
			// Slot i holds the name of the glyph that code i maps to; codes mapped to glyph 0 get
			// glyph 0's name.
			for(int i=0;i<256;i++) {
				if(charset!=null) pair=new NameValue(cffFile.GetString(charset.GetGlyph(cmap.GetGlyphIndex(i))));
				else pair=new NameValue(post.GetName(cmap.GetGlyphIndex(i)));
				pair.Literal=true;
				encoding.Add(pair);
			}

			fontDict[PostScriptKeywords.EncodingKey]=encoding; // Encoding

			int platform=cmap.PlatformId;
			int encodingId=cmap.SpecificId;
			int language=0;
			int index;
			Stream table=GetTableStream("OS/2");
			// usWeightClass is read 4 bytes into OS/2. Without OS/2, bit 0 of macStyle, 44 bytes
			// into head, gives 700. The default is 400.
			int weightClass=400;
			if(table!=null) {
				table.Seek(4,SeekOrigin.Begin);
				var buffer=new byte[2];
				table.Read(buffer,0,2);
				weightClass=buffer[0]<<8 | buffer[1];
			}
			else {
				table=GetTableStream("head");
				if(table!=null) {
					table.Seek(44,SeekOrigin.Begin);
					var macStyle=new byte[2];
					table.Read(macStyle,0,2);
					if(((macStyle[0]<<8 | macStyle[1])&1) != 0) weightClass=700;
				}
			}
			string weight="Normal";
			// 300 or less gives Light, exactly 400 Normal, exactly 500 Medium; every other value,
			// such as 350 or 600, gives Bold.
			if(weightClass<=300) weight="Light";
			else if(weightClass==400) weight="Normal";
			else if(weightClass==500) weight="Medium";
			else weight="Bold";

			fontInfo[PostScriptKeywords.Weight]=new StringValue(weight);

			NameTable names=new NameTable(GetTableStream("name"));
			if((index=names.FindRecordIndex(5,3,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Version]=new StringValue(names.GetValue(index));
			else if((index=names.FindRecordIndex(5,0,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Version]=new StringValue(names.GetValue(index));
			if((index=names.FindRecordIndex(10,3,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Notice]=new StringValue(names.GetValue(index));
			else if((index=names.FindRecordIndex(10,0,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Notice]=new StringValue(names.GetValue(index));
			if((index=names.FindRecordIndex(0,3,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Copyright]=new StringValue(names.GetValue(index));
			else if((index=names.FindRecordIndex(0,0,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.Copyright]=new StringValue(names.GetValue(index));
			if((index=names.FindRecordIndex(4,3,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.FullName]=new StringValue(names.GetValue(index));
			else if((index=names.FindRecordIndex(4,0,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.FullName]=new StringValue(names.GetValue(index));
			if((index=names.FindRecordIndex(1,3,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.FamilyName]=new StringValue(names.GetValue(index));
			else if((index=names.FindRecordIndex(1,1,ref platform,ref encodingId,ref language))!=-1)
				fontInfo[PostScriptKeywords.FamilyName]=new StringValue(names.GetValue(index));

			fontInfo[PostScriptKeywords.ItalicAngle]=new RealValue(post.ItalicAngle);
			fontInfo[PostScriptKeywords.IsFixedPitch]=new BooleanValue(post.FixedPitch!=0);
			fontInfo[PostScriptKeywords.UnderlinePosition]=new IntegerValue(post.UnderlinePosition);
			fontInfo[PostScriptKeywords.UnderlineThickness]=new IntegerValue(post.UnderlineThickness);

			fontDict[PostScriptKeywords.FontInfo]=fontInfo; // FontInfo
			fontDict[PostScriptKeywords.FontName]=new NameValue(FontName); // FontName
			fontDict[PostScriptKeywords.PaintType]=new IntegerValue(0); // PaintType
			fontDict[PostScriptKeywords.FontType]=new IntegerValue(1); // FontType
			
			ArrayValue array=new ArrayValue(); // FontMatrix
			// The FontMatrix scales font units to one unit per em: unitsPerEm 1000 gives 0.001,
			// and 2048 gives about 0.000488.
			array.Add(new RealValue(1.0/DefaultUnits));
			array.Add(new IntegerValue(0));
			array.Add(new IntegerValue(0));
			array.Add(new RealValue(1.0/DefaultUnits));
			array.Add(new IntegerValue(0));
			array.Add(new IntegerValue(0));
			fontDict[PostScriptKeywords.FontMatrix]=array;

			int[] bounds=GlyphIds;
			array=new ArrayValue(); // FontBBox
			array.Add(new IntegerValue(bounds[0]));
			array.Add(new IntegerValue(bounds[1]));
			array.Add(new IntegerValue(bounds[2]));
			array.Add(new IntegerValue(bounds[3]));
			fontDict[PostScriptKeywords.FontBBox]=array;

			DictionaryValue privateDict=new DictionaryValue(); // Private DICT
			// The Private dict uses fixed values except ForceBold, which is true from weight class
			// 600 up; LenIV 4 matches the 4 passed to EncryptStream below.
			privateDict[PostScriptKeywords.BlueScale]=new RealValue(0.03963);
			privateDict[PostScriptKeywords.BlueShift]=new IntegerValue(7);
			privateDict[PostScriptKeywords.BlueFuzz]=new IntegerValue(1);
			privateDict[PostScriptKeywords.BlueValues]=new ArrayValue();
			array=new ArrayValue();array.Indirect=true;
			array.Add(new IntegerValue(16)); array.Add(new IntegerValue(16));
			privateDict[PostScriptKeywords.MinFeature]=array;
			privateDict[PostScriptKeywords.PasswordOp]=new IntegerValue(5839);
			privateDict[PostScriptKeywords.ForceBold]=new BooleanValue(weightClass>=600);
			privateDict[PostScriptKeywords.LenIV]=new IntegerValue(4);
			privateDict[PostScriptKeywords.Subrs]=new ArrayValue();
			fontDict[PostScriptKeywords.PrivateKey]=privateDict;

			DictionaryValue charStrings=new DictionaryValue(); // CharStrings
			CharStringWriter writer=new CharStringWriter((Stream)null);
			writer.Emit=true;writer.HasWidth=true;
			// written makes sure each glyph index is emitted once when several codes share a
			// glyph.
			System.Collections.Hashtable written=new System.Collections.Hashtable();

			int j,num;
			MemoryStream plain,encrypted;
			byte[] data;
			// With allGlyphs false, only glyphs reached from codes 0 to 255 are converted;
			// otherwise every glyph from 0 to GlyphCount-1 is converted.
			if(!allGlyphs) {
				 for(j=0;j<256;j++) {
					num=cmap.GetGlyphIndex(j);
					if(!written.ContainsKey(num)) {
						written[num]=true;
						plain=new MemoryStream();
						writer.SetOutput(plain);
						writer.SetPosition(0,0);
						// The advance width from hmtx is set before drawing, since the writer has
						// HasWidth on.
						writer.Width=(uint)GetAdvanceWidth(num);
						DrawGlyph(num,(CharStringSink)writer);
						encrypted=new MemoryStream();
						// The plain charstring is encrypted with lenIV 4 and copied out to a byte
						// array, which is stored under the glyph's name.
						CharStringWriter.EncryptStream(plain,encrypted,4);
						data=new byte[encrypted.Length];
						encrypted.Position=0;
						encrypted.Read(data,0,(int)encrypted.Length);
						if(charset!=null) charStrings[cffFile.GetString(charset.GetGlyph(num))]=new StringValue(data);
						else charStrings[post.GetName(num)]=new StringValue(data);
					} 
				}
			}
			else {
				int count = GlyphCount,glyph;
				 for(glyph=0;glyph<count;glyph++) {
					plain=new MemoryStream();
					writer.SetOutput(plain);
					writer.SetPosition(0,0);
					writer.Width = (uint)GetAdvanceWidth(glyph);
					DrawGlyph(glyph,(CharStringSink)writer);
					encrypted=new MemoryStream();
					CharStringWriter.EncryptStream(plain,encrypted,4);
					data=new byte[encrypted.Length];
					encrypted.Position=0;
					encrypted.Read(data,0,(int)encrypted.Length);
					if(charset!=null) charStrings[cffFile.GetString(charset.GetGlyph(glyph))]=new StringValue(data);
					else charStrings[post.GetName(glyph)]=new StringValue(data);
				}
			}

			fontDict[PostScriptKeywords.CharStrings]=charStrings;
			
			Programs.Type1Font type1=new Programs.Type1Font(fontDict);
			int result=type1.Save(output,format);
			return result;
		}

		/// <summary>
		/// Converts OTF to a bare CFF font.
		/// </summary>
		/// <param name="output">Output stream</param>
		/// <param name="allGlyphs">Copy all glyphs(TRUE) or glyphs from charmap only(FALSE)</param>
		public int SaveAsCidCff(System.IO.Stream output,bool allGlyphs) {
			// Writes a bare CFF font in one of two ways: a plain embedded CFF is reordered by the
			// charmap, and any other source is rebuilt from its outlines.
			FlushChanges();
			Programs.CmapTable cmap=null;

			byte[] buffer;
			int codeCount,differenceCount,glyph,sid;
			MemoryStream encoding,codes,charsetData;
			System.Collections.SortedList usedGlyphs,differences;
			CffFontFile cff;
			System.Collections.IEnumerator m_Enum=cmapSubtables.GetEnumerator();
			while (m_Enum.MoveNext()) {
				cmap=m_Enum.Current as Programs.CmapTable;
				if(cmap.PlatformId==1 && cmap.SpecificId==0) break;
				cmap=null;
			}
			if(cmap==null) {
				m_Enum.Reset();
				while (m_Enum.MoveNext()) {
					cmap=m_Enum.Current as Programs.CmapTable;
					if(cmap.PlatformId==3 && (cmap.SpecificId==0 || cmap.SpecificId==1)) break;
					cmap=null;
				}
			}
			// Same cmap preference as SaveAsCff: (1,0), then (3,0) or (3,1), then the first
			// subtable.
			if(cmap==null)
				cmap=cmapSubtables[0] as Programs.CmapTable;

			Programs.Font source=Programs.Font.Load(GetTableStream("CFF "));
			// The reorder path keeps the original charstrings but moves the glyphs that codes
			// reach to the front, in code order.
			if(source.Kind == FontKind.Cff) {
				// Reorder glyphs of the embedded CFF font by the charmap
				cff=source as CffFontFile;
				codes=new MemoryStream();
				differences=new System.Collections.SortedList();
				usedGlyphs=new System.Collections.SortedList();
				System.Collections.SortedList newIndexes=new System.Collections.SortedList();
				System.Collections.SortedList oldIndexes=new System.Collections.SortedList();
				GlyphEncodingTable charset=cff.Charset;
				ArrayValue charStrings=cff[PostScriptKeywords.CharStrings] as ArrayValue;
				ArrayValue newCharStrings=new ArrayValue();
				newCharStrings.Add(charStrings[0].Clone());
				codeCount=0;
				int next=1;
				// Codes 1 to 255 give new consecutive indices from 1 to glyphs not seen before,
				// and a repeated glyph becomes a supplement carrying its SID. Example: 65→10,
				// 66→4, 67→10 puts glyph 10 at index 1 and glyph 4 at index 2, adds supplement
				// (67, SID of glyph 10), and leaves codeCount at 2.
				for(int code=1;code<256;code++) {
					glyph=cmap.GetGlyphIndex(code);
					if(glyph==0) continue;
					if(usedGlyphs.ContainsKey(glyph)) {
						differences[code]=charset.GetGlyph(glyph);
						continue;
					}
					if(glyph!=next) {
						oldIndexes[next]=glyph;
						newIndexes[glyph]=next;
					}
					if(charStrings[glyph]!=null)
						newCharStrings.Add(charStrings[glyph].Clone());
					codes.WriteByte((byte)code);
					codeCount++;
					next++;
					usedGlyphs[glyph]=1;
				}
				// With allGlyphs every glyph is kept; otherwise only .notdef and the encoded
				// glyphs. Unused glyphs from 1 to total-1 get the next free indices.
				int total=allGlyphs?cff.GlyphCount:next;
				charsetData=new MemoryStream();
				// Charset format 0: a format byte of 0, then one big-endian SID per glyph from new
				// index 1 upward; .notdef has no entry.
				charsetData.WriteByte(0);
				for(int i=1;i<total;i++) {
					if(!usedGlyphs.ContainsKey(i)) {
						oldIndexes[next]=i;
						newIndexes[i]=next;
						next++;
					}
				}
				for(int i=1;i<total;i++) {
					if(allGlyphs && !usedGlyphs.ContainsKey(i))
						newCharStrings.Add(charStrings[i].Clone());
					if(oldIndexes.ContainsKey(i)) sid=charset.GetGlyph((int)oldIndexes[i]);
					else sid=charset.GetGlyph(i);
					// A SID of 391 is written as bytes 1 and 135.
					charsetData.WriteByte((byte)(sid/256));
					charsetData.WriteByte((byte)(sid%256));
				}
				cff[PostScriptKeywords.CharStrings]=newCharStrings;
				cff[PostScriptKeywords.Charset]=new SubStream2(charsetData);
				encoding=new MemoryStream();
				differenceCount=differences.Count;
				if(differenceCount!=0) {
					// Format byte 128 sets the supplement bit; the supplements are appended after
					// the codes as a count followed by a code byte and two more bytes for each.
					encoding.WriteByte(128);
					codes.WriteByte((byte)differenceCount);
					foreach(System.Collections.DictionaryEntry entry in differences) {
						codes.WriteByte((byte)(int)entry.Key);
						int mapped=newIndexes.ContainsKey(entry.Value)?(int)newIndexes[entry.Value]:(int)entry.Value;
						codes.WriteByte((byte)(mapped/256));
						codes.WriteByte((byte)(mapped%256));
					}
				}
				else encoding.WriteByte(0);
				// nCodes is written, then the code bytes, with any supplement data already
				// appended to them.
				encoding.WriteByte((byte)codeCount);
				buffer=new byte[codes.Length];
				codes.Position=0;
				codes.Read(buffer,0,(int)codes.Length);
				encoding.Write(buffer,0,(int)codes.Length);
				cff[PostScriptKeywords.EncodingKey]=new SubStream2(encoding);
				return cff.Save(output);
			}

			// The rebuild path, used for CID-keyed and multiple-master sources: a new CFF is built
			// from outlines, hmtx widths and name and post data.
			cff=new CffFontFile(true);
			Dalronia.Core.GlyphPathBuffer strings=new Dalronia.Core.GlyphPathBuffer();

			byte[] header={1,0,4,2};
			cff.UniqueId=header;

			DictionaryValue topDict=new DictionaryValue();
			cff.RenameGlyph(FontName); // set Name Index

			// Get other dicts
			ArrayValue value;
			Stream stream=GetTableStream("name");
			if(stream!=null) {
				int platform=cmap.PlatformId;
				int encodingId=cmap.SpecificId;
				int language=0;
				int index;
				NameTable nameTable=new NameTable(stream);
				if((index=nameTable.FindRecordIndex(4,3,ref platform,ref encodingId,ref language))!=-1) {
					value=new ArrayValue();
					value.Add(new IntegerValue(PostScriptHelper.GetNameIndex(nameTable.GetValue(index),strings)));
					topDict[PostScriptKeywords.FullName]=value;
				}
				if((index=nameTable.FindRecordIndex(0,3,ref platform,ref encodingId,ref language))!=-1) {
					value=new ArrayValue();
					value.Add(new IntegerValue(PostScriptHelper.GetNameIndex(nameTable.GetValue(index),strings)));
					topDict[PostScriptKeywords.Copyright]=value;
				}
				if((index=nameTable.FindRecordIndex(5,3,ref platform,ref encodingId,ref language))!=-1) {
					value=new ArrayValue();
					value.Add(new IntegerValue(PostScriptHelper.GetNameIndex(nameTable.GetValue(index),strings)));
					topDict[PostScriptKeywords.Version]=value;
				}
				if((index=nameTable.FindRecordIndex(1,3,ref platform,ref encodingId,ref language))!=-1) {
					value=new ArrayValue();
					value.Add(new IntegerValue(PostScriptHelper.GetNameIndex(nameTable.GetValue(index),strings)));
					topDict[PostScriptKeywords.FamilyName]=value;
				}
				if((index=nameTable.FindRecordIndex(2,3,ref platform,ref encodingId,ref language))!=-1) {
					value=new ArrayValue();
					value.Add(new IntegerValue(PostScriptHelper.GetNameIndex(nameTable.GetValue(index),strings)));
					topDict[PostScriptKeywords.Weight]=value;
				}
			}
			stream=GetTableStream("post");
			if(stream!=null) {
				Programs.PostTable post=new Programs.PostTable(stream);
				value=new ArrayValue();
				value.Add(new IntegerValue(post.UnderlinePosition));
				topDict[PostScriptKeywords.UnderlinePosition]=value;

				value=new ArrayValue();
				value.Add(new IntegerValue(post.UnderlineThickness));
				topDict[PostScriptKeywords.UnderlineThickness]=value;

				value=new ArrayValue();
				// The italic angle from post is stored negated.
				value.Add(new RealValue(-post.ItalicAngle));
				topDict[PostScriptKeywords.ItalicAngle]=value;

				value=new ArrayValue();
				value.Add(new IntegerValue(post.FixedPitch));
				topDict[PostScriptKeywords.IsFixedPitch]=value;
			}

			int[] bounds=GlyphIds;
			value=new ArrayValue(); // FontBBox
			for(int i=0;i<4;i++)
				value.Add(new IntegerValue(bounds[i]));
			topDict[PostScriptKeywords.FontBBox]=value;

			value=new ArrayValue(); // FontMatrix
			value.Add(new RealValue(1.0/DefaultUnits));
			value.Add(new RealValue(0));
			value.Add(new RealValue(0));
			value.Add(new RealValue(1.0/DefaultUnits));
			value.Add(new RealValue(0));
			value.Add(new RealValue(0));
			topDict[PostScriptKeywords.FontMatrix]=value;

			codes=new MemoryStream(); // Encoding codes
			differences=new System.Collections.SortedList();
			usedGlyphs=new System.Collections.SortedList();
			value=new ArrayValue(); // Charstrings
			charsetData=new MemoryStream(); // Charset
			charsetData.WriteByte(0);

			CharStringEncoder encoder=new CharStringEncoder((Stream)null);
			encoder.Emit=true;
			encoder.SetEmitHints(false);

			// Each charstring opens with operand byte 28 and a 16-bit width, so a width of 600
			// gives 28, 2, 88. When drawing adds nothing, the length stays 3 and byte 14, endchar,
			// is appended.
			int width=GetAdvanceWidth(0);
			MemoryStream charString=new MemoryStream();
			charString.WriteByte(28);
			charString.WriteByte((byte)(width/0x100));
			charString.WriteByte((byte)(width%0x100));
			encoder.SetOutput(charString);
			DrawGlyph(0,encoder);
			usedGlyphs[0]=1;
			if(charString.Length==3) charString.WriteByte(14);
			value.Add(new SubStream2(charString));

			// Codes 0 to 255 are walked and glyph 0 is skipped; glyphs are named "g" plus their
			// index (glyph 37 gives "g37"), and a glyph already emitted becomes a supplement.
			for(int code=0;code<256;code++) {
				glyph=cmap.GetGlyphIndex(code);
				if(glyph==0) continue;
				sid=PostScriptHelper.GetNameIndex("g"+glyph.ToString(),strings);
				if(usedGlyphs.ContainsKey(glyph)) {
					differences[code]=sid;
					continue;
				}
				charsetData.WriteByte((byte)(sid/0x100));
				charsetData.WriteByte((byte)(sid%0x100));
				codes.WriteByte((byte)code);
				width=GetAdvanceWidth(glyph);
				charString=new MemoryStream();
				charString.WriteByte(28);
				charString.WriteByte((byte)(width/0x100));
				charString.WriteByte((byte)(width%0x100));
				encoder.SetOutput(charString);
				DrawGlyph(glyph,encoder);
				if(charString.Length==3) charString.WriteByte(14);
				value.Add(new SubStream2(charString));
				// The current point is reset so the next glyph's moves start from the origin.
				encoder.SetCurrentPoint(0,0);
				usedGlyphs[glyph]=1;
			}
			// codeCount excludes .notdef in slot 0.
			codeCount=value.Count-1;

			if(allGlyphs)
			{
				// The remaining glyphs are appended in index order with "g" names; they get no
				// encoding codes.
				for(int count = GlyphCount, i = 0;i<count;i++) {
					if(!usedGlyphs.ContainsKey(i)) {
						sid=PostScriptHelper.GetNameIndex("g"+i.ToString(),strings);
						charsetData.WriteByte((byte)(sid/0x100));
						charsetData.WriteByte((byte)(sid%0x100));
						width=GetAdvanceWidth(i);
						charString=new MemoryStream();
						charString.WriteByte(28);
						charString.WriteByte((byte)(width/0x100));
						charString.WriteByte((byte)(width%0x100));
						encoder.SetOutput(charString);
						DrawGlyph(i,encoder);
						if(charString.Length==3) charString.WriteByte(14);
						value.Add(new SubStream2(charString));
						encoder.SetCurrentPoint(0,0);
					}
				}
			}

			encoding=new MemoryStream();
			differenceCount=differences.Count;
			if(differenceCount != 0) {
				encoding.WriteByte(128);
				codes.WriteByte((byte)differenceCount);
				foreach(System.Collections.DictionaryEntry entry in differences) {
					codes.WriteByte((byte)(int)entry.Key);
					codes.WriteByte((byte)((int)entry.Value/0x100));
					codes.WriteByte((byte)((int)entry.Value%0x100));
				}
			}
			else encoding.WriteByte(0);
			encoding.WriteByte((byte)codeCount);

			buffer=new byte[codes.Length];
			codes.Position=0;
			codes.Read(buffer,0,(int)codes.Length);
			encoding.Write(buffer,0,(int)codes.Length);
			topDict[PostScriptKeywords.EncodingKey]=new SubStream2(encoding);
			topDict[PostScriptKeywords.Charset]=new SubStream2(charsetData);

			topDict[PostScriptKeywords.CharStrings]=value;
			// The strings collected by GetNameIndex become the custom string list, in the order
			// they were added, so the SIDs stored above stay valid.
			string[] nameList=new string[strings.Count];
			for(int i=0;i<strings.Count;i++)
				nameList[i]=(string)strings[i];

			cff.CustomStrings=nameList;
			cff.GlyphDict=topDict;
			return cff.Save(output);
		}

		/// <summary>
		/// Converts OTF to TTF (TT Outlines) with post table.
		/// </summary>
		public int SaveAsWoff(System.IO.Stream output) {
			// Builds TrueType outlines in memory through SaveAsTrueType, stops with its result
			// when that is not 1, then re-parses the data and writes it with
			// WriteTrueTypeWithPost.
			FlushChanges();
			var trueTypeData=new MemoryStream();
			int result=SaveAsTrueType(trueTypeData);
			if(result != 1) return result;
			var trueType=new TrueTypeFont(trueTypeData);
			return trueType.WriteTrueTypeWithPost(output);
		}
		#endregion
		#region internal

		/// <summary>
		/// Saves OTF in templated font.
		/// </summary>
		internal void WriteOpenTypeStream(System.IO.Stream output) {
			// Same steps as Save(Stream): flush pending edits, set the 'OTTO' version, then write
			// the tables in order.
			FlushChanges();

			fontFile.SfntVersion[0]=0x4f;
			fontFile.SfntVersion[1]=0x54;
			fontFile.SfntVersion[2]=0x54;
			fontFile.SfntVersion[3]=0x4f;
			fontFile.WriteFontOrdered(output,Dalronia.Core.CodecUtils.StringToBytes("OTTO"));
		}

		#endregion

		/// <summary>
		/// Maps the requested kind to a conversion; unlisted kinds return 0 without writing
		/// anything.
		/// </summary>
		public override int SaveTable(FontKind type, System.IO.Stream output) {
			int result=0;
			switch(type) {
				case FontKind.TrueType2:
					result=SaveAsTrueType(output);
					break;
				case FontKind.CompactFontFormat:
					result=SaveAsCff(output,Programs.Type1Font.SaveFormat.Binary);
					break;
				case FontKind.Cff:
					result=SaveAsCidCff(output,true);
					break;
				case FontKind.TrueTypeWithPost:
					result=SaveAsWoff(output);
					break;
				case FontKind.OpenType:
					result=Save(output);
					break;
			}

			return result;
		}

		#region private
		/// <summary>
		/// Returns false with a warning when hmtx or hhea is missing. Otherwise it parses hmtx
		/// using numberOfHMetrics read fresh from hhea offset 34, not from the cached field.
		/// </summary>
		private bool LoadHorizontalMetrics() {
			var hmtx=GetTableStream("hmtx");
			if(hmtx==null) {
				WarningHandler.Instance().RaiseWarning(259,"Required table 'hmtx' is missing in TrueType font.", true);
				return false;
			}
			byte[] buffer=new byte[2];
			var hhea=GetTableStream("hhea");
			if(hhea==null) {
				WarningHandler.Instance().RaiseWarning(260,"Required table 'hhea' is missing in TrueType font.", true);
				return false;
			}
			hhea.Seek(34,SeekOrigin.Begin);
			hhea.Read(buffer,0,2);
			horizontalMetrics=new Programs.LocaTable(hmtx,buffer[0] << 8 | buffer[1]);
			return true;
		}

		/// <summary>
		/// Order: cmap subtables first, then the CFF kind, then the hhea and maxp counts; any
		/// failure throws before the object is usable.
		/// </summary>
		private void Init() {
			LoadCmapSubtables();
			cffFont=null;
			cidFont=null;
			multipleMasterFont=null;
			if(fontFile.LoadTable("CFF ") == null)
				throw new FontErrorException("Bad file for an OpenType font!");
			var font=Programs.Font.Load(fontFile.LoadTable("CFF "));
			// An exact runtime-type comparison, so a subclass of these types falls through to the
			// exception.
			if(font.GetType().Equals(typeof(CffFont2)))
				cidFont=(CffFont2)font;
			else if(font.GetType().Equals(typeof(CffFontFile)))
				cffFont=(CffFontFile)font;
			else if(font.GetType().Equals(typeof(MultipleMasterFont)))
				multipleMasterFont=(MultipleMasterFont)font;
			else
				throw new FontErrorException("Bad file for an OpenType font!");

			var buffer=new byte[4];
			// Get numberOfHMetrics field from hhea table
			int offset=fontFile.FindTableOffset("hhea");

			if(offset == -1)
				throw new MissingTableException("hhea", FontKind.OpenType);

			fontFile.BaseStream.Position=offset+34;
			fontFile.BaseStream.Read(buffer,0,2);
			numberOfHMetrics=buffer[0]<<8 | buffer[1];

			// Get numGlyphs from maxp table
			offset=fontFile.FindTableOffset("maxp");
			if(offset!=-1) {
				fontFile.BaseStream.Position=offset+4;
				fontFile.BaseStream.Read(buffer,0,2);
				glyphCount=buffer[0]<<8 | buffer[1];
			}
			else
				throw new MissingTableException("maxp", FontKind.OpenType);
		}
		/// <summary>
		/// Gets cmap subtables structures stored in specified font.
		/// </summary>
		private void LoadCmapSubtables() {
			// The handlers are attached before reading, so every later change to the list sets
			// cmapListChanged.
			cmapSubtables.ItemAdded+=new Dalronia.Core.ListChangedHandler(OnCmapListChanged);
			cmapSubtables.ItemRemoved+=new Dalronia.Core.ListChangedHandler(OnCmapListChanged);
			cmapSubtables.ItemReplaced+=new Dalronia.Core.ListChangedHandler(OnCmapListChanged);
			cmapSubtables.ItemInserted+=new Dalronia.Core.ListChangedHandler(OnCmapListChanged);
			Stream cmapStream=fontFile.LoadTable("cmap");
			if(cmapStream==null) {
				WarningHandler.Instance().RaiseWarning(257, "Required table 'cmap' is missing.", true);
				return;
			}
			byte[] buffer=new byte[4];
			// cmap header: version (2 bytes) and numTables (2 bytes), then 8-byte records of
			// platform, encoding and a 32-bit offset from the start of cmap. Record i sits at
			// 4+8*i, so the third is at 20.
			cmapStream.Seek(2,SeekOrigin.Begin);
			// Get size of encoding table array
			cmapStream.Read(buffer,0,2);
			int size=(int)StreamReader.ReadUInt16(buffer);
			for(int i=0;i<size;i++) {
				cmapStream.Seek(4+8*i,SeekOrigin.Begin);// Seek on cmap encoding entry
				// Get Platform ID
				cmapStream.Read(buffer,0,2);
				int platformId=(int)StreamReader.ReadUInt16(buffer);
				// Get Specific(Encoding) ID
				cmapStream.Read(buffer,0,2);
				int encodingId=(int)StreamReader.ReadUInt16(buffer);
				// Get Offset to subtable
				cmapStream.Read(buffer,0,4);
				int subtableOffset=(int)StreamReader.ReadUInt32(buffer);
				// Each subtable parses from the shared cmap stream at its own offset, and takes
				// its IDs from the record.
				Programs.CmapTable subtable=new Programs.CmapTable(cmapStream,subtableOffset);
				subtable.PlatformId=platformId;
				subtable.SpecificId=encodingId;
				cmapSubtables.Add(subtable);
			}
		}

		/// <summary>
		/// Writes pending edits back as replacement tables: CFF first, then hhea and hmtx, then
		/// maxp with the current glyph count, then post, then cmap.
		/// </summary>
		private void FlushChanges() {
			if(cffModified) { // Save new CFF table
				cffModified=false;
				MemoryStream cffData=new MemoryStream();
				if(cidFont!=null) cidFont.Save(cffData);
				else cffFont.Save(cffData);
				ReplaceTable(cffData,"CFF ");
				if(horizontalMetrics!=null) {
					MemoryStream hheaData=new MemoryStream();
					MemoryStream hmtxData=new MemoryStream();
					Programs.HeadTable hhea=new Programs.HeadTable(GetTableStream("hhea"));
					// hmtx is saved first because its Save result goes into hhea's GlyphDataFormat
					// before hhea is written.
					hhea.GlyphDataFormat=horizontalMetrics.Save(hmtxData);
					hhea.Save(hheaData);
					ReplaceTable(hheaData,"hhea");
					ReplaceTable(hmtxData,"hmtx");
				}
				// Save new maxp table
				Programs.MaxpTable maxp=new Programs.MaxpTable(GetTableStream("maxp"));
				if(maxp!=null) {
					Stream maxpData=new MemoryStream();
					maxp.NumGlyphs=glyphCount;
					maxp.Save(maxpData);
					ReplaceTable(maxpData,"maxp");
				}
				else
					throw new MissingTableException("maxp", FontKind.OpenType);
			}
			// Only a post table loaded through the Post property and then modified is rewritten.
			if(postLoaded && postTable.IsModified) { // Save new post table
				Stream postData=new MemoryStream();
				Post.Save(postData);
				ReplaceTable(postData,"post");
			}
			bool cmapChanged=cmapListChanged;
			cmapListChanged=false;
			System.Collections.IEnumerator m_Enum=cmapSubtables.GetEnumerator();
			m_Enum.Reset();
			// The scan stops at the first modified subtable, or never starts when the list flag is
			// already set.
			while (m_Enum.MoveNext() && !cmapChanged)
				if((m_Enum.Current as Programs.CmapTable).Modified)
					cmapChanged=true;
			if (cmapChanged) {
				CmapBuilder builder=new CmapBuilder();
				m_Enum.Reset();
				while(m_Enum.MoveNext()) {
					// Each subtable is serialised and parsed back, so the builder gets a fresh
					// copy with the same IDs; all of them go into one new cmap table.
					var tempStream=new MemoryStream();
					(m_Enum.Current as Programs.CmapTable).Save(tempStream);
					var newSubtable=new Programs.CmapTable(tempStream);
					newSubtable.PlatformId=(m_Enum.Current as Programs.CmapTable).PlatformId;
					newSubtable.SpecificId=(m_Enum.Current as Programs.CmapTable).SpecificId;
					builder.AddSubtable(newSubtable);
				}
				var cmapData=new MemoryStream();
				builder.Save(cmapData);
				ReplaceTable(cmapData,"cmap");
			}
		}

		private void OnCmapListChanged(object sender,Dalronia.Core.ListChangedEventArgs e) { // fires any time the list of cmap subtables changes
			cmapListChanged=true;
		}
		#endregion
	}
}
