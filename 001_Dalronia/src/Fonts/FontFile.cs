/*
 * Opens a TrueType or CFF-flavoured OpenType file and reads its table directory and its name,
 * OS/2, post and cmap tables. From these it builds a FontFile that keeps the stream open for glyph
 * lookups and later embedding. Load sets the naming, weight, stretch and style values and a
 * per-category score table that Compare uses for font matching. Glyph use is tracked in three
 * Hashtables (code to glyph cache, glyph to code, glyph to new index), which WriteTo passes on
 * when subsetting. Metrics must hold a FontFile2 before HasGlyph with use, ImportGlyphMappings or
 * WriteTo; Subset creates one on demand, and Close releases the stream.
 */
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Fonts;
using Dalronia.TrueType;

namespace Dalronia.Fonts
{
	// This class represent the basic TrueType file.
	internal class FontFile : IFont
	{
		private string path;
		/// <summary>
		/// Set from LoadCmap: true only when the Windows 3/0 subtable was chosen; exposed through
		/// IsReadOnly.
		/// </summary>
		private bool _useWin;
		/// <summary>
		/// Format 4 cmap subtable chosen by LoadCmap; HasGlyph, Embed and ImportGlyphMappings query
		/// it, so it is null until Load succeeds.
		/// </summary>
		public Dalronia.TrueType.CmapSubtable BitmapStrikes;
		private string familyName;
		/// <summary>
		/// Owned by this object after Load and released only by Close; the cmap SubStream wraps it
		/// as well.
		/// </summary>
		internal System.IO.FileStream fileStream;
		/// <summary>
		/// Holds the OS/2 fsType word, or 4 when the font has no OS/2 table.
		/// </summary>
		public int FsSelection;
		private bool embedded;
		private EncodingMap encodingMap;
		private bool subset;
		private string description;
		private string postScriptName;
		private bool fixedPitch;
		private Dalronia.Drawing.Fonts.FontStyle _fontStyle;
		private IFontMetrics metrics;
		/// <summary>
		/// Defaults 3/1 stay in place when no name record matches any ranked encoding.
		/// </summary>
		private ushort _platformId = 3;
		private ushort _specId = 1;
		/// <summary>
		/// Glyph index to source code; a value is an int, or an ArrayList of codes when set by
		/// MapCodeToGlyphs.
		/// </summary>
		public Hashtable ReverseGlyphMap = new Hashtable();
		/// <summary>
		/// Glyph index to a 1-based number given in order of first use, passed to the subsetters in
		/// WriteTo.
		/// </summary>
		public Hashtable GlyphIndexMap = new Hashtable();
		/// <summary>
		/// Byte keys 1 to 5 to scores of 0, 30, 50 or 100, filled by Load and read by Compare.
		/// </summary>
		private Hashtable weights = new Hashtable();
		/// <summary>
		/// Weight class, exposed through UnitsPerEm and compared in hundreds by Compare.
		/// </summary>
		private ushort _fontWeight = 400;
		/// <summary>
		/// Width as a percentage (100 is normal), exposed through Size.
		/// </summary>
		private float _fontStretch = 100f;
		/// <summary>
		/// Character code to glyph index, where 0 records a code known to be missing from the font.
		/// </summary>
		private Hashtable glyphs = new Hashtable();

		public FontFile()
		{
			encodingMap = new EncodingMap(3, 1);
		}

