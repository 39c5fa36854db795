namespace ConfiguratorAdaptor
{
    public interface ITrigger
    {
        string Name { get; set; }

        eTriggerType TriggerType { get; }

        ITrigger Copy();
    }

    public enum eTriggerType
    {
        RemoteTrigger,
        ApplicationTrigger,
        ApplicationTriggerEx,
        TimeTrigger,
        KeyboardTrigger
    }

    public enum eRuleType
    {
        RecordingRule
    }

    public enum eTriggerOperator
    {
    }

    /// <summary>
    /// Offline and Online must stay 0 and 1: Utils.GetConnectionState casts the cns_online bit
    /// straight to this type.
    /// </summary>
    public enum eConnectionState
    {
        Void = -1,
        Offline = 0,
        Online = 1,
        InSession,
        Recording,
        HA_Standby
    }

    public enum eSystemAssigned
    {
        Void
    }

    public enum eWorkstationLocation
    {
        Void
    }

    public enum eWorkstationLicenceType
    {
        Void,
        StaticWorkstation,
        DynamicWorkstation
    }

    public enum eWorkstationDesktopIcon
    {
        Void,
        Hide
    }

    public enum eWorkstationSeating
    {
        Void,
        FixedSeating
    }

    /// <summary>
    /// Bits of UserPrivileges.AccessFlags.
    /// </summary>
    public enum eAccessFlags : uint
    {
        SAF_EDIT_CONFIG = 0x1000,
        SAF_REMOVE = 0x2000
    }

    /// <summary>
    /// Codecs are four-character codes packed with the first character in the lowest byte, as in
    /// VideoCodec.FCC.
    /// </summary>
    public enum eWorkstationCodec : uint
    {
        AutoNegotiate = 0,
        H264 = 0x34363248,
        MPEG2 = 0x3247504D,
        Unknown = 0xFFFFFFFF
    }
}
