/*
 * Wraps the native configurator client held in m_pConfigGuiClient. Startup signs in and records
 * the connection state. Every other method passes that pointer and its arguments to the matching
 * Module1 call and returns the call's code, where 0 means success. The Get...Info methods fill
 * their ref arguments and, only when the call succeeds, derive ConnectionState from the raw
 * ConnectionStateFlags through Utils.GetConnectionState. Each method ends with GC.KeepAlive(this),
 * so this object stays reachable until the native call on its pointer has returned.
 */
using System;
using System.Collections.Generic;

namespace ConfiguratorAdaptor
{
	public partial class ConfiguratorClient
	{
		/// <summary>
		/// Connects to the configurator and signs the user in. Returns 0 on success, else the
		/// connection or sign-in code; privileges receives what the configurator grants.
		/// </summary>
		public unsafe uint Startup(string configuratorName, string username, string password, ref UserPrivileges privileges)
		{
			// Both outputs start at 0 because the in-process Module1.Startup does not always write
			// them. An unknown configurator leaves both untouched, and a refused sign-in writes
			// only errorCode.
			uint errorCode = 0u;
			uint accessFlags = 0u;
			m_dwStartupConnectionCode = Module1.Startup(m_pConfigGuiClient, configuratorName, username, password, &errorCode, &accessFlags);
			m_dwStartupErrorCode = errorCode;
			// A nonzero connection code takes precedence over the sign-in code. For example, a
			// configurator that is found but refuses the password gives connection code 0 and
			// error code 0xC0000FA5, so num is 0xC0000FA5. An unknown configurator gives
			// 0xC0000FA2, whatever errorCode holds.
			uint num = (m_dwStartupConnectionCode != 0) ? m_dwStartupConnectionCode : m_dwStartupErrorCode;
			// The name is stored even when the sign-in fails.
			m_ConfiguratorName = configuratorName;
			m_IsConnected = num == 0;
			// privileges is replaced only on success. On failure the caller's value, which may be
			// null, is left as passed.
			if (m_IsConnected)
			{
				privileges = new UserPrivileges();
				privileges.AccessFlags = accessFlags;
			}
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint GetScreenServerInfo(string screenServerName, ref ScreenServer server, ref ScreenServerConfig config, ref ScreenServerSystemInfo sysInfo, bool doRefresh)
		{
			uint num = Module1.GetScreenServerInfo(m_pConfigGuiClient, screenServerName, ref server, ref config, ref sysInfo, doRefresh);
			if (num == 0)
			{
				// ConnectionState is derived only on success, because a failed lookup does not
				// fill server.
				server.ConnectionState = Utils.GetConnectionState(server.ConnectionStateFlags);
			}
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint SetScreenServerConfig(string screenServerName, ScreenServerConfig config, bool doRefresh)
		{
			uint num = Module1.SetScreenServerConfig(m_pConfigGuiClient, screenServerName, config, doRefresh);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint UnassignScreenServerWorkstations(string screenServerName)
		{
			uint num = Module1.UnassignScreenServerWorkstations(m_pConfigGuiClient, screenServerName);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint RemoveScreenServer(string screenServerName)
		{
			uint num = Module1.RemoveScreenServer(m_pConfigGuiClient, screenServerName);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint GetAgentInfo(string agentUsername, ref Agent agent, ref AgentConfig config, ref List<Rule> rules)
		{
			// On success, rules is replaced by a copy of the stored list, not appended to.
			uint num = Module1.GetAgentInfo(m_pConfigGuiClient, agentUsername, ref agent, ref config, ref rules);
			if (num == 0)
			{
				agent.ConnectionState = Utils.GetConnectionState(agent.ConnectionStateFlags);
			}
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint SetAgentConfig(AgentConfig config, bool doRefresh)
		{
			uint num = Module1.SetAgentConfig(m_pConfigGuiClient, config, doRefresh);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint SetAgentRules(string agentUsername, List<Rule> rules, bool doRefresh)
		{
			uint num = Module1.SetAgentRules(m_pConfigGuiClient, agentUsername, rules, doRefresh);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint RemoveAgent(string agentUsername)
		{
			uint num = Module1.RemoveAgent(m_pConfigGuiClient, agentUsername);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint GetWorkstationInfo(string workstationName, ref Workstation workstation, ref WorkstationConfig config, ref WorkstationSystemInfo sysInfo, ref List<Rule> rules)
		{
			uint num = Module1.GetWorkstationInfo(m_pConfigGuiClient, workstationName, ref workstation, ref config, ref sysInfo, ref rules);
			if (num == 0)
			{
				workstation.ConnectionState = Utils.GetConnectionState(workstation.ConnectionStateFlags);
			}
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint SetWorkstationConfig(WorkstationConfig config, bool doRefresh)
		{
			uint num = Module1.SetWorkstationConfig(m_pConfigGuiClient, config, doRefresh);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint SetWorkstationRules(string workstationName, List<Rule> rules, bool doRefresh)
		{
			uint num = Module1.SetWorkstationRules(m_pConfigGuiClient, workstationName, rules, doRefresh);
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint RemoveWorkstation(string workstationName)
		{
			uint num = Module1.RemoveWorkstation(m_pConfigGuiClient, workstationName);
			GC.KeepAlive(this);
			return num;
		}
	}
}
