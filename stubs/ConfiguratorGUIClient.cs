// STAND-IN, compiled into ConfiguratorAdaptor. It replaces the native ConfiguratorGUIClient that
// the adaptor links (Module1) and the Configurator server that client reaches over the network,
// neither of which can be had here. The server lives in this process: ConfiguratorServer below is
// its host side, through which the example and the tests start a configurator by name and register
// the users and components that the real screen servers, workstations and agents would report.
// ConfiguratorClient reaches it only through Module1 with its native pointer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ConfiguratorAdaptor;
using ConfiguratorAdaptor.StandIn;

/// <summary>
/// The native client's 32 bytes; the first eight hold a handle to its session with the server.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct ConfiguratorGUIClient
{
	internal IntPtr Session;
}

internal static unsafe class Module1
{
	internal const uint SC_ERR_NO_CONNECTION = 0xC0000FA2;
	/// <summary>Unknown user or wrong password; the workstation counts treat it as failure too.</summary>
	internal const uint SC_ERR_ACCESS_DENIED = 0xC0000FA5;
	internal const uint SC_ERR_UNKNOWN_NAME = 0xC0000FB0;

	private class ClientSession
	{
		public Server Server;
		public int SeenVersion;
	}

	/// <summary>A zeroed block, so a client that fcr never reached holds no session.</summary>
	public static void* @new(ulong size)
	{
		void* ptr = (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
		for (ulong i = 0; i < size; i++)
		{
			((byte*)ptr)[i] = 0;
		}
		return ptr;
	}

	/// <summary>Destroys the client in the block, ending its session, and frees the block.</summary>
	public static void delete(void* ptr, ulong size)
	{
		IntPtr session = ((ConfiguratorGUIClient*)ptr)->Session;
		if (session != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(session).Free();
		}
		Marshal.FreeHGlobal((IntPtr)ptr);
	}

	public static void fcq(void* ptr)
	{
		if (ptr != null)
		{
			Marshal.FreeHGlobal((IntPtr)ptr);
		}
	}

	public static int WSACleanup()
	{
		return 0;
	}

	public static void __ExceptionPtrCopy(void* dst, void* src)
	{
		Buffer.MemoryCopy(src, dst, 16, 16);
	}

	public static void __ExceptionPtrDestroy(void* ptr)
	{
	}

	public static void gbv(agent_config* dst, agent_config* src)
	{
		Buffer.MemoryCopy(src, dst, 168, 168);
	}

	public static void dey(agent_config* ptr)
	{
	}

	/// <summary>Constructs the client in place, not connected.</summary>
	public static ConfiguratorGUIClient* fcr(ConfiguratorGUIClient* client)
	{
		client->Session = GCHandle.ToIntPtr(GCHandle.Alloc(new ClientSession()));
		return client;
	}

	private static ClientSession Session(ConfiguratorGUIClient* client)
	{
		return (ClientSession)GCHandle.FromIntPtr(client->Session).Target;
	}

	/// <summary>The server this client is connected to, while that configurator is still started.</summary>
	private static Server Connected(ConfiguratorGUIClient* client)
	{
		Server server = Session(client).Server;
		return server != null && ConfiguratorServer.Find(server.Name) == server ? server : null;
	}

	public static uint Startup(ConfiguratorGUIClient* client, string configuratorName, string username, string password, uint* errorCode, uint* accessFlags)
	{
		lock (ConfiguratorServer.Sync)
		{
			ClientSession session = Session(client);
			session.Server = null;
			Server server = ConfiguratorServer.Find(configuratorName);
			if (server == null)
			{
				return SC_ERR_NO_CONNECTION;
			}
			Tuple<string, uint> user;
			if (username == null || !server.Users.TryGetValue(username, out user) || user.Item1 != password)
			{
				*errorCode = SC_ERR_ACCESS_DENIED;
				return 0u;
			}
			*accessFlags = user.Item2;
			session.Server = server;
			session.SeenVersion = server.Version;
			return 0u;
		}
	}

	public static void fcv(ConfiguratorGUIClient* client)
	{
		lock (ConfiguratorServer.Sync)
		{
			Session(client).Server = null;
		}
	}

	public static bool fcw(ConfiguratorGUIClient* client)
	{
		lock (ConfiguratorServer.Sync)
		{
			return Connected(client) != null;
		}
	}

	/// <summary>True once after any change to the components since this client last asked.</summary>
	public static bool fcx(ConfiguratorGUIClient* client)
	{
		lock (ConfiguratorServer.Sync)
		{
			Server server = Connected(client);
			ClientSession session = Session(client);
			if (server == null || session.SeenVersion == server.Version)
			{
				return false;
			}
			session.SeenVersion = server.Version;
			return true;
		}
	}

	public static uint fcy(ConfiguratorGUIClient* client)
	{
		return CountAssigned(client, eWorkstationLicenceType.StaticWorkstation);
	}

	public static uint fcz(ConfiguratorGUIClient* client)
	{
		return CountAssigned(client, eWorkstationLicenceType.DynamicWorkstation);
	}

	private static uint CountAssigned(ConfiguratorGUIClient* client, eWorkstationLicenceType licenceType)
	{
		lock (ConfiguratorServer.Sync)
		{
			Server server = Connected(client);
			if (server == null)
			{
				return SC_ERR_NO_CONNECTION;
			}
			return (uint)server.Workstations.Values.Select(c => (WorkstationConfig)c.Config).Count(c => c.IsAssigned && c.LicenceType == licenceType);
		}
	}

	/// <summary>
	/// Finds a component of the connected server; the caller holds the lock.
	/// </summary>
	private static uint Find(ConfiguratorGUIClient* client, Func<Server, Dictionary<string, Component>> table, string name, out Component component)
	{
		component = null;
		Server server = Connected(client);
		if (server == null)
		{
			return SC_ERR_NO_CONNECTION;
		}
		if (name == null || !table(server).TryGetValue(name, out component))
		{
			return SC_ERR_UNKNOWN_NAME;
		}
		return 0u;
	}

	/// <summary>
	/// Applies one change to a component of the connected server and counts it.
	/// </summary>
	private static uint Change(ConfiguratorGUIClient* client, Func<Server, Dictionary<string, Component>> table, string name, Action<Server, Component> change)
	{
		lock (ConfiguratorServer.Sync)
		{
			Component c;
			uint ret = Find(client, table, name, out c);
			if (ret == 0)
			{
				Server server = Connected(client);
				change(server, c);
				server.Version++;
			}
			return ret;
		}
	}

	private static uint Remove(ConfiguratorGUIClient* client, Func<Server, Dictionary<string, Component>> table, string name)
	{
		return Change(client, table, name, (server, c) => table(server).Remove(name));
	}

	// doRefresh: the in-process server keeps no cache, so there is nothing to refresh.
	public static uint GetScreenServerInfo(ConfiguratorGUIClient* client, string screenServerName, ref ScreenServer server, ref ScreenServerConfig config, ref ScreenServerSystemInfo sysInfo, bool doRefresh)
	{
		lock (ConfiguratorServer.Sync)
		{
			Component c;
			uint ret = Find(client, s => s.ScreenServers, screenServerName, out c);
			if (ret == 0)
			{
				server = ConfiguratorServer.Copy((ScreenServer)c.Record);
				config = ConfiguratorServer.Copy((ScreenServerConfig)c.Config);
				sysInfo = ConfiguratorServer.Copy((ScreenServerSystemInfo)c.SysInfo);
			}
			return ret;
		}
	}

	public static uint SetScreenServerConfig(ConfiguratorGUIClient* client, string screenServerName, ScreenServerConfig config, bool doRefresh)
	{
		return Change(client, s => s.ScreenServers, screenServerName, (server, c) =>
		{
			c.Config = ConfiguratorServer.Copy(config);
			((ScreenServer)c.Record).IsAssigned = config.IsAssigned;
		});
	}

	public static uint UnassignScreenServerWorkstations(ConfiguratorGUIClient* client, string screenServerName)
	{
		return Change(client, s => s.ScreenServers, screenServerName, (server, c) =>
		{
			foreach (Component ws in server.Workstations.Values)
			{
				WorkstationConfig config = (WorkstationConfig)ws.Config;
				if (string.Equals(config.ScreenServerName, screenServerName, StringComparison.OrdinalIgnoreCase))
				{
					config.IsAssigned = ((Workstation)ws.Record).IsAssigned = false;
					config.ScreenServerName = ((Workstation)ws.Record).ScreenServerName = "";
				}
			}
		});
	}

	public static uint RemoveScreenServer(ConfiguratorGUIClient* client, string screenServerName)
	{
		return Remove(client, s => s.ScreenServers, screenServerName);
	}

	public static uint GetAgentInfo(ConfiguratorGUIClient* client, string agentUsername, ref Agent agent, ref AgentConfig config, ref List<Rule> rules)
	{
		lock (ConfiguratorServer.Sync)
		{
			Component c;
			uint ret = Find(client, s => s.Agents, agentUsername, out c);
			if (ret == 0)
			{
				agent = ConfiguratorServer.Copy((Agent)c.Record);
				config = ConfiguratorServer.Copy((AgentConfig)c.Config);
				rules = c.Rules.ConvertAll(r => r.Copy());
			}
			return ret;
		}
	}

	public static uint SetAgentConfig(ConfiguratorGUIClient* client, AgentConfig config, bool doRefresh)
	{
		return Change(client, s => s.Agents, config.AgentUsername, (server, c) =>
		{
			c.Config = ConfiguratorServer.Copy(config);
			((Agent)c.Record).IsAssigned = config.IsAssigned;
		});
	}

	public static uint SetAgentRules(ConfiguratorGUIClient* client, string agentUsername, List<Rule> rules, bool doRefresh)
	{
		return SetRules(client, s => s.Agents, agentUsername, rules);
	}

	private static uint SetRules(ConfiguratorGUIClient* client, Func<Server, Dictionary<string, Component>> table, string name, List<Rule> rules)
	{
		return Change(client, table, name, (server, c) => c.Rules = rules.ConvertAll(r => r.Copy()));
	}

	public static uint RemoveAgent(ConfiguratorGUIClient* client, string agentUsername)
	{
		return Remove(client, s => s.Agents, agentUsername);
	}

	public static uint GetWorkstationInfo(ConfiguratorGUIClient* client, string workstationName, ref Workstation workstation, ref WorkstationConfig config, ref WorkstationSystemInfo sysInfo, ref List<Rule> rules)
	{
		lock (ConfiguratorServer.Sync)
		{
			Component c;
			uint ret = Find(client, s => s.Workstations, workstationName, out c);
			if (ret == 0)
			{
				workstation = ConfiguratorServer.Copy((Workstation)c.Record);
				config = ConfiguratorServer.Copy((WorkstationConfig)c.Config);
				sysInfo = ConfiguratorServer.Copy((WorkstationSystemInfo)c.SysInfo);
				rules = c.Rules.ConvertAll(r => r.Copy());
			}
			return ret;
		}
	}

	public static uint SetWorkstationConfig(ConfiguratorGUIClient* client, WorkstationConfig config, bool doRefresh)
	{
		return Change(client, s => s.Workstations, config.WorkstationName, (server, c) =>
		{
			c.Config = ConfiguratorServer.Copy(config);
			Workstation workstation = (Workstation)c.Record;
			workstation.IsAssigned = config.IsAssigned;
			workstation.ScreenServerName = config.ScreenServerName;
			workstation.LicenceType = config.LicenceType;
			workstation.DesktopIcon = config.DesktopIcon;
		});
	}

	public static uint SetWorkstationRules(ConfiguratorGUIClient* client, string workstationName, List<Rule> rules, bool doRefresh)
	{
		return SetRules(client, s => s.Workstations, workstationName, rules);
	}

	public static uint RemoveWorkstation(ConfiguratorGUIClient* client, string workstationName)
	{
		return Remove(client, s => s.Workstations, workstationName);
	}
}

namespace ConfiguratorAdaptor.StandIn
{
	internal class Component
	{
		public object Record;
		public object Config;
		public object SysInfo;
		public List<Rule> Rules = new List<Rule>();
	}

