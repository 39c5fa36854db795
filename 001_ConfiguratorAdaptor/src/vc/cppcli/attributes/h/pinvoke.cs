/*
 * Defines the managed data types used to describe a screen-recording deployment: licence, users,
 * triggers, rules, and the configurator, screen server, workstation and agent records and their
 * search filters. It also holds marshaling helpers in the msclr.interop and std namespaces.
 * ConfiguratorClient owns one native ConfiguratorGUIClient pointer, created in its constructor and
 * passed to Module1 calls by each query method. Its cached connection flag is refreshed by
 * VerifyHeartBeat and cleared by Shutdown, and the native object is freed on explicit Dispose.
 * Utils.GetConnectionState reduces a bit word laid out like ConStateBitFlag to a single
 * eConnectionState.
 */
using System.Runtime.CompilerServices;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using ConfiguratorAdaptor;

namespace vc.cppcli.attributes.h
{
	/// <summary>
	/// Marker attribute that may be applied to the assembly many times; the constructor ignores its
	/// string argument, so nothing is stored.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}

namespace msclr.interop
{
	/// <summary>
	/// Base class for the marshaling nodes below; it carries only a static flag, initialised to
	/// true, and an empty constructor.
	/// </summary>
	internal class context_node_base
	{
		public static bool _Needs_Context = true;

		public context_node_base()
		{
		}
	}

	/// <summary>
	/// Holds a native byte buffer pointer that is handed to Module1.fcq when the node is disposed.
	/// </summary>
	internal class char_buffer_node : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void DisposeManaged()
		{
			Module1.fcq((void*)_ptr);
			// Keeps this object reachable until the native call has returned, so the finalizer
			// cannot run while _ptr is still in use.
			GC.KeepAlive(this);
		}

		private unsafe void ReleaseBuffer()
		{
			Module1.fcq((void*)_ptr);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// A_0 is true for explicit disposal; the false branch reaches the same Module1.fcq
			// call through ReleaseBuffer, so the buffer is passed on in both cases.
			if (A_0)
			{
				Module1.fcq((void*)_ptr);
				GC.KeepAlive(this);
			}
			else
			{
				ReleaseBuffer();
			}
		}

