/*
 * Holds license terms: type, UTC expiry, workstation and screen-server counts, software version,
 * feature bits, identifier and description. Init sets format version 4 and empty terms.
 */
using System;

namespace VallaTra
{
    public struct ScreenLoggerLicense
    {
        public uint Version;
        public eLicenseType LicenseType;
        public DateTime ExpiryDateUTC;
        public uint StaticWorkstations;
        public uint DynamicWorkstations;
        public uint ScreenServers;
        public Version SoftwareVersion;
        public uint FeatureFlags;
        public string LicenseID;
        public string Description;

        public void Init()
        {
            Version = 4;
            LicenseType = eLicenseType.none;
            ExpiryDateUTC = SolvizaTime.Zero();
            StaticWorkstations = 0;
            DynamicWorkstations = 0;
            ScreenServers = 0;
            // The type name is qualified because inside this struct the name Version means the
            // uint field; the parameterless constructor gives 0.0.
            SoftwareVersion = new System.Version();
            FeatureFlags = 0;
            LicenseID = "";
            Description = "";
        }
    }
}
