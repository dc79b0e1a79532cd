using ObviFen.ElreTra.IPC.Common.Payloads;
using System.Security.Cryptography;

namespace ObviFen.ElreTra.IPC.Common.Tests;

public class IpcClientTests
{
    [Fact]
    public async Task Sha256AndAreaRequestsAreAnsweredUnderTheirIds()
    {
        var file = Path.GetTempFileName();
        await File.WriteAllTextAsync(file, "dnetipc");
        await using var session = await Session.Start();

        // Sent together: the replies may come in any order and are matched by ReplyTo.
        var sha = session.Request("Sha256Request", new { FileName = file });
        // Right triangle with legs 3 and 4, so the expected area is 3 * 4 / 2 = 6.
        var area = session.Request("AreaCalculationRequest", new { Points = new[] { new { X = 0, Y = 0 }, new { X = 0, Y = 3 }, new { X = 4, Y = 0 } } });

        Assert.Equal("Sha256Response", (await sha).Type);
        // The hash is expected as lowercase hex.
        Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(file))), (await sha).Payload.GetProperty("Hash").GetString());
        Assert.Equal("AreaCalculationResponse", (await area).Type);
        Assert.Equal(6, (await area).Payload.GetProperty("Area").GetDouble());
    }

    [Fact]
    public async Task UnknownTypeAndThrowingHandlerGiveIpcErrorResponse()
    {
        await using var session = await Session.Start();

        // An unknown request type answers with NotSupportedException instead of leaving the
        // request unanswered.
        var unknown = await session.Request("NoSuchRequest", new { });
        // A throwing handler still answers under the request's id, with the exception's name in an
        // IpcErrorResponse.
        var throwing = await session.Request("GetDocumentRequest", new { BaseUrl = "http://127.0.0.1:1", AuthToken = "", Bereich = "A", DokNr = 1 });

        Assert.Equal("IpcErrorResponse", unknown.Type);
        Assert.Equal("NotSupportedException", unknown.Payload.GetProperty("ExceptionName").GetString());
        Assert.Equal("IpcErrorResponse", throwing.Type);
        Assert.Equal("ArgumentNullException", throwing.Payload.GetProperty("ExceptionName").GetString());
    }

    [Fact]
    public async Task EventAnsweredWithErrorThrowsPipeServerException()
    {
        await using var session = await Session.Start();
        // The host answers the event with an error, which SendAsync must rethrow with name and
        // message.
        session.Host.AnswerEvent = _ => ("IpcErrorResponse", new { ExceptionName = "InvalidOperationException", Message = "host refused" });

        var e = await Assert.ThrowsAsync<PipeServerException>(() => session.Client.SendAsync(new MobileScanMessageReceivedEvent { SessionId = "s", Message = "m" }));

        Assert.Equal("InvalidOperationException", e.ExceptionName);
        Assert.Contains("host refused", e.Message);
    }

    [Fact]
    public async Task PipeClosedBeforeTheAnswerThrowsPipeServerBrokenPipeException()
    {
        // Not "await using": the session is disposed in the middle of the test.
        var session = await Session.Start();
        // The host never answers the event, so the send stays pending until the pipe closes.
        session.Host.AnswerEvent = _ => null;

        var send = session.Client.SendAsync(new MobileScanMessageReceivedEvent { SessionId = "s", Message = "m" });
        // Waits until the host has the event, so the pipe closes while the answer is awaited.
        await session.Host.Events.ReadAsync();
        await session.DisposeAsync();

        await Assert.ThrowsAsync<PipeServerBrokenPipeException>(() => send);
    }
}
