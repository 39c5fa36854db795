/*
 * Writes application messages to a Windows event log through one shared instance. Init must run
 * first: it checks for or creates the event source and opens the log, and until it succeeds
 * LogEntry finds no EventLog and drops every message. The public methods (Info, Warning, Error,
 * Audit and the exception reporters) build message text and hand it to LogEntry, which prefixes
 * optional user and location lines. Failures inside logging are caught and ignored, so callers
 * never see exceptions from it.
 */
using RENLEREX.Common.Utils;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;

namespace RENLEREX.Common
{

    public sealed class Log
    {
        /// <summary>
        /// volatile so that a thread reading the field outside the lock sees a fully constructed
        /// instance.
        /// </summary>
        private static volatile Log _instance = null;
        private static object _syncRoot = new Object();

        private bool _isInit;
        private EventLog _eventLog;

        private Log()
        {
        }

        public static Log Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner test stops two threads that both passed the outer test from each creating
                // one.
                if(_instance == null)
                {
                    lock(_syncRoot)
                    {
                        if(_instance == null)
                            _instance = new Log();
                    }
                }

                return _instance;
            }
        }




        public void Init(string sLogFile, string sAppName, bool bCreateNewLogIfRequired = false)
        { 
            // Only the first completed call does anything; later calls return at once, even if
            // that first call failed to open the log.
            if (_isInit)
            {
                return;
            }

            // These early returns leave _isInit false, so a later call with valid names can still
            // initialise.
            if (GenUtils.IsInvalidStr(sLogFile))
            {
                return;
            }
            if (GenUtils.IsInvalidStr(sAppName))
            {
                return;
            }

            bool bSuccess = false;
            try
            {
                bSuccess = EventLog.SourceExists(sAppName);
                // The source is created only when the caller allows it, and SourceExists is
                // checked again to confirm the creation worked. Any exception here leaves bSuccess
                // false.
                if (!bSuccess & bCreateNewLogIfRequired)
                {
                    EventLog.CreateEventSource(sAppName, sLogFile);
                    bSuccess = EventLog.SourceExists(sAppName);
                }
            }
            catch
            {
            }

            if(bSuccess)
            {
                try
                {
                    _eventLog = new EventLog(sLogFile);
                    _eventLog.Source = sAppName;

                    // Only when the caller allowed creating the log, its size is set to 4096 KB
                    // and its overflow policy to overwrite as needed, with 7 passed as the
                    // retention days.
                    if(bCreateNewLogIfRequired)
                    {
                        if (_eventLog.MaximumKilobytes != 4096)
                        {
                            _eventLog.MaximumKilobytes = 4096;
                        }
                        if (_eventLog.OverflowAction != OverflowAction.OverwriteAsNeeded)
                        {
                            _eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 7);
                        }
                    }
                }
                catch
                {
                }
            }
            // This is set even when the event log could not be opened, so a failed Init is not
            // retried and later entries are dropped.
            _isInit = true;
        }

        /// <summary>
        /// The user identity and location fill the entry header; the message body is only the
        /// warning title.
        /// </summary>
        public void AccessViolation(string userIdentity, string location)
        {
            LogEntry("ACCESS VIOLATION!\n", EventLogEntryType.Warning, userIdentity, location);
        }
        /// <summary>
        /// Logged as a success-audit entry with no user or location header.
        /// </summary>
        public void Audit(string sMsg)
        {
            LogEntry("Audit:\n" + sMsg, EventLogEntryType.SuccessAudit);
        }
        public void Info(string sMsg, string userIdentity=null, string method=null)
        {
            LogEntry(sMsg, EventLogEntryType.Information, userIdentity, method);
        }
        public void Warning(string sMsg, string userIdentity = null, string method = null)
        {
            LogEntry(sMsg, EventLogEntryType.Warning, userIdentity, method);
        }
        public void Error(string sMsg, string userIdentity = null, string method = null)
        {
            LogEntry(sMsg, EventLogEntryType.Error, userIdentity, method);
        }

        /// <summary>
        /// Report severe SQL-Server exception.
        /// Note: For SQL Server errors, log both exception stack and errors too.
        /// </summary>
        /// <param name="sqlEx">the SqlException to log.</param>
        /// <param name="Location">Location of exception.</param>
        public void SqlException(System.Data.SqlClient.SqlException sqlEx, string location, string sqlCommandText)
        {
            if (sqlEx != null)
            {
                string sMsg = sqlEx.Message + "\r\n\nSource: \r\n" + sqlEx.Source + "\r\n\nStack: \r\n" + sqlEx.StackTrace;
                Error("SQL EXCEPTION:\r\n" + sMsg + "\r\n\nSqlCmd:\r\n  " + sqlCommandText, "", location);
                // Each SqlError is logged as its own entry only when the exception holds more than
                // one error.
                if (sqlEx.Errors.Count > 1)
                {
                    foreach (SqlError SE in sqlEx.Errors)
                    {
                        sMsg = "Message: " + SE.Message +
                             " Number: " + SE.Number +
                                " Procedure: " + SE.Procedure +
                                " Server: " + SE.Server +
                                " Source: " + SE.Source +
                                " State: " + SE.State +
                                " Severity: " + SE.Class +
                                " LineNumber: " + SE.LineNumber;

                        Error("SQL ERROR:\r\n" + sMsg, null, null);
                    }
                }
            }
            else
            {
                Error("SQL EXCEPTION (NULL)\r\n\nSqlCmd:\r\n  " + sqlCommandText, "", location);
            }
        }
        /// <summary>
        /// Report severe exception.
        /// </summary>
        /// <param name="ex">the Exception to log.</param>
        /// <param name="location">Location of exception.</param>
        public void Exception(Exception ex, string location)
        {
            Exception(ex, "", location, "");
        }

        public void Exception(Exception ex, string userIdentity, string location, string context = "")
        {
            if (ex != null)
            {
                string sMsg = ex.Message + "\r\n\nContext: \r\n" + context + "\r\n\nSource: \r\n" + ex.Source + "\r\n\nStack: \r\n" + ex.StackTrace;
                Error("HANDLED EXCEPTION:\r\n" + sMsg, userIdentity, location);
            }
            else
            {
                Error("HANDLED EXCEPTION (NULL)", userIdentity, location);
            }
        }

        public void UnHandledException(Exception ex, string userIdentity=null, string method=null)
        {
            if (ex != null)
            {
                string sMsg = ex.Message + "\r\n\nSource: \r\n" + ex.Source + "\r\n\nStack: \r\n" + ex.StackTrace;
                Error("*** UNHANDLED EXCEPTION:\r\n" + sMsg, userIdentity, method);

                // After the main entry, the chained messages are logged as a second, separate
                // entry.
                InnerExceptions(ex);
            }
            else
            {
                Error("*** UNHANDLED EXCEPTION (NULL)", userIdentity, method);
            }
        }

        public void InnerExceptions(Exception ex)
        {
            if (ex != null)
            {
                string sInnerMsg = GetInnerExceptionMessages(ex);
                Error("* INNER EXCEPTIONS: \r\n" + sInnerMsg, null, null);
            }
        }
        
        /// <summary>
        /// The user and location lines, and the dashed separator under them, appear only when those
        /// values are non-empty; the message follows. Writing is skipped when Init did not open a
        /// log, and write errors are swallowed.
        /// </summary>
        private void LogEntry(string sMsg, EventLogEntryType eType, string userIdentity=null, string location=null)
        {
            StringBuilder sb = new StringBuilder();
            if(userIdentity.IsValid())
            {
                sb.AppendLine("User:\t\t " + userIdentity);
            }
            if (location.IsValid())
            {
                sb.AppendLine("Location:\t " + location);
            }
            if(location.IsValid() || userIdentity.IsValid())
            {
                sb.AppendLine("------------------------------------------------------");
            }
            sb.AppendLine(sMsg);

            try
            {
                if (_eventLog != null)
                {
                    _eventLog.WriteEntry(sb.ToString(), eType);
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Recurse through each exception message to return complete error message.
        /// </summary>
        /// <param name="ex">the exception to read.</param>
        /// <returns>a string containing all the exception messages concatenated.</returns>
        private string GetInnerExceptionMessages(Exception ex)
        {
            // Messages are joined with no separator, starting with the exception passed in, so an
            // exception "A" wrapping "B" gives "AB".
            string sMsg = ex.Message;
            if (ex.InnerException != null)
            {
                sMsg += GetInnerExceptionMessages(ex.InnerException);
            }
            return sMsg;
        }
    }
}
