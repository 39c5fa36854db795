/*
 * Runs an end-to-end demonstration of the libraries. It first starts the in-process configurator
 * and registers an admin user, screen server SS-01 recording to a temp folder, workstations WS-01
 * and WS-02, and agent jdoe. It then connects the business Configurator, assigns WS-01 to SS-01
 * and saves a rule for it, reads SS-01's volume capacity and assigns the agent. Next it starts the
 * query service, lists WS-01's sessions for the day and the recordings of the first one, and
 * finally disconnects both clients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfiguratorAdaptor;
using ConfiguratorAdaptor.StandIn;
using RENLEREX.Business;
using RENLEREX.Business.BO;
using RENLEREX.Common;
using VallaTra.StandIn;

namespace RENLEREX.Example
{
    /// <summary>
    /// Plays the hosts' part on the two stand-ins, then uses the libraries as an administration
    /// console would.
    /// </summary>
    internal class Program
    {
        private const string ConfiguratorName = "CONFIGURATOR";

        private static void Main()
        {
            Log.Instance.Init(Constants.EventLogFile, Constants.EventLogSource, true);
            // This must precede Connect, because signing in to a configurator name that has not
            // been started fails with the no-connection code.
            StartConfigurator();

            Configurator configurator = Configurator.Instance;
            // The credentials match the user that StartConfigurator registers. That user's flags,
            // 0x1000 | 0x2000 = 0x3000, include the edit bit, so "may edit" reads True after a
            // successful sign-in.
            Console.WriteLine("Configurator connected: " + configurator.Connect(ConfiguratorName, "admin", "secret") + ", may edit: " + configurator.UserMayEditConfig());

            WorkstationBO workstation = new WorkstationBO("WS-01");
            Console.WriteLine("Loaded " + workstation + ": exists " + workstation.Exists + ", assigned " + workstation.IsAssigned);
            Console.WriteLine("Assigned to SS-01: " + workstation.Assign("SS-01"));
            workstation.AddRule(new Rule("Office hours", eRuleType.RecordingRule));
            // A second WorkstationBO for WS-01 is built after saving, to read the rule count back.
            Console.WriteLine("Rules saved: " + workstation.SaveRules() + ", rules now: " + new WorkstationBO("WS-01").Rules.Count);
            Console.WriteLine("Assigned workstations: static " + configurator.GetAssignedStaticWorkstationCount() + ", dynamic " + configurator.GetAssignedDynamicWorkstationCount());

            double totalGB = 0, freeGB = 0, usedGB = 0;
            // The three totals arrive through the ref arguments, starting from 0.
            new ScreenServerBO("SS-01").GetRecordingVolumesCapacity(ref totalGB, ref freeGB, ref usedGB);
            Console.WriteLine(string.Format("Recording volumes of SS-01: {0:F1} GB total, {1:F1} GB free, {2:F1} GB used", totalGB, freeGB, usedGB));

            AgentBO agent = new AgentBO("jdoe");
            Console.WriteLine("Agent " + agent.AgentUserAndFullName + " assigned: " + agent.Assign());

            // The query service is started only now, just before the query engine connects to it
            // under the same configurator name.
            StartQueryService();
            QueryEngine queryEngine = QueryEngine.Instance;
            Console.WriteLine("Query engine connected: " + queryEngine.Connect(ConfiguratorName, "admin", "secret"));
            DateTime day = DateTime.UtcNow.Date;
            // The sessions added in StartQueryService run 08–10, 11–13 and 14–16 UTC today. This
            // 09–17 window cuts into the first and covers the other two.
            List<VallaTra.SessionParams> sessions = queryEngine.GetWorkstationSessions("WS-01", day.AddHours(9), day.AddHours(17));
            foreach (VallaTra.SessionParams s in sessions)
                Console.WriteLine("  session " + s.SessionID + " " + s.BeginTimeUTC.ToString(Constants.DateTimeFormatSession) + " - " + s.EndTimeUTC.ToString(Constants.DateTimeFormatRecording));

            VallaTra.SessionParams session = new VallaTra.SessionParams();
            List<VallaTra.RecordingParams> recordings = null;
            List<VallaTra.ScreenRule> rules = null;
            // recordings and rules start out null and are filled through the ref arguments.
            uint ret = queryEngine.GetSessionInformation(sessions[0].SessionID, ref session, ref recordings, ref rules);
            Console.WriteLine("Recordings of " + session.SessionID + " (code " + ret + "):");
            foreach (VallaTra.RecordingParams r in recordings)
                Console.WriteLine("  recording " + r.RecordingID + ", " + r.SegmentNames.Count + " segment(s), " + r.SizeBytes + " bytes");

            queryEngine.Disconnect();
            configurator.Disconnect();
            // The negations are printed, so both values read True once each client has
            // disconnected.
            Console.WriteLine("Disconnected: query engine " + !queryEngine.IsConnected + ", configurator " + !configurator.IsConnected());
        }

        /// <summary>
        /// What the Configurator and its components would report: a user, a screen server recording
        /// to a folder of this machine, two workstations and an agent.
        /// </summary>
        private static void StartConfigurator()
        {
            ConfiguratorServer.Start(ConfiguratorName);
            ConfiguratorServer.AddUser(ConfiguratorName, "admin", "secret", (uint)(eAccessFlags.SAF_EDIT_CONFIG | eAccessFlags.SAF_REMOVE));

            // The recording folder sits under the temp path, so DriveInfo reports the real size
            // and free space of that drive as SS-01's only disk volume.
            string folder = Path.Combine(Path.GetTempPath(), "renlerex-recordings");
            Directory.CreateDirectory(folder);
            DriveInfo drive = new DriveInfo(folder);
            ScreenServerConfig config = new ScreenServerConfig { ScreenServerName = "SS-01", IsAssigned = true };
            config.RecordingVolumes.Add(folder);
            ScreenServerSystemInfo sysInfo = new ScreenServerSystemInfo();
            sysInfo.DiskVolumes.Add(new DiskVolume { Path = folder, TotalBytes = (ulong)drive.TotalSize, FreeBytes = (ulong)drive.AvailableFreeSpace, InUse = true });
            // The cns_online flag is set, so the connection state derived for SS-01 is Online.
            ConfiguratorServer.AddScreenServer(ConfiguratorName, new ScreenServer { ScreenServerName = "SS-01", IsAssigned = true, ConnectionStateFlags = ConStateBitFlag.cns_online }, config, sysInfo);

            // Both workstations are registered with only their names set. The demo later assigns
            // WS-01 alone.
            foreach (string name in new[] { "WS-01", "WS-02" })
                ConfiguratorServer.AddWorkstation(ConfiguratorName, new Workstation { WorkstationName = name }, new WorkstationConfig { WorkstationName = name }, new WorkstationSystemInfo());
            ConfiguratorServer.AddAgent(ConfiguratorName, new Agent { AgentUsername = "jdoe", AgentFullName = "John Doe" }, new AgentConfig { AgentUsername = "jdoe", AgentFullName = "John Doe" });
        }

        /// <summary>
        /// What the screen servers would hold: three of today's sessions of WS-01, the first with
        /// two recordings.
        /// </summary>
        private static void StartQueryService()
        {
            QueryService.Start(ConfiguratorName);
            DateTime day = DateTime.UtcNow.Date;
            // For i = 0, 1 and 2, the sessions S1, S2 and S3 begin at 8, 11 and 14 hours and end
            // two hours later.
            for (int i = 0; i < 3; i++)
            {
                VallaTra.SessionParams session = new VallaTra.SessionParams();
                session.Init();
                session.SessionID = "S" + (i + 1);
                session.EntityName = "WS-01";
                session.BeginTimeUTC = day.AddHours(8 + 3 * i);
                session.EndTimeUTC = day.AddHours(10 + 3 * i);
                QueryService.AddSession(ConfiguratorName, session, null);
            }
            for (int i = 1; i <= 2; i++)
            {
                VallaTra.RecordingParams recording = new VallaTra.RecordingParams();
                recording.Init();
                recording.RecordingID = "S1-R" + i;
                // Recording i is i MiB: 1048576 bytes for S1-R1 and 2097152 for S1-R2. Each gets
                // one segment, named after the recording plus "-0", and is added to session S1.
                recording.SizeBytes = 1048576UL * (ulong)i;
                VallaTra.SegmentEntry segment = new VallaTra.SegmentEntry();
                segment.Init();
                segment.SegmentName = recording.RecordingID + "-0";
                QueryService.AddRecording(ConfiguratorName, "S1", recording, new List<VallaTra.SegmentEntry> { segment });
            }
        }
    }
}
