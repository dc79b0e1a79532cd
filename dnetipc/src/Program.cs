/*
 * Sets up console and daily-rolling JSON file logging, checks that the first argument is a GUID,
 * and then hands a fixed set of IPC handlers to an IpcClient that processes messages until
 * HandleMessages completes. The mobile scan handler is wired back to that client before message
 * handling starts.
 */
using ObviFen.ElreTra.IPC.Common;
using ObviFen.ElreTra.IPC.Common.IpcHandlers;
using Serilog;
using Serilog.Exceptions;
using Serilog.Formatting.Compact;
using System.Reflection;

internal class Program
{
    private static async Task Main(string[] args)
    {
        // The folder name includes the assembly's module version id, which is generated anew at
        // each build, so each build writes to its own folder under the temp path.
        var logFile = Path.Combine(Path.GetTempPath(),
            $"DNETIPC_LOGS_{typeof(Program).Assembly.ManifestModule.ModuleVersionId}",
            "dnetipc.log");
        Log.Logger = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .Enrich.WithExceptionDetails()
            .WriteTo.File(formatter: new CompactJsonFormatter(),
                path: logFile,
                rollingInterval: RollingInterval.Day)
            .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
            .CreateLogger();
        // Both handlers only log the exception and do not change how the runtime treats it.
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            Log.Error((Exception)e.ExceptionObject, "Unhandled Exception");
        };
        TaskScheduler.UnobservedTaskException += (sender, e) =>
        {
            Log.Error(e.Exception, "Unobserved Task Exception");
        };
        try
        {
            // The GUID is only a format check; IpcClient receives the raw argument string.
            if (args.Length == 0 || !Guid.TryParse(args[0],out var pipeId))
            {
                Log.Error("PipeId Argument fehlt");
                Environment.Exit(1);
            }
            var mobileScanHandler=new MobileScanHandler(Log.Logger);
            var handlers = new List<IIpcHandler>
            {
                new QrDecodeFromPdfHandler(Log.Logger),
                new ExecuteFastReportOperationHandler(Log.Logger),
                new HttpClientOperationHandler(),
                new AreaCalculationHandler(),
                new Sha256Handler(Log.Logger),
                new DocumentHandler(Log.Logger),
                new ClientSideMailHandler(Log.Logger),
                mobileScanHandler
            };
            
            var ipcClient = new IpcClient(args[0], handlers, Log.Logger);
            // The handler and the client reference each other, so the client is linked in after
            // construction and before any messages are handled.
            mobileScanHandler.Init(ipcClient);
            await ipcClient.HandleMessages();

        }catch (Exception e)
        {
            Log.Error(e, "Unhandled Exception");
        }
        // Flushes buffered file output, including after a caught exception.
        await Log.CloseAndFlushAsync();
    }
}
