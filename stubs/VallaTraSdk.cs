// STAND-IN, compiled into VallaTra. It replaces the SDK's native client (Module1): the Win32 events
// it signals, its event observer and the screen servers' query service it reaches, none of which
// can be had here. Events are managed wait handles; the query service lives in this process, and
// QueryService below is its host side, through which the example and the tests start it under a
// configurator name and add the workstations, sessions and recordings the screen servers would
// hold. VallaTra.QueryEngine reaches it only through Module1 with its client id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using VallaTra;
using VallaTra.StandIn;

/// <summary>
/// The native observer's 0x1C8 bytes; it keeps the seven event handles it signals.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 0x1C8)]
internal struct EventObserver
{
	internal IntPtr NetworkOutage, WorkstationTrigger, WorkstationBlanking, WorkstationState, ScreenServerState, WorkstationLiveReq, WorkstationLiveData;
}

/// <summary>
/// The SDK client's id; it holds a handle to the client's session with the query service.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct ClientId
{
	internal IntPtr Session;
}

internal static unsafe class Module1
{
	internal const uint SC_ERR_NO_CONNECTION = 0xC0000FA2;
	internal const uint WAIT_FAILED = 0xFFFFFFFF;

	private class ClientSession
	{
		public Service Service;
		public uint Token;
	}

	public static void* @new(uint size)
	{
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	public static void delete(void* ptr, uint size)
	{
		Marshal.FreeHGlobal((IntPtr)ptr);
	}

	//---------------------------------------------------------------
	// Win32 events over managed wait handles
	//---------------------------------------------------------------
	public static void* CreateEventW(void* attributes, int manualReset, int initialState, char* name)
	{
		EventWaitHandle handle = new EventWaitHandle(initialState != 0, manualReset != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset);
		return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(handle));
	}

	private static EventWaitHandle Event(void* handle)
	{
		return (EventWaitHandle)GCHandle.FromIntPtr((IntPtr)handle).Target;
	}

	public static int SetEvent(void* handle)
	{
		return Event(handle).Set() ? 1 : 0;
	}

