/*
 * Reads a list of records from a record stream. When header.Slot140 is nonzero, it seeks to offset
 * Slot139, reads a 16-bit count, reads that many Record objects, and then fills every slot of each
 * record's n6BC4 array with a RecordEntry2, all from the same cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Dalronia.Office.Compound.Io;
using Serialization.Writers;
namespace Dalronia.Office.Records
{
	public class RecordCollection : List<Record>, RecordBase
	{
		public RecordCollection(RecordHeader header, RecordStream stream)
		{
			if (header.Slot140 == 0U)
			{
				return;
			}
			ReadCursor cursor = new ReadCursor(stream);
			cursor.BaseStream.Seek((long)header.Slot139, SeekOrigin.Begin);
			short num = cursor.ReadInt16();
			for (int i = 0; i < (int)num; i++)
			{
				Add(new Record(cursor, int.MaxValue));
			}
			// Entries are read only after all records, so the stream must hold every record before
			// any entry.
			for (int j = 0; j < (int)num; j++)
			{
				Record record = base[j];
				for (int k = 0; k < record.n6BC4.Length; k++)
				{
					record.n6BC4[k] = new RecordEntry2(cursor, int.MaxValue);
				}
			}
		}

		public void Convert<TContext>(TContext context)
		{
			((IRecordVisitor<RecordCollection>)((object)context)).Process(this);
		}
	}
}
