/*
 * Reads an sfnt (TrueType or CFF-flavoured OpenType) font directory from a stream and writes fonts
 * back out as new sfnt files. Tables are kept in one tag-keyed Hashtable, where "FontDirectory" is
 * a window over the header and directory records, and other tags are filled lazily with SubStreams
 * over the base stream or replaced by callers through the indexer, SetTable or AddEmptyTable. The
 * write methods first load the directory tables they need, then lay tables out at 4-byte aligned
 * offsets, write the header and directory records with checksums, copy and pad the data, and
 * finally patch the head table's checksum adjustment. Offsets and the final patch assume the
 * target starts empty at position 0 and can be read back and seeked.
 */
using System;
using System.IO;
using System.Text;
namespace Dalronia.Fonts
{
	/// <summary>
	/// Central class for working with TrueType fonts
	/// </summary>
	internal class TrueTypeFont3
	{
		/// <summary>
		/// Maps a four-character tag to its Stream, plus the "FontDirectory" entry; a missing key
		/// and a stored null both read as null, which the lookups treat as "not loaded yet".
		/// </summary>
		private System.Collections.Hashtable tables;
		/// <summary>
		/// Source of every lazily created SubStream; null for a font built with the parameterless
		/// constructor, which also stops TableFitsBaseStream from accepting any table.
		/// </summary>
		private Stream baseStream;
		/// <summary>
		/// Number of 16-byte directory records; every directory scan runs 0..tableCount-1 and stays
		/// 0 for an empty font, so scans then find nothing.
		/// </summary>
		private int tableCount;
		/// <summary>
		/// The first four header bytes; compared with "OTTO" to choose between the CFF and TrueType
		/// tag orders when writing.
		/// </summary>
		internal byte[] SfntVersion = new byte[4];

		public TrueTypeFont3()
		{
			tables = new System.Collections.Hashtable();
							tableCount = 0;
							baseStream = null;
							// 00 01 00 00 is the sfnt version 1.0 value used by TrueType outlines.
							SfntVersion[0] = 0;
							SfntVersion[1] = 1;
							SfntVersion[2] = 0;
							SfntVersion[3] = 0;
		}

		/// <summary>
		/// Opens true type font file and reads directory
		/// </summary>
		/// <param name="path">certain path of the file</param>
		public TrueTypeFont3(string path)
		{
			tables = new System.Collections.Hashtable();
							// The file is opened read-only and kept open as baseStream, because
							// tables are read from it only when first requested.
							baseStream = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
							baseStream.Seek(0, System.IO.SeekOrigin.Begin);
			baseStream.Read(SfntVersion, 0, 4);
							// Reads the numTables field at bytes 4–5, right after the version,
							// without closing or rewinding the stream first.
							tableCount = (int)StreamReader.ReadUInt16(baseStream);
							// The directory window covers the 12-byte header plus 16 bytes per
							// record; for 10 tables that is 12 + 160 = 172 bytes.
							tables["FontDirectory"] = new Dalronia.Core.SubStream(baseStream, 0, 12 + 16 * tableCount);
		}

		/// <summary>
		/// Opens stream with font directory
		/// </summary>
		/// <param name="stream">reading stream</param>
		public TrueTypeFont3(Stream stream)
		{
			// Requires a seekable stream; the stream is kept and shared, not copied.
			stream.Position = 0;
							tables = new System.Collections.Hashtable();
							baseStream = stream;
							baseStream.Seek(0, System.IO.SeekOrigin.Begin);
			baseStream.Read(SfntVersion, 0, 4);
							tableCount = (int)StreamReader.ReadUInt16(baseStream);
							tables["FontDirectory"] = new Dalronia.Core.SubStream(baseStream, 0, 12 + 16 * tableCount);
		}

		/// <summary>
		/// Replaces table with given name by an empty table
		/// </summary>
		/// <param name="name">name of the table</param>
		public void AddEmptyTable(string name)
		{
			// Whatever table was cached or assigned under this tag is dropped, so the tag now maps
			// to a zero-length buffer.
			if(tables[name] != null)
								tables.Remove(name);
			byte[] empty = new Byte[0];
							tables[name] = new Dalronia.Core.StreamBuffer(empty, 0, 0, false);
		}

