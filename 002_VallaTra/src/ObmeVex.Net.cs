/// <summary>
/// Signature for callbacks that take one unsigned position and return nothing.
/// </summary>
public delegate void ClientCallbackExportProgress(uint position);
