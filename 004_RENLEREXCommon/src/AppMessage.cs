/*
 * Defines a message passed around the application. It carries a numeric message type, optional
 * agent, screen server, workstation and notification text, and a bit mask of the views it is aimed
 * at. AppMessageTarget supplies the bit values for that mask, and they can be ORed together; for
 * example TreeView | ComponentsDetails gives 5.
 */
using System;

namespace RENLEREX.Common
{
    public class AppMessage
    {

        /// <summary>
        /// Members take the values 0, 1, 2 and so on in declaration order, and messages store that
        /// number as an int, so inserting or reordering members changes what an existing number
        /// means.
        /// </summary>
        public enum eAppMessageType
        {
            Void,
            AsyncOnceOffInits,
            ResetViews,
            RebuildViews,
            RefreshStatus,
            UpdateDisplay,
            ShowStatus,
            FindRecording,
            ShowPlayer,
            HidePlayer,
            NotifyInformation,
            NotifyWarning,
            NotifyError,
            ConfiguratorConnect,
            ConfiguratorDisconnect,
            VerifyConnection,
            SignIn,
            LoadSettings,
            SelectSystem,
            SelectAgent,
            SelectScreenServer,
            SelectWorkstation,
            UpdateAgent,
            UpdateScreenServer,
            UpdateWorkstation,
            AddAgent,
            AddScreenServer,
            AddWorkstation,
            RemoveAgent,
            RemoveScreenServer,
            RemoveWorkstation,
            TreeAssignAgent,
            TreeUnassignAgent,
            TreeAssignScreenServer,
            TreeUnassignScreenServer,
            TreeAssignWorkstation,
            TreeUnassignWorkstation,
            AcceptPreferences
        }

        /// <summary>
        /// The parameterless constructor leaves this at 0, which is the Void member.
        /// </summary>
        public int MessageTypeNr;
        /// <summary>
        /// Bit mask built from the AppMessageTarget values; 0 sets no view bit.
        /// </summary>
        public UInt32 TargetDisplayFlags;
        public string AgentUsername;
        public string ScreenServerName;
        public string WorkstationName;
        public string Notification;

        /// <summary>
        /// All text fields start as empty strings rather than null.
        /// </summary>
        public AppMessage()
        {
            TargetDisplayFlags = 0;
            AgentUsername = "";
            ScreenServerName = "";
            WorkstationName = "";
            Notification = "";
        }
        public AppMessage(eAppMessageType type)
        {
            TargetDisplayFlags = 0;
            MessageTypeNr = (int)type;
            AgentUsername = "";
            ScreenServerName = "";
            WorkstationName = "";
            Notification = "";
        }
        public AppMessage(eAppMessageType type, string notification)
        {
            TargetDisplayFlags = 0;
            MessageTypeNr = (int)type;
            AgentUsername = "";
            ScreenServerName = "";
            WorkstationName = "";
            Notification = notification;
        }
    }

    public class AppMessageTarget
    {
        private UInt32 _flags;
        public UInt32 Target
        {
            get { return _flags; }
            set { _flags = value; }
        }
        /// <summary>
        /// The constructor is private, so the class cannot be created from outside; the public
        /// static bit values are used directly.
        /// </summary>
        private AppMessageTarget()
        {
            _flags = 0;
        }
        public static UInt32 TreeView = 1;
        public static UInt32 SearchView = 2;
        public static UInt32 ComponentsDetails = 4;
    }


}
