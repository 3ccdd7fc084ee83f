/*
 * Unpacks a four-byte packed date and time into separate fields and turns them into a DateTime.
 * The default constructor sets the all-zero state with year 1900, which ToDateTime maps to its
 * fixed fallback. Convert hands the instance to a converter.
 */
using System;
using System.Collections;

namespace Office.Binary.Records
{
    internal class DateTimeStamp : Office.Binary.Structures.StructBase
    {
        /// <summary>
        /// The minute in one hour
        /// </summary>
        public Int16 Minute; //(6 bits)

        /// <summary>
        /// The hours in one day
        /// </summary>
        public Int16 Hour; //(5 bits)

        /// <summary>
        /// The day in one month
        /// </summary>
        public Int16 Day; //(5 bits)

        /// <summary>
        /// The month in one year
        /// </summary>
        public Int16 Month; //(4 bits)

        /// <summary>
        /// The real year.
        /// </summary>
        public Int16 Year; //(9 bits) a value from 1900 to 2411

        /// <summary>
        /// The day in one week
        /// </summary>
        public Int16 Weekday; //(3 bits)

        /// <summary>
        /// Initialize a new instance for DTTM struct.
        /// </summary>
        public DateTimeStamp()
        {
            Initialize();
        }

        /// <summary>
        /// Parses the value from a four-byte bit field.
        /// </summary>
        /// <param name="value">A bit fields</param>
        public DateTimeStamp(byte[] value)
        {
            // Any length other than four throws InvalidStructException before any field is set.
            if (value.Length == 4)
            {
                // BitArray numbers bits from the lowest bit of the first byte, so the six ranges
                // below, 6+5+5+4+9+3, cover all 32 bits in order from bit 0.
                var ba = new BitArray(value);
                Minute = (Int16)Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 0, 6));
                Hour = (Int16)Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 6, 5));
                Day = (Int16)Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 11, 5));
                Month = (Int16)Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 16, 4));
                // Year is the only offset field: the raw 9-bit value is added to 1900, so a raw 0
                // reads as 1900.
                Year = (Int16)(Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 20, 9)) + 1900u);
                Weekday = (Int16)Office.Binary.Utilities.Utils.ToUInt32(Office.Binary.Utilities.Utils.Slice(ba, 29, 3));
            }
            else
            {
                throw new InvalidStructException(
                    "Cannot parse the struct DTTM, the length of the struct doesn't match");
            }
        }

        /// <summary>
        /// Represent the value in the struct in System.DateTime format.
        /// </summary>
        /// <returns>A System.DateTime instance.</returns>
        public DateTime ToDateTime()
        {
            //If the value in struct is the null value,
            //we return January 1, 1900.
            //Otherwise we return the stored value.
            if (Year == 1900
                && Month == 0
                && Day == 0
                && Hour == 0
                && Minute == 0)
            {
                // The check ignores Weekday, so this all-zero state gives the fallback whatever
                // weekday is stored.
                return new DateTime(1900, 1, 1, 0, 0, 0);
            }
            else
            {
                // DateTime rejects a zero month or day and an out-of-range hour or minute, so
                // values such as Month 0 with Day 5, or Minute 60 from the 6-bit field, throw
                // ArgumentOutOfRangeException.
                return new DateTime(Year, Month, Day, Hour, Minute, 0);
            }
        }

        /// <summary>
        /// Initialize a DTTM struct.
        /// </summary>
        private void Initialize()
        {
            Day = 0;
            Hour = 0;
            Minute = 0;
            Month = 0;
            Weekday = 0;
            // Year starts at 1900, not 0, to match a zero raw field, so a fresh instance takes the
            // ToDateTime fallback.
            Year = 1900;
        }

        /// <summary>
        /// Passes this value to the given converter.
        /// </summary>
        /// <typeparam name="T">The type of the converter</typeparam>
        public virtual void Convert<T>(T convert)
        {
            //The converter defines the convert logic for this struct.
            ((Office.Binary.Structures.IStructConverter<DateTimeStamp>)(object)convert).Convert(this);
        }
    }
}
