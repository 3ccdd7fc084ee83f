/*
 * Wraps a TrueType font program (TrueTypeFont2) together with a PostScript font dictionary, so one
 * object can answer metric, bounds and outline queries and write the font in several formats. The
 * dictionary comes from a parsed PostScript stream (Init), from a caller, or from built-in
 * defaults. Its CharStrings entry maps glyph names to glyph ids, and its Encoding entry maps
 * character codes to names. Lookups by code therefore go code → name (encoding) → id (charStrings)
 * → fontProgram. The Save* methods read the dictionary and the program together, and Save and
 * SaveAsCff briefly take entries out of the shared dictionary and put them back.
 */
namespace Dalronia.Fonts
{
	internal class Type42Font2: Programs.Font
	{
		/// <summary>
		/// TrueType program that holds the actual glyph data. Every metric, bounds, outline and
		/// glyph edit ends up in a call on it.
		/// </summary>
		private TrueTypeFont2 fontProgram;
		/// <summary>
		/// Code-to-glyph-name mapping built from the dictionary's Encoding entry. It is rebuilt
		/// only in the constructors and Init.
		/// </summary>
		private PostScriptEncoding encoding;
		/// <summary>
		/// Glyph name → glyph id table taken from the CharStrings entry. Each value is read as a
		/// numeric glyph id, and a name that is missing counts as an unknown glyph.
		/// </summary>
		private DictionaryValue charStrings;
		/// <summary>
		/// PostScript font dictionary. The indexer, RawDictionary and the writers all work directly
		/// on this object.
		/// </summary>
		private DictionaryValue fontDictionary;

		/// <summary>
		/// Builds a font from defaults: FontInfo strings, an identity FontMatrix, a FontBBox taken
		/// from the empty program, and four reserved glyph names.
		/// </summary>
		public Type42Font2()
		{
			fontProgram = new TrueTypeFont2();

			// initialize the font dictionary
			string familyName = "Untitled";
			string styleName = "Regular";
			DictionaryValue fontDict = new DictionaryValue();
			DictionaryValue fontInfo = new DictionaryValue();
			fontInfo[PostScriptKeywords.Version] = (CffValue)new StringValue("001.000");
			fontInfo[PostScriptKeywords.Notice] = (CffValue)new StringValue("Generated with Dalronia FTMaster.");
			fontInfo[PostScriptKeywords.FullName] = (CffValue)new StringValue(familyName+styleName);
			fontInfo[PostScriptKeywords.FamilyName] = (CffValue)new StringValue(familyName);
			fontInfo[PostScriptKeywords.Weight] = (CffValue)new StringValue(styleName);
			fontInfo[PostScriptKeywords.ItalicAngle] = (CffValue)new IntegerValue(0);
			fontInfo[PostScriptKeywords.IsFixedPitch] = (CffValue)new BooleanValue(false);
			fontInfo[PostScriptKeywords.UnderlinePosition] = (CffValue)new IntegerValue(-250);
			fontInfo[PostScriptKeywords.UnderlineThickness] = (CffValue)new IntegerValue(100);
			fontDict[PostScriptKeywords.FontInfo] = fontInfo;
			fontDict[PostScriptKeywords.FontName] = (CffValue)new NameValue(familyName+styleName, true);
			fontDict[PostScriptKeywords.EncodingKey] = (CffValue)new NameValue("StandardEncoding", true);
			fontDict[PostScriptKeywords.PaintType] = (CffValue)new IntegerValue(0);
			fontDict[PostScriptKeywords.FontType] = (CffValue)new IntegerValue(42);

			// FontMatrix
			ArrayValue array = new ArrayValue();
			array.Add(new IntegerValue(1));
			array.Add(new IntegerValue(0));
			array.Add(new IntegerValue(0));
			array.Add(new IntegerValue(1));
			array.Add(new IntegerValue(0));
			array.Add(new IntegerValue(0));
			fontDict[PostScriptKeywords.FontMatrix] = array;

			// FontBBox
			array = new ArrayValue();
			// fontProgram.GlyphIds is used here as a four-integer bounds array in font units.
			// Dividing by the units gives FontBBox in em fractions; with 2048 units, -100 becomes
			// about -0.0488.
			double EmUnitToPs = fontProgram.DefaultUnits;
			int[] intBBox = fontProgram.GlyphIds;
			array.Add(new RealValue(((double)intBBox[0]/EmUnitToPs)));
			array.Add(new RealValue(((double)intBBox[1]/EmUnitToPs)));
			array.Add(new RealValue(((double)intBBox[2]/EmUnitToPs)));
			array.Add(new RealValue(((double)intBBox[3]/EmUnitToPs)));
			fontDict[PostScriptKeywords.FontBBox] = array;

			DictionaryValue charStringDict = new DictionaryValue();
			fontDict[PostScriptKeywords.CharStrings] = charStringDict; // CharStrings
			// Ids 0 to 3 are bound to these fixed names, so GetGlyphIndex("space") returns 3.
			charStringDict[".notdef"] = (CffValue)new IntegerValue(0);
			charStringDict[".null"] = (CffValue)new IntegerValue(1);
			charStringDict["CR"] = (CffValue)new IntegerValue(2);
			charStringDict["space"] = (CffValue)new IntegerValue(3);

			fontDictionary = fontDict;
			// Both fields are read back from the dictionary, so they reflect whatever it now
			// stores under CharStrings and Encoding.
			charStrings = fontDictionary[PostScriptKeywords.CharStrings] as DictionaryValue;
			encoding = new PostScriptEncoding(fontDictionary[PostScriptKeywords.EncodingKey]);
		}

		// Path to a Type 42 font file.
		public Type42Font2(string path)
		{
			// Opens the file read-only with read sharing and hands the stream to Init, which
			// parses it.
			Init(System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read));
		}

		public Type42Font2(System.IO.Stream stream)
		{
			Init(stream);
		}

		// Extracted from PostScript
		public Type42Font2(DictionaryValue fontDict, System.IO.Stream fontProgramStream)
		{
			// Takes a dictionary that has already been parsed and reads the program bytes
			// separately. A CharStrings entry that is not a dictionary leaves charStrings null.
			fontDictionary = fontDict;
			charStrings = fontDictionary[PostScriptKeywords.CharStrings] as DictionaryValue;
			encoding = new PostScriptEncoding(fontDictionary[PostScriptKeywords.EncodingKey]);
			fontProgram = new TrueTypeFont2(fontProgramStream);
		}

