/*
 * Keeps at most one hub connection for a mobile scan session. Each connect request disposes the
 * previous connection, starts a new one and registers its session id. Every message pushed to
 * "MessageReceived" is decrypted with the session's password and sent to the host as an event
 * through the IpcClient given to Init. Init must therefore be called before any message arrives.
 */
using Microsoft.AspNetCore.SignalR.Client;
using ObviFen.ElreTra.IPC.Common.MobileScan;
using ObviFen.ElreTra.IPC.Common.Payloads;
using Serilog;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

/// <summary>
/// Connects to the mobile scan web service's SignalR hub and passes each message of the session,
/// decrypted, to the host as MobileScanMessageReceivedEvent.
/// </summary>
public class MobileScanHandler : IIpcHandler
{
	private readonly ILogger logger;
	/// <summary>
	/// IpcClient runs requests concurrently; this lock keeps two connect requests from replacing
	/// the connection at the same time.
	/// </summary>
	private readonly SemaphoreSlim connectLock = new(1, 1);
	private IpcClient? ipcClient;
	private HubConnection? connection;

	public IEnumerable<Type> HandledMessageTypes => [typeof(ConnectToMobileScanWebServiceRequest)];

	public MobileScanHandler(ILogger logger)
		=> this.logger = logger;

	/// <summary>
	/// The client through which the events reach the host.
	/// </summary>
	public void Init(IpcClient ipcClient)
		=> this.ipcClient = ipcClient;

	public async Task<object> HandleIpcRequest(object request)
	{
		var connect = (ConnectToMobileScanWebServiceRequest)request;
		logger.Information("Mobile scan session {SessionId} at {HubUrl}", connect.SessionId, connect.HubUrl);
		await connectLock.WaitAsync();
		try
		{
			// A new connect request replaces the previous connection.
			if (connection != null)
			{
				// The old connection is gone before the new one starts, so a failed connect leaves
				// no connection at all.
				await connection.DisposeAsync();
				connection = null;
			}

			var newConnection = new HubConnectionBuilder().WithUrl(connect.HubUrl!).Build();
			// The callback captures this request's session id and password, which stay in use
			// until the next connect request.
			newConnection.On<string>("MessageReceived", text => OnMessageReceived(text, connect.SessionId!, connect.Password!));
			try
			{
				await newConnection.StartAsync();
				// The hub only pushes this session's messages after Register; a failure in either
				// step is answered below instead of thrown.
				await newConnection.InvokeAsync("Register", connect.SessionId);
			}
			catch (Exception e)
			{
				logger.Error(e, "Mobile scan hub {HubUrl} not reached", connect.HubUrl);
				await newConnection.DisposeAsync();
				return new ConnectToMobileScanWebServiceResponse { IsConnected = false, ErrorMessage = e.Message };
			}

			connection = newConnection;
			return new ConnectToMobileScanWebServiceResponse { IsConnected = true };
		}
		finally
		{
			connectLock.Release();
		}
	}

	private async Task OnMessageReceived(string text, string sessionId, string password)
	{
		try
		{
			var message = EncryptionService.Decrypt(text, password);
			// A null result from Decrypt means the message is dropped and only a warning is
			// logged.
			if (message == null)
			{
				logger.Warning("Mobile scan message of session {SessionId} dropped: too old or not made with its password", sessionId);
				return;
			}
			// Waits for the host's answer to each event. PipeServerException and
			// PipeServerBrokenPipeException from SendAsync land in the catch below.
			await ipcClient!.SendAsync(new MobileScanMessageReceivedEvent { SessionId = sessionId, Message = message });
		}
		catch (Exception e)
		{
			// Errors are caught here so that none are thrown back into the hub's callback.
			logger.Error(e, "Mobile scan message of session {SessionId} not passed on", sessionId);
		}
	}
}
