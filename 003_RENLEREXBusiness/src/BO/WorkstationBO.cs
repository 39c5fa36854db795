/*
 * Wraps one workstation's record, configuration, system info and rule list. It loads them through
 * Configurator.GetWorkstationInfo and writes changes back through SetWorkstationConfig,
 * SetWorkstationRules and RemoveWorkstation. The read-only properties forward to the three held
 * objects, so they show whatever the last Load or config edit left there. Each saving or deleting
 * method first requires Exists and a permission check, logs any failure and returns false, and
 * treats a response code of zero as success. Within this class, only the name constructor sets
 * Exists, by running Load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ConfiguratorAdaptor;
using RENLEREX.Common;

namespace RENLEREX.Business.BO
{
	[Serializable]
	public class WorkstationBO : BO
	{
		/// <summary>
		/// These start as empty objects so the properties can be read before any load. Load passes
		/// these fields by ref, so Configurator may replace them.
		/// </summary>
		private Workstation _workstation		= new Workstation();
		private WorkstationConfig _config		= new WorkstationConfig();
		private WorkstationSystemInfo _sysInfo	= new WorkstationSystemInfo();

		public string WorkstationName => _workstation.WorkstationName;
		public uint IPAddress => _workstation.IPAddress;
		public string AgentUsername => _workstation.AgentUsername;
		public string ScreenServerName => _config.ScreenServerName;
		public bool IsAssigned => _config.IsAssigned;
		public uint ConnectionStateFlags => _workstation.ConnectionStateFlags;
		public eConnectionState ConnectionState => _workstation.ConnectionState;
		public eWorkstationLicenceType LicenceType => _config.LicenceType;
		public eWorkstationLocation Location => _workstation.Location;
		public eWorkstationSeating Seating => _config.Seating;
		/// <summary>
		/// Runs the stored FCC value through GetCodec, so an unrecognised value reads as Unknown.
		/// </summary>
		public eWorkstationCodec Codec => GetCodec(_config.FCC);

		public WorkstationSystemInfo SystemInfo => _sysInfo;
		public WorkstationConfig Config => _config;

		/// <summary>
		/// The rule list is inherited from the base class and filled by Load through the same
		/// by-ref call.
		/// </summary>
		public List<Rule> Rules => _rules;

		public DateTime LastConnectionTime => _workstation.LastConnectionTime;


		public WorkstationBO()
		{
		}

		public WorkstationBO(string workstationName)
		{
			// An invalid name skips loading entirely, and Exists keeps whatever value it already
			// had.
			if (workstationName.IsValid())
				this.Exists = Load(workstationName);
		}

		public WorkstationBO(string workstationName, int ii)
		{
			// Only records the name: nothing is loaded, Exists is not set here, and the second
			// argument is not used.
			_workstation.WorkstationName = workstationName;
		}

		
		public bool Load(string workstationName)
		{
			string fullMethodName = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
			bool success = false;

			try
			{
				// The workstation, config, system info and rules are all filled in a single call.
				uint responseCode = Configurator.GetWorkstationInfo(workstationName, ref _workstation, ref _config, ref _sysInfo, ref _rules);

				if (responseCode != 0)
				{
					// The code is printed as eight hex digits, so a response of 5 is logged as
					// 0x00000005.
					LogError("Failed to load workstation [" + workstationName + "], error: 0x" + responseCode.ToString("X8"), fullMethodName);
					return false;
				}
				else
				{
					success = true;
				}
			}
			catch (Exception ex)
			{
				LogException(ex, fullMethodName);
			}

			return success;
		}
		
		
		public bool SaveConfig(string screenServerName, eWorkstationLicenceType licenseType, eWorkstationSeating seating, eWorkstationDesktopIcon desktopIcon, uint codecFCC)
		{
			string fullMethodName = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
			
			if (!this.Exists)
				return false;

			// Setting the same five values as the current config returns true without contacting
			// Configurator.
			if (!Configurator.UserMayEditConfig())
			{
				LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString());
				return false;
			}
			else if (screenServerName == _config.ScreenServerName &&
					 licenseType == _config.LicenceType &&
					 seating == _config.Seating &&
					 desktopIcon == _config.DesktopIcon &&
					 codecFCC == _config.FCC)
					return true;

			try
			{
				// IsAssigned follows the server name, so an empty or invalid name marks the
				// workstation unassigned. The fields change before the save call, so if the save
				// fails the in-memory config still holds the new values.
				_config.IsAssigned = screenServerName.IsValid();
				_config.ScreenServerName = screenServerName;
				_config.LicenceType = licenseType;
				_config.Seating = seating;
				_config.DesktopIcon = desktopIcon;
				_config.FCC = codecFCC;

				var responseCode = Configurator.SetWorkstationConfig(_config, false);

				if (responseCode == 0)
					return true;
				else
					LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, responseCode.ToString("X8")), fullMethodName);
			}
			catch (Exception ex)
			{
				LogException(ex, fullMethodName);
			}

			return false;
		}

		
		/// <summary>
		/// Changes only the server name and assignment flag. The caller can switch off the
		/// permission check.
		/// </summary>
		protected bool SaveConfig(string screenServerName, bool verifyUserAccess = true)
		{
			string fullMethodName = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;

			if (!Exists)
				return false;

			if (verifyUserAccess && !Configurator.UserMayEditConfig())
			{
				LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString());
				return false;
			}

			try
			{
				_config.IsAssigned = screenServerName.IsValid();
				_config.ScreenServerName = screenServerName;

				var responseCode = Configurator.SetWorkstationConfig(_config, false);

				if (responseCode == 0)
					return true;

				LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, responseCode.ToString("X8")), fullMethodName);
			}
			catch (Exception ex)
			{
				LogException(ex, fullMethodName);
			}

			return false;
		}
		
		
		public bool SaveRules()
		{
			string fullMethodName = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;

			if (!Exists)
				return false;

			if (!Configurator.UserMayEditConfig())
			{
				LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString());
				return false;
			}
			
			try
			{
				// Sends the whole rule list as currently held, including edits made through
				// AddRule, RemoveRule or ReplaceRule.
				var responseCode = Configurator.SetWorkstationRules(WorkstationName, _rules, false);

				if (responseCode == 0)
					return true;
				else
					LogError(string.Format("Failed to save {0} rules, error: 0x{1}", this, responseCode.ToString("X8")), fullMethodName);
			}
			catch (Exception ex)
			{
				LogException(ex, fullMethodName);
			}

			return false;
		}
		
		
		public bool Delete()
		{
			string fullMethodName = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;

			if (!this.Exists)
				return false;

			// Unlike the save methods, deletion tests bit 0x2000 of the user's access flags
			// directly.
			if ((Configurator.User.Privileges.AccessFlags & 0x2000u) == 0)
			{
				LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString());
				return false;
			}

			try
			{
				// ConnectionState comes from the last load, so a workstation that has connected
				// since then can still pass this test.
				if (ConnectionState == eConnectionState.Offline)
				{
					var responseCode = Configurator.RemoveWorkstation(WorkstationName);

					if (responseCode == 0)
						return true;

					LogError(string.Format("Failed to delete {0}, error: 0x{1}", this, responseCode.ToString("X8")), fullMethodName);
				}
				else
				{
					LogError(string.Format("Cannot delete {0}, it is still connected!", this), fullMethodName);
				}
			}
			catch (Exception ex)
			{
				LogException(ex, fullMethodName);
			}

			return false;
		}

		
		/// <summary>
		/// The new keyword hides the base member behind a public version that only delegates to it.
		/// </summary>
		new public Rule GetRule(string ruleName)
		{
			return base.GetRule(ruleName);
		}

		new public Rule GetRule(string ruleName, ref int index)
		{
			return base.GetRule(ruleName, ref index);
		}
		
		new public void AddRule(Rule newRule)
		{
			base.AddRule(newRule);
		}
		
		
		new public void RemoveRule(string ruleName)
		{
			base.RemoveRule(ruleName);
		}


		new public void ReplaceRule(string ruleName, Rule newRule)
		{
			base.ReplaceRule(ruleName, newRule);
		}

		public override string ToString()
		{
			return "Workstation [" + WorkstationName + "]";
		}
		
		
		public bool Unassign()
		{
			// Passing an empty name sets IsAssigned to false, and passing false skips the
			// permission check.
			return SaveConfig("", false);
		}

		public bool Assign(string screenServerName)
		{
			// Assigning keeps the permission check, unlike Unassign.
			return SaveConfig(screenServerName, true);
		}

		public eWorkstationCodec GetCodec(uint fcc)
		{
			// Only the three listed enum values pass through unchanged; any other FCC value maps
			// to Unknown.
			switch (fcc)
			{
				case (uint)eWorkstationCodec.AutoNegotiate: return eWorkstationCodec.AutoNegotiate;
				case (uint)eWorkstationCodec.H264:			return eWorkstationCodec.H264;
				case (uint)eWorkstationCodec.MPEG2:			return eWorkstationCodec.MPEG2;
				default:									return eWorkstationCodec.Unknown;
			}
		}
	}
}
