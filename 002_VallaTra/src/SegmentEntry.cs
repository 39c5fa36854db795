/*
 * Describes one segment: name, UTC begin and end, capture area, the numeric settings IPS, FCC,
 * Quality and Flags, a frame count, and recording and metadata file names. Init sets version 1 and
 * empty values.
 */
using System;
using System.Drawing;

namespace VallaTra
{
    public struct SegmentEntry
    {
        public uint Version;
        public string SegmentName;
        public DateTime BeginTimeUTC;
        public DateTime EndTimeUTC;
        /// <summary>
        /// Typed as ValueType, so the Rectangle is boxed here and readers must cast it back to
        /// Rectangle.
        /// </summary>
        public ValueType CaptureRectangle;
        public uint IPS;
        public uint FCC;
        public uint Quality;
        public uint Flags;
        public uint FrameCount;
        public string RecordingFilename;
        public string MetaDataFilename;

        public void Init()
        {
            Version = 1;
            SegmentName = "";
            BeginTimeUTC = SolvizaTime.Zero();
            EndTimeUTC = SolvizaTime.Zero();
            IPS = 0;
            CaptureRectangle = new Rectangle();
            FCC = 0;
            Quality = 0;
            Flags = 0;
            FrameCount = 0;
            RecordingFilename = "";
            MetaDataFilename = "";
        }
    }
}