		public override string FontName
		{
			get
			{
				// Without a FontName entry, the fixed string "Ugly" is returned. Otherwise the
				// value's ToString is used.
				CffValue name = fontDictionary[PostScriptKeywords.FontName];

				if(name == null)
				{
					return "Ugly";
				}
				return name.ToString();
			}
		}

		public override System.IO.Stream DataStream
		{
			get
			{
				return fontProgram.DataStream;
			}
		}

		public override int[] GlyphIds
		{
			get
			{
				// This override returns bounds, not ids. With FontBBox present, each value is
				// scaled by the program's units and rounded: with 2048 units, 0.5 becomes 1024.
				// Without FontBBox, the program's own array is returned.
				ArrayValue bbox = fontDictionary[PostScriptKeywords.FontBBox] as ArrayValue;

				if(bbox != null)
				{
					int[] result = new int[4];
					for(int i=0; i<4; i++)
					{
						// Each FontBBox value is scaled to font units and rounded to an int.
						result[i] = (int)System.Math.Round(((NumericBase)bbox[i]).AsDouble*fontProgram.DefaultUnits);
					}
					return result;

				}
				else
				{
					return fontProgram.GlyphIds;
				}
			}
		}

		public override int DefaultUnits
		{
			get
			{
				// Units per em are derived from FontMatrix[0]. With 2048 program units, a matrix
				// value of 1 gives 2048 and 0.5 gives 4096. The int cast truncates any fraction.
				ArrayValue matrix = this[PostScriptKeywords.FontMatrix] as ArrayValue;

				if(matrix == null)
					return fontProgram.DefaultUnits;
				else
					return (int)((double)fontProgram.DefaultUnits/((NumericBase)matrix[0]).AsDouble);
			}
		}

		public override FontKind Kind
		{
			get
			{
				return FontKind.TrueTypeWithPost;
			}
		}

		public override double Scale
		{
			get
			{
				// Reads ItalicAngle from the top-level dictionary, not from FontInfo. The default
				// constructor stores it under FontInfo, so for that font this falls through to
				// fontProgram.Scale.
				if(fontDictionary[PostScriptKeywords.ItalicAngle] != null)
				{
					return ((NumericBase)fontDictionary[PostScriptKeywords.ItalicAngle]).AsDouble;
				}
				else
				{
					return fontProgram.Scale;
				}
			}
		}

		public override int Version
		{
			get
			{
				// Passes through to the program. CreateSubset tests bit 8 of this value.
				return fontProgram.Version;
			}
			set
			{
				fontProgram.Version = value;
			}
		}

		public override int MeasureGlyph(CffGlyphRef glyph)
		{
			// ByIndex treats glyph.Index as a character code and resolves it through the encoding.
			// GlyphId uses it directly as a glyph id. Any other kind returns -1.
			switch(glyph.Kind)
			{
				case CffGlyphRef.GlyphReferenceKind.ByIndex:
					return GetAdvanceWidth(glyph.Index);
				case CffGlyphRef.GlyphReferenceKind.ByName:
					return GetAdvanceWidth(glyph.Name);
				case CffGlyphRef.GlyphReferenceKind.GlyphId:
					return GetGlyphAdvance(glyph.Index);
				default:
					return -1;
			}
		}

		public override int FillGlyphIds(CffGlyphRef glyph, int[] bounds)
		{
			// Same three-way dispatch as MeasureGlyph, filling bounds instead of returning a
			// width.
			switch(glyph.Kind)
			{
				case CffGlyphRef.GlyphReferenceKind.ByIndex:
					return GetGlyphBounds(glyph.Index, bounds);
				case CffGlyphRef.GlyphReferenceKind.ByName:
					return GetGlyphBounds(glyph.Name, bounds);
				case CffGlyphRef.GlyphReferenceKind.GlyphId:
					return GetGlyphBoundsByIndex(glyph.Index, bounds);
				default:
					return -1;
			}
		}

		public override int GetGlyphOutline(CffGlyphRef glyph, CharStringSink sink)
		{
			// Same dispatch again, sending the outline to sink. Unknown kinds return -1 without
			// drawing.
			switch(glyph.Kind)
			{
				case CffGlyphRef.GlyphReferenceKind.ByIndex:
					return GetGlyphOutline(glyph.Index, sink);
				case CffGlyphRef.GlyphReferenceKind.ByName:
					return GetGlyphOutline(glyph.Name, sink);
				case CffGlyphRef.GlyphReferenceKind.GlyphId:
					return GetGlyphOutlineByIndex(glyph.Index, sink);
				default:
					return -1;
			}
		}

		public DictionaryValue RawDictionary
		{
			get
			{
				return fontDictionary;
			}
		}

		public string FamilyName
		{
			get
			{
				// These three properties need a FontInfo dictionary, because fontInfo is
				// dereferenced without a null check. A missing entry falls back to FontName, or to
				// "Regular" for Style.
				DictionaryValue fontInfo = fontDictionary[PostScriptKeywords.FontInfo] as DictionaryValue;
				CffValue entry = fontInfo[PostScriptKeywords.FamilyName];

				if(entry != null)
				{
					return(entry as StringValue).Value;
				}
				else
				{
					return FontName;
				}
			}
		}

		public string Style
		{
			get
			{
				DictionaryValue fontInfo = fontDictionary[PostScriptKeywords.FontInfo] as DictionaryValue;
				CffValue entry = fontInfo[PostScriptKeywords.Weight];

				if(entry != null)
				{
					return(entry as StringValue).Value;
				}
				else
				{
					return "Regular";
				}
			}
		}

		public string FullName
		{
			get
			{
				DictionaryValue fontInfo = fontDictionary[PostScriptKeywords.FontInfo] as DictionaryValue;
				CffValue entry = fontInfo[PostScriptKeywords.FullName];

				if(entry != null)
				{
					return (entry as StringValue).Value;
				}
				else
				{
					return FontName;
				}
			}
		}

		public CffValue this[string key]
		{
			get
			{
				return fontDictionary[key];
			}
			set
			{
				fontDictionary[key] = value;
			}
		}

		public PostScriptEncoding Encoding
		{
			get
			{
				return encoding;
			}
		}
		
		public int GlyphCount
		{
			get
			{
				return fontProgram.GlyphCount;
			}
		}

		public TableSet Metrics
		{
			get
			{
				return fontProgram.Glyphs;
			}
		}

