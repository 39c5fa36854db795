/*
 * Wraps the SDK client's queries on sessions and recordings. Startup stores the client id and
 * token only when SdkStartup returns 0, and IsConnected tests that stored id. Each query passes
 * the stored id to its Module1 call and returns that call's code. Shutdown releases the client
 * through the base class, which clears the id again. Every method ends with GC.KeepAlive(this), so
 * the object stays reachable while its native call runs.
 */
using System;
using System.Collections.Generic;

namespace VallaTra
{
    /// <summary>
    /// The SDK client's queries on the screen servers' recordings. Every call returns 0 on success,
    /// else an eQueryError or connection code.
    /// </summary>
    public class QueryEngine : SdkBase
    {
        public unsafe bool IsConnected
        {
            // This is true from a successful Startup until a release sets the id back to null.
            get { return m_pstSdkClientId != null; }
        }

        /// <summary>
        /// Starts the SDK client on the configurator's query service; ports of 0 take the
        /// defaults.
        /// </summary>
        public unsafe uint Startup(string configuratorName, string username, string password, int sdkPort, int serverPlaybackPort)
        {
            // The id and token land in locals first and reach the fields only when ret is 0. A
            // failed start therefore leaves the fields as they were.
            ClientId* clientId = null;
            uint token = 0;
            uint ret = Module1.SdkStartup(configuratorName, username, password, sdkPort, serverPlaybackPort, &clientId, &token);
            if (ret == 0)
            {
                m_pstSdkClientId = clientId;
                m_dwToken = token;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Calling this without a started client does nothing, because the release checks the id
        /// for null.
        /// </summary>
        public void Shutdown()
        {
            ReleaseNativeResources();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The call fills sessions with the matches between fromUTC and toUTC. timeoutMs and
        /// maxItems are passed through unchanged.
        /// </summary>
        public unsafe uint QuerySessions(DateTime fromUTC, DateTime toUTC, eSeatingType seatingType, string entityName, ref List<SessionParams> sessions, uint timeoutMs, uint maxItems)
        {
            uint ret = Module1.SdkQuerySessions(m_pstSdkClientId, fromUTC, toUTC, seatingType, entityName, ref sessions, timeoutMs, maxItems);
            GC.KeepAlive(this);
            return ret;
        }

        public unsafe uint GetSessionInformation(string sessionID, ref SessionParams session, ref List<SegmentEntry> segments, ref List<RecordingParams> recordings, ref List<ScreenRule> rules, uint timeoutMs)
        {
            uint ret = Module1.SdkGetSessionInformation(m_pstSdkClientId, sessionID, ref session, ref segments, ref recordings, ref rules, timeoutMs);
            GC.KeepAlive(this);
            return ret;
        }

        public unsafe uint GetWorkstationInformation(string workstationName, ref Workstation workstation, uint timeoutMs)
        {
            uint ret = Module1.SdkGetWorkstationInformation(m_pstSdkClientId, workstationName, ref workstation, timeoutMs);
            GC.KeepAlive(this);
            return ret;
        }

        public unsafe uint GetRecordingInformation(string recordingID, ref RecordingParams recording, ref string sessionID, ref List<SegmentEntry> segments, ref uint fcc, uint timeoutMs)
        {
            uint ret = Module1.SdkGetRecordingInformation(m_pstSdkClientId, recordingID, ref recording, ref sessionID, ref segments, ref fcc, timeoutMs);
            GC.KeepAlive(this);
            return ret;
        }

        public unsafe uint DeleteRecording(string recordingID, uint timeoutMs)
        {
            uint ret = Module1.SdkDeleteRecording(m_pstSdkClientId, recordingID, timeoutMs);
            GC.KeepAlive(this);
            return ret;
        }

        public unsafe uint DeleteSession(string sessionID, uint timeoutMs)
        {
            uint ret = Module1.SdkDeleteSession(m_pstSdkClientId, sessionID, timeoutMs);
            GC.KeepAlive(this);
            return ret;
        }
    }
}
