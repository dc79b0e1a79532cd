// Stand-in for the outside services that dnetipc talks to, in one ASP.NET Core app bound by --urls:
// - the document web API /api/DokumentVerwaltung/Document (documents kept in memory; every call
//   needs "Authorization: Bearer <Documents:Token>");
// - the mobile scan web service (SignalR hub /mobilescan) and the phone that posts to it
//   (POST /mobilescan/{sessionId}?password=... encrypts its plain text body as the phone does);
// - the mail provider's SMTP server (see SmtpStandIn).
using Microsoft.AspNetCore.SignalR;
using ObviFen.ElreTra.IPC.Common.MobileScan;
using System.Collections.Concurrent;
using System.Text.Json;

namespace Services;

public static class ServicesApp
{
    // DocumentHandler reads {"DokNr":n} case-sensitively: no camelCase here.
    private static readonly JsonSerializerOptions PascalCase = new();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        builder.Services.AddHostedService<SmtpStandIn>();
        var app = builder.Build();

        var token = app.Configuration["Documents:Token"];
        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments("/api") && context.Request.Headers.Authorization != $"Bearer {token}")
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        });

        // Bereich -> DokNr -> the document's bytes and its Data JSON
        var documents = new ConcurrentDictionary<string, ConcurrentDictionary<int, (byte[] Content, string Data)>>();
        ConcurrentDictionary<int, (byte[] Content, string Data)> Bereich(string bereich) => documents.GetOrAdd(bereich, _ => new());

        const string path = "/api/DokumentVerwaltung/Document";
        app.MapPost(path, async (HttpRequest request) =>
        {
            var (bereich, document) = await ReadDocument(request);
            var stored = Bereich(bereich);
            lock (stored)
            {
                var dokNr = stored.Keys.DefaultIfEmpty(0).Max() + 1;
                stored[dokNr] = document;
                return Results.Json(new { DokNr = dokNr }, PascalCase);
            }
        });
        app.MapPut(path, async (HttpRequest request) =>
        {
            var (bereich, document) = await ReadDocument(request);
            var dokNr = int.Parse(request.Form["DokNr"]!);
            var stored = Bereich(bereich);
            if (!stored.ContainsKey(dokNr))
            {
                return Results.NotFound();
            }
            stored[dokNr] = document;
            return Results.Json(new { DokNr = dokNr }, PascalCase);
        });
        app.MapGet(path, (string bereich, int dokNr) =>
            Bereich(bereich).TryGetValue(dokNr, out var document)
                ? Results.Bytes(document.Content, "application/octet-stream")
                : Results.NotFound());
        app.MapDelete(path, (string bereich, int dokNr) => Results.Json(Bereich(bereich).TryRemove(dokNr, out _)));

        app.MapHub<MobileScanHub>("/mobilescan");
        app.MapPost("/mobilescan/{sessionId}", async (string sessionId, string password, HttpRequest request, IHubContext<MobileScanHub> hub) =>
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            await hub.Clients.Group(sessionId).SendAsync("MessageReceived", EncryptionService.Encrypt(text, password));
            return Results.Accepted();
        });

        return app;
    }

    /// <summary>
    /// The Bereich from the "Data" JSON part, with the bytes of the "Dokument" file part and that JSON.
    /// </summary>
    private static async Task<(string Bereich, (byte[] Content, string Data) Document)> ReadDocument(HttpRequest request)
    {
        var form = await request.ReadFormAsync();
        var json = form["Data"].ToString();
        using var data = JsonDocument.Parse(json);
        using var content = new MemoryStream();
        if (form.Files["Dokument"] is { } file)
        {
            await file.CopyToAsync(content);
        }
        return (data.RootElement.GetProperty("Bereich").GetString() ?? string.Empty, (content.ToArray(), json));
    }
}

public class MobileScanHub : Hub
{
    /// <summary>
    /// Joins the caller to the session's group, which gets the session's messages.
    /// </summary>
    public Task Register(string sessionId)
        => Groups.AddToGroupAsync(Context.ConnectionId, sessionId);
}