	public static int CloseHandle(void* handle)
	{
		GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)handle);
		((EventWaitHandle)gcHandle.Target).Close();
		gcHandle.Free();
		return 1;
	}

	public static void Sleep(uint milliseconds)
	{
		Thread.Sleep((int)milliseconds);
	}

	/// <summary>
	/// Waits for any one of the events (waitAll is not supported) and returns its index, 0x102 on
	/// timeout or WAIT_FAILED.
	/// </summary>
	public static uint WaitForMultipleObjects(uint count, void** handles, int waitAll, uint milliseconds)
	{
		try
		{
			WaitHandle[] events = new WaitHandle[count];
			for (int i = 0; i < count; i++)
			{
				events[i] = Event(handles[i]);
			}
			int index = WaitHandle.WaitAny(events, milliseconds == 0xFFFFFFFF ? Timeout.Infinite : (int)milliseconds);
			return index == WaitHandle.WaitTimeout ? 0x102u : (uint)index;
		}
		catch (Exception)
		{
			return WAIT_FAILED;
		}
	}

	public static EventObserver* ConstructEventObserver(EventObserver* observer)
	{
		*observer = new EventObserver();
		return observer;
	}

	public static void InitEventObserver(EventObserver* observer, void* networkOutage, void* workstationTrigger, void* workstationBlanking, void* workstationState, void* screenServerState, void* workstationLiveReq, void* workstationLiveData)
	{
		observer->NetworkOutage = (IntPtr)networkOutage;
		observer->WorkstationTrigger = (IntPtr)workstationTrigger;
		observer->WorkstationBlanking = (IntPtr)workstationBlanking;
		observer->WorkstationState = (IntPtr)workstationState;
		observer->ScreenServerState = (IntPtr)screenServerState;
		observer->WorkstationLiveReq = (IntPtr)workstationLiveReq;
		observer->WorkstationLiveData = (IntPtr)workstationLiveData;
	}

	//---------------------------------------------------------------
	// SDK client. The service answers at once, so no call runs into its timeout.
	//---------------------------------------------------------------
	public static uint SdkStartup(string configuratorName, string username, string password, int sdkPort, int serverPlaybackPort, ClientId** clientId, uint* token)
	{
		lock (QueryService.Sync)
		{
			Service service = QueryService.Find(configuratorName);
			if (service == null || (sdkPort == 0 ? QueryService.DefaultSdkPort : sdkPort) != service.SdkPort)
			{
				return SC_ERR_NO_CONNECTION;
			}
			// The playback port serves recordings' playback, which this service does not stand in for.
			ClientSession session = new ClientSession { Service = service, Token = ++service.LastToken };
			*clientId = (ClientId*)Marshal.AllocHGlobal(sizeof(ClientId));
			(*clientId)->Session = GCHandle.ToIntPtr(GCHandle.Alloc(session));
			*token = session.Token;
			return 0u;
		}
	}

	public static void SdkShutdown(ClientId* clientId, uint token)
	{
		GCHandle handle = GCHandle.FromIntPtr(clientId->Session);
		if (((ClientSession)handle.Target).Token == token)
		{
			handle.Free();
			Marshal.FreeHGlobal((IntPtr)clientId);
		}
	}

	/// <summary>The client's service, while it is still started; the caller holds the lock.</summary>
	private static uint Connected(ClientId* clientId, out Service service)
	{
		service = null;
		if (clientId != null)
		{
			service = ((ClientSession)GCHandle.FromIntPtr(clientId->Session).Target).Service;
			if (QueryService.Find(service.Name) == service)
			{
				return 0u;
			}
		}
		return SC_ERR_NO_CONNECTION;
	}

	/// <summary>A record of the client's service by its name or id; the caller holds the lock.</summary>
	private static uint Find<T>(ClientId* clientId, Func<Service, Dictionary<string, T>> table, string key, out Service service, out T stored)
	{
		stored = default(T);
		uint ret = Connected(clientId, out service);
		if (ret == 0 && (key == null || !table(service).TryGetValue(key, out stored)))
		{
			ret = (uint)eQueryError.QR_ERROR_OTHER;
		}
		return ret;
	}

	/// <summary>
	/// The sessions of one workstation that overlap [from, to], oldest first; a session still
	/// running has no end time.
	/// </summary>
	public static uint SdkQuerySessions(ClientId* clientId, DateTime fromUTC, DateTime toUTC, eSeatingType seatingType, string entityName, ref List<SessionParams> sessions, uint timeoutMs, uint maxItems)
	{
		lock (QueryService.Sync)
		{
			Service service;
			uint ret = Connected(clientId, out service);
			if (ret != 0 || seatingType != eSeatingType.LocalName)
			{
				return ret != 0 ? ret : (uint)eQueryError.QR_ERROR_OTHER;
			}
			sessions = service.Sessions.Values.Select(s => s.Session)
				.Where(s => string.Equals(s.EntityName, entityName, StringComparison.OrdinalIgnoreCase))
				.Where(s => s.BeginTimeUTC <= toUTC && (s.EndTimeUTC == SolvizaTime.Zero() || s.EndTimeUTC >= fromUTC))
				.OrderBy(s => s.BeginTimeUTC).Take((int)Math.Min(maxItems, int.MaxValue)).Select(QueryService.Copy).ToList();
			return 0u;
		}
	}

	public static uint SdkGetSessionInformation(ClientId* clientId, string sessionID, ref SessionParams session, ref List<SegmentEntry> segments, ref List<RecordingParams> recordings, ref List<ScreenRule> rules, uint timeoutMs)
	{
		lock (QueryService.Sync)
		{
			Service service;
			StoredSession stored;
			uint ret = Find(clientId, s => s.Sessions, sessionID, out service, out stored);
			if (ret == 0)
			{
				session = QueryService.Copy(stored.Session);
				List<StoredRecording> own = stored.Session.RecordingIDs.Select(id => service.Recordings[id]).ToList();
				recordings = own.Select(r => QueryService.Copy(r.Recording)).ToList();
				segments = own.SelectMany(r => r.Segments).ToList();
				rules = stored.Rules.Select(QueryService.Copy).ToList();
			}
			return ret;
		}
	}

	public static uint SdkGetWorkstationInformation(ClientId* clientId, string workstationName, ref Workstation workstation, uint timeoutMs)
	{
		lock (QueryService.Sync)
		{
			Service service;
			Workstation stored;
			uint ret = Find(clientId, s => s.Workstations, workstationName, out service, out stored);
			if (ret == 0)
			{
				workstation = stored;
			}
			return ret;
		}
	}

	public static uint SdkGetRecordingInformation(ClientId* clientId, string recordingID, ref RecordingParams recording, ref string sessionID, ref List<SegmentEntry> segments, ref uint fcc, uint timeoutMs)
	{
		lock (QueryService.Sync)
		{
			Service service;
			StoredRecording stored;
			uint ret = Find(clientId, s => s.Recordings, recordingID, out service, out stored);
			if (ret == 0)
			{
				recording = QueryService.Copy(stored.Recording);
				sessionID = stored.SessionID;
				segments = stored.Segments.ToList();
				fcc = stored.Segments.Count > 0 ? stored.Segments[0].FCC : 0u;
			}
			return ret;
		}
	}

	public static uint SdkDeleteRecording(ClientId* clientId, string recordingID, uint timeoutMs)
	{
		lock (QueryService.Sync)
		{
			Service service;
			StoredRecording stored;
			uint ret = Find(clientId, s => s.Recordings, recordingID, out service, out stored);
			if (ret == 0)
			{
				service.Recordings.Remove(recordingID);
				service.Sessions[stored.SessionID].Session.RecordingIDs.Remove(stored.Recording.RecordingID);
			}
			return ret;
		}
	}

	public static uint SdkDeleteSession(ClientId* clientId, string sessionID, uint timeoutMs)
	{
		lock (QueryService.Sync)
		{
			Service service;
			StoredSession stored;
			uint ret = Find(clientId, s => s.Sessions, sessionID, out service, out stored);
			if (ret == 0)
			{
				foreach (string recordingID in stored.Session.RecordingIDs)
				{
					service.Recordings.Remove(recordingID);
				}
				service.Sessions.Remove(sessionID);
			}
			return ret;
		}
	}
}

