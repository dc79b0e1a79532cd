using ObviFen.ElreTra.IPC.Common;
using ObviFen.ElreTra.IPC.Common.IpcHandlers;
using Serilog;
using System.Text.Json;

namespace ObviFen.ElreTra.IPC.Common.Tests;

/// <summary>
/// The host stand-in and an IpcClient with the handlers joined as Program.cs joins them, over a real pipe.
/// </summary>
public sealed class Session : IAsyncDisposable
{
    public IpcHost.IpcHost Host { get; } = new();
    public IpcClient Client { get; }
    private readonly Task running;

    private Session()
    {
        // No sinks are configured, so handler logging goes nowhere.
        var logger = new LoggerConfiguration().CreateLogger();
        var mobileScanHandler = new MobileScanHandler(logger);
        var handlers = new List<IIpcHandler>
        {
            new QrDecodeFromPdfHandler(logger),
            new ExecuteFastReportOperationHandler(logger),
            new HttpClientOperationHandler(),
            new AreaCalculationHandler(),
            new Sha256Handler(logger),
            new DocumentHandler(logger),
            new ClientSideMailHandler(logger),
            mobileScanHandler
        };
        Client = new IpcClient(Host.PipeName, handlers, logger);
        // The mobile scan handler gets the client only after the client exists, since the client
        // itself is built from the handler list that contains it.
        mobileScanHandler.Init(Client);
        running = Client.HandleMessages();
    }

    public static async Task<Session> Start()
    {
        var session = new Session();
        await session.Host.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
        return session;
    }

    /// <summary>
    /// Sends a request and returns the reply's Type and Payload.
    /// </summary>
    public async Task<(string Type, JsonElement Payload)> Request(string type, object payload)
    {
        var reply = await Host.RequestAsync(type, payload);
        return (reply.GetProperty("Type").GetString()!, reply.GetProperty("Payload"));
    }

    public async ValueTask DisposeAsync()
    {
        await Host.DisposeAsync();
        await running;
    }
}
