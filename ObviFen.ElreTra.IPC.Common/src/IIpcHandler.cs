namespace ObviFen.ElreTra.IPC.Common;

/// <summary>
/// Answers the host's requests. IpcClient hands each request whose payload type is listed in
/// HandledMessageTypes to HandleIpcRequest and sends back the object it returns.
/// </summary>
public interface IIpcHandler
{
    IEnumerable<Type> HandledMessageTypes { get; }

    Task<object> HandleIpcRequest(object request);
}