		public string GetGlyphName(int glyphId)
		{
			string res = ".notdef";

			// Linear reverse lookup over charStrings. The first entry in enumeration order whose
			// id matches wins, and ".notdef" is returned if no name maps to glyphId.
			foreach(System.Collections.DictionaryEntry de in charStrings)
			{
				if((de.Value as IntegerValue).Value == glyphId)
				{
					res = de.Key.ToString();
					break;
				}
			}
			return res;
		}

		public int GetGlyphIndex(string glyphName)
		{
			// Unknown names resolve to glyph 0.
			CffValue value = charStrings[glyphName];

			if(value != null)
			{
				return ((value as IntegerValue).AsInt);
			}
			else
			{
				return 0;
			}
		}

		public System.IO.Stream SerializedStream
		{
			get
			{
				// A new stream is made on each access, holding the program as it is serialized at
				// that moment.
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				fontProgram.Save(stream);
				return stream;
			}
		}

		public DictionaryValue GlyphIndexTable
		{
			get
			{
				return charStrings;
			}
		}

		public bool CreateSubset(
			string[] glyphNames,
			ref string subsetTag,
			string requestedTag)
		{
			// Do NOT subset if the font supports embedding but
			// it's not permitted to subset.
			// embedding restriction bits
			// 8 - bit on - - Bitmap embedding only
			// 9 - bit off - Allow modifications
			if ((Version & 256) != 0)
			{
				return false;
			}
			//
			// Get the glyph index of all glyphs.
			//
			DictionaryValue charStringDict = (DictionaryValue)this[PostScriptKeywords.CharStrings];
			// Maps each requested name that exists in CharStrings to its glyph id. Duplicate names
			// collapse into one key, and unknown names are skipped.
			System.Collections.Hashtable glyphIndices = new System.Collections.Hashtable();
			for(int i=0, count = glyphNames.Length; i< count; i++)
			{
				if(charStringDict[glyphNames[i]] != null)
				{
					glyphIndices[glyphNames[i]] = ((charStringDict[glyphNames[i]]) as NumericBase).AsInt;
				}
			}
			// Put them in an array.
			int[] indexToLoc = new int[glyphIndices.Count];
			int position = 0;
			// Hashtable.Values has no defined order, so the id array passed to Subset is not
			// sorted. Two names that share an id add that id twice.
			foreach(int glyphIndex in glyphIndices.Values)
			{
				indexToLoc[position] = glyphIndex;
				position++;
			}
			// With no requested tag, six letters are drawn from 0x41 plus 0 to 24, that is A
			// through Y. A non-empty tag is used as given.
			System.Random random = new System.Random();
			byte[] tagBytes = new byte[6];
			if(requestedTag.Length == 0)
			{
				for(int k=0; k<6; k++)
				{
					tagBytes[k] = (byte)(0x41+random.Next(25));
				}
				subsetTag = System.Text.Encoding.ASCII.GetString(tagBytes, 0,6);
			}
			else
			{
				subsetTag = requestedTag;
			}
			// The tag is passed both by ref and as the requested tag, so the program sees the
			// final value.
			fontProgram.Subset(indexToLoc, ref subsetTag, subsetTag);

			// alter font name
			this[PostScriptKeywords.FontName] = new NameValue(subsetTag + "+" + this[PostScriptKeywords.FontName].ToString());
			// Returns true after renaming the font to "TAG+OldName"; the only false return is the
			// embedding-bit check above.
			return true;
		}

		public int GetAdvanceWidth(int charCode)
		{
			// Code → glyph name → width. A code whose name has no CharStrings entry yields 0.
			return (GetAdvanceWidth(encoding.GetGlyphName(charCode)));
		}

		public int GetAdvanceWidth(string glyphName)
		{
			if(!charStrings.ContainsKey(glyphName))
			{
				return 0;
			}
			// The name is resolved to an id through charStrings before the program is asked for
			// the advance.
			return fontProgram.GetAdvanceWidth(((NumericBase)charStrings[glyphName]).AsInt);
		}

		public int GetGlyphAdvance(int glyphId)
		{
			// Skips the name lookup and asks the program directly by glyph id.
			return fontProgram.GetAdvanceWidth(glyphId);
		}

		public int GetGlyphBounds(int charCode, int[] bounds)
		{
			// Character codes go through the encoding and then the name-based overload.
			return (GetGlyphBounds(encoding.GetGlyphName(charCode), bounds));
		}

		public int GetGlyphBounds(string glyphName, int[] bounds)
		{
			bounds[0] = bounds[1] = bounds[2] = bounds[3] = 0;
			// Do not use '.notdef' as an index because it
			// may not be assigned in the font file.
			if(!charStrings.ContainsKey((string)glyphName))
			{
				// Bounds have already been zeroed, so on a -1 return the caller still sees
				// [0,0,0,0].
				return -1;
			}
			return fontProgram.GetBounds(((NumericBase)charStrings[glyphName]).AsInt, bounds);
		}

		public int GetGlyphBoundsByIndex(int glyphId, int[] bounds)
		{
			bounds[0] = bounds[1] = bounds[2] = bounds[3] = 0;

			// Ids at or past GlyphCount return -1 with zeroed bounds and never reach the program.
			if(this.GlyphCount <= glyphId) return -1;

			return fontProgram.GetBounds(glyphId, bounds);
		}

		public int GetGlyphOutline(int charCode, CharStringSink sink)
		{
			return (GetGlyphOutline(encoding.GetGlyphName(charCode), sink));
		}

		public int GetGlyphOutline(string glyphName, CharStringSink sink)
		{
			// Names missing from charStrings return -1, and nothing is drawn to sink.
			if(!charStrings.ContainsKey((string)glyphName))
			{
				return -1;
			}
			return fontProgram.DrawGlyph(((NumericBase)charStrings[glyphName]).AsInt, sink);
		}

		public int GetGlyphOutlineByIndex(int glyphId, CharStringSink sink)
		{
			// Ids at or past GlyphCount return -1 before the program is called.
			if(this.GlyphCount <= glyphId)
				return -1;

			return fontProgram.DrawGlyph(glyphId, sink);
		}

		public Programs.Glyph GetGlyphData(int glyphId)
		{
			return fontProgram.GetGlyph(glyphId);
		}

		public Programs.Glyph GetGlyphData(string name)
		{
			// Returns null for unknown names rather than falling back to glyph 0.
			if(charStrings.ContainsKey(name))
			{
				return fontProgram.GetGlyph(((NumericBase)charStrings[name]).AsInt);
			}
			else
			{
				return null;
			}
		}

