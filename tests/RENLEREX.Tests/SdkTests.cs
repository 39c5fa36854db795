/*
 * Tests the VallaTra record types and the millisecond time helpers. One test checks that Init on
 * each record resets it to defaults, with every time field checked set to the UTC Unix epoch.
 * Another pins which session flags count as a lock. The last checks that values convert between
 * milliseconds since the epoch and UTC DateTime in both directions.
 */
using System;
using System.Drawing;
using VallaTra;
using Xunit;

namespace RENLEREX.Tests
{
    public class SdkRecordTests
    {
        [Fact]
        public void InitGivesEmptyRecordsAtTheEpoch()
        {
            // Init is expected to put each time field here, so this is the baseline for every time
            // assertion below.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            SessionParams session = new SessionParams();
            session.Init();
            Assert.Equal(1u, session.Version);
            Assert.Equal(epoch, session.BeginTimeUTC);
            Assert.Equal(eSeatingType.none, session.SeatingType);
            Assert.Empty(session.RecordingIDs);

            RecordingParams recording = new RecordingParams();
            recording.Init();
            Assert.Equal(epoch, recording.StopTimeUTC);
            Assert.Empty(recording.SegmentNames);
            Assert.False(recording.IsValid);

            SegmentEntry segment = new SegmentEntry();
            segment.Init();
            // The cast makes the comparison use Rectangle equality against an empty rectangle.
            Assert.Equal(new Rectangle(), (Rectangle)segment.CaptureRectangle);
            Assert.Equal("", segment.MetaDataFilename);

            ScreenRule rule = new ScreenRule { RuleName = "r" };
            rule.Trigger1.TriggerName = "t";
            rule.Trigger1.IsTriggered = true;
            TriggerBase copy = rule.Trigger1;
            copy.IsTriggered = false;
            Assert.True(rule.Trigger1.IsTriggered);
            rule.Init();
            // After Init the trigger prints as an empty string, which shows its name was cleared.
            Assert.Equal("", rule.Trigger1.ToString());
            Assert.False(rule.Trigger1.IsTriggered);
            Assert.Equal(eTriggerOperator.none, rule.Operator);
            Assert.Empty(rule.UpActions);

            ScreenLoggerLicense licence = new ScreenLoggerLicense();
            licence.Init();
            Assert.Equal(4u, licence.Version);
            Assert.Equal(new Version(0, 0), licence.SoftwareVersion);
            Assert.Equal(epoch, licence.ExpiryDateUTC);

            ImageInformation image = new ImageInformation();
            image.Init();
            Assert.Equal(epoch, image.TimeStampUCT);
            Workstation workstation = new Workstation();
            workstation.Init();
            Assert.Equal("", workstation.SessionID);
        }

        [Fact]
        public void ASessionIsLockedByAnyOfTheFourLocks()
        {
            SessionParams session = new SessionParams();
            session.Init();
            Assert.False(session.IsLocked());
            // Each of the four lock flags must lock the session when it is the only bit set.
            foreach (eSessionFlags flag in new[] { eSessionFlags.locked_by_user, eSessionFlags.locked_by_system, eSessionFlags.locked_by_supervisor, eSessionFlags.locked_by_sync })
            {
                session.Flags = (uint)flag;
                Assert.True(session.IsLocked());
            }
            // Only the bits in 0xF0 are set here, and the session must still be unlocked, so
            // IsLocked does not treat just any nonzero flags as a lock.
            session.Flags = 0xF0;
            Assert.False(session.IsLocked());
        }

        [Fact]
        public void SolvizaTimeConvertsBothWays()
        {
            // 1500 ms after the epoch is 00:00:01.500 UTC on 1 January 1970.
            DateTime t = 1500L.New();
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, 500, DateTimeKind.Utc), t);
            Assert.Equal(1500.0, t.ToMilliseconds());
            // Values before the epoch convert both ways as well.
            Assert.Equal(-1000.0, (-1000L).New().ToMilliseconds());
            // A fractional input of 1.6 comes back as 2.0 rather than 1.0, so it is rounded to the
            // nearest millisecond.
            Assert.Equal(2.0, 1.6.New().ToMilliseconds());

            // The arguments after the year are month, day, hour, minute, second and millisecond,
            // and the result is of kind Utc.
            DateTime utc = 2024.New(1, 5, 9, 30, 15, 250);
            Assert.Equal(DateTimeKind.Utc, utc.Kind);
            Assert.Equal(utc, utc.ToMilliseconds().New());
            Assert.Equal(new DateTime(2024, 1, 5, 9, 30, 15, DateTimeKind.Utc), 2024.New(1, 5, 9, 30, 15));
            // Parts that are left out default to zero.
            Assert.Equal(new DateTime(2024, 1, 5, 0, 0, 0, DateTimeKind.Utc), 2024.New(1, 5));

            DateTime local = new DateTime(2024, 1, 5, 9, 30, 0, DateTimeKind.Local);
            // New keeps the clock reading (hour 9) and only relabels it as UTC, while
            // NewFromLocaltime on the next lines converts the instant.
            Assert.Equal(9, local.New().Hour);
            Assert.Equal(DateTimeKind.Utc, local.New().Kind);
            Assert.Equal(local.ToUniversalTime(), local.NewFromLocaltime());
            // The five-second window allows for time passing between the two clock reads.
            Assert.True((SolvizaTime.Now() - DateTime.UtcNow).Duration() < TimeSpan.FromSeconds(5));
        }
    }
}
