// Runs a request file through dnetipc as the host application would:
//   dotnet run --project stubs/IpcHost -- requests.jsonl [seconds to wait for events]
// Each line of the file is one request {"Type":...,"Payload":{...}}; every reply and event is printed.
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: IpcHost requests.jsonl [seconds to wait for events]");
    return 2;
}

var waitForEvents = TimeSpan.FromSeconds(args.Length > 1 ? double.Parse(args[1]) : 0);
var host = new IpcHost.IpcHost(Console.WriteLine);
using var program = host.StartProgram();
await host.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token);
foreach (var line in File.ReadLines(args[0]).Where(l => !string.IsNullOrWhiteSpace(l)))
{
    await host.RequestAsync(line);
}
await Task.Delay(waitForEvents);
await host.DisposeAsync();
await program.WaitForExitAsync();
return 0;