		/// <summary>
		/// This property enables you to get or set a table with given name from/in current font
		/// </summary>
		/// <value>null, if table does not exist. </value>
		public Stream this[string name]
		{
			get
			{
				if (tables[name] == null)
				{
					byte[] temp = new byte[4];
					// Record i starts at 12 + 16*i with tag, checksum, offset and length, four
					// bytes each; the scan does not stop at a match, so with duplicate tags the
					// last record that fits wins.
					for (int i = 0; i < tableCount; i++)
					{
						((Stream)tables["FontDirectory"]).Seek(12 + i * 16, System.IO.SeekOrigin.Begin);

						((Stream)tables["FontDirectory"]).Read(temp, 0, 4);
						if (name == System.Text.Encoding.ASCII.GetString(temp))
						{
							((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
							// The checksum field was skipped by the preceding Seek, so these reads
							// return offset then length.
							long offset = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
							long length = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
							// A record that points past the end of the base stream is ignored and
							// the getter returns null for that tag.
							if (TableFitsBaseStream(offset, length))
								tables[name] = new Dalronia.Core.SubStream(baseStream, (int)offset, (int)length);
						}
					}
				}
				return (Stream)tables[name];
			}
			// Assigning replaces any cached or loaded table; assigning null makes the next get
			// reload it from the directory.
			set {tables[name] = value;}
		}

		/// <summary>
		/// Method for getting a table from font directory
		/// </summary>
		/// <param name="name">name of table to get from the font</param>
		/// <returns>null if there is no table with such name</returns>
		public Stream LoadTable(string name)
		{
			// Same lookup and caching as the indexer getter; a tag already present is returned
			// without touching the directory.
			if (tables[name] == null)
			{
				byte[] buffer = new byte[4];
				for (int i = 0; i < tableCount; i++)
				{
					((Stream)tables["FontDirectory"]).Position = 12 + i * 16;
					((Stream)tables["FontDirectory"]).Read(buffer, 0, 4);
					string tagName = System.Text.Encoding.ASCII.GetString(buffer);
					if (tagName == name)
					{
						((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
						long offset = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
						long length = (long)StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
						if (TableFitsBaseStream(offset, length))
							tables[name] = new Dalronia.Core.SubStream(baseStream, (int)offset, (int)length);
					}
				}
			}
			return (Stream)tables[name];
		}

		/// <summary>
		/// This method is used for setting a stream to current font
		/// </summary>
		/// <param name="table">content of table</param>
		/// <param name="name">tag of table </param>
		public void SetTable(Stream table, string name)
		{
			tables[name] = table;
		}

		/// <summary>
		/// Gets the offsets of the tables listed in the font directory
		/// </summary>
		public System.Collections.Hashtable TableOffsets
		{
			get
			{
				// Builds a fresh tag-to-offset map from the raw directory on each call, ignoring
				// tables replaced in memory and not checking offsets against the stream length.
				System.Collections.Hashtable result = new System.Collections.Hashtable();
				string tagName;
				byte[] buffer = new byte[4];
				Stream directory = (tables["FontDirectory"] as System.IO.Stream);
				for (int i = 0; i < tableCount; i++)
				{
					directory.Position = 12 + i * 16;
					directory.Read(buffer, 0, 4);
					// Tags are decoded with CodecUtils.BytesToString here, whereas the other scans
					// use ASCII decoding.
					tagName = Dalronia.Core.CodecUtils.BytesToString(buffer);
					directory.Position += 4;
					// Position now sits past tag and checksum, so this reads the offset field.
					result[tagName] = (int)StreamReader.ReadUInt32(directory);
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the raw offset from the first record whose tag matches, or -1 when none does; no
		/// bounds check against the base stream is made.
		/// </summary>
		internal int FindTableOffset(string name)
		{
			byte[] buffer = new byte[4];
							for (int i = 0; i < tableCount; i++)
							{
								((Stream)tables["FontDirectory"]).Seek(12 + i * 16, System.IO.SeekOrigin.Begin);

								((Stream)tables["FontDirectory"]).Read(buffer, 0, 4);
								if (System.Text.Encoding.ASCII.GetString(buffer) == name)
								{
									((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
									return (int) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
								}
							}
			return -1;
		}

		/// <summary>
		/// Method for writing actual font directory with all tables to stream
		/// </summary>
		/// <param name="target">writing stream</param>
		/// <param name="header">header tag of font</param>
		public void WriteFontOrdered(Stream target, byte[] header)
		{
			Stream output = target;
							int i,  size;
							byte[] buffer = new byte[4];
							int index;
							string tagName;
			// Loads every directory table not already present, so the output contains all original
			// tables plus any added through SetTable or the indexer.
			for (index = 0; index < tableCount; index++)
			{
				((Stream)tables["FontDirectory"]).Seek(12 + 16 * index, System.IO.SeekOrigin.Begin);
				((Stream)tables["FontDirectory"]).Read(buffer, 0, 4);
				tagName = System.Text.Encoding.ASCII.GetString(buffer);
				if (!tables.ContainsKey(tagName))
				{
					((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
					long tableOffset = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
					long tableLength = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
					if (TableFitsBaseStream(tableOffset, tableLength))
					{
						i = (int)tableOffset;
						size = (int)tableLength;
						tables[System.Text.Encoding.ASCII.GetString(buffer)] = new Dalronia.Core.SubStream(baseStream, i, size);
					}
				}
			}

			// remove tables that we do not support
			if (tables.ContainsKey("vhea"))
				tables.Remove("vhea");
			if (tables.ContainsKey("vmtx"))
				tables.Remove("vmtx");

			int numTables = 0;
			// Enumerates a copy of the keys because removing from a Hashtable while enumerating
			// its own Keys throws.
			foreach (string key in new System.Collections.ArrayList(tables.Keys))
			{
				if (tables[key] == null)
					tables.Remove(key);
				else
					numTables++;
			}
			// With a base stream the "FontDirectory" entry is still among the counted keys, so it
			// is subtracted to leave only real tables.
			if (baseStream != null)
				numTables--;
							int entrySelector,  rangeShift;
							// Finds the largest power of two not above numTables; for 11 tables
							// size ends at 8 and entrySelector at 3, giving searchRange 128 and
							// rangeShift 176 - 128 = 48.
							for (size = 1, entrySelector = 0; (size * 2) <= numTables; entrySelector++, size = size * 2);
							size = size * 16;
							rangeShift = numTables * 16 - size;
							// Header: the caller's 4-byte version tag, then numTables,
							// searchRange, entrySelector and rangeShift as 16-bit values.
							output.Write(header, 0, 4);
							StreamWriter.WriteUInt16(target, (uint)numTables);
							StreamWriter.WriteUInt16(target, (uint)size);
							StreamWriter.WriteUInt16(target, (uint)entrySelector);
							StreamWriter.WriteUInt16(target, (uint)rangeShift);
							// A SortedList copy lets laid-out tags be removed while the rest keep
							// their SortedList key order.
							System.Collections.SortedList sorted  = new System.Collections.SortedList();
							foreach (string key in tables.Keys)
							{
								sorted[key] = tables[key];
							}

							string[] TableTagsTT = {"BASE", "DSIG", "EBDT", "EBLC", "EBSC", "GDEF",  "GPOS", "GSUB", "JSTF",  "LTSH",  "OS/2",  "PCLT",  "VDMX",  "acnt",  "avar",  "bdat",  "bhed",  "bloc",  "bsln",  "cmap",  "cvar",  "cvt ",  "fdsc",  "feat",  "fmtx",  "fpgm",  "fvar",  "gasp",  "glyf",  "gvar",  "hdmx",  "head",  "hhea",  "hmtx",  "hsty",  "just",  "kern",  "lcar", "loca", "maxp", "mort", "name", "opbd", "post", "prep",  "prop",  "trak", "vhea", "vmtx"};
							string[] TableTagsOTTO = {"BASE", "CFF ", "DSIG", "EBDT", "EBLC", "EBSC", "GDEF",  "GPOS", "GSUB", "JSTF",  "LTSH", "MMFX", "MMSD",  "OS/2",  "PCLT",  "VDMX",  "acnt",  "avar",  "bdat",  "bhed",  "bloc",  "bsln",  "cmap",  "cvar", "fdsc",  "feat",  "fmtx", "fvar",  "gasp",  "gvar",  "hdmx",  "head",  "hhea",  "hmtx",  "hsty",  "just",  "kern",  "lcar", "maxp", "mort", "name", "opbd", "post", "prop",  "trak",  "vhea", "vmtx"};
							string[] tableTags;
							int TagCount = 0;
							// TagCount matches the array lengths, 47 and 49, so the loop below
							// never indexes past either array.
							if (Dalronia.Core.CodecUtils.BytesToString(SfntVersion) == "OTTO")
							{
								TagCount = 47;
								tableTags = TableTagsOTTO;
							}
							else
							{
								TagCount = 49;
								tableTags = TableTagsTT;
							}

							int j = 0;
							System.Collections.Hashtable dict = new System.Collections.Hashtable();
							// Table data starts right after the header and numTables directory
							// records; with 11 tables that is 12 + 176 = 188.
							i = 12 + numTables * 16;
							for (int m = 0; m < TagCount; m++)
							{
								if (sorted.ContainsKey(tableTags[m]))
								{
									size = (int)((sorted[tableTags[m]] as Stream).Length);
									if (tableTags[m] == "head")
										j = i;
									dict[tableTags[m]] = i;
									// Advances by the size rounded up to a multiple of 4; a 5-byte
									// table gives (int)(1.25 + 0.9) = 2, so 8 bytes, and a 0-byte
									// table gives 0.
									i += ((int)(((double)size) / 4.0 + 0.9)) * 4;
									sorted.Remove(tableTags[m]);
								}
							}
							// Tables whose tags are not in the preferred list are placed after it,
							// in SortedList key order.
							System.Collections.IEnumerator en = sorted.GetEnumerator();
							en.Reset();
							while (en.MoveNext())
							{
								System.Collections.DictionaryEntry den = (System.Collections.DictionaryEntry)en.Current;
								if (den.Key.ToString() == "FontDirectory")
									continue;
								Stream table = den.Value as Stream;
								size = (int)table.Length;
								dict[((System.Collections.DictionaryEntry)en.Current).Key] = i;
								i += ((int)(((double)size) / 4.0 + 0.9)) * 4;
							}
			// 1) sort tags by offset
							System.Collections.ArrayList keys = new System.Collections.ArrayList();
							foreach (string key in tables.Keys)
							{
								keys.Add(key);
							}
							if (keys.Contains("FontDirectory"))
								keys.Remove("FontDirectory");
							System.Collections.ArrayList ordered = new System.Collections.ArrayList();
			int min_place;
			string min_str;

			// Selection sort: each pass takes the remaining key with the smallest assigned offset,
			// so directory records and data follow layout order.
			while(keys.Count > 0)
			{
				min_place = 0;
				min_str = "";
				for(int k = 0; k < keys.Count; k++)
				{
					if (dict.ContainsKey((string)keys[k]))
					{
						// min_place 0 means "none chosen yet"; this works because every assigned
						// offset is at least 12.
						if((int)dict[(string)keys[k]]<min_place || min_place == 0)
						{
							min_place = (int)dict[((string)keys[k])];
							min_str = (string)keys[k];
						}
					}
				}

				ordered.Add(min_str);
				keys.Remove(min_str);
			}
							// 2) write font directory
			for (int k = 0; k < ordered.Count; k++)
			{
				string chng = (string)ordered[k];

				if (chng == "FontDirectory")
					continue;
				int offs = (int)dict[chng];
				output.Write(Dalronia.Core.CodecUtils.StringToBytes(chng), 0, 4);
				if (chng == "head")
				{
					// The head checksum is computed on a copy whose bytes 8–11, the checksum
					// adjustment field, are zeroed, so the record does not depend on the value
					// patched at the end.
					Stream head = (Stream)tables["head"];
					Stream headCopy = new System.IO.MemoryStream();
					byte[] buf = new byte[head.Length];
					head.Position = 0;
					head.Read(buf, 0, (int)head.Length);
					headCopy.Write(buf, 0, (int)head.Length);
					headCopy.Position = 8;
					StreamWriter.WriteUInt32(headCopy, 0);
					StreamWriter.WriteUInt32(output, CalcChecksum(headCopy));
				}
				else
					StreamWriter.WriteUInt32(output, CalcChecksum((Stream)tables[chng]));
				StreamWriter.WriteUInt32(output, (uint)offs);
				StreamWriter.WriteUInt32(output, (uint)((Stream)tables[chng]).Length);
			}
							// 3) write tables in the order
			for (int k = 0; k < ordered.Count; k++)
			{
				string tag = (string)ordered[k];
				int offs = (int)dict[tag];
				if (tag == "FontDirectory")
					continue;
				((Stream)tables[tag]).Seek(0, System.IO.SeekOrigin.Begin);
				// Zero-length tables, such as those from AddEmptyTable, get a directory record but
				// write no data and take no space.
				if (((Stream)tables[tag]).Length != 0)
				{
					size = (int)((Stream)tables[tag]).Length;
					Dalronia.Core.StreamBuffer data = new Dalronia.Core.StreamBuffer((Stream)tables[tag]);
					output.Write(data.Data, 0, (int)data.Length);
					// Pads each table with zero bytes to the next 4-byte boundary, matching the
					// offsets computed above; 5 bytes get 3 padding bytes.
					int rest = ((int)(((double)size) / 4.0 + 0.9)) * 4 - size;
					buffer[0] = 0;
					for (int z = 0; z < rest; z++)
						output.Write(buffer, 0, 1);
				}
			}
			// j stays 0 when no head table was written, and then no adjustment is made.
			if (j != 0)
			{
				// change checksum adjustment

				output.Position = j + 8;
				StreamWriter.WriteUInt32(output, 0);
				// The whole output is summed with the field zeroed, and the adjustment is
				// 0xB1B0AFBA minus that sum, wrapping as uint; CalcChecksum seeks to 0, so the
				// font must begin at position 0 of a readable stream.
				uint TableChecksum = 0xB1B0AFBA - CalcChecksum(output);
				output.Position = j + 8;
				StreamWriter.WriteUInt32(output, TableChecksum);
			}
		}

		/// <summary>
		/// Writes an sfnt that keeps only the outline and metric tables listed below from the
		/// directory, with the same header, checksum and padding rules as WriteFontOrdered, but
		/// with directory records in tag order and zero-length tables left out entirely.
		/// </summary>
		public void WriteMinimalFont(Stream target, byte[] header)
		{
			Stream output = target;
							int i,  size;
							byte[] buffer = new byte[4];
							int index;
							string tagName;
			for (index = 0; index < tableCount; index++)
			{
				((Stream)tables["FontDirectory"]).Seek(12 + 16 * index, System.IO.SeekOrigin.Begin);
				((Stream)tables["FontDirectory"]).Read(buffer, 0, 4);
				tagName = System.Text.Encoding.ASCII.GetString(buffer);
				// Directory tags outside the eleven kept ones are dropped even if they were loaded
				// or assigned; tags set in memory that never appear in the directory are not
				// touched.
				if (tables.ContainsKey(tagName) && tagName != "cvt " && tagName != "prep" && tagName !=
								"fpgm" && tagName != "head" && tagName != "hhea" && tagName != "hmtx" && tagName !=
								"post" && tagName != "loca" && tagName != "glyf" && tagName != "maxp" && tagName !=
								"OS/2")
					tables.Remove(tagName);
				// Kept tags not yet present are loaded from the base stream when their record
				// fits.
				if (!tables.ContainsKey(tagName))
					if ((tagName == "cvt " || tagName == "prep" || tagName == "fpgm" || tagName == "head" ||
								tagName == "hhea" || tagName == "hmtx" || tagName == "post" || tagName == "loca" || tagName
								== "glyf" || tagName == "maxp" || tagName == "OS/2"))
					{
						((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
						long tableOffset = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
						long tableLength = (long)StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
						if (TableFitsBaseStream(tableOffset, tableLength))
						{
							i = (int)tableOffset;
							size = (int)tableLength;
							tables[System.Text.Encoding.ASCII.GetString(buffer)] = new Dalronia.Core.SubStream(baseStream,
								i, size);
						}
					}
				// A kept tag whose record did not fit is left as null and removed here, so later
				// Length calls never see a null entry for it.
				if (tables[tagName] == null)
					tables.Remove(tagName);
			}
			// Empty streams override any vertical metrics tables; being zero-length, they are
			// neither counted, given a record nor written.
			tables["vhea"] = new System.IO.MemoryStream();
			tables["vmtx"] = new System.IO.MemoryStream();
			int numTables = 0;
			foreach (string key in tables.Keys)
			{
				// Only non-empty streams count; the "FontDirectory" window is non-empty when a
				// base stream exists and is then subtracted below.
				if (((Stream)tables[key]).Length != 0)
					numTables++;
			}
			if (baseStream != null)
				numTables--;
							int entrySelector,  rangeShift;
							for (size = 1, entrySelector = 0; (size * 2) <= numTables; entrySelector++, size = size * 2);
							size = size * 16;
							rangeShift = numTables * 16 - size;
							output.Write(header, 0, 4);
							StreamWriter.WriteUInt16(target, (uint)numTables);
							StreamWriter.WriteUInt16(target, (uint)size);
							StreamWriter.WriteUInt16(target, (uint)entrySelector);
							StreamWriter.WriteUInt16(target, (uint)rangeShift);
							System.Collections.SortedList sorted  = new System.Collections.SortedList();
							foreach (string key in tables.Keys)
							{
								sorted[key] = tables[key];
							}

							string[] mastertag = {"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "DSIG"};
							string[] mastertagCFF = {"head", "hhea", "maxp", "OS/2", "name", "cmap", "post", "CFF "};
							string[] tableTags;
							int TagCount = 0;
							if (Dalronia.Core.CodecUtils.BytesToString(SfntVersion) == "OTTO")
							{
								TagCount = 8;
								tableTags = mastertagCFF;
							}
							else
							{
								TagCount = 20;
								tableTags = mastertag;
							}
							int j = 0;
							// Keyed by offset, so enumerating it in step 3 writes tables in
							// ascending file order.
							System.Collections.SortedList offsets = new System.Collections.SortedList();
							i = 12 + numTables * 16;
							for (int m = 0; m < TagCount; m++)
							{
								if (sorted.ContainsKey(tableTags[m]))
								{
									// Empty tables in the preferred list are removed from sorted
									// without getting an offset.
									if ((size = (int)((sorted[tableTags[m]] as Stream).Length)) != 0)
									{
										if (tableTags[m] == "head")
											j = i;
										offsets[i] = tableTags[m];
										i += ((int)(((double)size) / 4.0 + 0.9)) * 4;
									}
									sorted.Remove(tableTags[m]);
								}
							}
							// Remaining non-empty tables follow the preferred ones in SortedList
							// key order.
							System.Collections.IEnumerator en = sorted.GetEnumerator();
							en.Reset();
							while (en.MoveNext())
							{
								System.Collections.DictionaryEntry den = (System.Collections.DictionaryEntry)en.Current;
								if (den.Key.ToString() == "FontDirectory")
									continue;
								Stream table = den.Value as Stream;
								if ((size = (int)table.Length) != 0)
								{
									offsets[i] = ((System.Collections.DictionaryEntry)en.Current).Key;
									i += ((int)(((double)size) / 4.0 + 0.9)) * 4;
								}
							}
			// 1) sort tags alphabetically
							System.Collections.ArrayList keys = new System.Collections.ArrayList();
			foreach(string s in tables.Keys)
			{
				keys.Add(s);
			}

			byte[] tagBytes = null;
			byte[] nextTagBytes = null;
			// Bubble sort of the tags by their byte values, since the directory records are
			// written in this order; uppercase tags such as "OS/2" sort before lowercase ones such
			// as "cmap".
			for(int count1 = 0; count1 < tables.Count-1; count1++)
			{
				for(int count2 = 0; count2 < tables.Count-1; count2++)
				{
					tagBytes = Dalronia.Core.CodecUtils.StringToBytes((string)keys[count2]);
					nextTagBytes = Dalronia.Core.CodecUtils.StringToBytes((string)keys[count2+1]);

					bool neq = false;
					bool dbl = false;

					for(int k = 0; k < 4 && neq == false; k++)
					{
						if(tagBytes[k] != nextTagBytes[k])
						{
							neq = true;
							// Decides on the first differing byte only; equal tags are never
							// swapped.
							dbl = tagBytes[k] > nextTagBytes[k];
						}
					}

					if(dbl)
					{
						System.Object t = keys[count2];
						keys[count2] = keys[count2+1];
						keys[count2+1] = t;
					}
				}
			}
			// 2) write font directory
								for (int k = 0; k < keys.Count; k++)
								{
									string tag = (string)keys[k];
									// "FontDirectory" and empty tables are skipped, so the record
									// count equals numTables.
									if (tag != "FontDirectory" && ((Stream)tables[tag]).Length != 0)
									{
										// Reverse lookup from tag to the offset assigned above;
										// every non-empty, non-directory tag received one.
										int offset = (int)offsets.GetKey(offsets.IndexOfValue(tag));
										output.Write(Dalronia.Core.CodecUtils.StringToBytes(tag), 0, 4);
										if (tag == "head")
										{
											Stream head = (Stream)tables["head"];
											Stream headCopy = new System.IO.MemoryStream();
											byte[] buf = new byte[head.Length];
											head.Position = 0;
											head.Read(buf, 0, (int)head.Length);
											headCopy.Write(buf, 0, (int)head.Length);
											headCopy.Position = 8;
											StreamWriter.WriteUInt32(headCopy, 0);
											StreamWriter.WriteUInt32(output, CalcChecksum(headCopy));
										}
										else
										{
											StreamWriter.WriteUInt32(output, CalcChecksum((Stream)tables[tag]));
										}
										StreamWriter.WriteUInt32(output, (uint)offset);
										StreamWriter.WriteUInt32(output, (uint)((Stream)tables[tag]).Length);
									}
								}
							// 3) write tables in the order
							foreach (int keyOffset in offsets.Keys)
							{
								// Offsets ascend here, so data lands exactly at the positions
								// written into the records.
								string tag = (string)offsets[keyOffset];
								if (tag != "FontDirectory")
								{
									((Stream)tables[tag]).Seek(0, System.IO.SeekOrigin.Begin);
									if (((Stream)tables[tag]).Length != 0)
									{
										size = (int)((Stream)tables[tag]).Length;
										Dalronia.Core.StreamBuffer data = new
											Dalronia.Core.StreamBuffer((Stream)tables[tag]);
										output.Write(data.Data, 0, (int)data.Length);
										int rest = ((int)(((double)size) / 4.0 + 0.9)) * 4 - size;
										buffer[0] = 0;
										for (int z = 0; z < rest; z++)
											output.Write(buffer, 0, 1);
									}
								}
							}
							// Same whole-font checksum adjustment as in WriteFontOrdered, with the
							// same requirements on the output stream.
							if (j != 0)
							{
								// change checksum adjustment
								output.Position = j + 8;
								StreamWriter.WriteUInt32(output, 0);
								uint TableChecksum = 0xB1B0AFBA - CalcChecksum(output);
								output.Position = j + 8;
								StreamWriter.WriteUInt32(output, TableChecksum);
							}
		}

		/// <summary>
		/// Writes only the raw "CFF " table data, zero-padded to a 4-byte multiple, with no sfnt
		/// header or directory; nothing is written when the table is absent or does not fit the
		/// base stream.
		/// </summary>
		public void WriteCffTable(Stream target)
		{
			Stream output = target;
							int i,  size;
							byte[] buffer = new byte[4];
							int index;
							string tagName;
			for (index = 0; index < tableCount; index++)
			{
				((Stream)tables["FontDirectory"]).Seek(12 + 16 * index, System.IO.SeekOrigin.Begin);
				((Stream)tables["FontDirectory"]).Read(buffer, 0, 4);
				tagName = System.Text.Encoding.ASCII.GetString(buffer);
				// Only the "CFF " record is loaded; other directory tags are left as they are.
				if (!tables.ContainsKey(tagName) && tagName == "CFF ")
				{
					((Stream)tables["FontDirectory"]).Seek(4, System.IO.SeekOrigin.Current);
					long tableOffset = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
					long tableLength = (long) StreamReader.ReadUInt32((Stream)tables["FontDirectory"]);
					if (TableFitsBaseStream(tableOffset, tableLength))
					{
						i = (int)tableOffset;
						size = (int)tableLength;
						tables[System.Text.Encoding.ASCII.GetString(buffer)] = new Dalronia.Core.SubStream(baseStream, i, size);
					}
				}
				// Drops tags that map to null so a failed load does not leave a null entry behind.
				if (tables[tagName] == null)
					tables.Remove(tagName);
			}
							// Only the "CFF " key matches, so at most one table is written.
							foreach (string key in tables.Keys)
							{
								if (key == "CFF ")
								{
									((Stream)tables[key]).Seek(0, System.IO.SeekOrigin.Begin);
									if (((Stream)tables[key]).Length != 0)
									{
										size = (int)((Stream)tables[key]).Length;
										Dalronia.Core.StreamBuffer data = new Dalronia.Core.StreamBuffer((Stream)tables[key]);
										output.Write(data.Data, 0, (int)data.Length);
										int rest = ((int)(((double)size) / 4.0 + 0.9)) * 4 - size;
										buffer[0] = 0;
										for (int z = 0; z < rest; z++)
											output.Write(buffer, 0, 1);
									}
								}
							}
		}

		/// <summary>
		/// Exposes the shared source stream, or null for a font built without one.
		/// </summary>
		internal Stream BaseStream
		{
			get
			{
				return baseStream;
			}
		}

		/// <summary>
		/// Accepts a directory record only if [offset, offset + length) lies inside the base
		/// stream; with a 1000-byte stream, offset 900 and length 100 pass, while length 101 fails.
		/// </summary>
		private bool TableFitsBaseStream(long offset, long length)
		{
			if (baseStream == null || offset < 0 || length < 0)
				return false;
			long streamLength = baseStream.Length;
			// Subtracting instead of adding avoids overflow when offset and length are both large.
			return offset <= streamLength && length <= streamLength - offset;
		}

		/// <summary>
		/// Calculation of checksum for a certain stream
		/// </summary>
		private uint CalcChecksum(Stream stream)
		{
			// Seeks the given stream to 0 and reads it to its end, so it must be seekable and
			// readable.
			stream.Seek(0, System.IO.SeekOrigin.Begin);
							int length = (int)stream.Length;
							if (length == 0)
								return 0;
							uint rst = (uint)(4.0 * (((double)length) / 4.0 + 0.9) - length);
							uint sum = 0;
							// Rounds up to whole 32-bit words; a 5-byte stream gives 2 words and
							// an 8-byte buffer whose unread tail stays zero.
							uint words = (uint)(length + 3) / 4;
							byte[] buffer = new Byte[words * 4];
							for (uint i = 0; i < rst; i++)
							{
								buffer[words * 4 - i - 1] = 0;
							}
							stream.Read(buffer, 0, (int)words * 4);
							uint offset = 0;

							while (words-- > 0)
							{
								// Each group of four bytes forms one big-endian word, and the sum
								// wraps modulo 2^32 in the default unchecked context.
								sum += ((uint)buffer[offset]) << 24 | ((uint)buffer[offset + 1]) << 16 | ((uint)buffer[offset + 2]) << 8 | (uint)buffer[offset + 3];
								offset += 4;
							}
							return sum;
		}
	}
}
