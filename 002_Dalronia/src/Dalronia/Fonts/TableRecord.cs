/*
 * Holds one table directory entry: its checksum, offset, length and table type; SfntFile keeps the
 * values read from the font and writes new ones while saving.
 */
using System;

namespace Dalronia.Fonts
{
	internal struct TableRecord : IComparable
	{
		private uint checkSum;
		private uint offset;
		private uint length;
		private GlyphOperator type;
		public TableRecord(uint checkSum, uint offset, uint length, GlyphOperator type)
		{
			this.checkSum = checkSum;
			this.offset = offset;
			this.length = length;
			this.type = type;
		}
		public TableRecord(GlyphOperator type)
			: this(0, 0, 0, type)
		{
		}
		public uint Checksum
		{
			get { return checkSum; }
			set { checkSum = value; }
		}
		public uint Offset
		{
			get { return offset; }
			set { offset = value; }
		}
		public uint Length
		{
			get { return length; }
			set { length = value; }
		}
		public GlyphOperator Tag
		{
			get { return type; }
		}
		/// <summary>
		/// Orders records by their four-character tag string so Array.Sort gives tag order; any
		/// other object compares as equal.
		/// </summary>
		public int CompareTo(object arg)
		{
			if (!(arg is TableRecord))
			{
				return 0;
			}
			TableRecord other = (TableRecord)arg;
			return SfntFile.GetTagString(type).CompareTo(SfntFile.GetTagString(other.Tag));
		}
	}
}
