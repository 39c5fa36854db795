/*
 * Wraps a VallaTra.QueryEngine behind a lazily created shared instance that connects once and then
 * serves session, workstation and recording queries plus deletions. Each query first checks the
 * connection and passes the timeout in milliseconds as uint. It logs any non-zero result as an
 * eight-digit hex code and records in HasTimeoutError whether that result was the timeout code.
 * Methods returning uint hand back the engine's code, or QR_ERROR_OTHER when not connected, so
 * callers test for zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RENLEREX.Business
{
    public sealed class QueryEngine
    {
        /// <summary>
        /// The volatile field and the second null check under _lock make Instance create at most
        /// one object, even when first called from several threads; the public constructor can
        /// still make separate instances.
        /// </summary>
        private static volatile QueryEngine _instance = null;
        private static object _lock = new object();

        private Common.Log Log = Common.Log.Instance;

        private VallaTra.QueryEngine _queryEngine = new VallaTra.QueryEngine();

        public QueryEngine() { }

        public static QueryEngine Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new QueryEngine();
                    }
                }
                return _instance;
            }
        }

        public bool IsConnected { get { return _queryEngine.IsConnected; } }

        /// <summary>
        /// Reset at the start of every query and set only by queries, so it describes the most
        /// recent call on this instance, whichever caller made it.
        /// </summary>
        public bool HasTimeoutError { get; private set; } = false;

        /// <summary>
        /// only need connect once, 'configuratorName' should use compile time configurator
        /// </summary>
        public bool Connect(string configuratorName, string username, string password, int sdkPort = 0, int serverPlaybackPort = 0)
        {
            // A second Connect while connected returns true without using the new arguments.
            if (_queryEngine.IsConnected) return true;

            uint ret = _queryEngine.Startup(configuratorName, username, password, sdkPort, serverPlaybackPort);
            if (ret == 0)
                Log.Info(string.Format("Connected to QueryEngine on SdkPort {0} and ServerPlaybackPort {1}", sdkPort, serverPlaybackPort));
            else
                Log.Warning(string.Format("Failed to connected to QueryEngine on SdkPort {0} and ServerPlaybackPort {1} with error code 0x{2}", sdkPort, serverPlaybackPort, ret.ToString("X8")));

            // Returns the engine's connection state rather than ret, so the result is whatever
            // IsConnected reports after Startup.
            return _queryEngine.IsConnected;
        }

        public void Disconnect()
        {
            if (_queryEngine.IsConnected)
            {
                _queryEngine.Shutdown();
                Log.Info("Disconnected from QueryEngine");
            }
        }

        /// <summary>
        /// Looks up sessions by workstation local name between from and to, capped at maxItems. An
        /// empty result can mean no sessions, no connection or a failed query, and HasTimeoutError
        /// singles out the timeout case.
        /// </summary>
        public List<VallaTra.SessionParams> GetWorkstationSessions(string workstationName, DateTime from, DateTime to, int timeOutMs = 5000, int maxItems = 1000)
        {
            HasTimeoutError = false;

            List<VallaTra.SessionParams> sessions = new List<VallaTra.SessionParams>();
            if (_queryEngine.IsConnected)
            {
                // The int timeout and limit are cast to uint, so negative values become large
                // ones; for example, -1 becomes 4294967295.
                uint ret = _queryEngine.QuerySessions(from, to, VallaTra.eSeatingType.LocalName, workstationName, ref sessions, (uint)timeOutMs, (uint)maxItems);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "GetWorkstationSessions");
                    if(ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT)
                        Log.Warning(string.Format("The timeout is {0} ms", timeOutMs), null, "GetWorkstationSessions");

                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Failed to query " + workstationName + " because query engine is not connected.", null, "GetWorkstationSessions");
            }

            return sessions;
        }

        public uint GetSessionInformation(string sessionId, ref VallaTra.SessionParams session, ref List<VallaTra.RecordingParams> recordings, ref List<VallaTra.ScreenRule> rules, int timeOutMs = 5000)
        {
            HasTimeoutError = false;
            // Stays QR_ERROR_OTHER when not connected, so the caller still sees a non-zero code.
            uint ret = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            if (_queryEngine.IsConnected)
            {
                // The engine also returns segments, but this list is local and is discarded.
                List<VallaTra.SegmentEntry> segments = new List<VallaTra.SegmentEntry>();
                ret = _queryEngine.GetSessionInformation(sessionId, ref session, ref segments, ref recordings, ref rules, (uint)timeOutMs);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "GetSessionInformation");
                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Query engine is not connected", null, "GetSessionInformation");
            }

            return ret;
        }

        public uint GetWorkstationInformation(string workstationName, ref VallaTra.Workstation workstation, int timeOutMs = 5000)
        {
            HasTimeoutError = false;
            uint ret = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            if (_queryEngine.IsConnected)
            {
                ret = _queryEngine.GetWorkstationInformation(workstationName, ref workstation, (uint)timeOutMs);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "GetWorkstationInformation");
                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Query engine is not connected", null, "GetWorkstationInformation");
            }

            return ret;
        }

        public uint GetRecordingInformation(string recordingID, ref VallaTra.RecordingParams recParams, ref string sessionID, ref List<VallaTra.SegmentEntry> segmentEntries, ref uint fcc, int timeOutMs = 5000)
        {
            HasTimeoutError = false;
            uint ret = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            if (_queryEngine.IsConnected)
            {
                ret = _queryEngine.GetRecordingInformation(recordingID, ref recParams, ref sessionID, ref segmentEntries, ref fcc, (uint)timeOutMs);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "GetRecordingInformation");
                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Query engine is not connected", null, "GetRecordingInformation");
            }

            return ret;
        }

        public uint DeleteRecording(string recordingID, int timeOutMs = 5000)
        {
            HasTimeoutError = false;
            uint ret = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            if (_queryEngine.IsConnected)
            {
                // Deletion follows the same pattern: the engine's code is returned unchanged, and
                // HasTimeoutError marks a timeout.
                ret = _queryEngine.DeleteRecording(recordingID, (uint)timeOutMs);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "DeleteRecording");
                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Failed to delete recording " + recordingID + " because query engine is not connected.", null, "DeleteRecording");
            }

            return ret;
        }

        public uint DeleteSession(string sessionID, int timeOutMs = 5000)
        {
            HasTimeoutError = false;
            uint ret = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            if (_queryEngine.IsConnected)
            {
                ret = _queryEngine.DeleteSession(sessionID, (uint)timeOutMs);
                if (ret != 0x00000000)
                {
                    Log.Warning("Failed with error code 0x" + ret.ToString("X8"), null, "DeleteSession");
                    HasTimeoutError = ret == (uint)VallaTra.eQueryError.QR_ERROR_TIMEOUT;
                }
            }
            else
            {
                Log.Warning("Failed to delete session " + sessionID + " because query engine is not connected.", null, "DeleteSession");
            }

            return ret;
        }
    }
}
