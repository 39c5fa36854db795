/*
 * Defines a rule made of two named triggers joined by an operator, with up and down lists of
 * numeric action codes. Init resets both triggers and creates empty lists.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VallaTra
{
    public struct TriggerBase
    {
        public string TriggerName;
        private eTriggerType TriggerType;
        private bool m_isTriggered;

        public void Init()
        {
            TriggerName = "";
            TriggerType = eTriggerType.none;
            m_isTriggered = false;
        }

        public override string ToString()
        {
            return TriggerName;
        }

        /// <summary>
        /// The MarshalAs attributes pass the flag across native interop as one byte instead of the
        /// default four-byte Win32 BOOL.
        /// </summary>
        public bool IsTriggered
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isTriggered; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isTriggered = value; }
        }
    }

    public struct ScreenRule
    {
        public string RuleName;
        public TriggerBase Trigger1;
        public TriggerBase Trigger2;
        public eTriggerOperator Operator;
        public List<uint> UpActions;
        public List<uint> DownActions;

        public void Init()
        {
            RuleName = "";
            // Init is called on the fields themselves, so each trigger is reset in place rather
            // than on a copy.
            Trigger1.Init();
            Trigger2.Init();
            Operator = eTriggerOperator.none;
            UpActions = new List<uint>();
            DownActions = new List<uint>();
        }
    }
}
