/*
 * Describes one image: UTC timestamp, screen rectangle, key-frame and encryption flags, and a
 * position; Init resets them all, with the timestamp at the Unix epoch.
 */
using System;
using System.Drawing;

namespace VallaTra
{
    public struct ImageInformation
    {
        public DateTime TimeStampUCT;
        public Rectangle ScreenArea;
        public bool IsKeyFrame;
        public bool IsEncrypted;
        public uint Position;

        public void Init()
        {
            TimeStampUCT = SolvizaTime.Zero();
            ScreenArea = new Rectangle();
            IsKeyFrame = false;
            IsEncrypted = false;
            Position = 0;
        }
    }
}