		/// <summary>
		/// Returns null for a missing file, an unknown signature, a missing required table, a name
		/// table under 6 bytes or an unusable cmap, closing the stream in each case.
		/// </summary>
		public static FontFile Load(string path)
		{
			if (System.IO.File.Exists(path))
			{
				System.IO.FileStream f = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

				// 38 bytes is the largest read into this buffer: the OS/2 fields up to the end of
				// PANOSE.
				byte[] tablesDir = new byte[38];
				f.Position = 0;
				f.Read(tablesDir, 0, 6);
				// 0x00010000 marks TrueType outlines and "OTTO" marks CFF outlines; each is
				// compared byte by byte with the first four bytes.
				string checkTT = ((char)0).ToString() + ((char)1).ToString() + ((char)0).ToString() + ((char)0).ToString();
				string checkOTF = "OTTO";
				bool isTrueType = true;
				bool isCff = true;
				for (int i=0; i < 4; i++)
				{
					if (tablesDir[i] != checkTT[i])
					{
						isTrueType = false;
					}
				}
				for (int i=0; i < 4; i++)
				{
					if (tablesDir[i] != checkOTF[i])
					{
						isCff = false;
					}
				}
				if (isCff || isTrueType)
				{
					// Big-endian 16-bit count at bytes 4–5, e.g. 00 12 gives 18 tables.
					int numTables = (tablesDir[4] << 8) + tablesDir[5];

					Hashtable offsets = new Hashtable();
					Hashtable sizes = new Hashtable();
					// Skips the other six header bytes, so reading resumes at byte 12, where the
					// 16-byte table records begin.
					f.Seek(6, System.IO.SeekOrigin.Current);
					byte[] Tables = new byte[numTables * 16];
					f.Read(Tables, 0, numTables * 16);
					for (int i=0; i < numTables; i++)
					{
						// Each record holds a tag, an ignored checksum, then a big-endian offset
						// and length; a repeated tag overwrites the earlier entry.
						string tableName = System.Text.ASCIIEncoding.ASCII.GetString(Tables, 16 * i, 4);
						offsets[tableName] = (Tables[16*i+8] << 24 | Tables[16*i+9] << 16 |Tables[16*i+10] << 8 | Tables[16*i+11]);
						sizes[tableName] = (Tables[16*i+12] << 24 | Tables[16*i+13] << 16 | Tables[16*i+14] << 8 | Tables[16*i+15]);
					}
					
					if (isTrueType)
					{
						// TrueType outlines also need glyf and loca; both kinds need cmap, name
						// and hmtx.
						if (!offsets.ContainsKey("glyf") || !offsets.ContainsKey("loca") ||
							!offsets.ContainsKey("cmap") || !offsets.ContainsKey("name") || !offsets.ContainsKey("hmtx"))
						{
							f.Close();
							return null;
						}
					}
					if (isCff)
					{
						if (!offsets.ContainsKey("CFF ") || !offsets.ContainsKey("cmap") || !offsets.ContainsKey("name") || !offsets.ContainsKey("hmtx"))
						{
							f.Close();
							return null;
						}
					}

					double version = 0;
					// Reads the 32-bit value four bytes into post as a signed integer part plus a
					// fraction, and only its sign is used later. For example, bytes FF F4 00 00
					// give -12.
					if (offsets.ContainsKey("post") && (int)sizes["post"] >= 4)
					{
						f.Position = 4 + (int)offsets["post"];
						f.Read(tablesDir, 0, 4);
						version = (Int16)((tablesDir[0] << 8) | tablesDir[1]) + (UInt32)((tablesDir[2] << 8) | tablesDir[3])/40960.0d;

					}

					int fontFlags = 4;
					Programs.Os2Table os2Table = null;
					if (offsets.ContainsKey("OS/2"))
					{
						os2Table = new Programs.Os2Table();
						// Skipping four bytes places usWeightClass at buffer 0, usWidthClass at 2,
						// fsType at 4 and the ten PANOSE bytes at 28–37.
						f.Position = 4 + (int)offsets["OS/2"];
						f.Read(tablesDir, 0, 38);
						os2Table.usWeightClass = tablesDir[0] << 8 | tablesDir[1];
	
						os2Table.usWidthClass = tablesDir[2] << 8 | tablesDir[3];
						fontFlags = (Int16)(tablesDir[4] << 8 | tablesDir[5]);
						for (int i=0; i < 10; i++)
						{
							os2Table.panose[i] = tablesDir[28+i];
						}
					}

					// Parsing data
					int nameSize = (int)sizes["name"];
					// Below 6 bytes, the format, count and string-offset fields are not all
					// present.
					if (nameSize < 6)
					{
						f.Close();
						return null;
					}
					byte[] nameTable = new byte[nameSize];
					f.Position = (int)offsets["name"];
					f.Read(nameTable, 0, nameTable.Length);
					int numRecords = nameTable[2] * 256 + nameTable[3];
					// Start of string storage; the offset in each record is relative to it.
					int nameOffset = nameTable[4] * 256 + nameTable[5];
					int record = 0;
					int base_offset = 0;
					string fontFamily = "";
					string fontFamilyUnicode = "";
					// Ranks the best cmap encoding named by any record: 4 for Windows 3/1, 3 for
					// Windows 3/0, 2 for Mac 1/0, 1 for platform 0 with encoding 1–3. A rank is
					// only ever raised.
					int best = 0;

					int platformId, languageId, pnameID, platformSpecificID, nlen, noffset;
					byte[] pstr;
					// Runs at least once, even for zero records; the bounds check stops the loop
					// once a 12-byte record would pass the table end.
					do {
						base_offset = 6 + record*12;
						if (base_offset + 12 > nameTable.Length)
						{
							break;
						}
						platformId = nameTable[base_offset] * 256 + nameTable[base_offset+1];
						platformSpecificID = nameTable[base_offset+2] * 256 + nameTable[base_offset+3];
						if (platformId == 3 && platformSpecificID == 1)
						{
							best = 4;
						}
						if (platformId == 3 && platformSpecificID == 0 && best < 3)
						{
							best = 3;
						}
						if (platformId == 1 && platformSpecificID == 0 && best < 2)
						{
							best = 2;
						}
						if (platformId == 0 && (platformSpecificID >=1 && platformSpecificID <= 3) && best < 1)
						{
							best = 1;
						}
						
						languageId = nameTable[base_offset+4] * 256 + nameTable[base_offset+5];
						pnameID = nameTable[base_offset+6] * 256 + nameTable[base_offset+7];
						// Only name IDs 1 and 4 are read, in US English Windows (1033) or Mac
						// Roman language 0 records; ID 1 fills fontFamily and ID 4 fills
						// fontFamilyUnicode.
						if (pnameID == 1 || pnameID == 4)
						{
							if ((platformId == 3 && languageId == 1033) ||
								(platformId == 1 && platformSpecificID == 0 && languageId == 0))
							{
								nlen = nameTable[base_offset+8] * 256 + nameTable[base_offset+9];
								noffset = nameTable[base_offset+10] * 256 + nameTable[base_offset+11];
								noffset += nameOffset;
								pstr = new byte[nlen];
								if (pnameID == 1 && platformId == 3 && languageId == 1033)
								{
									if (noffset + nlen <= nameTable.Length)
									{
										// Windows strings are UTF-16 big-endian, so each byte pair
										// is swapped for little-endian Encoding.Unicode. If the
										// string would run past the table, pstr stays zero-filled.
										for (int c=0; c < nlen/2; c++)
										{
											pstr[2 * c] = nameTable[2 * c + 1 + noffset];
											pstr[2 * c + 1] = nameTable[2 * c + noffset];
										}
									}
									fontFamily = System.Text.Encoding.Unicode.GetString(pstr, 0, nlen);
								}
								// A Mac name is taken only while no family name has been found,
								// and a later Windows ID 1 record overwrites it, so the Windows
								// name wins.
								if (fontFamily.Length == 0 && pnameID == 1 && platformId == 1 && platformSpecificID == 0 && languageId == 0)
								{
									if (noffset + nlen <= nameTable.Length)
									{
										Array.Copy(nameTable, noffset, pstr, 0, nlen);
									}
									fontFamily = System.Text.Encoding.ASCII.GetString(pstr, 0, nlen);
								}
								if (pnameID == 4 && platformId == 3 && languageId == 1033)
								{
									if (noffset + nlen <= nameTable.Length)
									{
										for (int c=0; c < nlen/2; c++)
										{
											pstr[2 * c] = nameTable[2 * c + 1 + noffset];
											pstr[2 * c + 1] = nameTable[2 * c + noffset];
										}
									}
									fontFamilyUnicode = System.Text.Encoding.Unicode.GetString(pstr, 0, nlen);
								}
								if (fontFamily.Length == 0 && pnameID == 4 && platformId == 1 && platformSpecificID == 0 && languageId == 0)
								{
									if (noffset + nlen <= nameTable.Length)
									{
										Array.Copy(nameTable, noffset, pstr, 0, nlen);
									}
									fontFamilyUnicode = System.Text.Encoding.ASCII.GetString(pstr, 0, nlen);
								}
							}
						}
						record++;
					} while (record < numRecords);
					// Without a family name, the full name (ID 4) is used instead.
					if (fontFamily.Length == 0)
					{
						fontFamily = fontFamilyUnicode;
					}

					
					FontFile fnt = new FontFile();
					switch (best)
					{
						case 4:
							fnt._platformId = 3;
							fnt._specId = 1;
							break;
						case 3:
							fnt._platformId = 3;
							fnt._specId = 0;
							break;
						case 2:
							fnt._platformId = 1;
							fnt._specId = 0;
							break;
						case 1:
							fnt._platformId = 0;
							fnt._specId = 1;
							break;
					}
					// EncodingMap ignores both arguments (see its constructor).
					fnt.encodingMap = new EncodingMap(fnt._platformId, fnt._specId);
					fnt.FamilyName = fontFamily;
					fnt.Path = path;
					fnt.description = fontFamilyUnicode;
					// Compare normalizes FamilyName the same way, e.g. "Helvetica-Bold" becomes
					// "ARIALBOLD".
					fnt.postScriptName = fontFamily.Replace(" ", "").Replace("-", "").Replace("_", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES");
					fnt.FsSelection = fontFlags;
					// embedded is false when fsType is exactly 2 or bit 512 is set; an embedded
					// font is subset unless bit 256 is set. Thus fsType 8 gives embedded and
					// subset, and 256 gives embedded without subset.
					fnt.embedded = (fontFlags != 2) && ((fontFlags & 512) == 0);
					if (fnt.embedded)
					{
						fnt.subset = ((fontFlags & 256) == 0);
					}
					else
					{
						fnt.subset = false;
					}
					if (os2Table != null)
					{
						// Width classes 1–9 become percentages, e.g. 3 gives 75; any other value
						// is stored as is.
						switch (os2Table.usWidthClass)
						{
							case 1:
								fnt._fontStretch = 50.0f;
								break;
							case 2:
								fnt._fontStretch = 62.5f;
								break;
							case 3:
								fnt._fontStretch = 75.0f;
								break;
							case 4:
								fnt._fontStretch = 87.5f;
								break;
							case 5:
								fnt._fontStretch = 100.0f;
								break;
							case 6:
								fnt._fontStretch = 112.5f;
								break;
							case 7:
								fnt._fontStretch = 125.0f;
								break;
							case 8:
								fnt._fontStretch = 150.0f;
								break;
							case 9:
								fnt._fontStretch = 150.0f;
								break;
							default:
								fnt._fontStretch = os2Table.usWidthClass;
								break;
						}
					}
					else
					{
						fnt._fontStretch = 100;
					}
					
					// Without OS/2, a PANOSE of all ones is used.
					Panose panose = new Panose(new byte[] {1, 1, 1, 1, 1, 1, 1, 1, 1, 1});
					if (os2Table != null)
					{
						panose = new Panose(os2Table.panose);
					}
					
					int fontWeight = 400;
					if (os2Table != null)
					{
						fontWeight = os2Table.usWeightClass;
						// A weight class of exactly 400 is refined from PANOSE: (int)panose.Weight
						// of 8 gives (8−2)*100 = 600. Single-digit classes are then scaled, so 7
						// becomes 700.
						if (fontWeight == 400 && (int)panose.Weight != 0 && panose.Weight != Panose.PanoseWeight.NoFit)
						{
							fontWeight = ((int)panose.Weight - 2) * 100;
						}
					}
					if (fontWeight < 10 && fontWeight > 0)
					{
						fontWeight *= 100;
					}
					fnt._fontWeight = (ushort)fontWeight;
					// Scores: key 1 from cove serif styles, key 2 from sans styles, key 3 from a
					// negative post value or "italic" in the full name, key 4 from a decorative
					// family or a negative post value, key 5 from monospaced proportion.
					if (panose.SerifStyle == Panose.PanoseSerifStyle.Cove)
					{
						fnt.weights[(byte)1] = 100;
						if (fontFamily.ToLower().IndexOf("times") != -1)
						{
							fnt.weights[(byte)1] = 100;
						}
					}
					else if (panose.SerifStyle == Panose.PanoseSerifStyle.ObtuseCove ||
						panose.SerifStyle == Panose.PanoseSerifStyle.SquareCove ||
						panose.SerifStyle == Panose.PanoseSerifStyle.ObtuseSquareCove)
					{
						fnt.weights[(byte)1] = 50;
					}
					else
					{
						fnt.weights[(byte)1] = 0;
					}

					if (panose.SerifStyle == Panose.PanoseSerifStyle.NormalSans)
					{
						fnt.weights[(byte)2] = 100;
						if (fontFamily.ToLower().IndexOf("arial") != -1)
						{
							fnt.weights[(byte)2] = 100;
						}
					}
					else if (panose.SerifStyle == Panose.PanoseSerifStyle.NoFit ||
						panose.SerifStyle == Panose.PanoseSerifStyle.ObtuseSans ||
						panose.SerifStyle == Panose.PanoseSerifStyle.PerpendicularSans)
					{
						fnt.weights[(byte)2] = 50;
					}
					else
					{
						fnt.weights[(byte)2] = 0;
					}


					if (version < 0 || fnt.description.ToLower().IndexOf("italic") != -1)
					{
						if (panose.FamilyType == Panose.PanoseFamily.Script)
						{
							fnt.weights[(byte)3] = 100;
						}
						else if (fontFamily.ToLower().IndexOf("times") != -1)
						{
							fnt.weights[(byte)3] = 100;
						}
						else
						{
							fnt.weights[(byte)3] = 50;
						}
					}
					else
					{
						fnt.weights[(byte)3] = 0;
					}

					if (panose.Proportion == Panose.PanoseProportion.Monospaced)
					{
						if (fontFamily.ToLower().IndexOf("courier") == -1)
						{
							fnt.weights[(byte)5] = 100;
						}
						else
						{
							fnt.weights[(byte)5] = 100;
						}
					}
					else
					{
						fnt.weights[(byte)5] = 0;
					}

					if (panose.FamilyType == Panose.PanoseFamily.Decorative)
					{
						fnt.weights[(byte)4] = 100;
					}
					else
					{
						if (version < 0)
						{
							fnt.weights[(byte)4] = 30;
						}
						else
						{
							fnt.weights[(byte)4] = 0;
						}
					}

					// Style follows the sign of the post value. A negative value gives Bold when
					// the full name has oblique, slanted or incline, or score 2 is at least 50,
					// and otherwise gives Italic. A positive value gives BoldItalic; zero or no
					// post table gives Normal.
					if (version < 0)
					{
						if (fnt.description.ToLower().IndexOf("oblique") != -1 ||
							fnt.description.ToLower().IndexOf("slanted") != -1 ||
							fnt.description.ToLower().IndexOf("incline") != -1 ||
							(int)fnt.weights[(byte)2] >= 50)
						{
							fnt._fontStyle = Dalronia.Drawing.Fonts.FontStyle.Bold;
						}
						else
						{
							fnt._fontStyle = Dalronia.Drawing.Fonts.FontStyle.Italic;
						}
					}
					else if (version > 0)
					{
						fnt._fontStyle = Dalronia.Drawing.Fonts.FontStyle.BoldItalic;
					}
					else 
					{
						fnt._fontStyle = Dalronia.Drawing.Fonts.FontStyle.Normal;
					}
					
					bool useWin = false;
					// LoadCmap passes PlatformId and EncodingId to CmapSubtable, so they must be
					// set first, as done above.
					if (!fnt.LoadCmap(new SubStream(f, (int)offsets["cmap"], (int)sizes["cmap"]), ref useWin))
					{
						f.Close();
						return null;
					}
					fnt._useWin = useWin;

					fnt.fixedPitch = true;
					fnt.fileStream = f;

					return fnt;
				}
				// Reached only when neither signature matched.
				f.Close();
			}
			return null;
		}

		public void Close()
		{
			if (fileStream != null)
			{
				fileStream.Close();
			}
		}

		#region Properties

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}
		public ushort PlatformId
		{
			get
			{
				return _platformId;
			}
			set
			{
				_platformId = value;
			}
		}
		public ushort EncodingId
		{
			get
			{
				return _specId;
			}
			set
			{
				_specId = value;
			}
		}
		/// <summary>
		/// True only when the Windows 3/0 cmap subtable was loaded.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{return _useWin;}
		}

