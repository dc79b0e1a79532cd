/*
 * Starts the stub services web app in-process for a test collection. Port 0 lets Kestrel pick the
 * HTTP port, and BaseUrl is read back after start, while the SMTP port is chosen up front. The
 * token, SMTP credentials and mail folder are passed as command-line style configuration.
 */
using Microsoft.AspNetCore.Builder;
using System.Net;
using System.Net.Sockets;

namespace ObviFen.ElreTra.IPC.Common.Tests;

/// <summary>
/// stubs/Services on a free port of 127.0.0.1, its SMTP server on another, mails in a temp folder.
/// </summary>
public sealed class ServicesFixture : IAsyncLifetime
{
    public const string Token = "test-token";
    public const string SmtpUser = "sender@example.org";
    public const string SmtpPassword = "smtp-password";
    public string MailFolder { get; } = Directory.CreateTempSubdirectory().FullName;
    public int SmtpPort { get; } = FreePort();
    public string BaseUrl { get; private set; } = "";
    private WebApplication? app;

    public async Task InitializeAsync()
    {
        app = Services.ServicesApp.Build([
            "--urls=http://127.0.0.1:0", $"--Documents:Token={Token}", $"--Smtp:Port={SmtpPort}",
            $"--Smtp:User={SmtpUser}", $"--Smtp:Password={SmtpPassword}", $"--Smtp:MailFolder={MailFolder}"]);
        await app.StartAsync();
        BaseUrl = app.Urls.First();
    }

    public async Task DisposeAsync() => await app!.StopAsync();

    private static int FreePort()
    {
        // Binding to port 0 makes the OS assign a free port, which is released again when the
        // listener is disposed on return.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}

[CollectionDefinition(nameof(ServicesFixture))]
public class ServicesCollection : ICollectionFixture<ServicesFixture>
{
}
