/*
 * Shared constant values: event log names, date and time format strings, the characters allowed in
 * usernames and passwords, a placeholder title, and status codes.
 */
using System;

namespace RENLEREX.Common
{
    public class Constants
    {
        public const string EventLogSource = "RENLEREX";
        public const string EventLogFile = "Solviza";

        /// <summary>
        /// These are format strings for DateTime.ToString; the month-name formats take their names
        /// from the current culture.
        /// </summary>
        public const string DateFormatDB = "yyyy-MM-dd";
        public const string DateFormatLong = "d MMMM yyyy";
        public const string DateFormatMedium = "d MMM yyyy";
        public const string DateTimeFormatDB = "yyyy-MM-dd HH:mm:ss";
        public const string DateTimeFormatSession = "yyyy-MM-dd HH:mm";
        public const string DateTimeFormatRecording = "HH:mm:ss";

        /// <summary>
        /// The Extenders IsValid check treats any DateTime not later than this value as unset.
        /// </summary>
        public static DateTime ZeroDateTime = DateTime.MinValue;

        public const string ValidUsernamePasswordCharacters = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ@.!#$%&+-/=?^_`{|}~:;\"'";
        public const string UnassignedTitle = "<Unassigned>";

        //---------------------------------------------------------------
        // Core
        //---------------------------------------------------------------
        public const UInt32 SC_ERR_SUCCESS = 0;
        public const UInt32 SC_ERR_NO_CONNECTION = 0xC0000FA2;
        public const UInt32 SC_ERR_TIMEOUT = 0xC0000FE2;
        public const UInt32 SC_ERR_LICENCE_FAILURE = 0xC0000FF7;
    }
}