		public bool SetGlyph(string name, PathCommandList outline)
		{
			// A known name has its outline replaced in place. An unknown name gets a new glyph
			// appended at the end.
			if(charStrings.ContainsKey(name))
			{
				return fontProgram.SetGlyphOutline(((NumericBase)charStrings[name]).AsInt, outline);
			}
			else
			{
				// The new name is mapped to the current GlyphCount before AddGlyph runs. That is
				// the id the appended glyph receives, and the GlyphCount-1 used afterwards assumes
				// AddGlyph raised the count by one. With 10 glyphs, the name maps to 10 and the
				// outline is set on glyph 10.
				charStrings[name] = new IntegerValue(this.GlyphCount);
				fontProgram.AddGlyph(Programs.Glyph.Create(new System.IO.MemoryStream()),
							name, outline.Width, outline.Bounds[0]);
				return fontProgram.SetGlyphOutline(this.GlyphCount-1, outline);
			}
		}

		public bool RemoveGlyph(int glyphId)
		{
			System.Collections.Hashtable namesToRemove = new System.Collections.Hashtable();

			// Every name pointing at glyphId is collected first and removed in a second pass, so
			// charStrings is not changed while its keys are being enumerated.
			foreach(NameValue key in charStrings.Keys)
			{
				if(((NumericBase)charStrings[key]).AsInt == glyphId)
				{
					namesToRemove[key] = 1;
				}
			}
			foreach(NameValue key in namesToRemove.Keys)
			{
				charStrings.Remove(key);
			}
			return fontProgram.RemoveGlyph(glyphId);
		}

		public bool InsertGlyph(
			int glyphId,
			string name,
			PathCommandList outline)
		{
			// Only ids inside the current range are accepted. The name is then bound to glyphId,
			// and the program inserts the outline there.
			if(glyphId >= GlyphCount)
			{
				return false;
			}

			charStrings[name] = new IntegerValue(glyphId);
			return fontProgram.InsertGlyphOutline(glyphId, outline,
					  		   name, outline.Width, outline.Bounds[0]);
		}

		// Have been developed only to merge the FontProgram
		public int Save(System.IO.Stream output)
		{
			// Encoding and sfnts are taken out so WriteDictionary does not emit them, because both
			// are written by hand further down. The "+2" in the dict size accounts for them.
			fontDictionary.Remove(PostScriptKeywords.EncodingKey);
			CffValue saveFontProgram = fontDictionary[PostScriptKeywords.SfntsOp];
			fontDictionary.Remove(PostScriptKeywords.SfntsOp);

			uint cmpl = 0;
			// Save
			PostScriptWriter sw = new PostScriptWriter(output);
			// Each byte count passed to Write equals the length of its literal. The header is 26
			// characters, and "/name put\r" is the name length plus 6.
			output.Write(Dalronia.Core.CodecUtils.ToBytes("%!PS-TrueTypeFont-1.0-2.0\r"), 0, 26);

			sw.WriteInteger(fontDictionary.Count+2);
			output.Write(Dalronia.Core.CodecUtils.ToBytes("dict begin\r"), 0, 11);

			sw.WriteDictionary(fontDictionary, false);

			string glyphName;
			if(!this.Encoding.IsStandard)
			{
				// For a non-standard encoding, a 256-slot array is filled with .notdef, and then
				// one "dup code /name put" line is written for each code whose glyph is not
				// .notdef.
				output.Write(Dalronia.Core.CodecUtils.ToBytes("/Encoding 256 array\r"), 0, 20);
				output.Write(Dalronia.Core.CodecUtils.ToBytes("0 1 255 {1 index exch /.notdef put} for\r"), 0, 40);
				for(int code = 0; code<256; code++)
				{
					if((glyphName = this.Encoding.GetGlyphName(code)) != ".notdef")
					{
						output.Write(Dalronia.Core.CodecUtils.ToBytes("dup "), 0, 4);
						sw.WriteInteger(code);
						output.Write(Dalronia.Core.CodecUtils.ToBytes("/"+glyphName+" put\r"), 0, glyphName.Length+6);
					}
				}
				output.Write(Dalronia.Core.CodecUtils.ToBytes("readonly def\r"), 0, 13);
			}
			else
			{
				output.Write(Dalronia.Core.CodecUtils.ToBytes("/Encoding StandardEncoding def\r"), 0, 31);
			}

			// Encoding is put back from the encoding object's Save, not the entry removed earlier.
			// sfnts is put back only if it existed.
			fontDictionary[PostScriptKeywords.EncodingKey] = this.Encoding.Save();

			if(saveFontProgram != null)
			{
				fontDictionary[PostScriptKeywords.SfntsOp] = saveFontProgram;
			}
			//
			// sfnts
			//
			System.IO.MemoryStream programStream = new System.IO.MemoryStream();
			fontProgram.Save(programStream);

			// Writes the serialized program as hexadecimal strings inside the sfnts array.
			output.Write(Dalronia.Core.CodecUtils.ToBytes("/sfnts [\n<"), 0, 10);
			byte current;
			int wrap = 0;
			int position = 0;
			int length = (int)programStream.Length;
			byte[] data = new byte[programStream.Length];
			programStream.Position = 0;
			programStream.Read(data, 0, (int)programStream.Length);
			byte[] separator = Dalronia.Core.CodecUtils.ToBytes(">\n<");

			while(position < length)
			{
				current = data[position];
				position++;
				// Bytes below 0x10 get a leading '0', so every byte becomes exactly two uppercase
				// hex digits; 0x0A is written as "0A".
				if(current < 0x10)
				{
					output.WriteByte((byte)'0');
				}
				string hex = current.ToString("X");
				output.Write(Dalronia.Core.CodecUtils.ToBytes(hex), 0, hex.Length);
				// Every 32768 bytes the current string is closed and a new one opened, so a
				// 70000-byte program becomes three strings. Otherwise a newline follows every 32
				// bytes.
				if( (++wrap) % 32768 == 0)
				{
					output.Write(separator, 0, 3);
				}
				else if(wrap % 32 == 0 )
				{
					output.WriteByte((byte)'\n');
				}
			}
			// A trailing "00" byte is appended to the last string before the array and dictionary
			// are closed.
			output.Write(Dalronia.Core.CodecUtils.ToBytes("00>] def\n"), 0, 9);

			output.Write(Dalronia.Core.CodecUtils.ToBytes("FontName currentdict end definefont pop\n"), 0, 40);

			// The result is always 1; there is no failure return.
			cmpl = 1;
			return (int)cmpl;
		}

