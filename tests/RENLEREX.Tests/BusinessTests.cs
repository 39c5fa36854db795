/*
 * Tests the business layer on top of a configurator started by TestConfigurator and a query
 * service started through QueryService. The business object tests connect the shared Configurator
 * singleton under one account and then load, assign, configure, save and delete agents, screen
 * servers and workstations. They also check the rights and connection states that make an edit or
 * a deletion fail, and the log lines that failures leave behind. The query tests fill the service
 * with sessions and recordings and run the QueryEngine singleton against it. The processor test
 * drives a small ProcessorBase subclass through triggering, progress, stopping and a callback that
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConfiguratorAdaptor;
using ConfiguratorAdaptor.StandIn;
using RENLEREX.Business;
using RENLEREX.Business.BO;
using RENLEREX.Business.Processor;
using VallaTra.StandIn;
using Xunit;

namespace RENLEREX.Tests
{
    public class BusinessObjectTests
    {
        private const string Name = "CFG-BO";

        /// <summary>
        /// Configurator.Instance is one object shared by every test. The log is reset and the
        /// configurator is started again under the shared name before each connection.
        /// </summary>
        private static Configurator ConnectAs(string username, string password)
        {
            TestLog.Init();
            TestConfigurator.Start(Name);
            Assert.True(Configurator.Instance.Connect(Name, username, password));
            return Configurator.Instance;
        }

        [Fact]
        public void ConnectFillsTheUserAndDisconnectSignsOut()
        {
            Configurator configurator = ConnectAs("editor", "edit");
            Assert.Equal("editor", configurator.User.Username);
            // The editor account holds only SAF_EDIT_CONFIG.
            Assert.Equal((uint)eAccessFlags.SAF_EDIT_CONFIG, configurator.User.Privileges.AccessFlags);
            Assert.True(configurator.UserMayEditConfig());

            configurator.Disconnect();
            Assert.False(configurator.IsConnected());
            // After Disconnect the user name is empty rather than null, and editing is no longer
            // allowed.
            Assert.Equal("", configurator.User.Username);
            Assert.False(configurator.UserMayEditConfig());

            Assert.False(configurator.Connect(Name, "editor", "wrong"));
            // A wrong password makes Connect return false and logs the error code in hex.
            Assert.Contains("Failed to connect to Configurator CFG-BO as editor with error code 0xC0000FA5", TestLog.Last("as editor with error").Message);
        }

        [Fact]
        public void AgentIsAssignedGivenRulesAndDeleted()
        {
            ConnectAs("admin", "secret");
            AgentBO agent = new AgentBO("jdoe");
            Assert.True(agent.Exists);
            // AgentUserAndFullName puts the full name in parentheses after the user name.
            Assert.Equal("jdoe (John Doe)", agent.AgentUserAndFullName);
            Assert.Equal("WS1", agent.WorkstationName);

            // Assigning, adding a rule and saving all reach the configurator: a freshly loaded
            // agent sees them, and its rule lookup ignores case.
            Assert.True(agent.Assign());
            agent.AddRule(new Rule("Always", eRuleType.RecordingRule));
            Assert.True(agent.SaveRules());
            AgentBO reloaded = new AgentBO("jdoe");
            Assert.True(reloaded.IsAssigned);
            Assert.Equal("Always", reloaded.GetRule("always").Name);

            // After Delete, Assign on the older object fails, and the failure to save its config
            // is logged.
            Assert.True(reloaded.Unassign());
            Assert.False(new AgentBO("jdoe").IsAssigned);
            Assert.True(reloaded.Delete());
            Assert.False(new AgentBO("jdoe").Exists);
            Assert.False(agent.Assign());
            Assert.NotNull(TestLog.Last("Failed to save jdoe [John Doe] config, error: 0x"));
        }

        [Fact]
        public void ScreenServerSavesItsConfigAndUnassignsItsWorkstations()
        {
            Configurator configurator = ConnectAs("admin", "secret");
            ScreenServerBO server = new ScreenServerBO("SS1");
            double total = 0, free = 0, used = 0;
            server.GetRecordingVolumesCapacity(ref total, ref free, ref used);
            // The capacity comes back as total, free and used, and used plus free makes up the
            // total: 380 + 120 = 500.
            Assert.Equal(new[] { 500.0, 120.0, 380.0 }, new[] { total, free, used });

            Assert.True(server.SaveVolumes(new List<string> { "D:\\rec", "F:\\rec" }));
            Assert.True(server.SaveRetentionHours(168));
            ScreenServerBO reloaded = new ScreenServerBO("SS1");
            Assert.Equal(new[] { "D:\\rec", "F:\\rec" }, reloaded.Config.RecordingVolumes);
            Assert.Equal(168u, reloaded.Config.RetentionHours);

            // Saving the server config with false unassigns the server and its workstation WS1.
            // Both assigned counts drop to 0.
            Assert.True(reloaded.SaveConfig(false));
            Assert.False(new ScreenServerBO("SS1").IsAssigned);
            Assert.False(new WorkstationBO("WS1").IsAssigned);
            Assert.Equal(0u, configurator.GetAssignedStaticWorkstationCount());
            Assert.Equal(0u, configurator.GetAssignedDynamicWorkstationCount());

            // A server is not deleted while it is connected. Once its flags are cleared to
            // cns_none, the deletion succeeds.
            Assert.False(reloaded.Delete());
            Assert.Contains("it is still connected!", TestLog.Last("Cannot delete ScreenServer [SS1]").Message);
            ConfiguratorServer.SetConnectionStateFlags(Name, "SS1", ConStateBitFlag.cns_none);
            Assert.True(new ScreenServerBO("SS1").Delete());
            Assert.False(new ScreenServerBO("SS1").Exists);
        }

        [Fact]
        public void WorkstationIsAssignedConfiguredAndDeleted()
        {
            Configurator configurator = ConnectAs("admin", "secret");
            WorkstationBO workstation = new WorkstationBO("WS3");
            Assert.False(workstation.IsAssigned);

            // Assigning WS3 to SS1 raises the static count from one to two.
            Assert.True(workstation.Assign("SS1"));
            Assert.Equal(2u, configurator.GetAssignedStaticWorkstationCount());
            // Saving WS3 as a dynamic workstation with H264 is read back by a new object, and the
            // dynamic count becomes two.
            Assert.True(workstation.SaveConfig("SS1", eWorkstationLicenceType.DynamicWorkstation, eWorkstationSeating.FixedSeating, eWorkstationDesktopIcon.Hide, (uint)eWorkstationCodec.H264));
            workstation.AddRule(new Rule("Billing", eRuleType.RecordingRule));
            Assert.True(workstation.SaveRules());

            WorkstationBO reloaded = new WorkstationBO("WS3");
            Assert.Equal("SS1", reloaded.ScreenServerName);
            Assert.Equal(eWorkstationLicenceType.DynamicWorkstation, reloaded.LicenceType);
            Assert.Equal(eWorkstationCodec.H264, reloaded.Codec);
            Assert.Equal(2u, configurator.GetAssignedDynamicWorkstationCount());
            Assert.Equal("Billing", reloaded.Rules.Single().Name);
            // GetCodec maps a known FCC value to its codec and any other value to Unknown.
            Assert.Equal(eWorkstationCodec.MPEG2, reloaded.GetCodec(0x3247504D));
            Assert.Equal(eWorkstationCodec.Unknown, reloaded.GetCodec(0x44495658));

            Assert.True(reloaded.Unassign());
            // Once unassigned, the workstation reports an empty server name.
            Assert.Equal("", new WorkstationBO("WS3").ScreenServerName);
            Assert.True(reloaded.Delete());
            Assert.False(new WorkstationBO("WS3").Exists);
        }

        [Fact]
        public void RuleListRenamesClashesReplacesAndRemoves()
        {
            ConnectAs("admin", "secret");
            WorkstationBO workstation = new WorkstationBO("WS1");
            Rule first = new Rule("Billing", eRuleType.RecordingRule);
            Rule clash = new Rule("billing", eRuleType.RecordingRule);
            workstation.AddRule(first);
            // A rule whose name differs from an existing one only by case is renamed on adding,
            // with a bracketed suffix.
            workstation.AddRule(clash);
            Assert.StartsWith("billing [", clash.Name);
            int index = -1;
            // GetRule sets the index to the rule's position, here 1, and sets it to -1 when no
            // rule matches.
            Assert.Same(clash, workstation.GetRule(clash.Name, ref index));
            Assert.Equal(1, index);
            Assert.Null(workstation.GetRule("none", ref index));
            Assert.Equal(-1, index);

            Rule replacement = new Rule("Billing", eRuleType.RecordingRule);
            // The replacement keeps the old rule's position. It is renamed because its name
            // clashes with the first rule.
            workstation.ReplaceRule(clash.Name, replacement);
            Assert.StartsWith("Billing [", replacement.Name);
            Assert.Same(replacement, workstation.Rules[1]);
            // Replacing by name ignores case, so BILLING replaces the first rule.
            workstation.ReplaceRule("BILLING", new Rule("Sales", eRuleType.RecordingRule));
            Assert.Equal("Sales", workstation.Rules[0].Name);
            // Replacing an unknown name adds nothing. After Sales is removed, only the renamed
            // replacement is left.
            workstation.ReplaceRule("none", new Rule("Lost", eRuleType.RecordingRule));
            workstation.RemoveRule("sales");
            Assert.Same(replacement, workstation.Rules.Single());
        }

        [Fact]
        public void EditsAreRefusedWithoutRightsOrWhileConnected()
        {
            ConnectAs("viewer", "view");
            WorkstationBO workstation = new WorkstationBO("WS3");
            // The viewer can neither assign nor save, and a refused edit is logged together with
            // the user's name.
            Assert.False(workstation.Assign("SS1"));
            Assert.False(workstation.SaveRules());
            Assert.False(new AgentBO("jdoe").SaveConfig(true));
            Assert.False(new ScreenServerBO("SS1").SaveRetentionHours(1));
            Assert.Contains("User:\t\t viewer", TestLog.Last("User [viewer] does not have access rights to modify ScreenServer [SS1]").Message);
            Assert.False(new WorkstationBO("WS3").IsAssigned);

            // The editor may not delete, and a workstation that is recording or an agent that is
            // online is not deleted even by admin.
            ConnectAs("editor", "edit");
            Assert.False(new WorkstationBO("WS3").Delete());
            Assert.False(new AgentBO("jdoe").Delete());
            Assert.True(new WorkstationBO("WS3").Exists);

            ConnectAs("admin", "secret");
            ConfiguratorServer.SetConnectionStateFlags(Name, "WS3", ConStateBitFlag.cns_online | ConStateBitFlag.cns_ws_recording);
            Assert.False(new WorkstationBO("WS3").Delete());
            ConfiguratorServer.SetConnectionStateFlags(Name, "jdoe", ConStateBitFlag.cns_online);
            Assert.False(new AgentBO("jdoe").Delete());
            Assert.True(new AgentBO("jdoe").Exists);

            AgentBO ghost = new AgentBO("ghost");
            Assert.False(ghost.Exists);
            // Assigning an agent that does not exist fails, and the failed load is logged.
            Assert.False(ghost.Assign());
            Assert.NotNull(TestLog.Last("Failed to load agent [ghost], error: 0x"));
            Assert.False(new WorkstationBO("ghost").Exists);
            Assert.False(new ScreenServerBO("ghost").Exists);
            // Made with 0 as its second argument, the object for WS1 is expected not to exist.
            Assert.False(new WorkstationBO("WS1", 0).Exists);
        }

        [Fact]
        public void SystemStatsResetZeroesEveryCounter()
        {
            SystemStats stats = new SystemStats { SystemSS = 1, SystemStaticWS = 2, SystemDynamicWS = 3, SystemAgents = 4, SystemTotalWS = 5, UnassignedSS = 6, UnassignedStaticWS = 7, UnassignedDynamicWS = 8, UnassignedAgents = 9, UnassignedTotalWS = 10 };
            stats.Reset();
            // Reflection reads every public field of SystemStats, so a counter added later is
            // checked without changing this test.
            Assert.All(typeof(SystemStats).GetFields(), f => Assert.Equal(0, f.GetValue(stats)));
        }
    }

    public class QueryEngineTests
    {
        private const string Name = "CFG-QUERY";

        /// <summary>
        /// A negative endHour makes a session that is still running, which has SolvizaTime.Zero as
        /// its end time.
        /// </summary>
        private static VallaTra.SessionParams Session(string id, string workstation, int startHour, int endHour)
        {
            VallaTra.SessionParams session = new VallaTra.SessionParams();
            session.Init();
            session.SessionID = id;
            session.EntityName = workstation;
            session.BeginTimeUTC = new DateTime(2024, 1, 5, startHour, 0, 0, DateTimeKind.Utc);
            session.EndTimeUTC = endHour < 0 ? VallaTra.SolvizaTime.Zero() : new DateTime(2024, 1, 5, endHour, 0, 0, DateTimeKind.Utc);
            return session;
        }

        private static void StartService()
        {
            TestLog.Init();
            // The engine is a singleton, so any earlier connection is closed first. Start then
            // replaces a service left under the same name.
            QueryEngine.Instance.Disconnect();
            QueryService.Start(Name);
            VallaTra.Workstation ws = new VallaTra.Workstation();
            ws.Init();
            ws.WorkstationName = "WS1";
            ws.ServerName = "SS1";
            QueryService.AddWorkstation(Name, ws);
            VallaTra.ScreenRule rule = new VallaTra.ScreenRule();
            rule.Init();
            rule.RuleName = "Billing";
            // The sessions are added out of order so that the queries must sort them by begin
            // time. X1 belongs to WS2 and must not show up for WS1. A null rule list is stored as
            // an empty one.
            QueryService.AddSession(Name, Session("S3", "WS1", 14, -1), null);
            QueryService.AddSession(Name, Session("S1", "WS1", 8, 10), new List<VallaTra.ScreenRule> { rule });
            QueryService.AddSession(Name, Session("S2", "WS1", 11, 12), null);
            QueryService.AddSession(Name, Session("X1", "WS2", 8, 10), null);
            // Each of the two recordings goes to S1 with one H264 segment named after the
            // recording.
            for (int i = 1; i <= 2; i++)
            {
                VallaTra.RecordingParams recording = new VallaTra.RecordingParams();
                recording.Init();
                recording.RecordingID = "R" + i;
                VallaTra.SegmentEntry segment = new VallaTra.SegmentEntry();
                segment.Init();
                segment.SegmentName = "R" + i + "-seg";
                segment.FCC = (uint)eWorkstationCodec.H264;
                QueryService.AddRecording(Name, "S1", recording, new List<VallaTra.SegmentEntry> { segment });
            }
        }

        [Fact]
        public void SessionsAndRecordingsAreQueriedAndDeleted()
        {
            StartService();
            QueryEngine engine = QueryEngine.Instance;
            Assert.True(engine.Connect(Name, "admin", "secret"));
            Assert.True(engine.IsConnected);

            DateTime day = new DateTime(2024, 1, 5, 0, 0, 0, DateTimeKind.Utc);
            // For 9 to 20, S1 overlaps because it ends at 10, at or after 9. S3 is still running
            // and begins at 14, before 20, so it is included as well.
            Assert.Equal(new[] { "S1", "S2", "S3" }, engine.GetWorkstationSessions("WS1", day.AddHours(9), day.AddHours(20)).Select(s => s.SessionID));
            // From 10.5 on, S1 has already ended at 10 and drops out.
            Assert.Equal(new[] { "S2", "S3" }, engine.GetWorkstationSessions("WS1", day.AddHours(10.5), day.AddHours(20)).Select(s => s.SessionID));
            // With maxItems 1 only the oldest session is returned.
            Assert.Equal(new[] { "S1" }, engine.GetWorkstationSessions("WS1", day, day.AddHours(20), maxItems: 1).Select(s => s.SessionID));
            // A window that ends at hour 1 closes before any session begins.
            Assert.Empty(engine.GetWorkstationSessions("WS1", day.AddDays(-1), day.AddHours(1)));

            VallaTra.SessionParams session = new VallaTra.SessionParams();
            List<VallaTra.RecordingParams> recordings = null;
            List<VallaTra.ScreenRule> rules = null;
            Assert.Equal(0u, engine.GetSessionInformation("S1", ref session, ref recordings, ref rules));
            Assert.Equal(new[] { "R1", "R2" }, session.RecordingIDs);
            Assert.Equal(new[] { "R1-seg" }, recordings[0].SegmentNames);
            Assert.Equal("Billing", rules.Single().RuleName);

            VallaTra.RecordingParams recording = new VallaTra.RecordingParams();
            string sessionID = null;
            List<VallaTra.SegmentEntry> segments = null;
            uint fcc = 0;
            Assert.Equal(0u, engine.GetRecordingInformation("R2", ref recording, ref sessionID, ref segments, ref fcc));
            Assert.Equal("S1", sessionID);
            Assert.Equal("R2-seg", segments.Single().SegmentName);
            // The FCC returned is the first segment's, and it formats as H264.
            Assert.Equal("H264", RENLEREX.Common.Utils.GenUtils.CodecFCC(fcc));

            VallaTra.Workstation workstation = new VallaTra.Workstation();
            Assert.Equal(0u, engine.GetWorkstationInformation("WS1", ref workstation));
            Assert.Equal("SS1", workstation.ServerName);

            // Deleting R1 also removes its ID from S1's recording list.
            Assert.Equal(0u, engine.DeleteRecording("R1"));
            engine.GetSessionInformation("S1", ref session, ref recordings, ref rules);
            Assert.Equal(new[] { "R2" }, session.RecordingIDs);
            // Deleting S1 removes its recordings too, so R2 then gives QR_ERROR_OTHER, as any
            // unknown id does.
            Assert.Equal(0u, engine.DeleteSession("S1"));
            uint other = (uint)VallaTra.eQueryError.QR_ERROR_OTHER;
            Assert.Equal(other, engine.GetSessionInformation("S1", ref session, ref recordings, ref rules));
            Assert.Equal(other, engine.GetRecordingInformation("R2", ref recording, ref sessionID, ref segments, ref fcc));
            Assert.Equal(other, engine.DeleteRecording("R9"));
            Assert.Equal(other, engine.GetWorkstationInformation("WS9", ref workstation));
            // The service answers at once, so no call runs into its timeout.
            Assert.False(engine.HasTimeoutError);

            engine.Disconnect();
            Assert.False(engine.IsConnected);
        }

        [Fact]
        public void QueriesBeforeConnectAreRefused()
        {
            StartService();
            QueryEngine engine = QueryEngine.Instance;
            // A query before Connect gives an empty list, logs the reason and does not throw.
            Assert.Empty(engine.GetWorkstationSessions("WS1", DateTime.MinValue, DateTime.MaxValue));
            Assert.NotNull(TestLog.Last("Failed to query WS1 because query engine is not connected."));
            Assert.Equal((uint)VallaTra.eQueryError.QR_ERROR_OTHER, engine.DeleteSession("S1"));

            Assert.False(engine.Connect("CFG-NOT-STARTED", "admin", "secret"));
            // The service listens on the default port, so 7000 is refused. Passing DefaultSdkPort
            // explicitly connects.
            Assert.False(engine.Connect(Name, "admin", "secret", sdkPort: 7000));
            Assert.NotNull(TestLog.Last("Failed to connected to QueryEngine on SdkPort 7000"));
            Assert.True(engine.Connect(Name, "admin", "secret", QueryService.DefaultSdkPort));
            engine.Disconnect();
        }
    }

    public class ProcessorTests
    {
        /// <summary>
        /// A caller's processor: a worker thread that runs a task in steps when triggered.
        /// </summary>
        private class StepProcessor : ProcessorBase
        {
            public int StepMs;

            /// <summary>
            /// The loop polls every 5 ms. On a trigger it clears the flag and resets the stop
            /// request under m_lock, then reports progress at 0, 50 and 100 with StepMs between
            /// steps, ending early once a stop is requested.
            /// </summary>
            public override void StartProcessor()
            {
                _processorIsRunning = true;
                new Thread(() =>
                {
                    while (!_requestStopProcessor)
                    {
                        if (_triggerExecution)
                        {
                            _triggerExecution = false;
                            _taskIsExecuting = true;
                            lock (m_lock) { _requestStopTask = false; }
                            int progress = 0;
                            for (; progress <= 100 && !_requestStopTask; progress += 50)
                            {
                                ThreadMethod_UpdateProgress(progress);
                                Thread.Sleep(StepMs);
                            }
                            // A full run leaves progress at 150, so the result is (false, "done").
                            // A stop leaves progress at 100 or less, which reports an error with
                            // "stopped".
                            ThreadMethod_NotifyTaskCompleted(progress <= 100, progress <= 100 ? "stopped" : "done", null);
                            _taskIsExecuting = false;
                        }
                        Thread.Sleep(5);
                    }
                    // Clearing this once the loop has ended is what lets a caller wait for the
                    // processor to stop.
                    _processorIsRunning = false;
                }).Start();
            }

            public bool IsRunning { get { return _processorIsRunning; } }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 400 times at 10 ms, about four seconds, and returns the final check so
            // the assertion can fail.
            for (int i = 0; i < 400 && !condition(); i++) Thread.Sleep(10);
            return condition();
        }

        [Fact]
        public void TriggeredTaskReportsProgressAndStops()
        {
            TestLog.Init();
            StepProcessor processor = new StepProcessor();
            List<int> progress = new List<int>();
            List<string> done = new List<string>();
            processor.RegisterCallback_UpdateProgress((busy, percent) => { lock (progress) progress.Add(percent); });
            processor.RegisterCallback_NotifyTaskDone((isError, message) => { lock (done) done.Add(isError + " " + message); });

            // The test expects a trigger sent before the processor starts to run no task.
            processor.TriggerExecution();
            processor.StartProcessor();
            Thread.Sleep(100);
            Assert.Empty(progress);

            processor.TriggerExecution();
            Assert.True(WaitFor(() => done.Count == 1));
            Assert.Equal(new[] { 0, 50, 100 }, progress);
            Assert.Equal("False done", done[0]);

            // At 200 ms per step the task is still running when the stop arrives. The assertion
            // right after StopTask(true) expects the stopped report to be there already.
            processor.StepMs = 200;
            processor.TriggerExecution();
            Assert.True(WaitFor(() => progress.Count > 3));
            processor.StopTask(true);
            Assert.Equal("True stopped", done[1]);

            bool thrown = false;
            // A done callback that throws must be logged with its message, and the processor must
            // go on to stop normally.
            processor.RegisterCallback_NotifyTaskDone((isError, message) => { thrown = true; throw new InvalidOperationException("callback-failed"); });
            processor.StepMs = 0;
            processor.TriggerExecution();
            Assert.True(WaitFor(() => thrown));
            processor.StopTask(true);
            Assert.NotNull(TestLog.Last("callback-failed"));

            // Stopping the processor ends the loop, and the worker then clears the running flag.
            processor.StopProcessor();
            Assert.True(WaitFor(() => !processor.IsRunning));
        }
    }
}