	internal class Server
	{
		public string Name;
		/// <summary>Counts the changes to the components, for HasComponentChanged.</summary>
		public int Version;
		public Dictionary<string, Tuple<string, uint>> Users = new Dictionary<string, Tuple<string, uint>>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, Component> Agents = new Dictionary<string, Component>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, Component> ScreenServers = new Dictionary<string, Component>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, Component> Workstations = new Dictionary<string, Component>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Host side of the in-process Configurator: the part that the real server and the components
	/// reporting to it would play. Records are stored and handed out as copies.
	/// </summary>
	public static class ConfiguratorServer
	{
		internal static readonly object Sync = new object();
		private static readonly Dictionary<string, Server> _servers = new Dictionary<string, Server>(StringComparer.OrdinalIgnoreCase);

		internal static Server Find(string configuratorName)
		{
			Server server;
			return configuratorName != null && _servers.TryGetValue(configuratorName, out server) ? server : null;
		}

		/// <summary>Starts an empty configurator under that name, replacing one started before.</summary>
		public static void Start(string configuratorName)
		{
			lock (Sync)
			{
				_servers[configuratorName] = new Server { Name = configuratorName };
			}
		}

		/// <summary>Clients connected to it lose their heartbeat.</summary>
		public static void Stop(string configuratorName)
		{
			lock (Sync)
			{
				_servers.Remove(configuratorName);
			}
		}