		public int Save(string path)
		{
			// FileMode.Create already empties an existing file, and SetLength(0) makes sure of it
			// before the stream overload writes.
			System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
			fileStream.SetLength(0);
			int res = this.Save(fileStream);
			fileStream.Close();
			return res;
		}
		
		public int SaveAsTrueType(System.IO.Stream output)
		{
			#region cmap
			// BuildCmap fills firstChar, lastChar and unicodeRanges. They are reused for the OS/2
			// table at the end, so the cmap step must come first.
			int firstChar = 0;
			int lastChar = 0;

			UnicodeRangeTable unicodeRanges = new UnicodeRangeTable();
			System.IO.Stream cmapStream = PostTableWriter.BuildCmap(this, ref firstChar, ref lastChar, unicodeRanges);
			// The output is a copy of the program with cmap, name, head, post and OS/2 replaced.
			// All other tables are kept as serialized.
			TrueTypeFont2 newFont = new TrueTypeFont2(SerializedStream);
			newFont.WriteTable(cmapStream, "cmap");
			#endregion

			#region name
			NameTable nameTable = new NameTable(newFont.GetTable("name"));

			PostTableWriter.UpdateNameTable(nameTable, this);
			
			System.IO.MemoryStream nameStream = new System.IO.MemoryStream();
			nameTable.Save(nameStream);
			newFont.WriteTable(nameStream, "name");
			#endregion

			#region head
			HeadTable2 head = new HeadTable2(newFont.GetTable("head"));
			// bold flag (bit 0)
			string weight = this.Style;
			// Bold is set only for these exact Style strings. Any other weight clears bit 0.
			if(weight == "Semi-bold" || weight == "Demi-bold" ||
			   weight == "Bold" || weight == "Extra-Bold" ||
			   weight == "Ultra-bold" || weight == "Black" || weight == "Heavy")
			{
				head.MacStyle |= 0x0001;
			}
			else
			{
				head.MacStyle &= 0xFE;
			}
			// italic flag (bit 1)
			DictionaryValue fontInfo = (DictionaryValue)this[PostScriptKeywords.FontInfo];
			// Italic is set only when FontInfo's ItalicAngle is a nonzero RealValue. An
			// IntegerValue angle, like the 0 the default constructor stores, clears bit 1.
			if(fontInfo != null && fontInfo[PostScriptKeywords.ItalicAngle] != null)
			{
				RealValue italic = fontInfo[PostScriptKeywords.ItalicAngle] as RealValue;
				if(italic != null && italic.AsDouble != 0)
				{
					head.MacStyle |= 0x0002;
				}
				else
				{
					head.MacStyle &= 0xFD;
				}
			}
			else
			{
				head.MacStyle &= 0xFD;
			}
			
			System.IO.MemoryStream headStream = new System.IO.MemoryStream();
			head.Save(headStream);
			newFont.WriteTable(headStream, "head");
			#endregion

			#region post
			Programs.PostTable postTable = new Programs.PostTable(newFont.GetTable("post"));
			// Without FontInfo, the post fields keep the values already in the program's post
			// table.
			if(fontInfo != null)
			{
				CffValue infoValue = fontInfo[PostScriptKeywords.ItalicAngle];
			
				if(infoValue != null)
				{
					if(infoValue is RealValue)
						postTable.ItalicAngle = ((RealValue)infoValue).AsDouble;
				}
				infoValue = fontInfo[PostScriptKeywords.IsFixedPitch];
			
				if(infoValue != null)
				{
					if(infoValue is BooleanValue)
					{
						postTable.FixedPitch = ((BooleanValue)infoValue).Value ? 1 : 0;
					}
				}

				infoValue = fontInfo[PostScriptKeywords.UnderlinePosition];
			
				if(infoValue != null && infoValue is IntegerValue)
				{
					postTable.UnderlinePosition = (int)((infoValue as IntegerValue).AsInt);
				}
				else
				{
					// The default scales -100/1000 em by the units with integer division: 2048
					// units give -204800/1000 = -204.
					postTable.UnderlinePosition = -100 * DefaultUnits / 1000; // default 100 / 1000em
				}

				infoValue = fontInfo[PostScriptKeywords.UnderlineThickness];
			
				if(infoValue != null && infoValue is IntegerValue)
				{
					// Thickness is scaled from 1000-unit space: 100 with 2048 units gives 204. A
					// missing thickness falls back to 50 without scaling.
					postTable.UnderlineThickness = (int)((infoValue as IntegerValue).AsInt) * DefaultUnits / 1000;
				}
				else
				{
					postTable.UnderlineThickness = 50;
				}
			}
			#endregion

			#region glyph names

			// Create a gliphs' data including ".notdef" gliphs.
			int glyphCount = GlyphCount;

			// Builds id → name, sorted by glyph id. For ids shared by several names, the first
			// name enumerated is kept.
			System.Collections.SortedList sortedlist = new System.Collections.SortedList();
			
			foreach(CffValue key in charStrings.Keys)
			{
				int keyGlyphId = ((NumericBase)charStrings[key.ToString()]).AsInt;
				if(!sortedlist.ContainsKey(keyGlyphId))
				{
					sortedlist.Add(keyGlyphId, key.ToString());
				}
			}
			// Setting ".notdef"
			sortedlist[0] = ".notdef";

			// Clear table pointer
			postTable.Clear();
			// One name is emitted per glyph id. Id 0 is always ".notdef", ids with no name become
			// "glyph" plus the id in hex (26 gives "glyph1A"), and names mapped to ids at or past
			// glyphCount are dropped.
			for(int k =0; k<glyphCount; k++)
			{
				if(sortedlist.ContainsKey(k))
				{
					postTable.Add((string)sortedlist[k]);
				}
				else
				{
					postTable.Add("glyph"+k.ToString("X"));
				}
			}
			System.IO.MemoryStream postStream = new System.IO.MemoryStream();
			postTable.Save(postStream);
			newFont.WriteTable(postStream, "post");

			// Copy To "OS/2" Table
			newFont.WriteTable(
				PostTableWriter.BuildOs2Table(this, firstChar, lastChar, unicodeRanges),
				"OS/2");
			newFont.Save(output);
			return 1;
			#endregion
		}

		public int SaveAsOpenType(System.IO.Stream output)
		{
			// Builds the TrueType form in memory and converts it with TrueTypeFont. A non-1 result
			// from SaveAsTrueType is returned unchanged.
			System.IO.MemoryStream mStream = new System.IO.MemoryStream();
			int res = SaveAsTrueType(mStream);
			if(res != 1)
			{
				return res;
			}
			TrueTypeFont openTypeFont = new TrueTypeFont(mStream);
			return openTypeFont.SaveBytes(output);
		}

