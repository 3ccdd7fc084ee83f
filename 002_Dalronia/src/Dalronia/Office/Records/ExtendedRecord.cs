/*
 * Reads a record with a 4-byte header from a cursor. Bit test n63D3 is applied to the header's
 * first byte with argument 7, and the result is treated as a RecordKind. Only the Secondary kind
 * fills Value.
 */
using Dalronia.Office.Compound.Io;
using System;
using Toolkit.Core.Files;


namespace Dalronia.Office.Records
{
    public class ExtendedRecord : RecordBase
    {
        #region [Fields]

        /// <summary>
        /// Passed to the base constructor and also used as the number of bytes read here.
        /// </summary>
        public const int HeaderLength = 0x04;

        public Int16 Value;

        public enum RecordKind
        {
            Primary = 0x01,
            Secondary = 0x02,
            Tertiary = 0x03,
            Extended = 0x07,
        }

        #endregion


        public ExtendedRecord(Dalronia.Office.Compound.Io.ReadCursor cursor) : 
          base(cursor, ExtendedRecord.HeaderLength)
        {
            byte[] header = cursor.ReadBytes(ExtendedRecord.HeaderLength);

            // The result may match no named RecordKind; such values fall into the default branch.
            RecordKind kind = (RecordKind)BitTests.n63D3(header[0], 7);
                        
            RecordKind selected = kind;

            switch (selected)
            {
                case RecordKind.Primary:
                case RecordKind.Tertiary:
                case RecordKind.Extended:
                default:
                    break;
                case RecordKind.Secondary:
                    // Takes header bytes 2 and 3 in the machine's byte order. For every other
                    // kind, Value stays 0.
                    Value = BitConverter.ToInt16(header, 0x02);
                    break;                
            }                        
        }

    }
}