		/// <summary>
		/// Replaces any earlier code for the glyph. The glyph gets a new index only the first time
		/// it is seen: glyphs 36, 72 and 36 get 1, 2 and 1. The method always returns true.
		/// </summary>
		public bool MapCode(int glyph, int code)
		{
			int idx = encodingMap.Translate(code);
			ReverseGlyphMap[glyph] = idx;

			if (!GlyphIndexMap.ContainsKey(glyph))
			{
				GlyphIndexMap[glyph] = GlyphIndexMap.Count + 1;
			}
			return true;
		}
		
		public bool MapCodeToGlyphs(int glyph, ArrayList symbs)
		{
			ArrayList codes = new ArrayList();
			foreach (int code in symbs)
			{
				codes.Add(encodingMap.Translate(code));
			}

			// Stores the translated list itself, so HasGlyph's ContainsValue never matches a
			// single code against it.
			ReverseGlyphMap[glyph] = codes;

			if (!GlyphIndexMap.ContainsKey(glyph))
			{
				GlyphIndexMap[glyph] = GlyphIndexMap.Count + 1;
			}
			return true;
		}


		/// <summary>
		/// Uses the first Windows 3/1 record immediately (useWin false); failing that, the last 3/0
		/// record (useWin true). Only format 4 is accepted; any other format, or no Windows record,
		/// returns false and makes Load fail.
		/// </summary>
		private bool LoadCmap(System.IO.Stream f, ref bool useWin)
		{
			byte[] temp = new byte[8];
			// Skips the 16-bit cmap version to reach the record count.
			f.Position = 2;
			f.Read(temp, 0, 2);
			int num = (temp[0] << 8) + temp[1];
			bool cmapFound = false;
			bool cmapFailure = false;
			int cmapWindowsIndex = 0;
			bool rv = false;
			byte[] subTables = new byte[8* num];
			f.Read(subTables, 0, 8 * num);
			int rec_off;
			for (int i=0; i < num; i++)
			{
				rec_off = 8 * i;
				int platformId = (subTables[rec_off] << 8) + (subTables[rec_off + 1]);
				if (platformId == 3)
				{
					int specId = (subTables[rec_off + 2] << 8) + (subTables[rec_off + 3]);
					if (specId == 0)
					{
						cmapFound = true;
						cmapWindowsIndex = i;
					}
					else if (specId == 1)
					{
						cmapFound = false;
						rv = true;
						
						int offset = (subTables[rec_off + 4] << 24) + (subTables[rec_off + 5] << 16) + 
							(subTables[rec_off + 6] << 8) + (subTables[rec_off + 7]);
						f.Position = offset;
						f.Read(temp, 0, 4);
						int format = (temp[0] << 8) + temp[1];
						if (format == 4)
						{
							// Bytes 2–3 of a format 4 subtable give its length, which bounds its
							// own window.
							int length = (temp[2] << 8) + (temp[3]);
							BitmapStrikes = new Dalronia.TrueType.CmapSubtable(new SubStream(f, offset, length), PlatformId, EncodingId);
						}
						else 
						{
							cmapFailure = true;
						}
						useWin = false;
						return rv && !cmapFailure;
					}
				}
			}
			if (cmapFound)
			{
				rv = true;
				// Adding 4 lands on the offset field of the remembered record rather than its
				// start.
				rec_off = 4 + 8 * cmapWindowsIndex;
				int offset = (subTables[rec_off] << 24) + (subTables[rec_off + 1] << 16) + 
				 (subTables[rec_off + 2] << 8) + (subTables[rec_off + 3]);
				f.Position = offset;
				f.Read(temp, 0, 4);
				int format = (temp[0] << 8) + temp[1];
				if (format == 4)
				{
					int length = (temp[2] << 8) + (temp[3]);
					BitmapStrikes = new Dalronia.TrueType.CmapSubtable(new SubStream(f, offset, length), PlatformId, EncodingId);
				}
				else
				{
					cmapFailure = true;
				}
				useWin = true;
				return rv && !cmapFailure;
			}
			return false;
		}

