using MailKit;
using MailKit.Net.Imap;
using MimeKit;
using System.Text.Json;

namespace ObviFen.ElreTra.IPC.Common.Tests;

[Collection(nameof(ServicesFixture))]
public class MailTests(ServicesFixture services)
{
    /// <summary>
    /// Only IMAP gets a port, the one the draft check below connects to; every other endpoint uses
    /// 0.
    /// </summary>
    private static object Endpoint(string apiType, string? clientJson = null) => new
    {
        ApiType = apiType,
        Server = "127.0.0.1",
        Port = apiType == "ImapWithUsernamePassword" ? 1143 : 0,
        Authentication = new { ApplicationName = "Test", LocalSessionIdentifier = "S1", ClientJson = clientJson, Username = "demo", Password = "demo-password" },
    };

    /// <summary>
    /// Sends all requests at once; Task.WhenAll keeps the replies in request order.
    /// </summary>
    private static async Task<(string Type, JsonElement Payload)[]> RequestAll(Session session, params (string Type, object Payload)[] requests)
        => await Task.WhenAll(requests.Select(r => session.Request(r.Type, r.Payload)));

    [Fact]
    public async Task SmtpSendDeliversRecipientsPrivacyHtmlBodyAndAttachment()
    {
        // Own temp folder so the attachment name is exactly offer.txt.
        var attachment = Path.Combine(Directory.CreateTempSubdirectory().FullName, "offer.txt");
        await File.WriteAllTextAsync(attachment, "the offer");
        await using var session = await Session.Start();

        // The port and credentials must match the fixture's, or the SMTP login is refused.
        var reply = await session.Request("MailSendRequest", new
        {
            Endpoint = new
            {
                ApiType = "SmtpWithUsernamePassword", Server = "127.0.0.1", Port = services.SmtpPort,
                Authentication = new { Username = ServicesFixture.SmtpUser, Password = ServicesFixture.SmtpPassword },
            },
            RecipientEmail = "to@example.org", RecipientName = "Tom", Cc = "cc@example.org", Bcc = "bcc@example.org",
            BccToSender = true, SendAsPrivate = true, Subject = "Offer", Body = "<p>Hello</p>", BodyFormat = 1,
            Attachments = new[] { attachment },
        });

        Assert.Equal("MailSendResponse", reply.Type);
        // Tests in this collection share the mail folder, so this must stay the only test sending
        // over SMTP.
        var eml = Assert.Single(Directory.GetFiles(services.MailFolder, "*.eml"));
        var message = await MimeMessage.LoadAsync(eml);
        // The sender address is the SMTP user name, as no sender is given.
        Assert.Equal("sender@example.org", message.From.Mailboxes.Single().Address);
        Assert.Equal("\"Tom\" <to@example.org>", message.To.ToString());
        Assert.Equal("cc@example.org", message.Cc.ToString());
        // SendAsPrivate sets the Sensitivity header to Private.
        Assert.Equal("Private", message.Headers["Sensitivity"]);
        // BodyFormat 1 sends the body as HTML.
        Assert.Equal("<p>Hello</p>", message.HtmlBody.Trim());
        var file = Assert.IsType<TextPart>(Assert.Single(message.Attachments));
        Assert.Equal(("offer.txt", "the offer"), (file.FileName, file.Text));
        // Bcc and the sender (BccToSender) appear only in the envelope, in this order after To and
        // Cc.
        Assert.Equal("to@example.org, cc@example.org, bcc@example.org, sender@example.org", message.Headers["X-Envelope-To"]);
    }

    [Fact]
    public async Task ImapComposeAppendsTheDraftAndAnswersItsUid()
    {
        // Unique subject, as the Drafts folder may keep drafts from earlier runs.
        var subject = $"Draft {Guid.NewGuid()}";
        await using var session = await Session.Start();

        var reply = await session.Request("MailComposeRequest", new { Endpoint = Endpoint("ImapWithUsernamePassword"), Sender = "demo@example.org", RecipientEmail = "to@example.org", Subject = subject, Body = "draft body" });

        Assert.Equal("MailComposeResponse", reply.Type);
        using var imap = new ImapClient();
        await imap.ConnectAsync("127.0.0.1", 1143, MailKit.Security.SecureSocketOptions.None);
        await imap.AuthenticateAsync("demo", "demo-password");
        var drafts = imap.GetFolder(SpecialFolder.Drafts);
        await drafts.OpenAsync(FolderAccess.ReadOnly);
        // MailId is the IMAP UID of the appended draft in the Drafts folder.
        var draft = await drafts.GetMessageAsync(UniqueId.Parse(reply.Payload.GetProperty("MailId").GetString()!));
        Assert.Equal(subject, draft.Subject);
    }

