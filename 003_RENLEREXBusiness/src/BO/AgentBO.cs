/*
 * Wraps one agent record held by the Configurator singleton. The constructor that takes a username
 * loads the agent, its config and its rule list in one call and stores whether that worked in
 * Exists. Each save method and Delete first checks Exists and the current user's rights, then
 * sends the held data back. A non-zero return code becomes a logged error and a false result. Rule
 * edits change only the in-memory list inherited from BO, so SaveRules must be called afterwards
 * to persist them. Assign and Unassign are shorthands for SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ConfiguratorAdaptor;
using RENLEREX.Common;

namespace RENLEREX.Business.BO
{
    [Serializable()]
    public class AgentBO : BO
    {
        /// <summary>
        /// Both start as default objects and are passed by ref in Load, where GetAgentInfo can
        /// replace them; until a load succeeds, the read-only properties reflect these defaults.
        /// </summary>
        Agent _agent = new Agent();
        AgentConfig _config = new AgentConfig();

        public string AgentUsername { get { return _agent.AgentUsername; } }
        public string AgentFullName { get { return _agent.AgentFullName; } }
        public bool IsAssigned { get { return _config.IsAssigned; } }
        public uint ConnectionStateFlags { get { return _agent.ConnectionStateFlags; } }
        public eConnectionState ConnectionState { get { return _agent.ConnectionState; } }
        public AgentConfig Config { get { return _config; } }
        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it are what SaveRules
        /// sends.
        /// </summary>
        public List<Rule>  Rules { get { return _rules; } }

        public string WorkstationName { get { return _agent.WorkstationName; } }

        public string AgentUserAndFullName
        {
            get
            {
                // Gives "username (full name)" when IsValid accepts the full name, otherwise the
                // username alone.
                if (AgentFullName.IsValid()) return AgentUsername + " (" + AgentFullName + ")";
                else return AgentUsername;
            }
        }

        


        public AgentBO() { }

        public AgentBO(string agentUsername)
        {
            // Exists stays false when IsValid rejects the name or the load fails, and then every
            // save method and Delete returns false.
            if (agentUsername.IsValid()) Exists = Load(agentUsername);
        }

        /// <summary>
        /// Calling Load directly does not update Exists; only the constructor sets it. Any
        /// exception thrown by the Configurator is logged and reported as false.
        /// </summary>
        public bool Load(string agentUsername)
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            bool retVal = false;

            try
            {
                uint retCode = Configurator.GetAgentInfo(agentUsername, ref _agent, ref _config, ref _rules);
                if (retCode != 0)
                {
                    // The code is printed as eight hex digits, so a return code of 5 appears as
                    // 0x00000005.
                    LogError("Failed to load agent [" + agentUsername + "], error: 0x"+retCode.ToString("X8"), method);
                }
                else
                {
                    retVal = true;
                }
            }
            catch (Exception e) { LogException(e, method); }

            return retVal;
        }

        public bool SaveConfig(bool isAssigned)
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            if (!Exists) return false;
            if (!Configurator.UserMayEditConfig())
            {
                LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString(), null);
                return false;
            }

            try
            {
                // The flag is set before the save, so after a failed save the in-memory config
                // still holds the new value.
                _config.IsAssigned = isAssigned;
                uint retCode = Configurator.SetAgentConfig(_config, false);
                if (retCode != 0)
                    LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, retCode.ToString("X8")), method);
                else
                    return true;
            }
            catch (Exception e) { LogException(e, method); }

            return false;
        }

        public bool SaveRules()
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            if (!Exists) return false;
            if (!Configurator.UserMayEditConfig())
            {
                LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString(), null);
                return false;
            }

            try
            {
                // Sends the whole current rule list for this agent, including edits made through
                // AddRule, RemoveRule and ReplaceRule.
                uint retCode = Configurator.SetAgentRules(AgentUsername, _rules, false);
                if (retCode != 0)
                    LogError(string.Format("Failed to save {0} rules, error: 0x{1}", this, retCode.ToString("X8")), method);
                else
                    return true;
            }
            catch (Exception e) { LogException(e, method); }

            return false;
        }

        public bool Delete()
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            if (!Exists) return false;
            // Delete needs a separate privilege, the SAF_REMOVE bit of the user's access flags,
            // rather than UserMayEditConfig.
            if ((Configurator.User.Privileges.AccessFlags & (uint)eAccessFlags.SAF_REMOVE) == 0)
            {
                LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString(), null);
                return false;
            }

            try
            {
                // Removal is tried only when the connection state captured at load time is
                // Offline; the state is not refreshed here.
                if (ConnectionState == eConnectionState.Offline)
                {
                    uint retCode = Configurator.RemoveAgent(AgentUsername);
                    if (retCode != 0)
                        LogError(string.Format("Failed to delete {0}, error: 0x{1}", this, retCode.ToString("X8")), method);
                    else
                        return true;
                }
                else
                {
                    LogError(string.Format("Cannot delete {0}, it is still connected!", this), method);
                }
            }
            catch (Exception e) { LogException(e, method); }

            return false;
        }

        /// <summary>
        /// These public methods forward to BO's protected rule helpers so callers can edit the rule
        /// list; none of them saves anything.
        /// </summary>
        public Rule GetRule(string ruleName)
        {
            return base.GetRule(ruleName);
        }

        public Rule GetRule(string ruleName, ref int index)
        {
            return base.GetRule(ruleName, ref index);
        }

        public void AddRule(Rule newRule)
        {
            base.AddRule(newRule);
        }

        public void RemoveRule(string ruleName)
        {
            base.RemoveRule(ruleName);
        }

        public void ReplaceRule(string ruleName, Rule newRule)
        {
            base.ReplaceRule(ruleName, newRule);
        }


        public override string ToString()
        {
            return AgentUsername + " [" + AgentFullName + "]";
        }


        /// <summary>
        /// Unassign and Assign are SaveConfig(false) and SaveConfig(true), with the same checks and
        /// logging.
        /// </summary>
        public bool Unassign()
        {
            return SaveConfig(false);
        }
        public bool Assign()
        {
            return SaveConfig(true);
        }

        
    }
}
