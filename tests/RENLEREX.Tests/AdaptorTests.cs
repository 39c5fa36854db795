/*
 * Exercises the configurator adaptor with xunit. The client tests start a configurator through
 * TestConfigurator, connect a ConfiguratorClient with a username and password, and then check the
 * return codes, counts and records it hands back, including after shutdown or after the
 * configurator stops. ConfiguratorServer.SetConnectionStateFlags changes a component's state
 * between calls, so the tests can see how the client reports it. The remaining tests need no
 * connection: they check that rules and triggers copy deeply, how a connection state is chosen
 * from flag bits, and how licence, user, message and combo box records start out.
 */
using System;
using System.Collections.Generic;
using ConfiguratorAdaptor;
using ConfiguratorAdaptor.StandIn;
using RENLEREX.Common;
using Xunit;

namespace RENLEREX.Tests
{
    public class ConfiguratorClientTests
    {
        [Fact]
        public void ConnectWatchAndShutdown()
        {
            // The configurator name is unique to this test, so its state stays apart from the
            // configurators the other tests start.
            TestConfigurator.Start("CFG-CLIENT");
            ConfiguratorClient client = new ConfiguratorClient();
            UserPrivileges privileges = null;

            // A return of 0 means success. For the admin account, the privileges come back filled
            // with every right.
            Assert.Equal(0u, client.Startup("CFG-CLIENT", "admin", "secret", ref privileges));
            Assert.Equal(TestConfigurator.AllRights, privileges.AccessFlags);
            Assert.True(client.VerifyHeartBeat());
            Assert.True(client.IsConnected());
            // The test expects one static and one dynamic workstation to be assigned as the
            // configurator starts.
            Assert.Equal(1u, client.GetAssignedStaticWorkstationCount());
            Assert.Equal(1u, client.GetAssignedDynamicWorkstationCount());
            Assert.False(client.HasComponentChanged());

            // A change in one workstation's flags makes HasComponentChanged report true once. The
            // second call returns false, so reading the change also clears it.
            ConfiguratorServer.SetConnectionStateFlags("CFG-CLIENT", "WS3", ConStateBitFlag.cns_online);
            Assert.True(client.HasComponentChanged());
            Assert.False(client.HasComponentChanged());

            // After Shutdown the client reports a lost heartbeat and a count of 0, rather than
            // failing.
            Assert.Equal(0u, client.Shutdown());
            Assert.False(client.IsConnected());
            Assert.False(client.VerifyHeartBeat());
            Assert.Equal(0u, client.GetAssignedStaticWorkstationCount());
        }

        [Fact]
        public void StartupIsRefusedWithoutAConfiguratorOrTheRightPassword()
        {
            TestConfigurator.Start("CFG-REFUSE");
            ConfiguratorClient client = new ConfiguratorClient();
            UserPrivileges privileges = null;

            // A configurator that was never started gives SC_ERR_NO_CONNECTION, and the client
            // stays disconnected.
            Assert.Equal(Constants.SC_ERR_NO_CONNECTION, client.Startup("CFG-NOT-STARTED", "admin", "secret", ref privileges));
            Assert.False(client.IsConnected());
            // A wrong password and an unknown user each give a nonzero code, and the privileges
            // reference is left null.
            Assert.NotEqual(0u, client.Startup("CFG-REFUSE", "admin", "wrong", ref privileges));
            Assert.NotEqual(0u, client.Startup("CFG-REFUSE", "nobody", "secret", ref privileges));
            Assert.Null(privileges);
            Assert.False(client.VerifyHeartBeat());

            Assert.Equal(0u, client.Startup("CFG-REFUSE", "admin", "secret", ref privileges));
            // Stopping the configurator under a connected client is enough to make the heartbeat
            // fail, leave no change to report and bring the counts to 0.
            ConfiguratorServer.Stop("CFG-REFUSE");
            Assert.False(client.VerifyHeartBeat());
            Assert.False(client.HasComponentChanged());
            Assert.Equal(0u, client.GetAssignedDynamicWorkstationCount());
        }