		public static void AddUser(string configuratorName, string username, string password, uint accessFlags)
		{
			lock (Sync)
			{
				Find(configuratorName).Users[username] = Tuple.Create(password, accessFlags);
			}
		}

		public static void AddAgent(string configuratorName, Agent agent, AgentConfig config)
		{
			Add(configuratorName, s => s.Agents, agent.AgentUsername, agent, config, null);
		}

		public static void AddScreenServer(string configuratorName, ScreenServer server, ScreenServerConfig config, ScreenServerSystemInfo sysInfo)
		{
			Add(configuratorName, s => s.ScreenServers, server.ScreenServerName, server, config, sysInfo);
		}

		public static void AddWorkstation(string configuratorName, Workstation workstation, WorkstationConfig config, WorkstationSystemInfo sysInfo)
		{
			Add(configuratorName, s => s.Workstations, workstation.WorkstationName, workstation, config, sysInfo);
		}

		private static void Add(string configuratorName, Func<Server, Dictionary<string, Component>> table, string name, object record, object config, object sysInfo)
		{
			lock (Sync)
			{
				Server server = Find(configuratorName);
				table(server)[name] = new Component { Record = Copy(record), Config = Copy(config), SysInfo = Copy(sysInfo) };
				server.Version++;
			}
		}

		/// <summary>
		/// What a component reports when its connection state changes; the name is looked up among
		/// the agents, screen servers and workstations. Returns false for an unknown name.
		/// </summary>
		public static bool SetConnectionStateFlags(string configuratorName, string componentName, uint connectionStateFlags)
		{
			lock (Sync)
			{
				Server server = Find(configuratorName);
				foreach (Dictionary<string, Component> table in new[] { server.Agents, server.ScreenServers, server.Workstations })
				{
					Component c;
					if (table.TryGetValue(componentName, out c))
					{
						c.Record.GetType().GetField("ConnectionStateFlags").SetValue(c.Record, connectionStateFlags);
						server.Version++;
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// A copy of a record: its fields, with lists copied item by item.
		/// </summary>
		internal static T Copy<T>(T source) where T : class
		{
			if (source == null || source is string)
			{
				return source;
			}
			object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
			foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				IList list = field.GetValue(source) as IList;
				if (list != null)
				{
					IList listCopy = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list)
					{
						listCopy.Add(Copy(item));
					}
					field.SetValue(copy, listCopy);
				}
			}
			return (T)copy;
		}
	}
}
