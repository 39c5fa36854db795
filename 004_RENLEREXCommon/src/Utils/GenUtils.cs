/*
 * Static helpers used across the program. They check and clean user text against character
 * whitelists, convert loosely typed values (for example database fields that may hold DBNull) into
 * fixed types with fallbacks, split and format hour and second totals, resize images with
 * System.Drawing and give out random numbers. Most methods are self-contained, and several call
 * each other, such as the national ID check relying on IsNumerical and GetSafeInt. The only shared
 * state is a logger, used by the image conversion, and one Random instance behind GetRandom.
 * Failures mostly come back as false, zero, an empty string or a default value rather than as
 * exceptions.
 */
namespace RENLEREX.Common.Utils
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text.RegularExpressions;
    using System.Linq;

    public class GenUtils
    {
        public GenUtils() { }

        /// <summary>
        /// Shared logger, used in this class only by ConvertImageCustomSize to report failed
        /// conversions.
        /// </summary>
        protected static Log Log = RENLEREX.Common.Log.Instance;
        /// <summary>
        /// One generator shared by both GetRandom overloads; seeding from the current millisecond
        /// allows at most 1000 distinct starting sequences.
        /// </summary>
        private static Random _random = new Random(DateTime.Now.Millisecond);

        /*
         ******************************************************************
         * String helpers
         ******************************************************************
         */

        public static bool IsInvalidStr(string str)
        {
            // Trims by default, so whitespace-only text counts as invalid.
            return IsInvalidStr(str, true);
        }

        /// <summary>
        /// True for null or empty text; with bTrimString set, also true when nothing but whitespace
        /// is present.
        /// </summary>
        public static bool IsInvalidStr(string str, bool bTrimString)
        {
            if (str == null)
            {
                return true;
            }
            if (str.Length == 0)
            {
                return true;
            }
            if (bTrimString == true && str.Trim().Length == 0)
            {
                return true;
            }
            return false;
        }

        public static bool IsValidStr(string str)
        {
            return !GenUtils.IsInvalidStr(str);
        }

        /// <summary>
        /// Null becomes an empty string and anything else is returned trimmed, so callers never
        /// receive null.
        /// </summary>
        public static string ValidateString(string str)
        {
            if (str == null)
            {
                return "";
            }
            else
            {
                return str.Trim();
            }
        }

        /// <summary>
        /// Trims, removes '&lt;' and '/&gt;' and the exact upper-case words DELETE, INSERT and
        /// UPDATE, then passes the result through the Left(100) extension. The replacements are
        /// ordinal and case-sensitive; for example 'a &lt;b/&gt; DELETE x' becomes 'a b  x',
        /// keeping both spaces around the removed word.
        /// </summary>
        public static string ValidateSearchText(string str)
        {
            if (str == null)
            {
                return "";
            }
            str = str.Trim();
            str = str.Replace("<", "");
            str = str.Replace("/>", ""); // remove HTML tags from search fields
            str = str.Replace("DELETE", "");
            str = str.Replace("INSERT", "");
            str = str.Replace("UPDATE", "");
            return str.Left(100);
        }

        /// <summary>
        /// Only Guid.Empty counts as invalid here.
        /// </summary>
        public static bool IsInvalidID(Guid ID)
        {
            if (ID == Guid.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts only the 36-character hyphenated form, so braced or unhyphenated GUID text fails
        /// the length test before any parsing. Null and Guid.Empty text are rejected, and the Guid
        /// constructor rejects any other malformed text.
        /// </summary>
        public static bool IsInvalidID(string sID)
        {
            /*
              * is the string a valid guid?
              * e.g. "EEBFF2BA-D073-4485-B570-093C3406C0FD"
              */
            if (sID == null)
            {
                return true;
            }
            if (sID.Length != 36)
            {
                return true;
            }
            if (sID.ToUpper() == Guid.Empty.ToString().ToUpper())
            {
                return true;
            }
            try
            {
                // The constructed value is discarded; the call only tests that the text parses,
                // with any exception mapped to true below.
                new System.Guid(sID);
            }
            catch
            {
                return true;
            }
            return false;
        }

        public static bool IsValidID(Guid gID)
        {
            return !IsInvalidID(gID);
        }

        /// <summary>
        /// Only the ASCII digits 0 to 9 pass, so signs, spaces and decimal points fail. An empty
        /// string returns true because the loop never runs, and null throws.
        /// </summary>
        public static bool IsNumerical(string sVal)
        {
            string sValid = "0123456789";
            foreach (char ch in sVal)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ASCII letters only, optionally with spaces; accented letters fail. As with the other
        /// whitelist checks here, an empty string passes.
        /// </summary>
        public static bool IsAlphabetical(string sValue, bool bAllowSpace)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            if (bAllowSpace)
            {
                sValid += " ";
            }
            foreach (char ch in sValue)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same whitelist loop restricted to a to z; an empty string passes.
        /// </summary>
        public static bool IsAlphabeticalLower(string sValue)
        {
            string sValid = "abcdefghijklmnopqrstuvwxyz";
            foreach (char ch in sValue)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same whitelist loop restricted to A to Z; an empty string passes.
        /// </summary>
        public static bool IsAlphabeticalUpper(string sValue)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            foreach (char ch in sValue)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Empty input is rejected by this overload.
        /// </summary>
        public static bool IsValidTelNr(string sTelNr)
        {
            return IsValidTelNr(sTelNr, false);
        }

        /// <summary>
        /// Needs at least 10 characters, all of them digits, '+', parentheses or spaces, so '(012)
        /// 345 6789' passes while '012-345-6789' fails on the hyphen. bAllowEmpty accepts only a
        /// zero-length string, not whitespace.
        /// </summary>
        public static bool IsValidTelNr(string sTelNr, bool bAllowEmpty)
        {
            string sAllowed = "0123456789+() ";
            if (bAllowEmpty)
            {
                if (sTelNr.Length == 0)
                {
                    return true;
                }
            }
            if (sTelNr.Length < 10)
            {
                return false;
            }
            foreach (char ch in sTelNr)
            {
                if (sAllowed.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Spaces and commas are removed before the whitelist test, so 'Smith, John 2' passes. With
        /// bAllowEmpty, text that is blank after trimming is accepted.
        /// </summary>
        public static bool IsValidAlphanumeric(string sName, bool bAllowEmpty)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            string sName2 = sName.Replace(" ", string.Empty).Replace(",", string.Empty);
            if (bAllowEmpty)
            {
                if (sName.Trim().Length == 0)
                {
                    return true;
                }
            }
            foreach (char ch in sName2)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Letters, digits, hyphen and dot, with spaces and commas stripped first; only the
        /// characters are checked, not the order of labels or the length.
        /// </summary>
        public static bool IsValidMachineName(string sName)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-.";
            string sName2 = sName.Replace(" ", string.Empty).Replace(",", string.Empty);
            foreach (char ch in sName2)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds underscore and '@' to the machine-name set, so 'user@domain' and 'first.last' both
        /// pass.
        /// </summary>
        public static bool IsValidWindowsUsername(string sName)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_.@";
            string sName2 = sName.Replace(" ", string.Empty).Replace(",", string.Empty);
            foreach (char ch in sName2)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the name checks, spaces and commas are not stripped first, so a reference
        /// containing either fails.
        /// </summary>
        public static bool IsValidReference(string sRef)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_-()";
            foreach (char ch in sRef)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null or empty returns false here, unlike the other whitelist checks. The set holds ASCII
        /// letters, digits, space, common punctuation and a few accented letters; any other
        /// character rejects the whole string.
        /// </summary>
        public static bool IsValidQueryString(string queryString)
        {
            if (string.IsNullOrEmpty(queryString))
            {
                return false;
            }
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 .,?!-_()`'@éêëèïîìÄÅÉ ";
            foreach (char ch in queryString)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Letters, digits and underscore only; an empty string passes because nothing is checked.
        /// </summary>
        public static bool IsValidTableName(string sTableName)
        {
            string sValid = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_";
            foreach (char ch in sTableName)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Spaces and commas are stripped, and then only digits and dots may remain, so '1 234,50'
        /// and '1,234.50' pass. Only the characters are checked, not the number's shape, so '1.2.3'
        /// passes too. bAllowEmpty accepts only a zero-length string.
        /// </summary>
        public static bool IsValidPrice(string sPrice, bool bAllowEmpty)
        {
            string sValid = "0123456789.";
            string sPrice2 = sPrice.Replace(" ", string.Empty).Replace(",", string.Empty);
            if (bAllowEmpty)
            {
                if (sPrice.Length == 0)
                {
                    return true;
                }
            }
            foreach (char ch in sPrice2)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            return true;
        } // IsValidPrice()

        /// <summary>
        /// Keeps digits and dots and drops everything else: 'R 1,234.50' becomes '1234.50'. The
        /// result may be empty.
        /// </summary>
        public static string ValidatePrice(string sPrice)
        {
            string sValid = "0123456789.";
            string sReturn = "";
            foreach (char ch in sPrice)
            {
                if (sValid.Contains(ch))
                {
                    sReturn += ch.ToString();
                }
            }
            return sReturn;
        }

        /// <summary>
        /// A single address, with empty input rejected.
        /// </summary>
        public static bool IsValidEmailAddress(string sEmail)
        {
            return IsValidEmailAddress(sEmail, false, false);
        }

        public static bool IsValidEmailAddress(string sEmail, bool bAllowEmpty, bool bAllowMultiple)
        {
            if (sEmail.Contains(';'))
            {
                if (!bAllowMultiple)
                {
                    return false;
                }
                // Split returns at least one element, so bOk starts true. A trailing ';' leaves an
                // empty last part, which passes only with bAllowEmpty, and each part is checked
                // with bAllowMultiple false.
                string[] saEmails = sEmail.Trim().Split(new char[] { ';' });
                bool bOk = saEmails.Length != 0 | bAllowEmpty;
                foreach (string sPart in saEmails)
                {
                    bOk &= IsValidEmailAddress(sPart.Trim(), bAllowEmpty, false);
                }
                return bOk;
            }

            string sValid = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ@.!#$%&'*+-/=?^_`{|}~";
            string sEmail2 = sEmail.Trim();
            if (bAllowEmpty)
            {
                if (sEmail2.Length == 0)
                {
                    return true;
                }
            }
            if (sEmail2.Length < 8)
            {
                return false;
            }
            foreach (char ch in sEmail2)
            {
                if (sValid.Contains(ch) == false)
                {
                    return false;
                }
            }
            if (sEmail2.Contains('@') == false)
            {
                return false;
            }
            // The first and last '@' positions differ whenever there are two or more.
            if (sEmail2.LastIndexOf('@') != sEmail2.IndexOf('@'))
            {
                return false;
            }
            if (sEmail2.Contains('.') == false)
            {
                return false;
            }
            return true;
        }

        public static int GetIPv4Address(string ip)
        {
            /*
             * From the x.x.x.x form to byte(4, 0)
             */
            string sAllowed = "0123456789.";
            foreach (char ch in ip)
            {
                if (sAllowed.Contains(ch) == false)
                {
                    return 0;
                }
            }
            var quads = ip.Split(new char[] { '.' });
            if (quads.Length != 4)
            {
                return 0;
            }
            int result = 0;
            int i = 0;
            foreach (var quad in quads)
            {
                // An empty part, as in '1..2.3', fails conversion inside GetSafeInt and counts as
                // 0.
                int val = GenUtils.GetSafeInt(quad);
                if (val > 255)
                {
                    return 0;
                }
                // A last value of 128 or more lands in the sign bit, so the int result is
                // negative.
                result += val << (8 * (i++));
            }
            return result;
        }

        /// <summary>
        /// Expects exactly 13 digits whose first six are a yymmdd birth date; only the length, the
        /// digits and that date are checked. On success tDOB receives the date, and on failure it
        /// keeps the value passed in.
        /// </summary>
        public static bool IsValidNationalID(string sID, bool bAllowEmpty, ref DateTime tDOB)
        {
            // yymmdd
            if (bAllowEmpty)
            {
                if (IsInvalidStr(sID))
                {
                    return true;
                }
            }
            if (sID.Length != 13)
            {
                return false;
            }
            if (IsNumerical(sID) == false)
            {
                return false;
            }
            int nYY = GenUtils.GetSafeInt(sID.Substring(0, 2));
            int nMM = GenUtils.GetSafeInt(sID.Substring(2, 2));
            int nDD = GenUtils.GetSafeInt(sID.Substring(4, 2));
            // With the current year written as 2000 + c, a yy above c is read as a 1900s year and
            // any other as a 2000s year; for c = 30, '99' gives 1999 and '05' gives 2005.
            if (nYY > (DateTime.Now.Year - 2000))
            {
                nYY += 1900;
            }
            else
            {
                nYY += 2000;
            }
            DateTime dtDOB = Constants.ZeroDateTime; ;
            bool ok = false;
            try
            {
                // A string for an impossible date, such as '1999-2-30', makes Parse throw, and the
                // empty catch leaves ok false.
                dtDOB = DateTime.Parse(nYY.ToString() + "-" + nMM.ToString() + "-" + nDD.ToString());
                ok = true;
            }
            catch
            { }
            if (ok)
            {
                tDOB = dtDOB;
            }
            return ok;

        }

        /// <summary>
        /// Overload that discards the parsed birth date.
        /// </summary>
        public static bool IsValidNationalID(string sID, bool bAllowEmpty)
        {
            DateTime dtDOB = Constants.ZeroDateTime;
            return IsValidNationalID(sID, bAllowEmpty, ref dtDOB);
        }

        /// <summary>
        /// With bAllowEmpty, a value the IsValid extension rejects is accepted at once. The South
        /// African format needs exactly four digits, such as '8001'; with isSouthAfrica false, any
        /// value passes.
        /// </summary>
        public static bool IsValidPostalCode(string sPCode, bool bAllowEmpty = false, bool isSouthAfrica = true)
        {
            if (bAllowEmpty && !sPCode.IsValid())
            {
                return true;
            }

            if (isSouthAfrica)
            {
                if (sPCode.Length != 4)
                {
                    return false;
                }

                if (!IsNumerical(sPCode))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Upper-cases only the first character and leaves the rest as it is, so 'aBC' becomes
        /// 'ABC'. Null, empty and whitespace-only input comes back unchanged.
        /// </summary>
        public static string Capitalize(string sName)
        {
            if (IsValidStr(sName))
            {
                string sFirstChar = sName.Substring(0, 1).ToUpper();
                string sRemain = sName.Substring(1);
                return sFirstChar + sRemain;
            }
            else
            {
                return sName;
            }
        }

        public static int CountCharacter(string text, char searchChar)
        {
            int count = 0;
            foreach (char ch in text)
            {
                if (ch == searchChar)
                {
                    count++;
                }
            }
            return count;
        }

        public static int Min(int a, int b)
        {
            if (a < b)
            {
                return a;
            }
            return b;
        }

        public static int Max(int a, int b)
        {
            if (a > b)
            {
                return a;
            }
            return b;
        }

        /// <summary>
        /// Clamps x by first raising it to min and then lowering it to max, so max wins when min
        /// &gt; max: MinMax(5, 10, 3) gives 3.
        /// </summary>
        public static int MinMax(int x, int min, int max)
        {
            return Min(Max(x, min), max);
        }

        public static double Min(double a, double b)
        {
            if (a < b)
            {
                return a;
            }
            return b;
        }

        public static double Max(double a, double b)
        {
            if (a > b)
            {
                return a;
            }
            return b;
        }

        public static double MinMax(double x, double min, double max)
        {
            return Min(Max(x, min), max);
        }

        public static decimal Min(decimal a, decimal b)
        {
            if (a < b)
            {
                return a;
            }
            return b;
        }

        public static decimal Max(decimal a, decimal b)
        {
            if (a > b)
            {
                return a;
            }
            return b;
        }

        public static decimal MinMax(decimal x, decimal min, decimal max)
        {
            return Min(Max(x, min), max);
        }

        /// <summary>
        /// Compares calendar dates only, dropping the time of day.
        /// </summary>
        public static bool IsSameDate(DateTime d1, DateTime d2)
        {
            return new DateTime(d1.Year, d1.Month, d1.Day) == new DateTime(d2.Year, d2.Month, d2.Day);
        }

        /// <summary>
        /// Splits on space, tab, CR and LF and rejoins the non-empty pieces with single spaces, so
        /// '  a \t\n b  ' becomes 'a b'.
        /// </summary>
        public static string CleanupWhiteSpaces(string text)
        {
            char[] delims = new char[] { ' ', '\t', '\r', '\n' };
            string[] parts = text.Trim().Split(delims);
            string final = "";
            foreach (string p in parts)
            {
                string x = p.Trim();
                if (!string.IsNullOrEmpty(x))
                {
                    if (final.Length > 0)
                    {
                        final += " ";
                    }
                    final += x;
                }
            }
            return final;
        }

        /// <summary>
        /// Null and DBNull give 0, and so does any value Convert.ToInt32 cannot handle, since the
        /// exception is swallowed. The string '12.5' fails and yields 0, while the double 12.5 is
        /// rounded to even and yields 12.
        /// </summary>
        public static int GetSafeInt(object o)
        {
            if (o == null)
            {
                return 0;
            }
            if (o == DBNull.Value)
            {
                return 0;
            }
            int n = 0;
            try
            {
                n = Convert.ToInt32(o);
            }
            catch
            { }
            return n;
        }

        /// <summary>
        /// Same pattern as GetSafeInt; negative or too-large values throw inside Convert and yield
        /// 0.
        /// </summary>
        public static uint GetSafeUInt32(object o)
        {
            if (o == null)
            {
                return 0;
            }
            if (o == DBNull.Value)
            {
                return 0;
            }
            uint n = 0;
            try
            {
                n = Convert.ToUInt32(o);
            }
            catch
            { }
            return n;
        }

        /// <summary>
        /// Same null, DBNull and exception fallback to 0; strings are parsed with the current
        /// culture.
        /// </summary>
        public static double GetSafeDouble(object o)
        {
            if (o == null)
            {
                return 0;
            }
            if (o == DBNull.Value)
            {
                return 0;
            }
            double n = 0;
            try
            {
                n = Convert.ToDouble(o);
            }
            catch
            { }
            return n;
        }

        /// <summary>
        /// Blank text also gives 0. Before parsing, every space, comma and capital 'R' is removed,
        /// so 'R 1,234.50' becomes 1234.50; anything still unparseable yields 0.
        /// </summary>
        public static decimal GetSafeDecimal(object o)
        {
            if (o == null)
            {
                return 0;
            }
            if (o == DBNull.Value)
            {
                return 0;
            }
            decimal n = 0;
            string sn = o.ToString();
            if (sn.Trim() == "")
            {
                return 0;
            }
            // clean-up string
            sn = Regex.Replace(sn, " ", "");
            sn = Regex.Replace(sn, ",", "");
            sn = Regex.Replace(sn, "R", "");
            try
            {
                n = Convert.ToDecimal(sn);
            }
            catch
            { }
            return n;
        }

        /// <summary>
        /// Parses the value's text; null, DBNull and unparseable text all give Guid.Empty.
        /// </summary>
        public static Guid GetSafeGuid(object o)
        {
            if (o == null)
            {
                return Guid.Empty;
            }
            if (o == DBNull.Value)
            {
                return Guid.Empty;
            }
            Guid g = Guid.Empty;
            try
            {
                g = Guid.Parse(o.ToString());
            }
            catch
            { }
            return g;
        }

        /// <summary>
        /// Only values that already are strings come through. Other types, such as an int, fail the
        /// cast and give an empty string rather than their text.
        /// </summary>
        public static string GetSafeString(object o)
        {
            if (o == null)
            {
                return "";
            }
            if (o == DBNull.Value)
            {
                return "";
            }
            string sVal = "";
            try
            {
                sVal = (string)o;
            }
            catch
            { }
            return sVal;
        }

        /// <summary>
        /// True only when the text is 'true' in any letter case, which covers a boxed true; '1',
        /// 'yes' and anything else give false.
        /// </summary>
        public static bool GetSafeBool(object o)
        {
            if (o == null)
            {
                return false;
            }
            if (o == DBNull.Value)
            {
                return false;
            }
            bool bVal = false;
            try
            {
                bVal = (o.ToString().ToLower() == "true") ? true : false;
            }
            catch
            { }
            return bVal;
        }

        /// <summary>
        /// Tries a direct cast first. If the cast failed or produced Constants.ZeroDateTime, the
        /// value's text is parsed instead, and a failed parse returns Constants.ZeroDateTime, as
        /// null and DBNull do.
        /// </summary>
        public static DateTime GetSafeDateTime(object o)
        {
            DateTime dt = Constants.ZeroDateTime;

            if (o == null)
            {
                return dt;
            }
            if (o == DBNull.Value)
            {
                return dt;
            }
            try
            {
                dt = (DateTime)o;
            }
            catch
            { }

            // try again
            try
            {
                if (dt == Constants.ZeroDateTime)
                {
                    dt = DateTime.Parse(o.ToString());
                }
            }
            catch
            {
                dt = Constants.ZeroDateTime;
            }

            return dt;
        }

        /// <summary>
        /// Only a boxed Color is returned as it is; null, DBNull and any other type give
        /// Color.Black.
        /// </summary>
        public static Color GetSafeColor(object o)
        {
            Color c = Color.Black;

            if (o == null)
            {
                return c;
            }
            if (o == DBNull.Value)
            {
                return c;
            }
            try
            {
                c = (Color)o;
            }
            catch
            { }

            return c;
        }

        /// <summary>
        /// Returns the string only when it passes IsValidQueryString and otherwise returns empty;
        /// non-string input is already empty after GetSafeString.
        /// </summary>
        public static string GetSafeQueryString(object o)
        {
            string sVal = GetSafeString(o);
            if (IsValidQueryString(sVal))
            {
                return sVal;
            }
            return string.Empty;
        }

        /// <summary>
        /// Drops tab, CR and LF, or turns each into a space, then trims both ends; with spaces on,
        /// 'a\r\nb' becomes 'a  b' with two spaces.
        /// </summary>
        public static string GetStringWithoutControlChars(string sIn, bool bReplaceWithSpaces)
        {
            string sOut = "";
            foreach (char ch in sIn)
            {
                if (ch == '\t' || ch == '\n' || ch == '\r')
                {
                    if (bReplaceWithSpaces)
                    {
                        sOut += " ";
                    }
                    continue;
                }
                sOut += ch.ToString();
            }
            return sOut.Trim();
        }

        /// <summary>
        /// Builds an int from the first four bytes of the GUID's byte array, lowest byte first;
        /// returns 0 when the IsValid extension rejects the GUID.
        /// </summary>
        public static int GetGuidHash(Guid g)
        {
            if (!g.IsValid())
            {
                return 0;
            }
            byte[] arr = g.ToByteArray();
            return arr[0] | arr[1] << 8 | arr[2] << 16 | arr[3] << 24;
        }

        /*
         ******************************************************************
         * Date helpers
         ******************************************************************
         */
        public static DateTime GetMonthStartDate(DateTime date)
        {
            // Midnight on the first day of the date's month.
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0);
        }

        public static DateTime GetMonthEndDate(DateTime date)
        {
            // The end is 23:59:59 with zero milliseconds, so a time later within that last second
            // compares greater. DaysInMonth accounts for leap years.
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), 23, 59, 59);
        }

        public static DateTime GetEndOfDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
        }

        /*
         ******************************************************************
         * Time helpers
         ******************************************************************
         */
        public static void ParseTotalHours(UInt32 totalHours, ref UInt32 years, ref UInt32 months, ref UInt32 days, ref UInt32 hours)
        {
            // years = 365 days, months = 30 days
            years = months = days = hours = 0;
            // Splits the total using fixed 365-day years and 30-day months, each step taking whole
            // units and keeping the remainder: 10000 hours gives 1 year (8760), 1 month (720), 21
            // days (504) and 16 hours.
            hours = totalHours;
            UInt32 hpy = 365; // days per year
            UInt32 hpm = 30;  // days per month

            // get years
            years = hours / (24 * hpy);
            hours -= years * 24 * hpy;

            // get months
            months = hours / (24 * hpm);
            hours -= months * 24 * hpm;

            // get days
            days = hours / (24);
            hours -= days * 24;
        }

        /// <summary>
        /// Splits the total into whole days, hours, minutes and seconds: 90061 gives 1, 1, 1 and 1.
        /// </summary>
        public static void ParseTotalSeconds(UInt32 totalSeconds, ref UInt32 days, ref UInt32 hours, ref UInt32 minutes, ref UInt32 seconds)
        {
            days = hours = minutes = seconds = 0;
            seconds = totalSeconds;
            days = seconds / (24 * 60 * 60); // 1 day has 24*60*60 seconds
            seconds -= days * 24 * 60 * 60;
            hours = seconds / (60 * 60); // 60 minutes * 60 seconds
            seconds -= hours * 60 * 60;
            minutes = seconds / 60;
            seconds -= minutes * 60;
        }

        /// <summary>
        /// Same split without days, so hours can exceed 23: 90061 gives 25 hours, 1 minute and 1
        /// second.
        /// </summary>
        public static void ParseTotalSeconds(UInt32 totalSeconds, ref UInt32 hours, ref UInt32 minutes, ref UInt32 seconds)
        {
            hours = minutes = seconds = 0;
            seconds = totalSeconds;
            hours = seconds / (60 * 60); // 60 minutes * 60 seconds
            seconds -= hours * 60 * 60;
            minutes = seconds / 60;
            seconds -= minutes * 60;
        }

        /// <summary>
        /// Inverse of ParseTotalHours with the same 365-day year and 30-day month, so 1 year, 1
        /// month, 21 days and 16 hours gives back 10000.
        /// </summary>
        public static UInt32 GetTotalHours(UInt32 years, UInt32 months, UInt32 days, UInt32 hours)
        {
            UInt32 hpy = 365; // days per year
            UInt32 hpm = 30;  // days per month

            return (years * 24 * hpy) + (months * 24 * hpm) + (days * 24) + hours;
        }

        /// <summary>
        /// Shows the largest non-zero unit and every unit below it down to days, zeros included,
        /// with two spaces between units. Hours appear only with alwaysShowHours or when the total
        /// is under a day. For example 10000 gives '1 Year  1 Month  21 Days', 30 gives '1 Day',
        /// and 5 gives '5 Hours'.
        /// </summary>
        public static string TotalHoursToString(UInt32 totalHours, bool alwaysShowHours = false)
        {
            UInt32 years = 0, months = 0, days = 0, hours = 0;
            string sep = "  ";

            ParseTotalHours(totalHours, ref years, ref months, ref days, ref hours);

            string sY = string.Format("{0} ", years) + (years == 1 ? "Year" : "Years");
            string sM = string.Format("{0} ", months) + (months == 1 ? "Month" : "Months");
            string sD = string.Format("{0} ", days) + (days == 1 ? "Day" : "Days");
            string sH = string.Format("{0} ", hours) + (hours == 1 ? "Hour" : "Hours");

            string res = "";
            if (years > 0)
            {
                res = sY + sep + sM + sep + sD + (alwaysShowHours ? (sep + sH) : "");
            }
            else if (months > 0)
            {
                res = sM + sep + sD + (alwaysShowHours ? (sep + sH) : "");
            }
            else if (days > 0)
            {
                res = sD + (alwaysShowHours ? (sep + sH) : "");
            }
            else
            {
                res = sH;
            }
            return res;
        }

        /// <summary>
        /// Like TotalHoursToString but always ends with seconds: 90061 gives '1 Day  1 Hour  1
        /// Minute  1 Second', and 61 gives '1 Minute  1 Second'.
        /// </summary>
        public static string TotalSecondsToString(UInt32 totalSeconds)
        {
            UInt32 days = 0, hours = 0, minutes = 0, seconds = 0;
            string sep = "  ";

            ParseTotalSeconds(totalSeconds, ref days, ref hours, ref minutes, ref seconds);

            string sD = string.Format("{0} ", days) + (days == 1 ? "Day" : "Days");
            string sH = string.Format("{0} ", hours) + (hours == 1 ? "Hour" : "Hours");
            string sM = string.Format("{0} ", minutes) + (minutes == 1 ? "Minute" : "Minutes");
            string sS = string.Format("{0} ", seconds) + (seconds == 1 ? "Second" : "Seconds");

            string res = "";
            if (days > 0)
            {
                res = sD + sep + sH + sep + sM + sep + sS;
            }
            else if (hours > 0)
            {
                res = sH + sep + sM + sep + sS;
            }
            else if (minutes > 0)
            {
                res = sM + sep + sS;
            }
            else
            {
                res = sS;
            }
            return res;
        }

        /// <summary>
        /// Formats as hh:mm:ss without wrapping hours at 24, so 90061 gives '25:01:01'; 100 hours
        /// or more print three digits.
        /// </summary>
        public static string TotalSecondsToStringCompact(UInt32 totalSeconds)
        {
            UInt32 hours = 0, minutes = 0, seconds = 0;

            ParseTotalSeconds(totalSeconds, ref hours, ref minutes, ref seconds);

            return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        /// <summary>
        /// Turns a packed four-character code into text, lowest byte first, so 0x34333231 gives
        /// '1234'. Zero is mapped to 'MJPG' instead of four NUL characters.
        /// </summary>
        public static string CodecFCC(UInt32 FCC)
        {
            var sbFCC = "";

            if (FCC == 0)
                return "MJPG";

            sbFCC = sbFCC + (char)((FCC >> (0 * 8)) & 0xff);
            sbFCC = sbFCC + (char)((FCC >> (1 * 8)) & 0xff);
            sbFCC = sbFCC + (char)((FCC >> (2 * 8)) & 0xff);
            sbFCC = sbFCC + (char)((FCC >> (3 * 8)) & 0xff);

            return sbFCC;
        }

        /*
         ******************************************************************
         * Image helpers
         ******************************************************************
         */
        public static bool IsImageFile(string sFilePath)
        {
            // Decides by extension only. The name from FileUtils.GetFileName must have at least 5
            // characters, and the part after its last dot must be GIF, JPEG, JPG, PNG or TIF in
            // any case. '.jpeg' fails because the dot may not be the first character.
            bool bOk = false;
            string sFilename = FileUtils.GetFileName(sFilePath);
            if (sFilename.Length >= 5)
            {
                int p = sFilename.LastIndexOf(".");
                if (p > 0)
                {
                    string sExt = sFilename.Substring(p).ToUpper();
                    if (sExt == ".GIF" || sExt == ".JPEG" || sExt == ".JPG" || sExt == ".PNG" || sExt == ".TIF")
                    {
                        bOk = true;
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// Fits by the landscape side: a wider-than-tall image takes nMaxWidth and derives its
        /// height, and any other takes nMaxHeight and derives its width, so 800x600 with nMaxWidth
        /// 400 gives 400x300. Casting truncates, and a side of 0 returns false; 1000x3 scaled to
        /// width 100 is one example. Any drawing or saving error also returns false.
        /// </summary>
        public static bool SaveImageCustomSize(string sAbsolutePath, Image image, int nMaxWidth, int nMaxHeight, ref int nActualWidth, ref int nActualHeight)
        {
            int nW = image.Width;
            int nH = image.Height;
            if (nW == 0 || nH == 0)
            {
                return false;
            }

            double nAR = (double)nW / (double)nH;
            nActualWidth = 0;
            nActualHeight = 0;

            if (nAR > 1)
            {
                nActualWidth = nMaxWidth;
                nActualHeight = (int)(nActualWidth / nAR);
            }
            else
            {
                nActualHeight = nMaxHeight;
                nActualWidth = (int)(nActualHeight * nAR);
            }

            if (nActualWidth == 0 || nActualHeight == 0)
            {
                return false;
            }

            try
            {
                using Bitmap newImage = new Bitmap(nActualWidth, nActualHeight);
                using Graphics g = Graphics.FromImage(newImage);
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Rectangle rect = new Rectangle(0, 0, nActualWidth, nActualHeight);
                g.DrawImage(image, rect, 0, 0, nW, nH, GraphicsUnit.Pixel);
                // RawFormat keeps the source image's encoding for the new file.
                newImage.Save(sAbsolutePath, image.RawFormat);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the arguments, resolves both paths through FileUtils.RenderAbsoluteFilePath,
        /// loads the input and hands it to SaveImageCustomSize. Every failure returns false, and
        /// failures after path resolution are logged. A zero in either maximum makes the product
        /// zero, so it is rejected up front.
        /// </summary>
        public static bool ConvertImageCustomSize(string sAbsoluteFolderIn, string sFilenameIn, string sAbsoluteFolderOut, string sFilenameOut, int nMaxWidthOut, int nMaxHeightOut, ref int nActualWidthOut, ref int nActualHeightOut)
        {
            if (IsInvalidStr(sAbsoluteFolderIn) || IsInvalidStr(sFilenameIn) || IsInvalidStr(sFilenameOut) || nMaxWidthOut * nMaxHeightOut == 0)
            {
                return false;
            }

            // input and output file names must differ
            if (sFilenameIn == sFilenameOut)
            {
                return false;
            }

            // double-check file extensions are valid
            if (sFilenameIn.Length < 5)
            {
                return false;
            }

            string sAbsPathIn = FileUtils.RenderAbsoluteFilePath(sAbsoluteFolderIn, sFilenameIn, true);
            string sAbsPathOut = FileUtils.RenderAbsoluteFilePath(sAbsoluteFolderOut, sFilenameOut, false);

            // check input file exists
            if (IsInvalidStr(sAbsPathIn))
            {
                Log.Warning("ConvertImageCustomSize() failed, input file does not exist: " + sAbsPathIn, null, null);
                return false;
            }

            // load input file
            Image imgOriginal = null;
            try
            {
                imgOriginal = Image.FromFile(sAbsPathIn);
            }
            catch
            {
                Log.Warning("ConvertImageCustomSize() failed, input file image format not recognised: " + sAbsPathIn, null, null);
                return false;
            }

            // create output file
            using (imgOriginal)
            {
                // Disposing the loaded image releases the input file, which Image.FromFile keeps
                // open until then. A failed save falls through to the warning below.
                if (SaveImageCustomSize(sAbsPathOut, imgOriginal, nMaxWidthOut, nMaxHeightOut, ref nActualWidthOut, ref nActualHeightOut))
                {
                    // success
                    return true;
                }
            }

            Log.Warning("Failed to converted image " + sAbsPathIn + " to " + sAbsPathOut, null, null);
            return false;
        }

        /*
         **********************************************
         * Random numbers
         **********************************************
         */
        public static int GetRandom(int max)
        {
            // The upper bound is exclusive: GetRandom(6) returns 0 to 5.
            return _random.Next(0, max);
        }

        public static int GetRandom(int min, int max)
        {
            // min is inclusive and max exclusive; a max below min makes Random.Next throw.
            return _random.Next(min, max);
        }

        /// <summary>
        /// Adds an int column named 'RandomIndex' to the passed table if it is missing and fills it
        /// with values from 0 to 999. The input table therefore keeps that column and the sort set
        /// on its DefaultView. The shuffled copy comes from sorting the view by that column and
        /// calling ToTable, using a separate Random seeded like _random.
        /// </summary>
        public static DataTable RandomizeDataTable(DataTable dt)
        {
            string colName = "RandomIndex";
            Random rndGen = new Random(DateTime.Now.Millisecond);
            if (dt.Columns[colName] == null)
            {
                dt.Columns.Add(new DataColumn(colName, typeof(int)));
            }
            foreach (DataRow row in dt.Rows)
            {
                int index = rndGen.Next(0, 1000);
                row[colName] = index;
            }
            DataView dv = dt.DefaultView;
            dv.Sort = colName;
            return dv.ToTable();
        }

    } // GenUtils
}
