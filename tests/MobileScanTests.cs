using ObviFen.ElreTra.IPC.Common.MobileScan;

namespace ObviFen.ElreTra.IPC.Common.Tests;

[Collection(nameof(ServicesFixture))]
public class MobileScanTests(ServicesFixture services)
{
    /// <summary>
    /// Sixteen characters; the last test shows other lengths work too.
    /// </summary>
    private const string Password = "0123456789abcdef";

    [Fact]
    public async Task PostedTextReachesTheHostOnlyWithTheSessionsPassword()
    {
        await using var session = await Session.Start();
        using var phone = new HttpClient();
        // The password travels in the query string of a post to session s1.
        Task Post(string text, string password)
            => phone.PostAsync($"{services.BaseUrl}/mobilescan/s1?password={password}", new StringContent(text));

        var connected = await session.Request("ConnectToMobileScanWebServiceRequest", new { HubUrl = services.BaseUrl + "/mobilescan", SessionId = "s1", Password });
        await Post("scan one", Password);
        // Capped at 30 seconds so a lost message fails the test instead of hanging it.
        var first = await session.Host.Events.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30));
        // A wrong password must not produce an event: the next event read has to be "scan two".
        await Post("other password", "fedcba9876543210");
        await Post("scan two", Password);
        var second = await session.Host.Events.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30));

        Assert.True(connected.Payload.GetProperty("IsConnected").GetBoolean());
        Assert.Equal("MobileScanMessageReceivedEvent", first.GetProperty("Type").GetString());
        Assert.Equal("s1", first.GetProperty("Payload").GetProperty("SessionId").GetString());
        Assert.Equal("scan one", first.GetProperty("Payload").GetProperty("Message").GetString());
        Assert.Equal("scan two", second.GetProperty("Payload").GetProperty("Message").GetString());
    }

    [Fact]
    public async Task HubWhereNothingListensIsNotConnected()
    {
        await using var session = await Session.Start();

        // Nothing listens on port 1; the reply says not connected with a message rather than an
        // IpcErrorResponse.
        var reply = await session.Request("ConnectToMobileScanWebServiceRequest", new { HubUrl = "http://127.0.0.1:1/mobilescan", SessionId = "s1", Password });

        Assert.False(reply.Payload.GetProperty("IsConnected").GetBoolean());
        Assert.False(string.IsNullOrEmpty(reply.Payload.GetProperty("ErrorMessage").GetString()));
    }

    [Fact]
    public void EncryptionGivesBackTheTextForAnyPasswordAndNullForAChangedByte()
    {
        var encrypted = EncryptionService.Encrypt("Beleg 17", Password);
        var changed = Convert.FromBase64String(encrypted);
        // Flips the low bit of the last byte; Decrypt must return null instead of throwing.
        changed[^1] ^= 1;

        Assert.Equal("Beleg 17", EncryptionService.Decrypt(encrypted, Password));
        Assert.Null(EncryptionService.Decrypt(Convert.ToBase64String(changed), Password));
        Assert.Equal("Beleg 18", EncryptionService.Decrypt(EncryptionService.Encrypt("Beleg 18", "geheim"), "geheim"));
    }
}
