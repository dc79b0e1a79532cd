// Stand-in for the mail provider's SMTP server, made with the SmtpServer package: LOGIN
// authentication against Smtp:User and Smtp:Password on 127.0.0.1:Smtp:Port, and each message
// saved as an .eml file in Smtp:MailFolder, its envelope recipients in an X-Envelope-To header
// (Bcc recipients are not in the message itself).
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using System.Buffers;
using System.Net;
using System.Text;

namespace Services;

public class SmtpStandIn(IConfiguration configuration, ILogger<SmtpStandIn> logger) : BackgroundService
{
    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var port = configuration.GetValue<int>("Smtp:Port");
        if (port == 0)
        {
            return Task.CompletedTask;
        }
        var folder = Path.GetFullPath(configuration["Smtp:MailFolder"] ?? "mails");
        Directory.CreateDirectory(folder);
        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(endpoint => endpoint
                .Endpoint(new IPEndPoint(IPAddress.Loopback, port))
                .AuthenticationRequired(true)
                .AllowUnsecureAuthentication(true))
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new Authenticator(configuration["Smtp:User"], configuration["Smtp:Password"]));
        services.Add(new EmlStore(folder));
        logger.LogInformation("SMTP on 127.0.0.1:{Port}, mails in {Folder}", port, folder);
        return new SmtpServer.SmtpServer(options, services).StartAsync(stoppingToken);
    }

    private class Authenticator(string? expectedUser, string? expectedPassword) : UserAuthenticator
    {
        public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken cancellationToken)
            => Task.FromResult(user == expectedUser && password == expectedPassword);
    }

    private class EmlStore(string folder) : MessageStore
    {
        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            var recipients = string.Join(", ", transaction.To.Select(m => $"{m.User}@{m.Host}"));
            await using var file = File.Create(Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml"));
            await file.WriteAsync(Encoding.ASCII.GetBytes($"X-Envelope-To: {recipients}\r\n"), cancellationToken);
            foreach (var segment in buffer)
            {
                await file.WriteAsync(segment, cancellationToken);
            }
            return SmtpResponse.Ok;
        }
    }
}
