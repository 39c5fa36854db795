/*
 * Converts between UTC DateTime values and millisecond counts from the Unix epoch, and builds UTC
 * DateTime values from their parts. Zero is the epoch that every conversion counts from.
 */
using System;

namespace VallaTra
{
    public static class SolvizaTime
    {
        public static DateTime Zero()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }
        
        public static DateTime Now()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// For example, 1000 gives one second after Zero, and a negative count gives a time before
        /// the epoch.
        /// </summary>
        public static DateTime New(this long epochMs)
        {
            return Zero().AddMilliseconds(epochMs);
        }

        public static DateTime New(this double epochMs)
        {
            return Zero().AddMilliseconds(epochMs);
        }

        public static DateTime New(this int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            return new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
        }

        public static DateTime New(this int year, int month, int day, int hour, int minute, int second)
        {
            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
        }
        
        public static DateTime New(this int year, int month, int day)
        {
            return new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// This only relabels the Kind as UTC; the clock value is not shifted.
        /// </summary>
        public static DateTime New(this DateTime t)
        {
            return DateTime.SpecifyKind(t, DateTimeKind.Utc);
        }

        /// <summary>
        /// A Utc input comes back unchanged, and an Unspecified input is treated as local time.
        /// </summary>
        public static DateTime NewFromLocaltime(this DateTime localtime)
        {
            return localtime.ToUniversalTime();
        }

        public static double ToMilliseconds(this DateTime t)
        {
            DateTime zero = Zero();
            // DateTime subtraction ignores Kind, so a local time is measured as if it were UTC.
            // One and a half seconds after Zero gives 1500.
            TimeSpan span = t - zero;
            return span.TotalMilliseconds;
        }
    }
}