		public int SaveAsCff(
			System.IO.Stream output,
			Programs.Type1Font.SaveFormat format)
		{
			// Backup
			DictionaryValue original = this.fontDictionary;
			// sfnts and CharStrings are taken out only while Clone runs, so the copy carries
			// neither. They are put back straight away, leaving this font's dictionary as it was.
			CffValue savedProgram = original[PostScriptKeywords.SfntsOp];
			CffValue savedCharStrings = original[PostScriptKeywords.CharStrings];
			original.Remove(PostScriptKeywords.SfntsOp);
			original.Remove(PostScriptKeywords.CharStrings);
			DictionaryValue newDict = (DictionaryValue)original.Clone();
			original[PostScriptKeywords.SfntsOp] = savedProgram;
			original[PostScriptKeywords.CharStrings] = savedCharStrings;
			
			// The copy must contain FontMatrix and FontBBox, because both are cast without checks.
			double oldFactor = ((NumericBase)((ArrayValue)newDict[PostScriptKeywords.FontMatrix])[0]).AsDouble;
			// DefaultUnits already divides the program units by FontMatrix[0], so with matrix 1
			// and 2048 units the factor is 2048, and with matrix 0.5 it is 8192.
			int newFactor = (int)((double)DefaultUnits/oldFactor);

			// FontBBox
			ArrayValue array = (ArrayValue)newDict[PostScriptKeywords.FontBBox];
			ArrayValue newArray = new ArrayValue();
			// FontBBox in em fractions becomes integers: 0.5 × 2048 = 1024.
			for(int i=0; i<4; i++)
			{
				// The bbox value is multiplied by newFactor and then rounded to a whole number.
				newArray.Add(new IntegerValue((long)System.Math.Round(((NumericBase)array[i]).AsDouble*newFactor)));
			}
			newDict[PostScriptKeywords.FontBBox] = (CffValue)newArray;
			// FontMatrix
			array = (ArrayValue)newDict[PostScriptKeywords.FontMatrix];
			newArray = new ArrayValue();
			// Each FontMatrix entry is divided by the factor, so an identity matrix with factor
			// 2048 becomes 1/2048 ≈ 0.000488.
			for(int i=0; i<6; i++)
			{
				newArray.Add(new RealValue(((double)((NumericBase)array[i]).AsDouble)/(double)newFactor));
			}
			newDict[PostScriptKeywords.FontMatrix] = newArray;

			newDict[PostScriptKeywords.FontType] = new IntegerValue(1);


			// Private dictionary with fixed hinting values and an empty Subrs array. ForceBold
			// follows Style and is true only for "Bold" or "Black".
			DictionaryValue privateDict = new DictionaryValue();
			privateDict[PostScriptKeywords.BlueScale] = new RealValue((double)0.03963);
			privateDict[PostScriptKeywords.BlueShift] = (CffValue)new IntegerValue(7);

			privateDict[PostScriptKeywords.BlueFuzz] = (CffValue)new IntegerValue(1);
			privateDict[PostScriptKeywords.BlueValues] = (CffValue)new ArrayValue();
			ArrayValue minFeature = new ArrayValue();
			minFeature.Indirect = true;
			minFeature.Add(new IntegerValue(16));
			minFeature.Add(new IntegerValue(16));
			privateDict[PostScriptKeywords.MinFeature] = minFeature;
			privateDict[PostScriptKeywords.PasswordOp] = new IntegerValue(5839);

			// Bold
			string weight = this.Style;
			if(weight == "Bold" || weight == "Black")
			{
				privateDict[PostScriptKeywords.ForceBold] = (CffValue)new BooleanValue(true);
			}
			else
			{
				privateDict[PostScriptKeywords.ForceBold] = (CffValue)new BooleanValue(false);
			}

			// LenIV 4 matches the 4 passed to EncryptStream for each charstring below.
			privateDict[PostScriptKeywords.LenIV] = (CffValue)new IntegerValue(4);
			privateDict[PostScriptKeywords.Subrs] = (CffValue)new ArrayValue();
			newDict[PostScriptKeywords.PrivateKey] = (CffValue)privateDict;

			// use glyph ids instead of char codes to support fonts with more than 256 glyphs.
			DictionaryValue charList = new DictionaryValue();
			// One writer is reused for all glyphs. SetOutput and SetPosition reset it to a fresh
			// stream at the origin for each glyph.
			CharStringWriter charProc = new CharStringWriter(null);
			charProc.Emit = true;
			charProc.HasWidth = true;

			for(int glyphIndex = 0, glyphCount = this.GlyphCount;
				glyphIndex < glyphCount; glyphIndex++)
			{
				System.IO.MemoryStream charStream = new System.IO.MemoryStream();
				charProc.SetOutput(charStream);
				charProc.SetPosition(0, 0);

				// Now use GId
				charProc.Width = (uint)this.GetGlyphAdvance(glyphIndex);
				// The width comes from the glyph id, but the outline is drawn by name. Ids with no
				// CharStrings name resolve to ".notdef", so they draw the .notdef outline and
				// share the ".notdef" key in charList.
				this.GetGlyphOutline(GetGlyphName(glyphIndex), charProc);
				System.IO.MemoryStream tempc = new System.IO.MemoryStream();
				// The encrypted bytes are copied into a StringValue keyed by the glyph's name.
				CharStringWriter.EncryptStream(charStream, tempc, 4);
				int timelen= (int)tempc.Length;
				byte[] bb = new byte[timelen];
				tempc.Position = 0;
				tempc.Read(bb, 0, timelen);
				charList[GetGlyphName(glyphIndex)] = new StringValue(bb);
			}

			newDict[PostScriptKeywords.CharStrings] = charList;
			Programs.Type1Font type1Font = new Programs.Type1Font(newDict);
			int res = type1Font.Save(output, format);
			return res;
		}

