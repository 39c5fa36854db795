/*
 * Extension methods that test values for being set, turn strings, Guids, numbers, booleans and
 * dates into SQL literal text, and trim or shorten strings. A value counts as unset when it is an
 * empty Guid, a DateTime not after Constants.ZeroDateTime, a null or empty string, or a null
 * object. The Nullable SQL forms turn unset values into NULL, while the plain forms quote the
 * value.
 */
using RENLEREX.Common.Utils;
using System;
using System.Data;

namespace RENLEREX.Common
{
    
    public static class Extenders
    {
        //-------------------------------------------
        // Property Validation
        //-------------------------------------------
        public static bool IsValid(this Guid g)
        {
            if (g == Guid.Empty)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The comparison is strict, so DateTime.MinValue itself is invalid.
        /// </summary>
        public static bool IsValid(this DateTime t)
        {
            if (t > Constants.ZeroDateTime)
            {
                return true;
            }
            return false;
        }
        public static bool IsValid(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }
        public static bool IsValid(this object o)
        {
            return o != null;
        }


        /// <summary>
        /// Converts through GenUtils.GetSafeString first, then applies the string test.
        /// </summary>
        public static bool IsValidString(this object o)
        {
            if (o != null)
            {
                return GenUtils.GetSafeString(o).IsValid();
            }
            return false;
        }
        public static bool IsValidDateTime(this object o)
        {
            if (o != null)
            {
                return GenUtils.GetSafeDateTime(o).IsValid();
            }
            return false;
        }

        /// <summary>
        /// Ordinal comparison ignoring case, so "Abc" equals "ABC".
        /// </summary>
        public static bool IsEqual(this string s, string test)
        {
            return s.Equals(test, StringComparison.OrdinalIgnoreCase);
        }

        //-------------------------------------------
        // Convert to Sql ready string
        //-------------------------------------------
        public static string ToSql(this string s)
        {
            // Single quotes inside the text are doubled before wrapping, so it's becomes 'it''s'.
            // Null or empty text gives an empty string, not a pair of quotes.
            if (s.IsValid())
            {
                return "'" + s.Replace("'", "''") + "'";
            }
            return "";
        }
        public static string ToSqlNullable(this string s)
        {
            if (s.IsValid())
            {
                return "'" + s.Replace("'", "''") + "'";
            }
            return "NULL";
        }
        public static string ToSql(this Guid g)
        {
            return "'" + g.ToString() + "'";
        }
        public static string ToSqlNullable(this Guid g)
        {
            if (g.IsValid())
            {
                return "'" + g.ToString() + "'";
            }
            return "NULL";
        }
        public static string ToSqlNullable(this int i)
        {
            // Zero is treated as no value, so 0 becomes NULL and 7 becomes 7.
            if (i != 0)
            {
                return i.ToString();
            }
            return "NULL";
        }
        public static string ToSql(this bool b)
        {
            // bool.ToString gives True or False, so the result is 'True' or 'False'.
            return "'" + b.ToString() + "'";
        }
        public static string ToSql(this DateTime t)
        {
            // Uses Constants.DateTimeFormatDB, a year-month-day, 24-hour layout with seconds.
            return "'" + t.ToString(Constants.DateTimeFormatDB) + "'";
        }
        public static string ToSqlNullable(this DateTime t)
        {
            if (t.IsValid())
            {
                return "'" + t.ToString(Constants.DateTimeFormatDB) + "'";
            }
            return "NULL";
        }


        //-------------------------------------------
        // Convert for special purposes
        //-------------------------------------------
        public static string ToDevEx(this Guid g)
        {
            if (g.IsValid())
            {
                // Drops the hyphens from the standard Guid text, leaving 32 hex digits; an empty
                // Guid gives an empty string.
                return g.ToString().Replace("-", "");
            }
            return "";
        }
        public static Guid ToGuid(this object o)
        {
            return GenUtils.GetSafeGuid(o);
        }
        public static string ToString(this object o)
        {
            return GenUtils.GetSafeString(o);
        }
        public static DataRow ToDataRow(this DataTable dt)
        {
            if (dt == null)
            {
                return null;
            }
            // Only a table with exactly one row yields a row; zero rows and several rows both give
            // null.
            if (dt.Rows.Count != 1)
            {
                return null;
            }
            return dt.Rows[0];
        }

    
        //-------------------------------------------
        // Other
        //-------------------------------------------
        public static string ToLongStringNullable(this DateTime t)
        {
            if (t.IsValid())
            {
                return t.ToString(Constants.DateFormatLong);
            }
            return "";
        }

        //-------------------------------------------
        // String Validation
        //-------------------------------------------
        public static string ValidateText(this string s)
        {
            // Null becomes an empty string; otherwise leading and trailing whitespace is removed.
            if (s == null)
            {
                return String.Empty;
            }
            return s.Trim();
        }
        public static string Left(this string s, int maxCount, bool showEllipsis = false)
        {
            if (s == null)
            {
                return String.Empty;
            }
            // Text up to maxCount characters long is returned as it is, with or without
            // showEllipsis.
            if (s.Length <= maxCount)
            {
                return s;
            }
            // With the ellipsis, three characters are kept free for the dots, so "abcdefgh" with
            // maxCount 5 gives "ab...". When maxCount is 3 or less, the text is cut without dots.
            if (showEllipsis && maxCount > 3)
            {
                return s.Substring(0, maxCount-3) + "...";
            }
            return s.Substring(0, maxCount);
        }

        //-------------------------------------------
        // Maskable Text Field
        //-------------------------------------------
        public static string Validate(this string s)
        {
            // Unlike ValidateText, this does not check for null before trimming.
            return s.Trim();
        }

    }
}