		/// <summary>
		/// Runs the explicit-disposal path and then stops the garbage collector from finalizing
		/// this node a second time.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	internal class wide_string_node : context_node_base, IDisposable
	{
		private nint _ip;

		/// <summary>
		/// Copies the managed string into unmanaged memory as UTF-16 and writes the resulting
		/// pointer into the caller's slot. The caller's char* stays valid only until this node is
		/// disposed. A null string yields IntPtr.Zero, which ReleaseString then skips.
		/// </summary>
		public unsafe wide_string_node(char** _to_object, string _from_object)
		{
			nint ptr = Marshal.StringToHGlobalUni(_from_object);
			_ip = ptr;
			*_to_object = (char*)((IntPtr)_ip).ToPointer();
		}

		private void DisposeManaged()
		{
			ReleaseString();
		}

		/// <summary>
		/// Frees the unmanaged copy only when a pointer was actually allocated, so a node built
		/// from a null string frees nothing.
		/// </summary>
		private void ReleaseString()
		{
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// Both branches release the string the same way; there is no managed state to tear
			// down separately.
			if (A_0)
			{
				ReleaseString();
			}
			else
			{
				ReleaseString();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Collects the objects created while marshaling so that they all live until this context is
	/// disposed.
	/// </summary>
	internal class marshal_context : IDisposable
	{
		/// <summary>
		/// The list is readonly, so the collection itself cannot be replaced. Entries that are not
		/// IDisposable may sit in it and are skipped during clean-up.
		/// </summary>
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		/// <summary>
		/// Disposes entries in insertion order, first to last. Entries stay in the list afterwards,
		/// so calling this again would dispose them again.
		/// </summary>
		private void CleanUpAll()
		{
			LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IDisposable disposable = enumerator.Current as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// Clean-up runs only on explicit disposal; the finalizer path (A_0 false) does nothing
			// here.
			if (A_0)
			{
				CleanUpAll();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

namespace std
{
	/// <summary>
	/// Opaque 16-byte native layout. Only one 8-byte field is declared; the StructLayout Size pads
	/// the struct to the full 16 bytes the native side expects.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	[NativeCppClass]
	internal struct exception_ptr
	{
		private long _data;

		[SpecialName]
		public unsafe static void Copy(exception_ptr* A_0, exception_ptr* A_1)
		{
			// A null destination skips the copy entirely rather than passing null to the native
			// helper.
			if (A_0 != null)
			{
				Module1.__ExceptionPtrCopy((void*)A_0, (void*)A_1);
			}
		}

		[SpecialName]
		public unsafe static void Destroy(exception_ptr* A_0)
		{
			Module1.__ExceptionPtrDestroy((void*)A_0);
		}
	}

	/// <summary>
	/// Native placeholder type with no data, so its Copy has nothing to transfer and is empty.
	/// </summary>
	[NativeCppClass]
	internal struct empty_struct
	{
		[SpecialName]
		public unsafe static void Copy(empty_struct* A_0, empty_struct* A_1)
		{
		}
	}
}

namespace vc.cppcli.attributes.f
{
	/// <summary>
	/// Second marker attribute of the same shape in a different namespace; its argument is likewise
	/// discarded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}

namespace ConfiguratorAdaptor
{
	/// <summary>
	/// Each property is a single-bit mask and a distinct power of two from 1 up to 4096, with
	/// cns_none as 0. Masks combine with | and are tested with &amp;; for example, online plus
	/// recording is 1 | 4 = 5. Utils.GetConnectionState tests the same bit values 4096, 4, 2 and 1.
	/// </summary>
	public class ConStateBitFlag
	{
		public static uint cns_none
		{
			get
			{
				return 0u;
			}
		}

		public static uint cns_online
		{
			get
			{
				return 1u;
			}
		}

		public static uint cns_ws_insession
		{
			get
			{
				return 2u;
			}
		}

		public static uint cns_ws_recording
		{
			get
			{
				return 4u;
			}
		}

		public static uint cns_disallowed
		{
			get
			{
				return 8u;
			}
		}

		public static uint cns_ws_error
		{
			get
			{
				return 16u;
			}
		}

		public static uint cns_ws_error_codec
		{
			get
			{
				return 32u;
			}
		}

		public static uint cns_ws_error_desktop
		{
			get
			{
				return 64u;
			}
		}

		public static uint cns_server_db_err
		{
			get
			{
				return 128u;
			}
		}

		public static uint cns_server_volumechange
		{
			get
			{
				return 256u;
			}
		}

		public static uint cns_ws_blanking
		{
			get
			{
				return 512u;
			}
		}

		public static uint cns_ws_ts
		{
			get
			{
				return 1024u;
			}
		}

		public static uint cns_server_db_sql_err
		{
			get
			{
				return 2048u;
			}
		}

		public static uint cns_ws_ha_standby
		{
			get
			{
				return 4096u;
			}
		}
	}

	/// <summary>
	/// Licence values are read-only to callers. SetLicence is the only way to change them, and it
	/// overwrites every field at once.
	/// </summary>
	public class ScreenLoggerLicence
	{
		private string _MachineId;

		private uint _Schema;

		private uint _ScreenServerCount;

		private uint _StaticWorkstationCount;

		private uint _DynamicWorkstationCount;

		private Version _SoftwareVersion;

		private DateTime _ExpiryDateUTC;

		private bool _IsDemo;

		private uint _FeatureFlags;

		private bool _AllowArchiving;

		private bool _AllowRemoteDesktopRecording;

		private bool _AllowMultiScreenRecording;

		private bool _AllowHighAvailabilityMode;

		private string _MachineInformationXML;

		public string MachineId
		{
			get
			{
				return _MachineId;
			}
		}

		public uint Schema
		{
			get
			{
				return _Schema;
			}
		}

		public uint ScreenServerCount
		{
			get
			{
				return _ScreenServerCount;
			}
		}

		public uint StaticWorkstationCount
		{
			get
			{
				return _StaticWorkstationCount;
			}
		}

		public uint DynamicWorkstationCount
		{
			get
			{
				return _DynamicWorkstationCount;
			}
		}

		public Version SoftwareVersion
		{
			get
			{
				return _SoftwareVersion;
			}
		}

		public DateTime ExpiryDateUTC
		{
			get
			{
				return _ExpiryDateUTC;
			}
		}

		public bool IsDemo
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _IsDemo;
			}
		}

		public uint FeatureFlags
		{
			get
			{
				return _FeatureFlags;
			}
		}

		public bool AllowArchiving
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _AllowArchiving;
			}
		}

		public bool AllowRemoteDesktopRecording
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _AllowRemoteDesktopRecording;
			}
		}

		public bool AllowMultiScreenRecording
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _AllowMultiScreenRecording;
			}
		}

		public bool AllowHighAvailabilityMode
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _AllowHighAvailabilityMode;
			}
		}

		public string MachineInformationXML
		{
			get
			{
				return _MachineInformationXML;
			}
		}

