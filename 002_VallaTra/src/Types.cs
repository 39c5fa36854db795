namespace VallaTra
{
    public enum eLicenseType
    {
        none
    }

    public enum eTriggerType
    {
        none
    }

    public enum eTriggerOperator
    {
        none
    }

    public enum eSeatingType
    {
        none,
        LocalName
    }

    /// <summary>
    /// Bits of SessionParams.Flags; each lock is its own bit.
    /// </summary>
    public enum eSessionFlags : uint
    {
        locked_by_user = 0x1,
        locked_by_system = 0x2,
        locked_by_supervisor = 0x4,
        locked_by_sync = 0x8
    }

    /// <summary>
    /// Codes of the query calls besides 0, which is success.
    /// </summary>
    public enum eQueryError : uint
    {
        QR_ERROR_TIMEOUT = 1,
        QR_ERROR_OTHER = 2
    }

    // The events behind these callbacks carry no data.
    public delegate void CallbackNetworkOutage();
    public delegate void CallbackTriggerEvent();
    public delegate void CallbackBlankingEvent();
    public delegate void CallbackWorkstationState();
    public delegate void CallbackScreenServerState();
    public delegate void CallbackLiveReqState();
    public delegate void CallbackLiveData();
}