		public int SaveAsType1(System.IO.Stream output)
		{
			// Builds a CFF top dictionary. Each FontInfo string is stored as an index into
			// strings, which later becomes the custom string list. A FontInfo dictionary is
			// required.
			Dalronia.Core.GlyphPathBuffer strings = new Dalronia.Core.GlyphPathBuffer();
			
			ArrayValue nam;
			DictionaryValue fontInfo = this[PostScriptKeywords.FontInfo] as DictionaryValue;
			CffValue entry;

			DictionaryValue topDict = new DictionaryValue();
			if((entry = fontInfo[PostScriptKeywords.FullName]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.FullName] = nam;
			}
			if((entry = fontInfo[PostScriptKeywords.Notice]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.Notice] = nam;
			}
			if((entry = fontInfo[PostScriptKeywords.Copyright]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.Copyright] = nam;
			}
			if((entry = fontInfo[PostScriptKeywords.Version]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.Version] = nam;
			}
			if((entry = fontInfo[PostScriptKeywords.FamilyName]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.FamilyName] = nam;
			}
			if((entry = fontInfo[PostScriptKeywords.Weight]) != null)
			{
				nam = new ArrayValue();
				nam.Add(new IntegerValue(PostScriptHelper.GetNameIndex(((entry as StringValue).Value), strings)));
				topDict[PostScriptKeywords.Weight] = nam;
			}

			// Underline and fixed-pitch values come from FontInfo when present, and otherwise from
			// the program's post table.
			Programs.PostTable postTable = fontProgram.GlyphNames;
			nam = new ArrayValue();
			if((entry = fontInfo[PostScriptKeywords.UnderlinePosition]) != null)
			{
				nam.Add(entry.Clone());
			}
			else
			{
				nam.Add(new IntegerValue(postTable.UnderlinePosition));
			}
			topDict[PostScriptKeywords.UnderlinePosition] = nam;

			nam = new ArrayValue();
			if((entry = fontInfo[PostScriptKeywords.UnderlineThickness]) != null)
			{
				nam.Add(entry.Clone());
			}
			else
			{
				nam.Add(new IntegerValue(postTable.UnderlineThickness));
			}
			topDict[PostScriptKeywords.UnderlineThickness] = nam;

			nam = new ArrayValue();
			CffValue italicAngle = fontInfo[PostScriptKeywords.ItalicAngle];
			// ItalicAngle is stored negated. A FontInfo angle that is not a RealValue falls back
			// to the post table's angle, also negated.
			if(italicAngle != null && italicAngle is RealValue)
			{
				nam.Add(new RealValue(-((RealValue)italicAngle).AsDouble));
			}
			else
			{
				nam.Add(new RealValue(-postTable.ItalicAngle));
			}
			topDict[PostScriptKeywords.ItalicAngle] = nam;

			nam = new ArrayValue();
			if((entry = fontInfo[PostScriptKeywords.IsFixedPitch]) != null &&
			   entry is BooleanValue)
			{
				nam.Add(new IntegerValue(((BooleanValue)entry).Value ? (long)1 : (long)0));
			}
			else
			{
				nam.Add(new IntegerValue(postTable.FixedPitch));
			}
			topDict[PostScriptKeywords.IsFixedPitch] = nam;

			// The bounds come from the GlyphIds override, so they are already in font units.
			int[] bbox = GlyphIds;
			nam = new ArrayValue();
			for(int i=0; i<4; i++)
			{
				nam.Add(new IntegerValue(bbox[i]));
			}
			topDict[PostScriptKeywords.FontBBox] = nam;

			nam = new ArrayValue();
			// The scale is the reciprocal of DefaultUnits: 2048 units give 0.00048828125.
			nam.Add(new RealValue((double)1/this.DefaultUnits));
			nam.Add(new RealValue(0.0));
			nam.Add(new RealValue(0.0));
			nam.Add(new RealValue((double)1/this.DefaultUnits));
			nam.Add(new RealValue(0.0));
			nam.Add(new RealValue(0.0));

			topDict[PostScriptKeywords.FontMatrix] = nam;

			System.IO.MemoryStream codes = new System.IO.MemoryStream();
			System.Collections.SortedList supplements = new System.Collections.SortedList();

			System.Collections.SortedList seenNames = new System.Collections.SortedList();
			nam = new ArrayValue();
			
			System.IO.MemoryStream charset = new System.IO.MemoryStream();
			// The charset starts with a single zero byte. Each glyph after .notdef then adds its
			// two-byte string index, high byte first.
			charset.WriteByte(0);

			int code0;
			//
			// Build special charstring for '.notdef'.
			//
			System.IO.MemoryStream charStream = new System.IO.MemoryStream();
			// One encoder is reused. Each glyph gets a fresh output stream whose first three bytes
			// are already written.
			CharStringEncoder charProc = new CharStringEncoder(null);
			charProc.Emit = true;
			charProc.SetEmitHints(false);

			// Every charstring starts with byte 28 and the advance width split high/low: 600 gives
			// 2 and 88. Names missing from CharStrings get width 0.
			code0 = GetAdvanceWidth(".notdef");

			charStream=new System.IO.MemoryStream();
			charStream.WriteByte(28);
			charStream.WriteByte((byte)(code0/256));
			charStream.WriteByte((byte)(code0%256));
			
			charProc.SetOutput(charStream);
			this.GetGlyphOutline(".notdef", charProc);
			// If the outline added nothing and only the three width bytes are there, byte 14 is
			// appended so the charstring is not left without a terminator.
			if(charStream.Length == 3)
			{
				charStream.WriteByte(14);
			}
			nam.Add(new SubStream2(charStream));
			seenNames[".notdef"] = 1;

			// Encoding
			string glyphName;
			// Glyphs reached by codes 0 to 255 are emitted in code order after .notdef. Each first
			// use of a name records its code in codes.
			for(int i=0; i<256; i++)
			{
				glyphName = this.Encoding.GetGlyphName(i);

				if(glyphName != ".notdef")
				{
					int courtesy = PostScriptHelper.GetNameIndex((string)glyphName, strings);

					// A code whose glyph was already emitted goes to supplements as code → string
					// index, and no second charstring is added.
					if(seenNames.ContainsKey(glyphName))
					{
						supplements[i] = courtesy;
					}
					else
					{
						charset.WriteByte((byte)(courtesy/256));
						charset.WriteByte((byte)(courtesy%256));
						codes.WriteByte((byte)i);

						code0 = GetAdvanceWidth(glyphName);

						charStream=new System.IO.MemoryStream();
						charStream.WriteByte(28);
						charStream.WriteByte((byte)(code0/256));
						charStream.WriteByte((byte)(code0%256));
						charProc.SetOutput(charStream);
						this.GetGlyphOutline(glyphName, charProc);
						if(charStream.Length == 3)
						{
							charStream.WriteByte(14);
						}
						nam.Add(new SubStream2(charStream));
						// The current point is reset so the next glyph's outline starts at the
						// origin.
						charProc.SetCurrentPoint(0,0);
						seenNames[glyphName] = 1;
					}
				}
			}
			// Counts the charstrings added by the encoding loop; the 1 subtracted is the .notdef
			// entry at index 0.
			int encodedCount = nam.Count-1;
			int glyphCount = this.GlyphCount;
			// Glyphs not reached by the encoding are appended from the highest id down. Each
			// distinct name is emitted once, because seenNames is checked and updated.
			for(int i=glyphCount-1; i>=0; i--)
			{
				if(!seenNames.ContainsKey(glyphName = this.GetGlyphName(i)))
				{
					int courtesy = PostScriptHelper.GetNameIndex((string)glyphName, strings);

					charset.WriteByte((byte)(courtesy/256));
					charset.WriteByte((byte)(courtesy%256));

					code0 = GetAdvanceWidth(glyphName);

					charStream=new System.IO.MemoryStream();
					charStream.WriteByte(28);
					charStream.WriteByte((byte)(code0/256));
					charStream.WriteByte((byte)(code0%256));
					charProc.SetOutput(charStream);

					this.GetGlyphOutline(glyphName, charProc);
					if(charStream.Length == 3)
					{
						charStream.WriteByte(14);
					}
					nam.Add(new SubStream2(charStream));
					charProc.SetCurrentPoint(0,0);
					seenNames[glyphName] = 1;
				}
			}

			System.IO.MemoryStream encodingData = new System.IO.MemoryStream();
			// The encoding format byte is 128 when supplements exist and 0 otherwise. Then come
			// the code count and the code bytes. The supplement count (two bytes) and the
			// code/index triples are written after the codes in the same buffer.
			int ct = supplements.Count;
			if(ct != 0)
			{
				encodingData.WriteByte(128);
				StreamWriter.WriteInt16(codes, ct);

				foreach(System.Collections.DictionaryEntry de in supplements)
				{
					codes.WriteByte((byte)(int)de.Key);
					codes.WriteByte((byte)((int)de.Value/256));
					codes.WriteByte((byte)((int)de.Value%256));
				}
			}
			else
			{
				encodingData.WriteByte(0);
			}
			// The count is truncated to one byte.
			encodingData.WriteByte((byte)encodedCount);
			byte[] whogoesthere = new byte[codes.Length];
			codes.Position = 0;
			codes.Read(whogoesthere, 0, (int)codes.Length);
			encodingData.Write(whogoesthere, 0, (int)codes.Length);
			topDict[PostScriptKeywords.EncodingKey] = new SubStream2(encodingData);
			topDict[PostScriptKeywords.Charset] = new SubStream2(charset);
			topDict[PostScriptKeywords.CharStrings] = nam;

			// Copies the collected strings in index order, so each stored index matches its
			// position in CustomStrings.
			string[] stringArray = new string[strings.Count];
			for(int i=0; i<strings.Count; i++)
			{
				stringArray[i] = (string)strings[i]; // toArray
			}
			// The top dictionary is registered under FontName, together with a fixed four-byte
			// UniqueId.
			CffFontFile cffFont = new CffFontFile(true);
			cffFont.AddGlyph(this.FontName, topDict);
			cffFont.UniqueId = new byte[]{1, 0, 4, 2};
			cffFont.CustomStrings = stringArray;
			cffFont.GlyphDict = topDict;
			return cffFont.Save(output);
		}