		/// <summary>
		/// Stores each argument as given, with no validation or range checks, so null strings or a
		/// null Version are kept as they are.
		/// </summary>
		public void SetLicence(string machineId, uint schema, uint screenServerCount, uint staticWorkstationCount, uint dynamicWorkstationCount, Version softwareVersion, DateTime expiryDateUTC, [MarshalAs(UnmanagedType.U1)] bool isDemo, uint featureFlags, [MarshalAs(UnmanagedType.U1)] bool allowArchiving, [MarshalAs(UnmanagedType.U1)] bool allowRemoteDesktopRecording, [MarshalAs(UnmanagedType.U1)] bool allowMultiScreenRecording, [MarshalAs(UnmanagedType.U1)] bool allowHighAvailabilityMode, string machineInformationXML)
		{
			_MachineId = machineId;
			_Schema = schema;
			_ScreenServerCount = screenServerCount;
			_StaticWorkstationCount = staticWorkstationCount;
			_DynamicWorkstationCount = dynamicWorkstationCount;
			_SoftwareVersion = softwareVersion;
			_ExpiryDateUTC = expiryDateUTC;
			_IsDemo = isDemo;
			_FeatureFlags = featureFlags;
			_AllowArchiving = allowArchiving;
			_AllowRemoteDesktopRecording = allowRemoteDesktopRecording;
			_AllowMultiScreenRecording = allowMultiScreenRecording;
			_AllowHighAvailabilityMode = allowHighAvailabilityMode;
			_MachineInformationXML = machineInformationXML;
		}

		/// <summary>
		/// Strings start empty and the version starts at 0.0. Counts, flags and booleans keep their
		/// defaults of zero or false, and the expiry keeps DateTime.MinValue.
		/// </summary>
		public ScreenLoggerLicence()
		{
			_MachineId = "";
			_Schema = 0u;
			_SoftwareVersion = new Version();
			_MachineInformationXML = "";
		}