		#endregion

		public override int GetHashCode()
		{
			return Path.GetHashCode() ^ FamilyName.GetHashCode() ^ IsFixedPitch.GetHashCode();
		}
		/// <summary>
		/// Equality depends only on Path and IsFixedPitch.
		/// </summary>
		public override bool Equals(object obj)
		{
			FontFile trfont = obj as FontFile;
			return (trfont != null &&
				trfont.IsFixedPitch == IsFixedPitch && 
				trfont.Path == Path);
		}

		/// <summary>
		/// The cast requires Metrics to be a FontFile2. GlyphIndexMap drives subsetting only when
		/// both the subset flag and subsetGlyphs are true, and any other FormatName writes nothing.
		/// </summary>
		public void WriteTo(System.IO.Stream dest, bool subsetGlyphs)
		{
			// Copy (if possible) TrueType file content
			FontFile2 content = (FontFile2)metrics;

			switch (content.FormatName)
			{
				case "TrueType":
					TrueTypeFont sb = content.GetTrueTypeFont();
					if (subset && subsetGlyphs)
					{
						sb.CreateSubset(GlyphIndexMap);
					}
					sb.Save(dest);
					break;
				case "OpenType":
					OpenTypeFont ot = content.GetOpenTypeFont();
					if (IsSubset && subsetGlyphs)
					{
						ot.BuildSubsetIndex(GlyphIndexMap);
					}
					ot.Save(dest);
					break;	
			}
		}

