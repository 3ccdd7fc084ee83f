using System;
using System.Collections;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Writes a 'cmap' table from its subtables: the header (version 0, number of subtables), one
	/// encoding record per subtable (platform id, encoding id, offset), sorted by platform and
	/// encoding id as the TrueType/OpenType specification asks, then the subtables themselves.
	/// </summary>
	internal class CmapBuilder
	{
		private ArrayList subtables = new ArrayList();

		private class RecordOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				Programs.CmapTable a = (Programs.CmapTable)x;
				Programs.CmapTable b = (Programs.CmapTable)y;
				if (a.PlatformId != b.PlatformId)
					return a.PlatformId.CompareTo(b.PlatformId);
				return a.SpecificId.CompareTo(b.SpecificId);
			}
		}

		public void AddCmap(Programs.CmapTable table)
		{
			subtables.Add(table);
		}

		public void AddSubtable(Programs.CmapTable table)
		{
			AddCmap(table);
		}

		public int Count
		{
			get { return subtables.Count; }
		}

		private static void WriteUInt16(Stream output, int value)
		{
			output.WriteByte((byte)(value >> 8));
			output.WriteByte((byte)value);
		}

		private static void WriteUInt32(Stream output, long value)
		{
			output.WriteByte((byte)(value >> 24));
			output.WriteByte((byte)(value >> 16));
			output.WriteByte((byte)(value >> 8));
			output.WriteByte((byte)value);
		}

		public void Save(Stream output)
		{
			ArrayList sorted = new ArrayList(subtables);
			sorted.Sort(new RecordOrder());

			MemoryStream[] data = new MemoryStream[sorted.Count];
			for (int i = 0; i < sorted.Count; i++)
			{
				data[i] = new MemoryStream();
				((Programs.CmapTable)sorted[i]).Save(data[i]);
			}

			WriteUInt16(output, 0);
			WriteUInt16(output, sorted.Count);
			long offset = 4 + 8 * sorted.Count;
			for (int i = 0; i < sorted.Count; i++)
			{
				Programs.CmapTable table = (Programs.CmapTable)sorted[i];
				WriteUInt16(output, table.PlatformId);
				WriteUInt16(output, table.SpecificId);
				WriteUInt32(output, offset);
				offset += data[i].Length;
			}
			for (int i = 0; i < sorted.Count; i++)
			{
				data[i].WriteTo(output);
			}
		}
	}
}
