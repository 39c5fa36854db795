using System.Diagnostics;
using System.Linq;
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
        public static Log Init()
        {
            Log.Instance.Init(Constants.EventLogFile, Constants.EventLogSource, true);
            return Log.Instance;
        }

        public static EventLogEntry Last(string marker)
        {
            using (EventLog log = new EventLog(Constants.EventLogFile))
            {
                return log.Entries.Cast<EventLogEntry>().LastOrDefault(e => e.Message.Contains(marker));
            }
        }
    }
}