        [Fact]
        public void RecordsAreCopiesWithTheirConnectionState()
        {
            TestConfigurator.Start("CFG-COPY");
            ConfiguratorClient client = new ConfiguratorClient();
            UserPrivileges privileges = null;
            client.Startup("CFG-COPY", "admin", "secret", ref privileges);

            // With online, in-session and error bits all set, the test expects the record to
            // report InSession.
            ConfiguratorServer.SetConnectionStateFlags("CFG-COPY", "WS1", ConStateBitFlag.cns_online | ConStateBitFlag.cns_ws_insession | ConStateBitFlag.cns_ws_error);
            Workstation ws = null;
            WorkstationConfig config = null;
            WorkstationSystemInfo info = null;
            List<Rule> rules = null;
            Assert.Equal(0u, client.GetWorkstationInfo("WS1", ref ws, ref config, ref info, ref rules));
            Assert.Equal(eConnectionState.InSession, ws.ConnectionState);

            // The config and rule list handed out are copies. Editing them does not change what
            // the next call returns: the server name is SS1 again and the rule list is empty.
            config.ScreenServerName = "changed";
            rules.Add(new Rule("R1", eRuleType.RecordingRule));
            client.GetWorkstationInfo("WS1", ref ws, ref config, ref info, ref rules);
            Assert.Equal("SS1", config.ScreenServerName);
            Assert.Empty(rules);

            // An unknown workstation or agent name gives a nonzero code.
            Assert.NotEqual(0u, client.GetWorkstationInfo("WS9", ref ws, ref config, ref info, ref rules));
            Assert.NotEqual(0u, client.RemoveAgent("nobody"));
        }
    }

    public class RuleTests
    {
        [Fact]
        public void CopyIsDeepAndLeavesTheOriginalUntouched()
        {
            // Builds a rule with an application trigger, a time trigger, a duration and a codec,
            // so that each part can be checked in the copy.
            Rule rule = new Rule("Billing", eRuleType.RecordingRule) { MaxDurationSec = 600 };
            TriggerApplication app = new TriggerApplication { Name = "app", ApplicationTitle = "Billing", RequiresInputFocus = true };
            rule.Trigger1 = app;
            TriggerTime time = new TriggerTime { Name = "office" };
            time.SetStartTime(8, 0, 0);
            time.SetStopTime(17, 30, 0);
            rule.Trigger2 = time;
            rule.CaptureParams.FCC = (uint)eWorkstationCodec.H264;

            Rule copy = rule.Copy();
            TriggerApplication appCopy = Assert.IsType<TriggerApplication>(copy.Trigger1);
            TriggerTime timeCopy = Assert.IsType<TriggerTime>(copy.Trigger2);
            Assert.Equal("Billing", appCopy.ApplicationTitle);
            // StopWhenMinimized was never set, so the test expects it to be true by default and to
            // survive the copy.
            Assert.True(appCopy.RequiresInputFocus && appCopy.StopWhenMinimized);
            // SetStopTime keeps only the time of day, on DateTime's minimum date.
            Assert.Equal(new DateTime(1, 1, 1, 17, 30, 0), timeCopy.StopTime);
            Assert.Equal(600, copy.MaxDurationSec);

            // Changing the copy's trigger, time, codec and name leaves the original rule as it
            // was, which shows that the triggers and capture parameters are not shared.
            appCopy.ApplicationTitle = "Other";
            timeCopy.SetStartTime(9, 0, 0);
            copy.CaptureParams.FCC = 0;
            copy.Name = "Copy";
            Assert.Equal("Billing", app.ApplicationTitle);
            Assert.Equal(8, time.StartTime.Hour);
            Assert.Equal((uint)eWorkstationCodec.H264, rule.CaptureParams.FCC);
            // ToString returns the rule's name.
            Assert.Equal("Billing", rule.ToString());

            // A null CaptureParams or Trigger2 stays null in the copy.
            rule.CaptureParams = null;
            rule.Trigger2 = null;
            Assert.Null(rule.Copy().CaptureParams);
            Assert.Null(rule.Copy().Trigger2);
        }

        [Fact]
        public void EachTriggerCopiesItsOwnFields()
        {
            ITrigger[] triggers =
            {
                new TriggerRemote { Name = "remote" },
                new TriggerApplicationEx { Name = "ex", ApplicationTitle = "a", ApplicationTitleEnd = "b", RequiresInputFocusEnd = true },
                new TriggerKeyboard { Name = "keys", StartKey = 0x70, StartFlags = 1, StopKey = 0x71, StopFlags = 2 },
            };
            eTriggerType[] types = { eTriggerType.RemoteTrigger, eTriggerType.ApplicationTriggerEx, eTriggerType.KeyboardTrigger };
            // Each trigger type's Copy must return a new object with the same TriggerType and
            // Name.
            for (int i = 0; i < triggers.Length; i++)
            {
                ITrigger copy = triggers[i].Copy();
                Assert.NotSame(triggers[i], copy);
                Assert.Equal(types[i], copy.TriggerType);
                Assert.Equal(triggers[i].Name, copy.Name);
            }
            TriggerApplicationEx ex = (TriggerApplicationEx)triggers[1].Copy();
            Assert.Equal("b", ex.ApplicationTitleEnd);
            Assert.True(ex.RequiresInputFocusEnd);
            TriggerKeyboard keys = (TriggerKeyboard)triggers[2].Copy();
            // The keyboard trigger's start and stop keys and flags must come through unchanged and
            // in their own fields.
            Assert.Equal(new uint[] { 0x70, 1, 0x71, 2 }, new[] { keys.StartKey, keys.StartFlags, keys.StopKey, keys.StopFlags });
        }
    }