		public bool IsSubset
		{
			get
			{
				return subset;
			}
			set
			{
				subset = value;
			}
		}

		public bool IsEmbedded
		{
			get
			{
				return embedded;
			}
			set
			{
				embedded = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
		}

		public string FamilyName
		{
			get
			{
				return familyName;
			}
			set
			{
				familyName = value;
			}
		}

		public string PostScriptName
		{
			get
			{
				return postScriptName;
			}
		}

		public Hashtable Tables
		{
			get
			{
				return weights;
			}
		}

		public bool IsFixedPitch
		{
			get
			{
				return fixedPitch;
			}
			set
			{
				fixedPitch = value;
			}
		}

		public Dalronia.Drawing.Fonts.FontStyle Style
		{
			get
			{
				return _fontStyle;
			}
			set
			{
				_fontStyle = value;
			}
		}

		/// <summary>
		/// Returns the weight class, not an em size; Compare checks it against query.UnitsPerEm.
		/// </summary>
		public ushort UnitsPerEm
		{
			get
			{
				return _fontWeight;
			}
			set
			{
				_fontWeight = value;
			}
		}

		public float Size
		{
			get
			{
				return _fontStretch;
			}
			set
			{
				_fontStretch = value;
			}
		}

		public IFontMetrics Metrics
		{
			get
			{
				return metrics;
			}
			set
			{
				metrics = value;
			}
		}

		public Hashtable Glyphs
		{
			get
			{
				return glyphs;
			}
		}

		/// <summary>
		/// Returns the 1-based index from GlyphIndexMap when subsetting and the glyph is mapped,
		/// otherwise the glyph unchanged; glyph 72 registered second gives 2.
		/// </summary>
		public int GetGlyphWidth(int glyph)
		{
			if (IsSubset && GlyphIndexMap.ContainsKey(glyph))
			{
				return (int)GlyphIndexMap[glyph];
			}
			return glyph;
		}

		/// <summary>
		/// Checks the reverse map first, then the code cache, and only then the cmap. With use
		/// true, a found glyph is registered in both maps and in Metrics, which must then be a
		/// FontFile2.
		/// </summary>
		public bool HasGlyph(int code, bool use)
		{
			if (ReverseGlyphMap.ContainsValue(code))
			{
				return true;
			}
			lock (this)
			{
				object cached = glyphs[code];
				if (cached != null)
				{
					int glyph = (int)cached;
					// A cached 0 is a code already known to be missing, so the cmap is not asked
					// again.
					if (glyph == 0)
					{
						return false;
					}
					if (use)
					{
						ReverseGlyphMap[glyph] = code;
						if (!GlyphIndexMap.ContainsKey(glyph))
						{
							GlyphIndexMap[glyph] = GlyphIndexMap.Count + 1;
						}
						(metrics as FontFile2).AddGlyph(glyph);
					}
					return true;
				}
				int index = BitmapStrikes.GetGlyphIndex(encodingMap.TranslateCode(code), false, false);
				// Caches the result, including 0, so each code reaches the cmap only once.
				glyphs[code] = index;
				if (index != 0)
				{
					if (use)
					{
						ReverseGlyphMap[index] = code;
						if (!GlyphIndexMap.ContainsKey(index))
						{
							GlyphIndexMap[index] = GlyphIndexMap.Count + 1;
						}
						(metrics as FontFile2).AddGlyph(index);
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Loads every cmap mapping at once. The new indices follow Hashtable enumeration order, so
		/// their numbering is not by code or glyph.
		/// </summary>
		public void ImportGlyphMappings()
		{
			Hashtable map = new Hashtable();
			BitmapStrikes.FillGlyphMap(map);
			foreach (DictionaryEntry entry in map)
			{
				glyphs[entry.Key] = entry.Value;
				if ((int)entry.Value != 0)
				{
					if (!GlyphIndexMap.ContainsKey(entry.Value))
					{
						GlyphIndexMap[entry.Value] = GlyphIndexMap.Count + 1;
					}
					ReverseGlyphMap[entry.Value] = entry.Key;
					(metrics as FontFile2).AddGlyph((int)entry.Value);
				}
			}
		}

		public bool Compare(IFontQuery query)
		{
			// Weights are compared in whole hundreds: query 700 against 400 gives 7−4 = 3 and
			// fails, while 600 against 400 passes.
			if (Math.Abs(query.UnitsPerEm / 100 - _fontWeight / 100) > 2)
			{
				return false;
			}
			if (Math.Abs((int)query.Size2 - (int)_fontStretch) > 1)
			{
				return false;
			}
			// Styles match when equal or when their integer values multiply to 2.
			if (query.Style != _fontStyle && (int)query.Style * (int)_fontStyle != 2)
			{
				return false;
			}
			string name = familyName.Replace(" ", "").Replace("-", "").Replace("_", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES");
			// Query.Families must have at least one entry. A score of 100 under its Kind accepts
			// the font without a name check.
			if (query.Families[0].Kind != 0 && (int)weights[query.Families[0].Kind] >= 100)
			{
				return true;
			}
			// The query name has only spaces and hyphens removed before the same substitutions.
			if (query.Families[0].Name.Replace(" ", "").Replace("-", "").ToUpper().Replace("HELVETICA", "ARIAL").Replace("TIMESROMAN", "TIMES") == name)
			{
				return true;
			}
			return false;
		}

		public void Subset(int code)
		{
			// Creates the FontFile2 that the AddGlyph calls below need.
			if (Metrics == null)
			{
				Metrics = new FontFile2(this);
			}
			int translated = encodingMap.TranslateCode(code);
			int glyph = 0;
			if (Glyphs.ContainsKey(code))
			{
				glyph = (int)Glyphs[code];
			}
			int fallback = 0;
			// fallback becomes the smallest non-negative int key in Glyphs, e.g. keys {32, 65}
			// give 32; it stays 0 when Glyphs is empty.
			for (; Glyphs.Count > 0 && !Glyphs.ContainsKey(fallback); fallback++)
			{
			}
			int fallbackGlyph = Glyphs.ContainsKey(fallback) ? (int)Glyphs[fallback] : 0;
			// A code that translates to 0, or has no cached glyph, is mapped through the fallback
			// instead. Both glyphs are then added to Metrics, even a 0.
			if (translated != 0 && glyph != 0)
			{
				MapCode(glyph, translated);
			}
			else
			{
				MapCode(fallbackGlyph, encodingMap.TranslateCode(fallback));
			}
			(Metrics as FontFile2).AddGlyph(glyph);
			(Metrics as FontFile2).AddGlyph(fallbackGlyph);
		}

		/// <summary>
		/// Pre-fills the Glyphs cache that HasGlyph and Subset read; the two flags pass straight to
		/// the cmap lookup.
		/// </summary>
		public bool Embed(int code, bool first, bool second)
		{
			int translated = encodingMap.TranslateCode(code);
			int glyph = BitmapStrikes.GetGlyphIndex(translated, first, second);
			Glyphs[encodingMap.Translate(translated)] = glyph;
			return glyph != 0;
		}

		public bool IsBold
		{
			get
			{
				return false;
			}
		}

		public FontFile Clone()
		{
			// MemberwiseClone copies only references, so the clone shares the Hashtables,
			// BitmapStrikes and fileStream.
			FontFile bf = this.MemberwiseClone() as FontFile;
			return bf;
		}

		public bool IsItalic
		{
			get
			{
				return false;
			}
		}

		public void WriteText(double x, double y, ContentWriter output, string text, double size)
		{
		}

		public void WriteGlyphs(double x, double y, ContentWriter output, ArrayList glyphList, ArrayList codes, double size)
		{
		}

		/// <summary>
		/// codePage is 31 from both the initializer and the constructor and is never reassigned, so
		/// both methods return their input unchanged.
		/// </summary>
		private class EncodingMap
		{
			private int codePage = 31;

			public EncodingMap(int platformId, int encodingId)
			{
				codePage = 31;
			}

			public int Translate(int code)
			{
				if (codePage == 31)
				{
					return code;
				}
				return 0;
			}

			public int TranslateCode(int code)
			{
				if (codePage == 31)
				{
					return code;
				}
				return 0;
			}
		}
	}
}