		/// <summary>
		/// Static is printed before dynamic, even though the locals are read in the opposite order.
		/// For example, MachineId "A" with 3 static and 2 dynamic workstations gives "MId:A S_WS:3
		/// D_WS:2".
		/// </summary>
		public override string ToString()
		{
			string text = _MachineId;
			uint num = _DynamicWorkstationCount;
			uint num2 = _StaticWorkstationCount;
			return "MId:" + text + " S_WS:" + num2.ToString() + " D_WS:" + num.ToString();
		}
	}

	public class UserPrivileges
	{
		public uint AccessFlags;

		public List<string> AuthorisedWorkstationNames;

		public List<string> AuthorisedAgentNames;

		/// <summary>
		/// Both name lists start empty rather than null, so callers can add to them or enumerate
		/// them directly.
		/// </summary>
		public UserPrivileges()
		{
			AccessFlags = 0u;
			AuthorisedWorkstationNames = new List<string>();
			AuthorisedAgentNames = new List<string>();
		}
	}

	public class UserInfo
	{
		private bool _isAuthenticated;

		public string Username;

		public UserPrivileges Privileges;

		/// <summary>
		/// Virtual, so derived types can report authentication differently; the base version
		/// returns the flag set by Authenticate.
		/// </summary>
		public virtual bool IsAuthenticated
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isAuthenticated;
			}
		}

		public UserInfo()
		{
			_isAuthenticated = false;
			Username = "";
			Privileges = new UserPrivileges();
		}

		/// <summary>
		/// Uses an exact, case-sensitive string comparison. A non-matching key leaves the flag
		/// unchanged, so once an instance is authenticated it stays authenticated.
		/// </summary>
		public void Authenticate(string key)
		{
			if (key == "AUTH_KEY_PLACEHOLDER")
			{
				_isAuthenticated = true;
			}
		}
	}

	public class DiskVolume
	{
		public string Path;

		public ulong TotalBytes;

		public ulong FreeBytes;

		public bool InUse;

		/// <summary>
		/// Every field starts at empty, zero or false; no drive is queried here.
		/// </summary>
		public DiskVolume()
		{
			Path = "";
			TotalBytes = 0uL;
			FreeBytes = 0uL;
			InUse = false;
		}
	}

	public class VideoCodec
	{
		public string Name;

		public string Driver;

		public string Description;

		/// <summary>
		/// Four-character code stored as a number; 0 by default.
		/// </summary>
		public uint FCC;

		public VideoCodec()
		{
			Name = "";
			Driver = "";
			Description = "";
			FCC = 0u;
		}
	}

	/// <summary>
	/// Each trigger class returns a fixed TriggerType for its class. Copy builds a new instance
	/// field by field, which is what Rule.Copy relies on to copy triggers.
	/// </summary>
	public class TriggerRemote : ITrigger
	{
		private string _name;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual eTriggerType TriggerType
		{
			get
			{
				return eTriggerType.RemoteTrigger;
			}
		}

		public TriggerRemote()
		{
			_name = "";
		}

		/// <summary>
		/// Only the name is carried over, since it is the only state this trigger has.
		/// </summary>
		public virtual ITrigger Copy()
		{
			TriggerRemote triggerRemote = new TriggerRemote();
			triggerRemote.Name = Name;
			return triggerRemote;
		}

		public override string ToString()
		{
			return "TriggerRemote: " + Name;
		}
	}

	public class TriggerApplication : ITrigger
	{
		private string _name;

		public string ApplicationTitle;

		/// <summary>
		/// StopWhenMinimized defaults to true and RequiresInputFocus to false in the constructor
		/// below.
		/// </summary>
		public bool RequiresInputFocus;

		public bool StopWhenMinimized;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual eTriggerType TriggerType
		{
			get
			{
				return eTriggerType.ApplicationTrigger;
			}
		}

		public TriggerApplication()
		{
			_name = "";
			ApplicationTitle = "";
			RequiresInputFocus = false;
			StopWhenMinimized = true;
		}

		/// <summary>
		/// Copies all four fields. Strings are shared between the original and the copy, which is
		/// harmless because strings are immutable.
		/// </summary>
		public virtual ITrigger Copy()
		{
			TriggerApplication triggerApplication = new TriggerApplication();
			triggerApplication.Name = Name;
			triggerApplication.ApplicationTitle = ApplicationTitle;
			triggerApplication.RequiresInputFocus = RequiresInputFocus;
			triggerApplication.StopWhenMinimized = StopWhenMinimized;
			return triggerApplication;
		}

		public override string ToString()
		{
			return "TriggerApplication: " + Name;
		}
	}

	public class TriggerApplicationEx : ITrigger
	{
		private string _name;

		public string ApplicationTitle;

		public string ApplicationTitleEnd;

		public bool RequiresInputFocus;

		public bool RequiresInputFocusEnd;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual eTriggerType TriggerType
		{
			get
			{
				return eTriggerType.ApplicationTriggerEx;
			}
		}

		public TriggerApplicationEx()
		{
			_name = "";
			ApplicationTitle = "";
			ApplicationTitleEnd = "";
			RequiresInputFocus = false;
			RequiresInputFocusEnd = false;
		}

		/// <summary>
		/// Copies both the start and the end title/focus pairs so the copy matches the original on
		/// all fields.
		/// </summary>
		public virtual ITrigger Copy()
		{
			TriggerApplicationEx triggerApplicationEx = new TriggerApplicationEx();
			triggerApplicationEx.Name = Name;
			triggerApplicationEx.ApplicationTitle = ApplicationTitle;
			triggerApplicationEx.RequiresInputFocus = RequiresInputFocus;
			triggerApplicationEx.ApplicationTitleEnd = ApplicationTitleEnd;
			triggerApplicationEx.RequiresInputFocusEnd = RequiresInputFocusEnd;
			return triggerApplicationEx;
		}

		public override string ToString()
		{
			return "TriggerApplicationEx: " + Name;
		}
	}

	public class TriggerTime : ITrigger
	{
		private string _name;

		public DateTime StartTime;

		public DateTime StopTime;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual eTriggerType TriggerType
		{
			get
			{
				return eTriggerType.TimeTrigger;
			}
		}

		/// <summary>
		/// Both times start at DateTime.MinValue until SetStartTime or SetStopTime is called.
		/// </summary>
		public TriggerTime()
		{
			_name = "";
			StartTime = DateTime.MinValue;
			StopTime = DateTime.MinValue;
		}

		/// <summary>
		/// Fixes the date part at DateTime.MinValue's date, so only the time of day carries
		/// meaning. SetStartTime(9, 30, 0) stores 09:30:00. Out-of-range values such as hour 24
		/// make the DateTime constructor throw ArgumentOutOfRangeException, leaving StartTime
		/// unchanged.
		/// </summary>
		public void SetStartTime(int hour, int minute, int second)
		{
			DateTime startTime = new DateTime(1, 1, 1, hour, minute, second);
			StartTime = startTime;
		}

		/// <summary>
		/// Same construction as SetStartTime, with the same range rules, applied to the stop time.
		/// </summary>
		public void SetStopTime(int hour, int minute, int second)
		{
			DateTime stopTime = new DateTime(1, 1, 1, hour, minute, second);
			StopTime = stopTime;
		}

		public virtual ITrigger Copy()
		{
			TriggerTime triggerTime = new TriggerTime();
			triggerTime.Name = Name;
			triggerTime.StartTime = StartTime;
			triggerTime.StopTime = StopTime;
			return triggerTime;
		}

		public override string ToString()
		{
			return "TriggerTime: " + Name;
		}
	}

	public class TriggerKeyboard : ITrigger
	{
		private string _name;

		public uint StartKey;

		public uint StartFlags;

		public uint StopKey;

		public uint StopFlags;

		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public virtual eTriggerType TriggerType
		{
			get
			{
				return eTriggerType.KeyboardTrigger;
			}
		}

		/// <summary>
		/// Key codes and flags stay 0 until they are set.
		/// </summary>
		public TriggerKeyboard()
		{
			_name = "";
		}

		public virtual ITrigger Copy()
		{
			TriggerKeyboard triggerKeyboard = new TriggerKeyboard();
			triggerKeyboard.Name = Name;
			triggerKeyboard.StartKey = StartKey;
			triggerKeyboard.StartFlags = StartFlags;
			triggerKeyboard.StopKey = StopKey;
			triggerKeyboard.StopFlags = StopFlags;
			return triggerKeyboard;
		}

		public override string ToString()
		{
			return "TriggerKeyboard: " + Name;
		}
	}

	/// <summary>
	/// Region is typed as ValueType and holds a boxed Rectangle; it starts as the empty default
	/// rectangle. The other defaults are 1.0 for IPS, 80.0 for Quality, a fixed FCC constant and 60
	/// for MaxBuffSize.
	/// </summary>
	public class ScreenCaptureParams
	{
		public ValueType Region;

		public double IPS;

		public double Quality;

		public uint FCC;

		public uint MaxBuffSize;

		public ScreenCaptureParams()
		{
			Rectangle rectangle = default(Rectangle);
			Region = rectangle;
			IPS = 1.0;
			Quality = 80.0;
			FCC = 808996950u;
			MaxBuffSize = 60u;
		}

		/// <summary>
		/// Region is copied as a reference to the same boxed rectangle, while the numeric fields
		/// are copied by value.
		/// </summary>
		public virtual ScreenCaptureParams Copy()
		{
			ScreenCaptureParams screenCaptureParams = new ScreenCaptureParams();
			screenCaptureParams.Region = Region;
			screenCaptureParams.IPS = IPS;
			screenCaptureParams.Quality = Quality;
			screenCaptureParams.FCC = FCC;
			screenCaptureParams.MaxBuffSize = MaxBuffSize;
			return screenCaptureParams;
		}
	}

	public class Rule
	{
		public string Name;

		public eRuleType RuleType;

		public ITrigger Trigger1;

		public ITrigger Trigger2;

		public eTriggerOperator Operator;

		public ScreenCaptureParams CaptureParams;

		public int MaxDurationSec;

		/// <summary>
		/// Only a RecordingRule receives capture parameters; other rule types leave CaptureParams
		/// null. MaxDurationSec starts at -1 in both constructors.
		/// </summary>
		public Rule(string name, eRuleType ruleType)
		{
			Name = name;
			RuleType = ruleType;
			MaxDurationSec = -1;
			if (ruleType == eRuleType.RecordingRule)
			{
				CaptureParams = new ScreenCaptureParams();
			}
		}

		/// <summary>
		/// The parameterless constructor assumes a recording rule and so always creates capture
		/// parameters.
		/// </summary>
		public Rule()
		{
			Name = "";
			RuleType = eRuleType.RecordingRule;
			CaptureParams = new ScreenCaptureParams();
			MaxDurationSec = -1;
		}

		/// <summary>
		/// Starts from a default Rule and then overwrites every field. A source with null
		/// CaptureParams therefore yields a copy with null, not the default parameters the
		/// constructor made. Null triggers stay null because the default constructor leaves them
		/// unset, and non-null triggers are copied through ITrigger.Copy.
		/// </summary>
		public virtual Rule Copy()
		{
			Rule rule = new Rule();
			rule.Name = Name;
			rule.RuleType = RuleType;
			ITrigger trigger = Trigger1;
			if (trigger != null)
			{
				rule.Trigger1 = trigger.Copy();
			}
			trigger = Trigger2;
			if (trigger != null)
			{
				rule.Trigger2 = trigger.Copy();
			}
			rule.Operator = Operator;
			rule.CaptureParams = CaptureParams != null ? CaptureParams.Copy() : null;
			rule.MaxDurationSec = MaxDurationSec;
			return rule;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public class ConfiguratorConfig
	{
		public string ConfiguratorName;

		public uint Version;

		public uint GUIPort;

		public uint ConfigPort;

		public uint SDKPort;

		public uint RecordingPort;

		public uint PlaybackPort;

		public uint HTTPPort;

		public uint BroadcastPort;

		public bool DoBroadcast;

		public int ErrLogLevel;

		public string DBPath;

		public string UserPath;

		public bool GeneratePaddingImages;

		public bool UseEncryption;

		public bool UseUPN;

		public bool MaintainPasswordHistory;

		public SortedDictionary<DateTime, string> PasswordHistory;

		public string LostDesktopText;

		public string BlankingText;

		public uint SSFlags;

		public uint NumWSPerSS;

		public string SSLCert;

		public uint DefaultFCC;

		public string SecondaryConfiguratorName;

		public string SqlServer;

		public string SqlDatabase;

		public string SqlDriver;

		public string SqlLogin;

		public string SqlPassword;

		public bool SqlWinAuthen;

		public bool bAllowMultiTrigger;

		/// <summary>
		/// Strings start empty and Version starts at 1. Ports, flags and booleans stay zero or
		/// false, and PasswordHistory stays null until it is assigned.
		/// </summary>
		public ConfiguratorConfig()
		{
			ConfiguratorName = "";
			Version = 1u;
			DBPath = "";
			UserPath = "";
			LostDesktopText = "";
			BlankingText = "";
			SSLCert = "";
			SecondaryConfiguratorName = "";
			SqlServer = "";
			SqlDatabase = "";
			SqlDriver = "";
			SqlLogin = "";
			SqlPassword = "";
		}

		public override string ToString()
		{
			return ConfiguratorName + " config";
		}
	}

	public class ScreenServer
	{
		public string ScreenServerName;

		public eConnectionState ConnectionState;

		public uint ConnectionStateFlags;

		public uint IPAddress;

		public DateTime LastConnectionTime;

		public bool IsAssigned;

		/// <summary>
		/// A new record reads as Offline with no state flags. The address and last connection time
		/// keep their defaults.
		/// </summary>
		public ScreenServer()
		{
			ScreenServerName = "";
			ConnectionState = eConnectionState.Offline;
			ConnectionStateFlags = 0u;
		}

		public override string ToString()
		{
			return ScreenServerName;
		}
	}

	public class ScreenServerConfig
	{
		public uint ClassVersion;

		public uint AppVersion;

		public string ScreenServerName;

		public string ConfiguratorName;

		public bool IsAssigned;

		public uint BroadcastPort;

		public uint ConfigPort;

		public uint RecordingPort;

		public uint PlaybackPort;

		public uint HttpPort;

		public uint HttpFileAge;

		public int LogLevel;

		public uint HighWaterPercentage;

		public uint LowWaterPercentage;

		public uint RetentionHours;

		public uint LicenceFlags;

		public uint ConfigFlags;

		public string SSLCertificate;

		public string SqlConString;

		public List<string> StaticWorkstationsNames;

		public List<string> DynamicWorkstationsNames;

		public List<string> RecordingVolumes;

		public List<string> ArchiveVolumes;

		/// <summary>
		/// All four name and volume lists start empty so callers can fill them directly.
		/// </summary>
		public ScreenServerConfig()
		{
			ScreenServerName = "";
			ConfiguratorName = "";
			SSLCertificate = "";
			SqlConString = "";
			StaticWorkstationsNames = new List<string>();
			DynamicWorkstationsNames = new List<string>();
			RecordingVolumes = new List<string>();
			ArchiveVolumes = new List<string>();
		}

		public override string ToString()
		{
			return ScreenServerName + " config";
		}
	}

	/// <summary>
	/// TotalRam starts at 0 and the volume list starts empty.
	/// </summary>
	public class ScreenServerSystemInfo
	{
		public ulong TotalRam;

		public List<DiskVolume> DiskVolumes;

		public ScreenServerSystemInfo()
		{
			TotalRam = 0uL;
			DiskVolumes = new List<DiskVolume>();
		}
	}

	public class Workstation
	{
		public string WorkstationName;

		public eConnectionState ConnectionState;

		public uint ConnectionStateFlags;

		public uint IPAddress;

		public DateTime LastConnectionTime;

		public string AgentUsername;

		public string ScreenServerName;

		public eWorkstationLocation Location;

		public eWorkstationLicenceType LicenceType;

		public eWorkstationDesktopIcon DesktopIcon;

		public bool IsAssigned;

		/// <summary>
		/// Strings start empty, the state starts Offline, and the record starts unassigned;
		/// Location, LicenceType and DesktopIcon keep their enum defaults.
		/// </summary>
		public Workstation()
		{
			WorkstationName = "";
			AgentUsername = "";
			ScreenServerName = "";
			ConnectionState = eConnectionState.Offline;
			ConnectionStateFlags = 0u;
			IsAssigned = false;
		}

		public override string ToString()
		{
			return WorkstationName;
		}
	}

	public class WorkstationSystemInfo
	{
		public ulong TotalRam;

		public List<VideoCodec> VideoCodecs;

		public WorkstationSystemInfo()
		{
			TotalRam = 0uL;
			VideoCodecs = new List<VideoCodec>();
		}
	}

	public class WorkstationConfig
	{
		public uint ClassVersion;

		public uint AppVersion;

		public string WorkstationName;

		public string ConfiguratorName;

		public string ScreenServerName;

		public bool IsAssigned;

		public bool UseBroadcast;

		public uint BroadcastPort;

		public uint ConfigPort;

		public uint RecordingPort;

		public uint FCC;

		public uint ConfigFlags;

		public int LogLevel;

		public uint HTTPPort;

		public uint UIntSpare2;

		public eWorkstationSeating Seating;

		public eWorkstationLicenceType LicenceType;

		public eWorkstationDesktopIcon DesktopIcon;

		public string RulesProfile;

		public string EncryptionPassword;

		public string BlankingText;

		public string PaddingText;

		public string TextSpare1;

		public string TextSpare2;

		/// <summary>
		/// Sets Seating to FixedSeating, LicenceType to StaticWorkstation and DesktopIcon to Hide.
		/// All the string fields start empty rather than null.
		/// </summary>
		public WorkstationConfig()
		{
			WorkstationName = "";
			ConfiguratorName = "";
			ScreenServerName = "";
			RulesProfile = "";
			EncryptionPassword = "";
			BlankingText = "";
			PaddingText = "";
			TextSpare1 = "";
			TextSpare2 = "";
			Seating = eWorkstationSeating.FixedSeating;
			LicenceType = eWorkstationLicenceType.StaticWorkstation;
			DesktopIcon = eWorkstationDesktopIcon.Hide;
		}

		public override string ToString()
		{
			return WorkstationName + " config";
		}
	}

	public class Agent
	{
		public string AgentUsername;

		public string AgentFullName;

		public string WorkstationName;

		public eConnectionState ConnectionState;

		public uint ConnectionStateFlags;

		public bool IsAssigned;

		/// <summary>
		/// Strings start empty and the agent starts Offline with no flags.
		/// </summary>
		public Agent()
		{
			AgentUsername = "";
			AgentFullName = "";
			WorkstationName = "";
			ConnectionState = eConnectionState.Offline;
			ConnectionStateFlags = 0u;
		}

		public override string ToString()
		{
			return AgentUsername;
		}
	}

	public class AgentConfig
	{
		public uint ClassVersion;

		public string AgentUsername;

		public string AgentFullName;

		public string RulesProfile;

		public bool IsAssigned;

		public AgentConfig()
		{
			AgentUsername = "";
			AgentFullName = "";
			RulesProfile = "";
		}

		public override string ToString()
		{
			return AgentUsername + " config";
		}
	}

	public class SearchParams
	{
		public string WorkstationName;

		public string ScreenServerName;

		public string AgentUsername;

		public bool DoSubStringSearch;

		public int IPAddress;

		public uint CodecFCC;

		public eSystemAssigned SystemAssigned;

		public eConnectionState ConnectionState;

		public eWorkstationLocation Location;

		public eWorkstationLicenceType LicenceType;

		public eWorkstationSeating Seating;

		public eWorkstationDesktopIcon DesktopIcon;

		/// <summary>
		/// Every enum filter starts as Void, the strings as empty and the numbers as zero, and
		/// substring matching is off.
		/// </summary>
		public SearchParams()
		{
			WorkstationName = "";
			ScreenServerName = "";
			AgentUsername = "";
			DoSubStringSearch = false;
			IPAddress = 0;
			CodecFCC = 0u;
			SystemAssigned = eSystemAssigned.Void;
			ConnectionState = eConnectionState.Void;
			Location = eWorkstationLocation.Void;
			LicenceType = eWorkstationLicenceType.Void;
			Seating = eWorkstationSeating.Void;
			DesktopIcon = eWorkstationDesktopIcon.Void;
		}
	}

	internal class Utils
	{
		/// <summary>
		/// Picks one state by priority: bit 0x1000, then bit 4, then bit 2. If none of these is
		/// set, the low bit alone is cast to eConnectionState. For example, 5 (bits 1 and 4) gives
		/// Recording, 3 gives InSession, and 0x1005 gives HA_Standby. Any other bits are ignored.
		/// </summary>
		public static eConnectionState GetConnectionState(uint conState)
		{
			if ((conState & 0x1000u) != 0u)
			{
				return eConnectionState.HA_Standby;
			}
			if ((conState & 4u) != 0u)
			{
				return eConnectionState.Recording;
			}
			if ((conState & 2u) != 0u)
			{
				return eConnectionState.InSession;
			}
			return (eConnectionState)(int)(conState & 1u);
		}
	}

	public partial class ConfiguratorClient : AdaptorBase
	{
		/// <summary>
		/// Cached result of the last VerifyHeartBeat; IsConnected returns it without contacting the
		/// native side.
		/// </summary>
		private bool m_IsConnected;

		private string m_ConfiguratorName;

		/// <summary>
		/// Owned native client. It is created in the constructor, used by every query, and freed
		/// and nulled by CleanUp.
		/// </summary>
		private unsafe ConfiguratorGUIClient* m_pConfigGuiClient;

		private uint m_dwStartupConnectionCode;

		private uint m_dwStartupErrorCode;

		/// <summary>
		/// Allocates 32 bytes and passes them to Module1.fcr, keeping the pointer it returns. If
		/// fcr throws, flag2 stays false and the finally block frees the raw block. A null
		/// allocation stores a null client. If anything in the outer block fails, the base object
		/// is disposed before the exception leaves.
		/// </summary>
		public unsafe ConfiguratorClient()
		{
			bool flag = false;
			try
			{
				m_IsConnected = false;
				ConfiguratorGUIClient* ptr = (ConfiguratorGUIClient*)Module1.@new(32uL);
				bool flag2 = false;
				ConfiguratorGUIClient* value;
				try
				{
					if (ptr != null)
					{
						value = Module1.fcr(ptr);
						flag2 = true;
					}
					else
					{
						value = null;
						flag2 = true;
					}
				}
				finally
				{
					if (!flag2)
					{
						Module1.delete((void*)ptr, 32uL);
					}
				}
				m_pConfigGuiClient = value;
				// The startup connection code is seeded with a fixed constant, and Shutdown writes
				// the same value back.
				m_dwStartupConnectionCode = 3221229474u;
				m_dwStartupErrorCode = 0u;
				m_ConfiguratorName = "";
				GC.KeepAlive(this);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		private unsafe void CleanUp()
		{
			// Frees the native client that the constructor allocated, once.
			if (m_pConfigGuiClient != null)
			{
				Module1.delete((void*)m_pConfigGuiClient, 32uL);
				m_pConfigGuiClient = null;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Passes the client to Module1.fcv, then resets the cached fields to their constructor
		/// values. The native pointer is kept, and the return value is 0 whatever fcv did.
		/// </summary>
		public unsafe uint Shutdown()
		{
			Module1.fcv(m_pConfigGuiClient);
			m_dwStartupConnectionCode = 3221229474u;
			m_dwStartupErrorCode = 0u;
			m_ConfiguratorName = "";
			m_IsConnected = false;
			GC.KeepAlive(this);
			return 0u;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool VerifyHeartBeat()
		{
			// Refreshes the cached connection flag from the native client each call, so
			// IsConnected reflects the most recent check.
			m_IsConnected = Module1.fcw(m_pConfigGuiClient);
			GC.KeepAlive(this);
			return m_IsConnected;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsConnected()
		{
			return m_IsConnected;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool HasComponentChanged()
		{
			// The && short-circuits: Module1.fcx is queried only when the heartbeat succeeds. A
			// disconnected client returns false without asking, and the call also refreshes
			// m_IsConnected as a side effect.
			int num = ((VerifyHeartBeat() && Module1.fcx(m_pConfigGuiClient)) ? 1 : 0);
			GC.KeepAlive(this);
			return (byte)num != 0;
		}

		/// <summary>
		/// Forwards to the fuller overload with doRefresh set to false.
		/// </summary>
		public uint GetScreenServerInfo(string screenServerName, ref ScreenServer server, ref ScreenServerConfig config, ref ScreenServerSystemInfo sysInfo)
		{
			return GetScreenServerInfo(screenServerName, ref server, ref config, ref sysInfo, doRefresh: false);
		}

		public unsafe uint GetAssignedStaticWorkstationCount()
		{
			uint num = Module1.fcy(m_pConfigGuiClient);
			// Two specific return codes from Module1.fcy are reported as 0, so callers cannot tell
			// them apart from a real count of zero; any other value, such as 7, is returned as is.
			if (num == 3221229474u || num == 3221229477u)
			{
				GC.KeepAlive(this);
				return 0u;
			}
			GC.KeepAlive(this);
			return num;
		}

		public unsafe uint GetAssignedDynamicWorkstationCount()
		{
			// Same filtering as the static count, applied to the value from Module1.fcz.
			uint num = Module1.fcz(m_pConfigGuiClient);
			if (num == 3221229474u || num == 3221229477u)
			{
				GC.KeepAlive(this);
				return 0u;
			}
			GC.KeepAlive(this);
			return num;
		}

		/// <summary>
		/// Both branches defer to the base class. Disposal frees the native client allocated in the
		/// constructor.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// On explicit disposal, CleanUp runs inside try so that base disposal still happens if
			// freeing the client throws. The finalizer path passes false to the base and does not
			// call CleanUp.
			if (A_0)
			{
				try
				{
					CleanUp();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}

/// <summary>
/// Opaque 168-byte native layout; only one 8-byte field is declared, and the StructLayout Size
/// supplies the rest.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 168)]
[UnsafeValueType]
[NativeCppClass]
internal struct agent_config
{
	private long _data;

	[SpecialName]
	public unsafe static void Copy(agent_config* A_0, agent_config* A_1)
	{
		// A null destination skips the copy; otherwise both pointers go to Module1.gbv.
		if (A_0 != null)
		{
			Module1.gbv(A_0, A_1);
		}
	}

	[SpecialName]
	public unsafe static void Destroy(agent_config* A_0)
	{
		Module1.dey(A_0);
	}
}
