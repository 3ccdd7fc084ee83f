/*
 * Loads a table of signed 16-bit values as a plain list and writes the list back in the same
 * big-endian form.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;

// ReSharper disable once CheckNamespace
namespace Dalronia.Fonts
{
    internal class ControlValueTable : IFontWriter
    {
        private List<int> preps = new List<int>();

        public ControlValueTable(Stream stream)
        {
            // The count comes from the whole stream length, so the stream must hold only this
            // table. An odd trailing byte is ignored: a length of 7 gives 3 values.
            int nums = (int)stream.Length / 2;
            byte[] bytes = new byte[2];
            for(int i = 0; i < nums; i++)
            {
                stream.Read(bytes, 0, 2);
                Values.Add(BigEndianReader.ReadInt16(bytes));
            }
        }

        [SinceVersion]
        public List<int> Values
        {
            get { return preps; }
        }

        public void Save(Stream stream, IFontInfo collector)
        {
            for (int i = 0; i < Values.Count; i++)
                BigEndianWriter.WriteInt16(stream, Values[i]);
        }

        public double Version
        {
            get { return 0; }
        }
    }
}