    [Fact]
    public async Task GmailAndGraphWithoutSignInAreNotAuthorizedAndCannotSendOrCompose()
    {
        await using var session = await Session.Start();

        var replies = await RequestAll(session,
            ("MailIsAuthorizedRequest", new { Endpoint = Endpoint("GmailWithApi") }),
            ("MailIsAuthorizedRequest", new { Endpoint = Endpoint("MicrosoftGraphApi") }),
            ("MailAuthorizeRequest", new { Endpoint = Endpoint("GmailWithApi", "not json") }),
            ("MailSendRequest", new { Endpoint = Endpoint("GmailWithApi"), RecipientEmail = "to@example.org" }),
            ("MailComposeRequest", new { Endpoint = Endpoint("MicrosoftGraphApi"), RecipientEmail = "to@example.org" }));

        Assert.False(replies[0].Payload.GetProperty("IsAuthorized").GetBoolean());
        Assert.False(replies[1].Payload.GetProperty("IsAuthorized").GetBoolean());
        Assert.False(replies[2].Payload.GetProperty("IsAuthorized").GetBoolean());
        Assert.False(string.IsNullOrEmpty(replies[2].Payload.GetProperty("ErrorMessage").GetString()));
        // A failed Gmail send and a failed Graph compose report different exception names.
        Assert.Equal(("IpcErrorResponse", "MailException"), (replies[3].Type, replies[3].Payload.GetProperty("ExceptionName").GetString()));
        Assert.Equal(("IpcErrorResponse", "UnauthorizedAccessException"), (replies[4].Type, replies[4].Payload.GetProperty("ExceptionName").GetString()));
    }

    [Fact]
    public async Task LogoutDeletesTheSessionsSavedSignIns()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        // On Unix .NET puts ApplicationData under XDG_CONFIG_HOME, so saved sign-ins go to this
        // temp folder; the variable stays set for the process.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        // File names end in ApplicationName and LocalSessionIdentifier from Endpoint(): "Test" and
        // "S1".
        var graphRecord = Path.Combine(appData, "Test", "MicrosoftGraphAuthenticationRecord-Test-S1");
        var gmailToken = Path.Combine(appData, "Google.Apis.Auth", "Google.Apis.Auth.OAuth2.Responses.TokenResponse-Test-S1");
        // Belongs to session S2, so logout of S1 must leave it.
        var otherToken = Path.Combine(appData, "Google.Apis.Auth", "Google.Apis.Auth.OAuth2.Responses.TokenResponse-Test-S2");
        foreach (var file in new[] { graphRecord, gmailToken, otherToken })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            await File.WriteAllTextAsync(file, "{}");
        }
        await using var session = await Session.Start();

        var replies = await RequestAll(session,
            ("MailLogoutRequest", new { Endpoint = Endpoint("MicrosoftGraphApi") }),
            ("MailLogoutRequest", new { Endpoint = Endpoint("GmailWithApi") }));

        Assert.All(replies, r => Assert.Equal("MailLogoutResponse", r.Type));
        Assert.False(File.Exists(graphRecord));
        Assert.False(File.Exists(gmailToken));
        Assert.True(File.Exists(otherToken));
    }

    [Fact]
    public async Task UsernamePasswordEndpointsAreAuthorizedAndTakeOnlyTheirOperation()
    {
        await using var session = await Session.Start();

        // The SMTP endpoint has port 0 here and is still reported authorized.
        var authorized = await RequestAll(session,
            ("MailIsAuthorizedRequest", new { Endpoint = Endpoint("ImapWithUsernamePassword") }),
            ("MailAuthorizeRequest", new { Endpoint = Endpoint("SmtpWithUsernamePassword") }),
            ("MailReAuthorizeRequest", new { Endpoint = Endpoint("ImapWithUsernamePassword") }));
        // IMAP endpoints cannot send and SMTP endpoints cannot compose.
        var refused = await RequestAll(session,
            ("MailSendRequest", new { Endpoint = Endpoint("ImapWithUsernamePassword"), RecipientEmail = "to@example.org" }),
            ("MailComposeRequest", new { Endpoint = Endpoint("SmtpWithUsernamePassword"), RecipientEmail = "to@example.org" }));

        Assert.All(authorized, r => Assert.True(r.Payload.GetProperty("IsAuthorized").GetBoolean()));
        Assert.All(refused, r => Assert.Equal(("IpcErrorResponse", "Client not implemented"), (r.Type, r.Payload.GetProperty("Message").GetString())));
    }
}
