namespace ObviFen.ElreTra.IPC.Common.Payloads;

public class ConnectToMobileScanWebServiceRequest : IpcPayloadBase
{
    public string? HubUrl { get; set; }

    public string? SessionId { get; set; }

    /// <summary>
    /// Key of the session's messages, see EncryptionService.
    /// </summary>
    public string? Password { get; set; }
}

public class ConnectToMobileScanWebServiceResponse : IpcPayloadBase
{
    public bool IsConnected { get; set; }

    public string? ErrorMessage { get; set; }
}

/// <summary>
/// Sent to the host for each decrypted message of the mobile scan session.
/// </summary>
public class MobileScanMessageReceivedEvent : IpcPayloadBase
{
    public string? SessionId { get; set; }

    public string? Message { get; set; }
}
