namespace ObviFen.ElreTra.IPC.Common.Tests;

/// <summary>
/// The built dnetipc, started by the host stand-in as a separate process.
/// </summary>
public class ProgramTests
{
    [Fact]
    public async Task StartedProgramAnswersASha256Request()
    {
        var file = Path.GetTempFileName();
        await File.WriteAllTextAsync(file, "abc");
        var host = new IpcHost.IpcHost();
        using var program = host.StartProgram();
        await host.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token);

        var reply = await host.RequestAsync("Sha256Request", new { FileName = file });
        await host.DisposeAsync();
        // The host is disposed first, and the program then has 30 seconds to exit by itself.
        await program.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", reply.GetProperty("Payload").GetProperty("Hash").GetString());
        Assert.Equal(0, program.ExitCode);
    }

    [Theory]
    [InlineData]
    [InlineData("not-a-guid")]
    public async Task ProgramWithoutAGuidArgumentExitsWith1(params string[] arguments)
    {
        await using var host = new IpcHost.IpcHost();
        using var program = host.StartProgram(arguments);

        await program.WaitForExitAsync().WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal(1, program.ExitCode);
    }
}
