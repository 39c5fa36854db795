using System.Diagnostics;
using System.Linq;
using ConfiguratorAdaptor;
using ConfiguratorAdaptor.StandIn;
using RENLEREX.Common;
using Xunit;

// Log, Configurator and QueryEngine are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENLEREX.Tests
{
    /// <summary>
    /// Starts Log once and reads back its entries from the event log folder that
    /// MONO_EVENTLOG_TYPE names.
    /// </summary>
    internal static class TestLog
    {
        /// <summary>Entries that earlier runs left in the folder.</summary>
        private static int _earlier = -1;

        /// <summary>
        /// Log is initialised on every call, but the baseline count is taken only once, so entries
        /// written by earlier tests in the same process stay visible to Last.
        /// </summary>
        public static Log Init()
        {
            Log.Instance.Init(Constants.EventLogFile, Constants.EventLogSource, true);
            if (_earlier < 0)
            {
                using (EventLog log = new EventLog(Constants.EventLogFile))
                {
                    _earlier = log.Entries.Count;
                }
            }
            return Log.Instance;
        }

        public static EventLogEntry Last(string marker)
        {
            using (EventLog log = new EventLog(Constants.EventLogFile))
            {
                // Skip drops the entries that came before the baseline, and LastOrDefault returns
                // the newest entry whose message contains the marker, or null if there is none;
                // before Init, _earlier is -1 and nothing is skipped.
                return log.Entries.Cast<EventLogEntry>().Skip(_earlier).LastOrDefault(e => e.Message.Contains(marker));
            }
        }
    }

    /// <summary>
    /// Plays the components' part on the Configurator stand-in: a screen server SS1, workstations
    /// WS1 (static) and WS2 (dynamic) assigned to it, WS3 unassigned, an agent and two users.
    /// </summary>
    internal static class TestConfigurator
    {
        /// <summary>
        /// The admin user gets both rights, the editor user gets only edit, and the viewer user
        /// gets none.
        /// </summary>
        public const uint AllRights = (uint)(eAccessFlags.SAF_EDIT_CONFIG | eAccessFlags.SAF_REMOVE);

        public static void Start(string name)
        {
            ConfiguratorServer.Start(name);
            ConfiguratorServer.AddUser(name, "admin", "secret", AllRights);
            ConfiguratorServer.AddUser(name, "viewer", "view", 0);
            ConfiguratorServer.AddUser(name, "editor", "edit", (uint)eAccessFlags.SAF_EDIT_CONFIG);

            ScreenServerConfig ssConfig = new ScreenServerConfig { IsAssigned = true, RetentionHours = 24 };
            ssConfig.RecordingVolumes.Add("D:\\rec");
            ScreenServerSystemInfo ssInfo = new ScreenServerSystemInfo();
            // A shift by 30 counts gibibytes: D is 500 GiB with 120 GiB free and in use, and E is
            // 100 GiB and entirely free.
            ssInfo.DiskVolumes.Add(new DiskVolume { Path = "D:\\", TotalBytes = 500UL << 30, FreeBytes = 120UL << 30, InUse = true });
            ssInfo.DiskVolumes.Add(new DiskVolume { Path = "E:\\", TotalBytes = 100UL << 30, FreeBytes = 100UL << 30 });
            ConfiguratorServer.AddScreenServer(name, new ScreenServer { ScreenServerName = "SS1", IsAssigned = true, ConnectionStateFlags = ConStateBitFlag.cns_online }, ssConfig, ssInfo);

            AddWorkstation(name, "WS1", "SS1", eWorkstationLicenceType.StaticWorkstation);
            AddWorkstation(name, "WS2", "SS1", eWorkstationLicenceType.DynamicWorkstation);
            AddWorkstation(name, "WS3", "", eWorkstationLicenceType.StaticWorkstation);

            // The agent jdoe is placed on WS1.
            ConfiguratorServer.AddAgent(name, new Agent { AgentUsername = "jdoe", AgentFullName = "John Doe", WorkstationName = "WS1" }, new AgentConfig { AgentUsername = "jdoe", AgentFullName = "John Doe" });
        }

        /// <summary>
        /// Builds a config record and a runtime record that agree on name, screen server,
        /// assignment and licence type, and registers them with empty system info.
        /// </summary>
        private static void AddWorkstation(string name, string workstationName, string screenServerName, eWorkstationLicenceType licenceType)
        {
            // A workstation counts as assigned only when it is given a screen server name, so
            // passing "" makes it unassigned, as WS3 is.
            bool assigned = screenServerName.Length > 0;
            WorkstationConfig config = new WorkstationConfig { WorkstationName = workstationName, ScreenServerName = screenServerName, IsAssigned = assigned, LicenceType = licenceType };
            Workstation workstation = new Workstation { WorkstationName = workstationName, ScreenServerName = screenServerName, IsAssigned = assigned, LicenceType = licenceType };
            ConfiguratorServer.AddWorkstation(name, workstation, config, new WorkstationSystemInfo());
        }
    }
}
