/*
 * Describes one recording: identifier, rule reference, UTC start and stop times, segment names,
 * byte size, first and last segment indices and a validity flag. Init gives version 1 and an empty
 * record that is not yet valid.
 */
using System;
using System.Collections.Generic;

namespace VallaTra
{
    public struct RecordingParams
    {
        public uint Version;
        public string RecordingID;
        public uint RuleReference;
        public DateTime StartTimeUTC;
        public DateTime StopTimeUTC;
        public List<string> SegmentNames;
        public ulong SizeBytes;
        public uint FirstSegmentStartIndex;
        public uint LastSegmentEndIndex;
        public bool IsValid;

        public void Init()
        {
            Version = 1;
            RecordingID = "";
            RuleReference = 0;
            StartTimeUTC = SolvizaTime.Zero();
            StopTimeUTC = SolvizaTime.Zero();
            // A new list is created here because a default struct holds null, so Add works on an
            // initialized record without a null check.
            SegmentNames = new List<string>();
            SizeBytes = 0;
            FirstSegmentStartIndex = 0;
            LastSegmentEndIndex = 0;
            IsValid = false;
        }
    }
}
