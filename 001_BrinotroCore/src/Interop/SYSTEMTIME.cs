/*
 * Mirrors the Win32 SYSTEMTIME layout, eight 16-bit fields in order, and converts it to a
 * DateTime, treating the all-zero value as empty.
 */
using System;

namespace Brinotro.Core.Interop
{
    public struct SYSTEMTIME
    {
        public short year;
        public short month;
        public short dayOfWeek;
        public short day;
        public short hour;
        public short minute;
        public short second;
        public short milliseconds;

        public bool IsEmpty
        {
            get
            {
                return year == 0 && 
                    month == 0 && 
                    dayOfWeek == 0 &&
                    day == 0 && 
                    hour == 0 && 
                    minute == 0 && 
                    second == 0 && 
                    milliseconds == 0;
            }
        }

        public DateTime AsDateTime()
        {
            // dayOfWeek is ignored. A non-empty value with an out-of-range part, such as month 0,
            // throws ArgumentOutOfRangeException from the DateTime constructor.
            if (!IsEmpty)
                return new DateTime( year, month, day, hour, minute, second, milliseconds );
            else
                return DateTime.MinValue;
        }
    }
}
