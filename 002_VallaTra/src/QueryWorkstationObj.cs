/*
 * Holds simple records for a workstation, a screen server and an agent: names, numeric state codes
 * and a 32-bit address value. Each Init sets the strings to empty and the numbers to zero.
 */
namespace VallaTra
{
    public struct Workstation
    {
        public string WorkstationName;
        public string ServerName;
        public string AgentUsername;
        public string SessionID;
        public uint CurrentIP;
        public uint State;

        /// <summary>
        /// Call this before use, because a default struct leaves these strings null.
        /// </summary>
        public void Init()
        {
            WorkstationName = "";
            ServerName = "";
            AgentUsername = "";
            SessionID = "";
            CurrentIP = 0;
            State = 0;
        }
    }

    public struct ScreenServer
    {
        public string ServerName;
        public uint State;

        public void Init()
        {
            ServerName = "";
            State = 0;
        }
    }

    public struct Agent
    {
        public string AgentUsername;

        public void Init()
        {
            AgentUsername = "";
        }
    }
}
