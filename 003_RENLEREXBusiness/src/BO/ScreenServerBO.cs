/*
 * Wraps one screen server record from the Configurator singleton. Loading fills the server, its
 * config and its system info together, and the constructor stores whether that worked in Exists.
 * Each save method changes one part of the held config and then sends the whole config with
 * SetScreenServerConfig, so any earlier in-memory change goes along too. Every save and Delete
 * checks Exists and the user's rights first, and reports failure as false with a logged error.
 * Capacity figures are computed locally from the disk volumes in the loaded system info.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ConfiguratorAdaptor;
using RENLEREX.Common;


namespace RENLEREX.Business.BO
{
    [Serializable()]
    public class ScreenServerBO : BO
    {
        ScreenServer _screenServer = new ScreenServer();
        ScreenServerConfig _config = new ScreenServerConfig();
        /// <summary>
        /// All three are passed by ref to GetScreenServerInfo in Load; before that they hold
        /// default objects.
        /// </summary>
        ScreenServerSystemInfo _sysInfo = new ScreenServerSystemInfo();

        public string ScreenServerName { get { return _screenServer.ScreenServerName; } }
        public UInt32 IPAddress { get { return _screenServer.IPAddress; } }
        public bool IsAssigned { get { return _config.IsAssigned; } }
        public UInt32 ConnectionStateFlags { get { return _screenServer.ConnectionStateFlags; } }
        public eConnectionState ConnectionState { get { return _screenServer.ConnectionState; } }
        public ScreenServerConfig Config { get { return _config; } }
        public ScreenServerSystemInfo SystemInfo { get { return _sysInfo; } }
        public DateTime LastConnectionTime { get { return _screenServer.LastConnectionTime; } }


        #region BO Members

        public ScreenServerBO() { }

        public ScreenServerBO(string screenServerName)
        {
            // Exists stays false if IsValid rejects the name or Load fails, and then every save
            // method and Delete returns false.
            if (screenServerName.IsValid()) Exists = Load(screenServerName);
        }

        /// <summary>
        /// Only the constructor stores the result in Exists; exceptions are logged and give false.
        /// </summary>
        public bool Load(string screenServerName)
        {
            string method = GetType().ToString() + "." + MethodBase.GetCurrentMethod().Name;
            bool retVal = false;

            try
            {
                uint retCode = Configurator.GetScreenServerInfo(screenServerName, ref _screenServer, ref _config, ref _sysInfo, false);
                if (retCode != 0)
                {
                    LogError("Failed to load screen server [" + screenServerName + "], error: 0x" + retCode.ToString("X8"), method);
                    return false;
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
                // Unassigning first asks the Configurator to unassign this server's workstations.
                // Its return value is ignored and the config save follows regardless.
                if (!isAssigned)
                {
                    Configurator.UnassignScreenServerWorkstations(ScreenServerName);
                }

                // The flag changes in memory before the save and stays changed if the save fails.
                _config.IsAssigned = isAssigned;
                uint retCode = Configurator.SetScreenServerConfig(ScreenServerName, _config, false);
                if (retCode != 0)
                    LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, retCode.ToString("X8")), method);
                else
                    return true;
            }
            catch (Exception e) { LogException(e, method); }

            return false;
        }


        public bool SaveVolumes(List<string> recordingPaths)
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
                // Replaces the volume list in the held config, then sends the full config,
                // including any assignment or retention change still in memory.
                _config.RecordingVolumes = recordingPaths;
                uint retCode = Configurator.SetScreenServerConfig(ScreenServerName, _config, false);
                if (retCode != 0)
                    LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, retCode.ToString("X8")), method);
                else
                    return true;
            }
            catch (Exception e) { LogException(e, method); }

            return false;
        }


        public bool SaveRetentionHours(uint totalHours)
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
                // Sets the retention period in hours and sends the full config; as with the other
                // saves, the new value stays in memory even on failure.
                _config.RetentionHours = totalHours;
                uint retCode = Configurator.SetScreenServerConfig(ScreenServerName, _config, false);
                if (retCode != 0)
                    LogError(string.Format("Failed to save {0} config, error: 0x{1}", this, retCode.ToString("X8")), method);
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
            // Needs the SAF_REMOVE access bit rather than UserMayEditConfig.
            if ((Configurator.User.Privileges.AccessFlags & (uint)eAccessFlags.SAF_REMOVE) == 0)
            {
                LogError("User [" + Configurator.User.Username + "] does not have access rights to modify " + ToString(), null);
                return false;
            }

            try
            {
                // Only a server whose state captured at load time is Offline can be removed.
                if (ConnectionState == eConnectionState.Offline)
                {
                    uint retCode = Configurator.RemoveScreenServer(ScreenServerName);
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

        public override string ToString()
        {
            return "ScreenServer [" + ScreenServerName + "]";
        }
        #endregion


        /// <summary>
        /// Sums only volumes marked InUse and converts bytes to GB by dividing by 1024^3. A volume
        /// with 2147483648 total bytes and 536870912 free bytes adds 2.0 and 0.5, giving used 1.5.
        /// With no volumes in use, all three results are 0.
        /// </summary>
        public void GetRecordingVolumesCapacity(ref double totalGB, ref double freeGB, ref double usedGB)
        {
            totalGB = 0.0;
            freeGB = 0.0;

            double BYTES_PER_GB = 1024.0 * 1024.0 * 1024.0;
            
            foreach (DiskVolume volume in _sysInfo.DiskVolumes)
            {
                if (volume.InUse == false) continue;

                totalGB += volume.TotalBytes / BYTES_PER_GB;
                freeGB += volume.FreeBytes / BYTES_PER_GB;
            }

            usedGB = totalGB - freeGB;
        }
    }
}