namespace VallaTra.StandIn
{
	internal class StoredSession
	{
		public SessionParams Session;
		public List<ScreenRule> Rules;
	}

	internal class StoredRecording
	{
		public RecordingParams Recording;
		public string SessionID;
		public List<SegmentEntry> Segments;
	}

	internal class Service
	{
		public string Name;
		public int SdkPort;
		public uint LastToken;
		public Dictionary<string, Workstation> Workstations = new Dictionary<string, Workstation>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, StoredSession> Sessions = new Dictionary<string, StoredSession>();
		public Dictionary<string, StoredRecording> Recordings = new Dictionary<string, StoredRecording>();
	}

	/// <summary>
	/// Host side of the in-process query service: the part the screen servers would play. Records
	/// are stored and handed out as copies.
	/// </summary>
	public static class QueryService
	{
		public const int DefaultSdkPort = 6000;

		internal static readonly object Sync = new object();
		private static readonly Dictionary<string, Service> _services = new Dictionary<string, Service>(StringComparer.OrdinalIgnoreCase);

		internal static Service Find(string configuratorName)
		{
			Service service;
			return configuratorName != null && _services.TryGetValue(configuratorName, out service) ? service : null;
		}

		/// <summary>Starts an empty service, replacing one started before under that name.</summary>
		public static void Start(string configuratorName, int sdkPort = DefaultSdkPort)
		{
			lock (Sync)
			{
				_services[configuratorName] = new Service { Name = configuratorName, SdkPort = sdkPort };
			}
		}

		public static void Stop(string configuratorName)
		{
			lock (Sync)
			{
				_services.Remove(configuratorName);
			}
		}

		public static void AddWorkstation(string configuratorName, Workstation workstation)
		{
			lock (Sync)
			{
				Find(configuratorName).Workstations[workstation.WorkstationName] = workstation;
			}
		}

		public static void AddSession(string configuratorName, SessionParams session, List<ScreenRule> rules)
		{
			lock (Sync)
			{
				session = Copy(session);
				session.RecordingIDs.Clear();
				Find(configuratorName).Sessions[session.SessionID] = new StoredSession { Session = session, Rules = (rules ?? new List<ScreenRule>()).Select(Copy).ToList() };
			}
		}

		/// <summary>
		/// Adds a recording to a session that was added before; its segment names come from the
		/// segments.
		/// </summary>
		public static void AddRecording(string configuratorName, string sessionID, RecordingParams recording, List<SegmentEntry> segments)
		{
			lock (Sync)
			{
				Service service = Find(configuratorName);
				recording = Copy(recording);
				recording.SegmentNames = segments.Select(s => s.SegmentName).ToList();
				service.Recordings[recording.RecordingID] = new StoredRecording { Recording = recording, SessionID = sessionID, Segments = segments.ToList() };
				service.Sessions[sessionID].Session.RecordingIDs.Add(recording.RecordingID);
			}
		}

		internal static SessionParams Copy(SessionParams session)
		{
			session.RecordingIDs = new List<string>(session.RecordingIDs ?? new List<string>());
			return session;
		}

		internal static RecordingParams Copy(RecordingParams recording)
		{
			recording.SegmentNames = new List<string>(recording.SegmentNames ?? new List<string>());
			return recording;
		}

		internal static ScreenRule Copy(ScreenRule rule)
		{
			rule.UpActions = new List<uint>(rule.UpActions ?? new List<uint>());
			rule.DownActions = new List<uint>(rule.DownActions ?? new List<uint>());
			return rule;
		}
	}
}