    public class ConfigurationRecordTests
    {
        /// <summary>
        /// Each case sets a raw flag value on the agent jdoe and expects the connection state the
        /// client reports for it.
        /// </summary>
        [Theory]
        [InlineData(0x11u, eConnectionState.Online)]
        [InlineData(0x3u, eConnectionState.InSession)]
        [InlineData(0x7u, eConnectionState.Recording)]
        [InlineData(0x1007u, eConnectionState.HA_Standby)]
        [InlineData(0x2A8u, eConnectionState.Offline)]
        public void ConnectionStateFollowsTheHighestPriorityBit(uint flags, eConnectionState expected)
        {
            TestConfigurator.Start("CFG-STATE");
            ConfiguratorServer.SetConnectionStateFlags("CFG-STATE", "jdoe", flags);
            ConfiguratorClient client = new ConfiguratorClient();
            UserPrivileges privileges = null;
            // The viewer account is enough to read agent records.
            client.Startup("CFG-STATE", "viewer", "view", ref privileges);
            Agent agent = null;
            AgentConfig config = null;
            List<Rule> rules = null;
            Assert.Equal(0u, client.GetAgentInfo("jdoe", ref agent, ref config, ref rules));
            Assert.Equal(expected, agent.ConnectionState);
        }

        [Fact]
        public void RecordsStartEmptyAndLicenceIsFilledAtOnce()
        {
            // Each bit ANDed with the union of the bits before it must give 0, which shows that no
            // two of the thirteen flags share a bit.
            uint[] bits = { ConStateBitFlag.cns_online, ConStateBitFlag.cns_ws_insession, ConStateBitFlag.cns_ws_recording, ConStateBitFlag.cns_disallowed, ConStateBitFlag.cns_ws_error, ConStateBitFlag.cns_ws_error_codec, ConStateBitFlag.cns_ws_error_desktop, ConStateBitFlag.cns_server_db_err, ConStateBitFlag.cns_server_volumechange, ConStateBitFlag.cns_ws_blanking, ConStateBitFlag.cns_ws_ts, ConStateBitFlag.cns_server_db_sql_err, ConStateBitFlag.cns_ws_ha_standby };
            uint all = ConStateBitFlag.cns_none;
            foreach (uint bit in bits)
            {
                Assert.Equal(0u, all & bit);
                all |= bit;
            }

            ScreenLoggerLicence licence = new ScreenLoggerLicence();
            // An empty licence prints a blank machine id and zero workstation counts.
            Assert.Equal("MId: S_WS:0 D_WS:0", licence.ToString());
            DateTime expiry = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The test expects the fourth and fifth numbers, 40 and 5, to show as the static and
            // dynamic workstation counts.
            licence.SetLicence("M-1", 2, 3, 40, 5, new Version(7, 1), expiry, false, 9, true, false, true, false, "<m/>");
            Assert.Equal("MId:M-1 S_WS:40 D_WS:5", licence.ToString());
            Assert.Equal(expiry, licence.ExpiryDateUTC);
            Assert.True(licence.AllowArchiving && licence.AllowMultiScreenRecording);
            Assert.False(licence.IsDemo || licence.AllowRemoteDesktopRecording || licence.AllowHighAvailabilityMode);

            UserInfo user = new UserInfo();
            // Neither a wrong password nor null authenticates the user. The privileges stay at no
            // access flags and an empty list of workstation names.
            user.Authenticate("wrong");
            user.Authenticate(null);
            Assert.False(user.IsAuthenticated);
            Assert.Equal(0u, user.Privileges.AccessFlags);
            Assert.Empty(user.Privileges.AuthorisedWorkstationNames);

            // A message built with a null notification keeps it null, reports type number 24 and
            // gives an empty workstation name rather than null.
            AppMessage message = new AppMessage(AppMessage.eAppMessageType.UpdateWorkstation, null);
            Assert.Equal(24, message.MessageTypeNr);
            Assert.Null(message.Notification);
            Assert.Equal("", message.WorkstationName);
            // TreeView and ComponentsDetails OR together to 5.
            Assert.Equal(5u, AppMessageTarget.TreeView | AppMessageTarget.ComponentsDetails);
            // Each new combo box item gets its own ID. An item made with a name and 3 is expected
            // to have an ID that is not valid.
            Assert.NotEqual(new ComboBoxItem().ID, new ComboBoxItem().ID);
            Assert.False(new ComboBoxItem("x", 3).ID.IsValid());
        }
    }
}
