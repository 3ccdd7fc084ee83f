/*
 * Reads, edits and writes back the tables of a TrueType-style font file: glyph outlines with their
 * offset index, the header, kerning pairs, per-size device widths, simple integer pair and byte
 * lists, and the OS/2 metrics block. Each class has a constructor that parses a stream positioned
 * at the table start, mutators that keep the in-memory collections consistent, and a Save or
 * WriteTo method that emits the same layout again. TableSet is the exception in pairing two
 * streams: an offset index and a glyph data stream. On save, WriteOffsetTable and WriteTo must use
 * the same 4-byte padding rule so the written offsets match the written data.
 */
namespace Dalronia.Fonts
{
	/// <summary>
	/// Holds the glyphs in file order, each backed by a slice of the glyph data stream; glyphCount
	/// tracks the number of glyphs, one less than the number of offset entries read.
	/// </summary>
	internal class TableSet
	{
		#region Fields (3) 

		/// <summary>
		/// Set by structural edits (set, insert, add, remove, clear, swap, compress); edits inside
		/// a glyph are reported through its IsDirty flag instead.
		/// </summary>
		private bool modified = false;
		private int glyphCount = 0;
		private System.Collections.ArrayList glyphs;

		#endregion Fields 

		#region Properties (2) 

		public int Count
		{
			get
			{
				if (glyphs != null)
				{
					return glyphs.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// True after any structural edit, or when at least one glyph reports unsaved changes of
		/// its own.
		/// </summary>
		public bool IsModified
		{
			get
			{
				if (this.modified)
				{
					return true;
				}
				else
				{
					for (int i = 0; i < this.glyphs.Count; ++i)
					{
						if (((Programs.Glyph)this.glyphs[i]).IsDirty)
						{
							return true;
						}
					}
					return false;
				}
			}
		}

		#endregion Properties 

		#region Constructors (2) 

		public TableSet()
		{
			this.glyphs = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Entries are 4 bytes each when WESType is nonzero, otherwise 2 bytes storing half the
		/// offset; N entries describe N-1 glyphs, glyph i spanning entry i to entry i+1. Example: a
		/// 10-byte short index gives 5 entries and 4 glyphs, and max caps the entries at max+1 so
		/// at most max glyphs are built.
		/// </summary>
		public TableSet(System.IO.Stream macstream, System.IO.Stream entstream, int WESType, int max)
		{
			entstream.Position = 0;
			macstream.Position = 0;
			int rowentsize = (int)entstream.Length;
			if (WESType != 0)
			{
				this.glyphCount = rowentsize / 4;
			}	
			else
			{
				this.glyphCount = rowentsize / 2;
			}
			if (this.glyphCount > max + 1)
			{
				this.glyphCount = max + 1;
			}

			int[] list = new int[this.glyphCount];
			for (int i =  0; i < this.glyphCount; ++i)
			{
				if (WESType != 0)
				{
					// Offsets are clamped into the data stream so a corrupt index cannot create a
					// slice past its end.
					list[i] = LimitOffset((long)StreamReader.ReadUInt32(entstream), macstream.Length);
				}
				else
				{
					list[i] = LimitOffset((long)StreamReader.ReadUInt16(entstream) * 2, macstream.Length);
				}
			}
			this.glyphs = new System.Collections.ArrayList();
			for (int i = 1; i < this.glyphCount; ++i)
			{
				// A decreasing offset pair yields an empty glyph rather than a negative length.
				this.glyphs.Add(Dalronia.Fonts.Programs.Glyph.Create(new Dalronia.Core.SubStream(macstream, list[i - 1], System.Math.Max(0, list[i] - list[i - 1]))));
			}
			// The count now equals the number of glyphs created rather than the number of index
			// entries.
			--this.glyphCount;
		}

		/// <summary>
		/// Clamps a file offset to the range 0 to limit, and also to int.MaxValue so the cast to
		/// int cannot overflow.
		/// </summary>
		private static int LimitOffset(long offset, long limit)
		{
			if (offset < 0)
			{
				return 0;
			}
			return (int)System.Math.Min(System.Math.Min(offset, limit), (long)int.MaxValue);
		}

		#endregion Constructors 

		#region Methods (12) 

		/// <summary>
		/// Saves dirty glyphs first so their streams hold current data, then writes glyphCount+1
		/// cumulative offsets starting at 0, each glyph length rounded up to a multiple of 4.
		/// Returns 0 for the short form and 1 for the long form, the same flag the constructor and
		/// Load take as WESType.
		/// </summary>
		public int WriteOffsetTable(System.IO.Stream uistream)
		{
			for (int i = 0; i < glyphs.Count; ++i)
			{
				if (((Programs.Glyph)glyphs[i]).IsDirty)
				{
					((Programs.Glyph)glyphs[i]).Save();
				}
			}
			long size = 0;
			int wistype = 0;
			for (int i = 0; i < this.glyphCount; ++i)
			{
				size += (this.glyphs[i] as Programs.Glyph).Stream.Length;
				if ((this.glyphs[i] as Programs.Glyph).Stream.Length % 4 != 0)
				{
					size += 4 - (this.glyphs[i] as Programs.Glyph).Stream.Length % 4;
				}
			}
			// The short form stores offset/2 in 16 bits; totals below 131072 bytes keep every
			// halved offset at or below 65535. Example: padded lengths 12 and 8 give 0, 6, 10
			// short or 0, 12, 20 long.
			if (size < 32 * 4096) 
			{
				int position = 0;
				int length = 0;
				StreamWriter.WriteInt16(uistream, 0);
				for (int i = 0; i < this.glyphCount; ++i)
				{
					(this.glyphs[i] as Programs.Glyph).Stream.Seek(0, System.IO.SeekOrigin.Begin);
					length = (int)(this.glyphs[i] as Programs.Glyph).Stream.Length;
					if ((this.glyphs[i] as Programs.Glyph).Stream.Length % 4 != 0)
					{
						length += (int)(4 - (this.glyphs[i] as Programs.Glyph).Stream.Length % 4);
					}
					position += length / 2;
					StreamWriter.WriteInt16(uistream, position);
				}
				wistype = 0;
			}
			else
			{
				long toffs = 0;
				long tlength = 0;
				StreamWriter.WriteInt32(uistream, 0);
				for (int i = 0; i < this.glyphCount; ++i)
				{
					(this.glyphs[i] as Programs.Glyph).Stream.Seek(0, System.IO.SeekOrigin.Begin);
					tlength = (int)(this.glyphs[i] as Programs.Glyph).Stream.Length;
					if ((this.glyphs[i] as Programs.Glyph).Stream.Length % 4 != 0)
					{
						tlength += 4 - (this.glyphs[i] as Programs.Glyph).Stream.Length % 4;
					}
					toffs  += tlength;
					StreamWriter.WriteInt32(uistream, (int)toffs);
				}
				wistype = 1;
			}
			return wistype;
		}

		/// <summary>
		/// Writes the glyph bodies in the order and padding that WriteOffsetTable assumes, so both
		/// must be called with the same glyph list.
		/// </summary>
		public void WriteTo(System.IO.Stream uistream)
		{
			for (int i = 0; i < glyphs.Count; ++i)
			{
				if (((Programs.Glyph)glyphs[i]).IsDirty)
				{
					((Programs.Glyph)glyphs[i]).Save();
				}
			}
			byte[] buffer = new byte[4096];
			int len = 0;
			for (int i = 0; i < this.glyphCount; ++i)
			{
				System.IO.Stream si = (this.glyphs[i] as Programs.Glyph).Stream;
				si.Position = 0;
				// Reading stops at the first chunk shorter than the 4096-byte buffer.
				do
				{
					len = si.Read(buffer, 0, 4096);
					uistream.Write(buffer, 0, len);
				} while (len == 4096);
				if (si.Length % 4 != 0)
				{
					// Zero padding to the next 4-byte boundary, e.g. a 10-byte glyph gets 2 bytes.
					uistream.Write(new byte[4], 0, 4 - (int)(si.Length % 4));
				}
			}
		}

		/// <summary>
		/// Returns null for any index at or past the glyph count instead of throwing.
		/// </summary>
		public Programs.Glyph Get(int pos)
		{
			if (pos < this.glyphCount)
			{
				return this.glyphs[pos] as Programs.Glyph;
			}
			return null;
		}

		public bool SetAt(Programs.Glyph val, int pos)
		{
			if (pos >= this.glyphCount)
				return false;
			this.glyphs[pos] = val;
			this.modified = true;
			return true;
		}

		public bool Insert(Programs.Glyph val, int pos)
		{
			return Insert(val, pos, true);
		}

		/// <summary>
		/// Composite glyphs refer to other glyphs by index, so references are shifted before the
		/// list changes. With after true, references equal to pos move to the shifted glyph; with
		/// after false they keep pointing at the inserted one. Example: inserting at 3 turns a
		/// reference to 5 into 6 in both modes, while a reference to 3 becomes 4 only when after is
		/// true.
		/// </summary>
		public bool Insert(Programs.Glyph val, int pos, bool after)
		{
			// Insertion is only allowed before an existing glyph; appending goes through Add,
			// which renumbers nothing.
			if (pos >= this.glyphCount)
				return false;

			for (int i = 0; i < this.glyphCount; ++i)
			{
				if (((Programs.Glyph)this.glyphs[i]).IsComposite)
				{
					Programs.CompositeGlyph slist = (Programs.CompositeGlyph)this.glyphs[i];
					if (after == true)
					{
						foreach (GlyphComponent item in slist.Components)
						{
							if (item.GlyphIndex >= pos)
							{					
								item.GlyphIndex += 1;
							}
						}
					}
					else
					{
						foreach (GlyphComponent item in slist.Components)
						{
							if (item.GlyphIndex > pos)
							{					
								item.GlyphIndex += 1;
							}
						}
					}					
				}
			}
			this.glyphs.Insert(pos, val);
			++(this.glyphCount);
			this.modified = true;
			return true;
		}

		public void Add(Programs.Glyph val)
		{
			this.glyphs.Add(val);
			++(this.glyphCount);
			this.modified = true;
		}

		public bool RemoveAt(int pos)
		{
			if (pos >= this.glyphCount)
				return false;
			this.glyphs.RemoveAt(pos);
			--this.glyphCount;
			this.modified = true;
			return true;
		}

		public bool Clear()
		{
			if (this.glyphs != null)
			{
				this.glyphs.Clear();
			}
			this.glyphCount = 0;
			this.modified = true;
			return true;
		}

		/// <summary>
		/// Same index layout and clamping as the four-argument constructor, but without the max
		/// cap, reading the whole index into memory first; new glyphs are appended to the current
		/// list.
		/// </summary>
		public void Load(System.IO.Stream macstream, System.IO.Stream entstream, int WESType)
		{
			int rlen = (int)entstream.Length;
			if (WESType != 0)
			{
				this.glyphCount = rlen / 4;
			}	
			else
			{
				this.glyphCount = rlen / 2;
			}
			byte[] rowentstream = new byte[rlen];
			entstream.Position = 0;
			entstream.Read(rowentstream, 0, rlen);
			// Two-slot ring: at step i the current offset lands in slot i%2 while slot (i+1)%2
			// still holds the previous one, which becomes the glyph's start.
			uint[] skos = new uint[2];
			skos[1] = 0;
			macstream.Position = 0;
			for (uint i = 0; i < this.glyphCount; ++i)
			{
				if (WESType != 0)
				{
					skos[i % 2] = StreamReader.ReadUInt32(rowentstream, (int)i * 4);
				}
				else
				{
					skos[i % 2] = StreamReader.ReadUInt16(rowentstream, (int)i * 2) * 2;
				}
				if (i != 0)
				{
					int start = LimitOffset((long)skos[(i + 1) % 2], macstream.Length);
					int end = LimitOffset((long)skos[i % 2], macstream.Length);
					this.glyphs.Add(Programs.Glyph.Create(new Dalronia.Core.SubStream(macstream, start, System.Math.Max(0, end - start))));
				}
			}
			--this.glyphCount;
		}

		/// <summary>
		/// Swaps the glyphs at two distinct valid positions by inserting then removing at each
		/// slot. Trace for [A,B,C,D] with positions 1 and 3: insert B at 3, remove index 4, insert
		/// D at 1, remove index 2, giving [A,D,C,B].
		/// </summary>
		public bool Swap(int pos1, int pos2)
		{
			if (pos1 >= this.glyphCount || pos2 >= this.glyphCount || pos1 == pos2)
				return false;

			int pos = pos1 < pos2 ? pos1 : pos2;
			int pos3 = pos1 > pos2 ? pos1 : pos2;
			Programs.Glyph val = this.glyphs[pos3] as Programs.Glyph;
			this.glyphs.Insert(pos3, this.glyphs[pos]);
			this.glyphs.RemoveAt(pos3 + 1);
			this.glyphs.Insert(pos, val);
			this.glyphs.RemoveAt(pos + 1);
			this.modified = true;
			return true;
		}

		/// <summary>
		/// Replaces a composite glyph with a simple glyph built by drawing its resolved outline
		/// through a PathEncoder into a new memory stream; returns false for simple glyphs, which
		/// need no change.
		/// </summary>
		public bool CompressAt(int pos)
		{
			if (pos >= this.glyphCount)
				return false;
			Programs.Glyph sr = (Programs.Glyph)this.glyphs[pos];
			if (sr.IsComposite == false)
			{
				return false;
			}
			System.IO.Stream nstream = new System.IO.MemoryStream();
			PathEncoder o = new PathEncoder(nstream, 1, false);
			sr.Draw(o, this, pos);
			this.glyphs[pos] = new Programs.SimpleGlyph(nstream);
			this.modified = true;
			return true;
		}

		#endregion Methods 
	}

	/// <summary>
	/// Header fields with defaults for a new font; loaded records whether the values came from a
	/// stream, which decides whether the stored creation time may be reused on save.
	/// </summary>
	internal class HeadTable2
	{
		#region Fields (15) 

		public double FontRevision = 1;
		public int MacStyle = 0;
		public int LowestRecPpem = 0;
		public int FontDirectionHint = 0;
		public int XMin = 0;
		public int XMax = 0;
		public int YMax = 0;
		public int YMin = 0;
		public int Flags = 9;
		public int UnitsPerEm = 2048;
		public int IndexToLocFormat = 0;
		public int GlyphDataFormat = 0; 

		private byte [] created = new byte[8];
		private byte [] modifiedDate = new byte[8];
		private bool loaded = false; 

		#endregion Fields 

		#region Constructors (2) 

		public HeadTable2()
		{
		}

		public HeadTable2(System.IO.Stream str)
		{
			if (str == null)
				return;
			// Skips the 4-byte version; after the fixed revision, another 8 bytes are skipped
			// because Save always regenerates them.
			str.Position = 4;
			byte[] bp = new byte[10];
			FontRevision = StreamReader.ReadFixed(str);
			str.Position += 8 * 1;
			Flags = (int)StreamReader.ReadUInt16(str);
			UnitsPerEm = (int)StreamReader.ReadUInt16(str);
			str.Read(created, 0, 8);
			str.Read(modifiedDate, 0, 8);
			// Bounding box as four signed 16-bit values in the order xMin, yMin, xMax, yMax.
			str.Read(bp, 0, 8);
			XMin = (int)StreamReader.ReadInt16(bp);
			YMin = (int)StreamReader.ReadInt16(bp, 2);
			XMax = (int)StreamReader.ReadInt16(bp, 4);
			YMax = (int)StreamReader.ReadInt16(bp, 6);
			str.Read(bp, 0, 8 + 2);
			MacStyle = (int)StreamReader.ReadUInt16(bp);
			LowestRecPpem = (int)StreamReader.ReadUInt16(bp, 2);
			FontDirectionHint = (int)StreamReader.ReadInt16(bp, 4);
			IndexToLocFormat = (int)StreamReader.ReadInt16(bp, 6);
			GlyphDataFormat = (int)StreamReader.ReadInt16(bp, 8); 
			this.loaded = true;
		}

		#endregion Constructors 

		#region Methods (1) 

		/// <summary>
		/// Writes the table in the same field order the constructor reads, with version 1, a zero
		/// 32-bit field and the constant 4-byte value in the header positions the constructor
		/// skips.
		/// </summary>
		public void Save(System.IO.Stream ustream)
		{
			StreamWriter.WriteReal(ustream, 1);
			StreamWriter.WriteReal(ustream, FontRevision);
			StreamWriter.WriteUInt32(ustream, 0);
			byte[] bp = new byte[] {0x5F, 0x0F, 0x3C, 0xF5};
			ustream.Write(bp, 0, 4);
			StreamWriter.WriteUInt16(ustream, (uint)Flags);
			StreamWriter.WriteUInt16(ustream, (uint)UnitsPerEm);

			// dt becomes whole seconds elapsed since the reference instant built here; the tick
			// difference is divided by 10,000,000 ticks per second.
			long dt0 = new System.DateTime(1904, 1, 1, 11, 0, 0, 0).Ticks;
			long dt = System.DateTime.Now.Ticks;
			dt -= dt0;
			dt /= 10000000;
			// The loaded creation time is kept only when its high 32 bits are zero and its low
			// word lies before now; otherwise the creation time is set to now. The modified time
			// is always now.
			if (this.loaded && StreamReader.ReadUInt32(this.created) == 0 && StreamReader.ReadUInt32(this.created, 4) < dt)
			{
				ustream.Write(this.created, 0, 8);
			}				
			else
			{
				StreamWriter.WriteUInt32(ustream, 0);
				StreamWriter.WriteUInt32(ustream, (uint)dt);
			}
			StreamWriter.WriteInt32(ustream, 0);
			StreamWriter.WriteUInt32(ustream, (uint)dt);

			StreamWriter.WriteInt16(ustream, XMin);
			StreamWriter.WriteInt16(ustream, YMin);
			StreamWriter.WriteInt16(ustream, XMax);
			StreamWriter.WriteInt16(ustream, YMax);
			StreamWriter.WriteUInt16(ustream, (uint)MacStyle);
			StreamWriter.WriteUInt16(ustream, (uint)LowestRecPpem);
			StreamWriter.WriteInt16(ustream, FontDirectionHint);
			StreamWriter.WriteInt16(ustream, IndexToLocFormat);
			StreamWriter.WriteInt16(ustream, GlyphDataFormat);
		}

		#endregion Methods 
	}

	/// <summary>
	/// 'KERN'
	/// </summary>
	internal class KerningTable
	{
		#region Fields (9) 

		/// <summary>
		/// leftGlyphs, pairKeys and pairValues are filled only by the two-argument constructor and
		/// read by Contains and GetValue; subtables and subtableIndex are used by the one-argument
		/// constructor and the editing and Save methods.
		/// </summary>
		private System.Collections.ArrayList leftGlyphs = new System.Collections.ArrayList();
		private System.Collections.ArrayList pairKeys = new System.Collections.ArrayList();
		private System.Collections.ArrayList pairValues = new System.Collections.ArrayList();
		private System.Collections.ArrayList subtables = new System.Collections.ArrayList();
		/// <summary>
		/// Maps the low byte of a subtable's coverage word to that subtable's position in
		/// subtables.
		/// </summary>
		private System.Collections.SortedList subtableIndex = new System.Collections.SortedList(); 

		private int pairCount;
		private int searchRange;
		private int entrySelector;
		private int rangeShift; 

		#endregion Fields 

		#region Constructors (3) 

		public KerningTable()
		{
		}

		/// <summary>
		/// Each subtable header is version, length and coverage; the high byte of the coverage
		/// selects the format. Subtables sharing a coverage low byte merge into one sorted list, a
		/// later pair with the same key overwriting an earlier one. Any format other than 0 throws.
		/// </summary>
		public KerningTable(System.IO.Stream stream)
		{
			stream.Seek(2, System.IO.SeekOrigin.Begin);
			int nTables = (int)StreamReader.ReadUInt16(stream);

			System.Collections.SortedList t = null;
			for (int r = 0; r < nTables; ++r)
			{
				int version = (int)StreamReader.ReadUInt16(stream);
				int size = (int)StreamReader.ReadUInt16(stream);
				int format00 = (int)StreamReader.ReadUInt16(stream);
				int format = format00 >> 8;

				if (subtableIndex.Contains(format00 & 255) == true)
				{
					t = this.subtables[(int)this.subtableIndex[format00 & 255]] as System.Collections.SortedList;
				}
				else
				{
					t = new System.Collections.SortedList();
					this.subtableIndex[format00 & 255] = this.subtables.Count;
					this.subtables.Add(t);
				}
				switch (format)
				{
					case 0:
						int nPairs = (int)StreamReader.ReadUInt16(stream);
						// Skips the three binary-search fields after the pair count; Save
						// recomputes them.
						stream.Seek(6, System.IO.SeekOrigin.Current);
						for (int p = 0; p < nPairs; ++p)
						{
							// Keys pack the left glyph in the high 16 bits and the right glyph in
							// the low 16 bits.
							uint key = StreamReader.ReadUInt32(stream);
							t[key] = StreamReader.ReadInt16(stream);
						}
						break;
					case 1:
					case 3:
					default:
						throw new System.Exception("Kern table has unknown format or doesn't supported by windows!");
				}
			}
		}

		/// <summary>
		/// Loads only the first subtable whose coverage high byte is zero into the flat pair lists,
		/// then returns; subtables with another format are stepped over by their length.
		/// </summary>
		public KerningTable(System.IO.Stream stream, bool fnt)
		{
			byte[] data = new byte[stream.Length];
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			stream.Read(data, 0, (int)(stream.Length));
			int nTables = (int)StreamReader.ReadUInt16(data, 2);

			int version;
			int size, format00;
			int format;
			int nPage = 4;
			for (int t = 0; t < nTables; ++t)
			{
				version = (int)StreamReader.ReadUInt16(data, nPage);
				size = (int)StreamReader.ReadUInt16(data, nPage + 2);
				format00 = (int)StreamReader.ReadUInt16(data, nPage + 4);
				format = format00 >> 8;

				if ((format00 & 65280) == 0)
				{
					switch (format)
					{
						case 0:
							this.pairCount = (int)StreamReader.ReadUInt16(data, nPage + 6);
							this.searchRange = (int)StreamReader.ReadUInt16(data, nPage + 8);
							this.entrySelector = (int)StreamReader.ReadUInt16(data, nPage + 10);
							this.rangeShift = (int)StreamReader.ReadUInt16(data, nPage + 12);

							for (int p = 0; p < pairCount; ++p)
							{
								// Pairs start 14 bytes after the subtable start, 6 bytes each: a
								// 4-byte key then a 2-byte value at +4, hence the two offset
								// expressions.
								uint key = (uint)(StreamReader.ReadUInt32(data, nPage + (6 * (p + 2)) + 2));
								this.pairKeys.Add(key);
								if (leftGlyphs.Contains((ushort)(key / 0x10000)) == false)
								{
									leftGlyphs.Add((ushort)(key / 0x10000));
								}
								this.pairValues.Add(StreamReader.ReadInt16(data, nPage + 6 * (int)(p + 3)));
							}
							return;
						case 1:
						case 3:
						default:
							return;
					}
				}
				else
				{
					nPage += size;
				}
			}
		}

		#endregion Constructors 

		#region Methods (8) 

		public bool Contains(int glyph)
		{
			return this.leftGlyphs.Contains((ushort)glyph);
		}

		/// <summary>
		/// Binary search assumes pairKeys are in ascending order as read from the file; a missing
		/// pair yields 0. Example: left 3, right 7 searches for key 0x00030007.
		/// </summary>
		public int GetValue(int lchar, int rchar)
		{
			int index = this.pairKeys.BinarySearch((uint)(lchar * 0x10000 + rchar));
			if (index >= 0)
			{
				return (int)(this.pairValues[index]);
			}
			else
			{
				return 0;
			}
		}

		public System.Collections.SortedList GetSubtable(int format0)
		{
			if (this.subtableIndex.ContainsKey(format0) == true)
			{
				return this.subtables[(int)this.subtableIndex[format0]] as System.Collections.SortedList;
			}
			return null;
		}

		public void RemoveEntry(uint key, int format0)
		{
			if (subtableIndex.Contains(format0) == true)
			{
				(this.subtables[(int)this.subtableIndex[format0]] as System.Collections.SortedList).Remove(key);
			}
		}

		/// <summary>
		/// Walks the sorted keys; on a match it removes the list slot, then lowers the stored
		/// position of each key sorted after format0 by one.
		/// </summary>
		public void RemoveSubtable(int format0)
		{
			System.Collections.IEnumerator keys = this.subtableIndex.Keys.GetEnumerator();
			while (keys.MoveNext())
			{
				if ((int)keys.Current == format0)
				{
					this.subtables.RemoveAt((int)this.subtableIndex[format0]);
					while (keys.MoveNext())
					{
						this.subtableIndex[keys.Current] = (int)this.subtableIndex[keys.Current] - 1;
					}
					this.subtableIndex.Remove(format0);
					break;
				}
			}
		}

		/// <summary>
		/// Creates the subtable on first use of a coverage value, so SetValue can build a table
		/// from an empty instance.
		/// </summary>
		public void SetValue(uint key, int value, int format0)
		{
			System.Collections.SortedList t = null;
			if (this.subtableIndex.ContainsKey(format0) == true)
			{
				t = this.subtables[(int)this.subtableIndex[format0]] as System.Collections.SortedList;
			}
			else
			{
				this.subtableIndex[format0] = this.subtables.Count;
				t = new System.Collections.SortedList();
				this.subtables.Add(t);
			}
			t[key] = value;	
		}

		public int Get(uint key, int format0)
		{
			if (subtableIndex.ContainsKey(format0) == true)
			{
				return (int)(this.subtables[(int)this.subtableIndex[format0]] as System.Collections.SortedList)[key];
			}
			return 0;
		}

		/// <summary>
		/// For each subtable, the coverage written is the key that maps to that position. The
		/// search fields use floor(log2 n): for 10 pairs row is 3, searchRange 6*8=48 and
		/// rangeShift 60-48=12.
		/// </summary>
		public void Save(System.IO.Stream iostream)
		{
			StreamWriter.WriteInt16(iostream, 0);
			int nTables = this.subtables.Count;
			StreamWriter.WriteUInt16(iostream, (uint)nTables);

			for (int r = 0; r < nTables; ++r)
			{
				int nPairs = (this.subtables[r] as System.Collections.SortedList).Count;
				StreamWriter.WriteInt16(iostream, 0);
				int size = 14 + nPairs * 6;
				StreamWriter.WriteUInt16(iostream, (uint)size);
				int format = 0;
				System.Collections.IEnumerator keys = this.subtableIndex.Keys.GetEnumerator();
				while (keys.MoveNext())
				{
					if ((int)this.subtableIndex[keys.Current] == r)
					{
						format = (int)keys.Current;
					}
				}
				StreamWriter.WriteUInt16(iostream, (uint)format);
				StreamWriter.WriteUInt16(iostream, (uint)nPairs);
				int nPage;
				int row = (int)(System.Math.Log(nPairs) / System.Math.Log(2));
				nPage = (int)(6.0 * System.Math.Pow(2.0, (double)row));
				int rest = nPairs * 6 - nPage;
				StreamWriter.WriteUInt16(iostream, (uint)nPage);
				StreamWriter.WriteUInt16(iostream, (uint)row);
				StreamWriter.WriteUInt16(iostream, (uint)rest);
				keys = (this.subtables[r] as System.Collections.SortedList).Keys.GetEnumerator();
				while (keys.MoveNext())
				{
					StreamWriter.WriteUInt32(iostream, (uint)keys.Current);
					// Values are truncated to signed 16 bits on output.
					StreamWriter.WriteInt16(iostream, (int)(short)(int)(this.subtables[r] as System.Collections.SortedList)[keys.Current]);
				}
			}
		}

		#endregion Methods 
	}

	namespace Programs {
	/// <summary>
	/// Per-size device width records; each record is a pixel size, a maximum width and one width
	/// byte per glyph.
	/// </summary>
	internal class DeviceMetricsTable
	{
		private int recordCount;
		private System.Collections.ArrayList records = new System.Collections.ArrayList();

		public DeviceMetricsTable(System.IO.Stream stream, int nGlyphs) 
		{
			stream.Seek(2, System.IO.SeekOrigin.Begin);
			this.recordCount = (int)StreamReader.ReadUInt16(stream);
			// Record length as stored; it is clamped to the bytes left so a short table cannot
			// force reads past its end, and the buffer is at least 2 bytes for the two header
			// bytes.
			uint item_length = StreamReader.ReadUInt32(stream);
			long available = System.Math.Max(0L, stream.Length - stream.Position);
			int size = (int)System.Math.Min((long)item_length, available);
			byte[] data = new byte[System.Math.Max(size, 2)];
			for (int i = 0; i < this.recordCount; ++i)
			{
				DeviceRecord item;
				item = new DeviceRecord();
				item.Widths = new System.Collections.ArrayList();
				stream.Read(data, 0, size);
				item.PixelSize = data[0];
				item.MaxWidth = data[1];
				// Widths stop at nGlyphs or at the record length, whichever comes first.
				for (int gn = 0; gn < nGlyphs && 2 + gn < size; gn++)
				{
					item.Widths.Add(data[2 + gn]);
				}
				this.records.Add(item);
			}
		}

		public DeviceRecord GetRecord(int index)
		{
			if (index >= this.recordCount)
				return new DeviceRecord();
			return (DeviceRecord)this.records[index];
		}

		public void RemoveRecord(int index)
		{
			if (index >= this.recordCount)
				return;
			this.records.RemoveAt(index);
			--this.recordCount;
		}

		/// <summary>
		/// Keeps records sorted by ascending PixelSize, inserting before the first record of equal
		/// or larger size.
		/// </summary>
		public void InsertRecord(DeviceRecord nval)
		{
			int i = 0;
			for (i  =0; i < this.recordCount; ++i)
			{
				if (nval.PixelSize <= ((DeviceRecord)this.records[i]).PixelSize)
					break;
			}
			this.records.Insert(i, nval);
			++this.recordCount;
		}

		public void Save(System.IO.Stream stream, int nGlyphs)
		{
			StreamWriter.WriteInt16(stream, 0);
			StreamWriter.WriteUInt16(stream, (uint)this.recordCount);
			// Record length is nGlyphs+2 rounded up to a multiple of 4; for 5 glyphs, 7 rounds
			// down to 4, which is less than 7, so 8 is used.
			uint item_length = (uint)(nGlyphs + 2) / 4 * 4;
			if (item_length < nGlyphs + 2)
			{
				item_length += 4;
			}
			StreamWriter.WriteUInt32(stream, item_length);
			for (int i = 0; i < this.recordCount; ++i)
			{
				byte[] bytes = new byte [2];
				bytes[0] = ((DeviceRecord)this.records[i]).PixelSize;
				bytes[1] = ((DeviceRecord)this.records[i]).MaxWidth;
				stream.Write(bytes, 0, 2);
				int l = System.Math.Min(nGlyphs, ((DeviceRecord)this.records[i]).Widths.Count);
				bytes = new byte [l];
				for (int n = 0; n < l; n++)
				{
					bytes[n] = (byte)((DeviceRecord)this.records[i]).Widths[n];
				}
				stream.Write(bytes, 0, l);
				// Zero-fills the rest of the record, including missing widths when a record has
				// fewer than nGlyphs.
				l = (int)item_length - 2 - l;
				if (l > 0)
				{
					bytes = new byte [l];
					stream.Write(bytes, 0, l);
				}
			}
		}
	}
	}

	/// <summary>
	/// Sorted map of 16-bit keys to 16-bit values; a key repeated in the stream keeps its last
	/// value.
	/// </summary>
	internal class IntPairTable
	{
		private int pairCount;
		private System.Collections.SortedList pairs = new System.Collections.SortedList();

		/// <summary>
		/// The count field is kept as read, so it can exceed the number of distinct keys until
		/// RemoveAt resyncs it.
		/// </summary>
		public IntPairTable(System.IO.Stream stream)
		{
			int p, w;
			stream.Seek(2, System.IO.SeekOrigin.Begin);
			this.pairCount = (int)StreamReader.ReadUInt16(stream);
			for (int i = 0; i < this.pairCount; ++i)
			{
				p = (int)StreamReader.ReadUInt16(stream);
				w = (int)StreamReader.ReadUInt16(stream);
				this.pairs[p] = w;
			}
		}

		public bool Get(int index, int key, int value)
		{
			if (index > this.pairCount)
				return false;
			System.Collections.IEnumerator list = this.pairs.Keys.GetEnumerator();
			for (int i = 0; i < index; ++i)
			{
				list.MoveNext();
			}
			key = (int)list.Current;
			value = (int)this.pairs[list.Current];
			return true;
		}

		public void RemoveAt(int index)
		{
			if (index >= this.pairCount)
				return;
			System.Collections.IEnumerator list = this.pairs.Keys.GetEnumerator();
			for (int i = 0; i < index; ++i)
			{
				list.MoveNext();
			}
			this.pairs.Remove(list.Current);
			// Resyncs the count with the actual number of keys.
			this.pairCount = pairs.Count;
		}

		/// <summary>
		/// Writes pairs in ascending key order, each as two unsigned 16-bit values.
		/// </summary>
		public void Save(System.IO.Stream stream)
		{
			StreamWriter.WriteInt16(stream, 0);
			StreamWriter.WriteUInt16(stream, (uint)this.pairCount);
			System.Collections.IEnumerator list = this.pairs.Keys.GetEnumerator();
			while (list.MoveNext())
			{
				StreamWriter.WriteUInt16(stream, (uint)(int)list.Current);
				StreamWriter.WriteUInt16(stream, (uint)(int)this.pairs[list.Current]);
			}
		}
	}

	internal class ByteArrayTable
	{
		private System.Collections.ArrayList values = new System.Collections.ArrayList();

		public ByteArrayTable()
		{
		}

		/// <summary>
		/// Layout is a zero 16-bit field, a 16-bit byte count at offset 2, then that many bytes.
		/// </summary>
		public ByteArrayTable(System.IO.Stream stream)
		{
			stream.Seek(2, System.IO.SeekOrigin.Begin);
			int l = (int)StreamReader.ReadUInt16(stream);
			byte[] data = new byte[l];
			stream.Read(data, 0, l);
			for (int i = 0; i < l; ++i)
			{
				this.values.Add(data[i]);
			}
		}

		public void Save(System.IO.Stream stream)
		{
			int l = this.values.Count;
			StreamWriter.WriteInt16(stream, 0);
			StreamWriter.WriteUInt16(stream, (uint)l);
			byte[] data = new byte[l];
			for (int i = 0; i < l; ++i)
			{
				data[i] = (byte)this.values[i];
			}
			stream.Write(data, 0, l);
		}
	}

	namespace Programs {
	/// <summary>
	/// OS/2 metrics with defaults for a new font; codePageRange defaults are also restored in the
	/// stream constructor before any read.
	/// </summary>
	internal class Os2Table
	{
		#region Fields (33) 

		public int xAvgCharWidth = 0;
		public int fsType = 0;
		public int ySubscriptXOffset = 0;
		public int ySuperscriptXOffset = 0;
		public int fsSelection = 0;
		public int usFirstCharIndex = 0;
		public int usLastCharIndex = 0;
		public int sTypoAscender = 0;
		public int sTypoDescender = 0;
		public int sTypoLineGap = 0;
		public int usWinAscent = 0;
		public int usWinDescent = 0;
		public int sxHeight = 0;
		public int sCapHeight = 0;
		public int usMaxContext = 0;
		public int version = 2;
		public int usWeightClass = 400;
		public int usWidthClass = 5;
		public int ySubscriptXSize = 1434;
		public int ySubscriptYSize = 1331;
		public int ySubscriptYOffset = 286;
		public int ySuperscriptXSize = 1434;
		public int ySuperscriptYSize = 1331;
		public int ySuperscriptYOffset = 970;
		public int yStrikeoutSize = 102;
		public int yStrikeoutPosition = 512;
		public int sFamilyClass = 64;

		public byte[] panose = new byte[] {2, 0, 0, 0, 0, 0x0, 0, 0, 0, 0};
		public uint[] unicodeRange = new uint[4];
		public byte[] vendorId = new byte[4];
		public uint[] codePageRange = new uint[] {0x603F01FFu, 0xFFFF0000u};
		public int usDefaultChar = 32;
		public int usBreakChar = 32;
		 
		#endregion Fields 

		#region Constructors (2) 

		public Os2Table()
		{
		}

		public Os2Table(System.IO.Stream str)
		{
			this.codePageRange[0] = 0x603F01FFu;
			this.codePageRange[1] = 0xFFFF0000u;
			if (str == null)
			{
				return;
			}
			// The 34-byte buffer is sized for the largest optional tail read below; the first read
			// fills only its first 32 bytes.
			byte[] bp = new byte[34];
			str.Seek(0, System.IO.SeekOrigin.Begin);
			str.Read(bp, 0, 32);
			this.version = (int)StreamReader.ReadUInt16(bp);
			this.xAvgCharWidth = (int)StreamReader.ReadInt16(bp, 2);
			this.usWeightClass = (int)StreamReader.ReadUInt16(bp, 4);
			this.usWidthClass = (int)StreamReader.ReadUInt16(bp, 6);
			this.fsType = (int)StreamReader.ReadInt16(bp, 8);
			this.ySubscriptXSize = (int)StreamReader.ReadInt16(bp, 10);
			this.ySubscriptYSize = (int)StreamReader.ReadInt16(bp, 12);
			this.ySubscriptXOffset = (int)StreamReader.ReadInt16(bp, 14);
			this.ySubscriptYOffset = (int)StreamReader.ReadInt16(bp, 16);
			this.ySuperscriptXSize = (int)StreamReader.ReadInt16(bp, 18);
			this.ySuperscriptYSize = (int)StreamReader.ReadInt16(bp, 20);
			this.ySuperscriptXOffset = (int)StreamReader.ReadInt16(bp, 22);
			this.ySuperscriptYOffset = (int)StreamReader.ReadInt16(bp, 24);
			this.yStrikeoutSize = (int)StreamReader.ReadInt16(bp, 26);
			this.yStrikeoutPosition = (int)StreamReader.ReadInt16(bp, 28);
			this.sFamilyClass = (int)StreamReader.ReadInt16(bp, 30);
			str.Read(this.panose, 0, 10);
			str.Read(bp, 0, 8 * 2);
			this.unicodeRange[0] = StreamReader.ReadUInt32(bp);
			this.unicodeRange[1] = StreamReader.ReadUInt32(bp, 4);
			this.unicodeRange[2] = StreamReader.ReadUInt32(bp, 8);
			this.unicodeRange[3] = StreamReader.ReadUInt32(bp, 12);
			str.Read(this.vendorId, 0, 4);
			// The tail's byte count decides which fields are present: 6 bytes stops after the
			// character index range, 16 after the Windows metrics, 24 after the code page ranges,
			// and otherwise the last five fields are read too.
			int length = str.Read(bp, 0, 34);
			this.fsSelection = (int)StreamReader.ReadInt16(bp);
			this.usFirstCharIndex = (int)StreamReader.ReadInt16(bp, 2);
			this.usLastCharIndex = (int)StreamReader.ReadInt16(bp, 4);
			if (length == 6)
			{
				return;
			}
			this.sTypoAscender = (int)StreamReader.ReadInt16(bp, 6);
			this.sTypoDescender = (int)StreamReader.ReadInt16(bp, 8);
			this.sTypoLineGap = (int)StreamReader.ReadInt16(bp, 10);
			this.usWinAscent = (int)StreamReader.ReadInt16(bp, 12);
			this.usWinDescent = (int)StreamReader.ReadInt16(bp, 14);
			if (length == 16)
			{
				return;
			}
			this.codePageRange[0] = StreamReader.ReadUInt32(bp, 16);
			this.codePageRange[1] = StreamReader.ReadUInt32(bp, 20);
			if (length == 24)
			{
				return;
			}
			this.sxHeight = (int)StreamReader.ReadInt16(bp, 24);
			this.sCapHeight = (int)StreamReader.ReadInt16(bp, 26);
			this.usDefaultChar = (int)StreamReader.ReadInt16(bp, 28);
			this.usBreakChar = (int)StreamReader.ReadInt16(bp, 30);
			this.usMaxContext = (int)StreamReader.ReadInt16(bp, 32);
		}

		#endregion Constructors 

		#region Methods (1) 

		/// <summary>
		/// Always writes the fields through codePageRange; the last five fields are written only
		/// when version is nonzero.
		/// </summary>
		public void Save(System.IO.Stream os)
		{
			StreamWriter.WriteUInt16(os, (uint)this.version);
			StreamWriter.WriteInt16(os, this.xAvgCharWidth);
			StreamWriter.WriteUInt16(os, (uint)this.usWeightClass);
			StreamWriter.WriteUInt16(os, (uint)this.usWidthClass);
			StreamWriter.WriteInt16(os, this.fsType);
			StreamWriter.WriteInt16(os, this.ySubscriptXSize);
			StreamWriter.WriteInt16(os, this.ySubscriptYSize);
			StreamWriter.WriteInt16(os, this.ySubscriptXOffset);
			StreamWriter.WriteInt16(os, this.ySubscriptYOffset);
			StreamWriter.WriteInt16(os, this.ySuperscriptXSize);
			StreamWriter.WriteInt16(os, this.ySuperscriptYSize);
			StreamWriter.WriteInt16(os, this.ySuperscriptXOffset);
			StreamWriter.WriteInt16(os, this.ySuperscriptYOffset);
			StreamWriter.WriteInt16(os, this.yStrikeoutSize);
			StreamWriter.WriteInt16(os, this.yStrikeoutPosition);
			StreamWriter.WriteInt16(os, this.sFamilyClass);
			os.Write(this.panose, 0, 10);
			StreamWriter.WriteUInt32(os, this.unicodeRange[0]);
			StreamWriter.WriteUInt32(os, this.unicodeRange[1]);
			StreamWriter.WriteUInt32(os, this.unicodeRange[2]);
			StreamWriter.WriteUInt32(os, this.unicodeRange[3]);
			os.Write(this.vendorId, 0, 4);
			StreamWriter.WriteInt16(os, this.fsSelection);
			StreamWriter.WriteInt16(os, this.usFirstCharIndex);
			StreamWriter.WriteInt16(os, this.usLastCharIndex);
			StreamWriter.WriteInt16(os, this.sTypoAscender);
			StreamWriter.WriteInt16(os, this.sTypoDescender);
			StreamWriter.WriteInt16(os, this.sTypoLineGap);
			StreamWriter.WriteInt16(os, this.usWinAscent);
			StreamWriter.WriteInt16(os, this.usWinDescent);
			StreamWriter.WriteUInt32(os, this.codePageRange[0]);
			StreamWriter.WriteUInt32(os, this.codePageRange[1]);
			if (this.version == 0) return;
			StreamWriter.WriteInt16(os, this.sxHeight);
			StreamWriter.WriteInt16(os, this.sCapHeight);
			StreamWriter.WriteInt16(os, this.usDefaultChar);
			StreamWriter.WriteInt16(os, this.usBreakChar);
			StreamWriter.WriteInt16(os, this.usMaxContext);
		}

		#endregion Methods 
	}
	}
}