		public override int SaveTable(FontKind type,
			System.IO.Stream output)
		{
			int result = 0;

			// Kinds not listed leave result at 0. Cff routes to SaveAsType1, and CompactFontFormat
			// routes to SaveAsCff in binary form.
			switch(type)
			{
				case FontKind.TrueType2:
					result = SaveAsTrueType(output);
					break;
				case FontKind.Cff:
					result = SaveAsType1(output);
					break;
				case FontKind.CompactFontFormat:
					result = SaveAsCff(output, Programs.Type1Font.SaveFormat.Binary);
					break;
				case FontKind.OpenType:
					result = SaveAsOpenType(output);
					break;
				case FontKind.TrueTypeWithPost:
					result = this.Save(output);
					break;
			}
			return result;
		}

		private void Init(System.IO.Stream input)
		{
			// Parses the whole stream into resources; fonts defined in it appear under the "Font"
			// key.
			DictionaryValue resources = new DictionaryValue();
			JsonTokenReplayer parser = new JsonTokenReplayer(resources, input);
			
			// We analyze it as PFA.
			parser.Replay();

			// A missing "Font" entry and an empty one both throw FontErrorException.
			DictionaryValue fonts = (DictionaryValue)resources["Font"];

			if(fonts == null)
			{
				throw new FontErrorException("Error : Type42Font::Type42Font()");
			}
			// Seek FontProgram in the dictionary itself.
			fontDictionary = null;

			// Only the first font in enumeration order is used. The loop keeps running but does
			// not reassign once fontDictionary is set.
			foreach(NameValue key in fonts.Keys)
			{
				if(fontDictionary == null)
				{
					fontDictionary = (DictionaryValue)fonts[key];
				}
			}

			if(fontDictionary == null)
			{
				throw new FontErrorException("Error : Type42Font::Type42Font()");
			}
			// The dictionary must have a CharStrings dictionary. If HandleOrThrow returns instead
			// of throwing, charStrings stays null.
			charStrings = fontDictionary[PostScriptKeywords.CharStrings] as DictionaryValue;

			
			if(charStrings == null)
			{
				FontErrorException.HandleOrThrow(new FontParseException(PostScriptKeywords.CharStrings));
			}

			// The encoding is built from the dictionary's Encoding entry.
			encoding = new PostScriptEncoding(fontDictionary[PostScriptKeywords.EncodingKey]);

			// Create FontProgram
			System.IO.MemoryStream fontProgramStream = new System.IO.MemoryStream();
			// sfnts must be present as an array of strings. Their bytes are joined in array order
			// to rebuild one TrueType program.
			ArrayValue sfnts = (ArrayValue)fontDictionary[PostScriptKeywords.SfntsOp];
			int looptime= sfnts.Count;
			byte[] val;
			for(int k=0; k<looptime; k++)
			{
				val = ((StringValue)(sfnts[k])).GetBytes();
				fontProgramStream.Write(val, 0, val.Length);
			}
			// The program is read from the joined stream.
			fontProgram = new TrueTypeFont2(fontProgramStream);
		} // End of Init
	}
}
