/*
 * Describes one session: identifiers, entity name, address and hardware ID, server, path, agent,
 * seating type, UTC begin and end, flag bits and recording IDs. Init sets version 1 and empty
 * values, and IsLocked tests the lock bits in Flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VallaTra
{
    public struct SessionParams
    {
        public uint Version;
        public string SessionID;
        public string EntityName;
        public uint EntityIP;
        public string EntityHWID;
        public string ServerName;
        public string SessionPath;
        public string AgentUsername;
        public eSeatingType SeatingType;
        public DateTime BeginTimeUTC;
        public DateTime EndTimeUTC;
        public uint Flags;
        public List<string> RecordingIDs;

        public void Init()
        {
            Version = 1;
            SessionID = "";
            EntityName = "";
            EntityIP = 0;
            EntityHWID = "";
            ServerName = "";
            SessionPath = "";
            AgentUsername = "";
            SeatingType = eSeatingType.none;
            BeginTimeUTC = SolvizaTime.Zero();
            EndTimeUTC = SolvizaTime.Zero();
            Flags = 0;
            RecordingIDs = new List<string>();
        }

        /// <summary>
        /// U1 passes the bool result to native callers as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLocked()
        {
            // Returns true when any of the four lock bits is set, whatever the other bits hold.
            // Flags of 0 gives false, and a value with only locked_by_sync set gives true.
            return ((Flags & (uint)eSessionFlags.locked_by_user) != 0 ||
                    (Flags & (uint)eSessionFlags.locked_by_system) != 0 ||
                    (Flags & (uint)eSessionFlags.locked_by_supervisor) != 0 ||
                    (Flags & (uint)eSessionFlags.locked_by_sync) != 0);
        }
    }
}
