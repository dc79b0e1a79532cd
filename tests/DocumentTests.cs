namespace ObviFen.ElreTra.IPC.Common.Tests;

[Collection(nameof(ServicesFixture))]
public class DocumentTests(ServicesFixture services)
{
    /// <summary>
    /// Adds BaseUrl and AuthToken to the given fields; token defaults to the fixture's, and another
    /// value tests rejection.
    /// </summary>
    private object Document(object fields, string? token = ServicesFixture.Token)
    {
        var payload = System.Text.Json.JsonSerializer.SerializeToNode(fields)!.AsObject();
        payload["BaseUrl"] = services.BaseUrl;
        payload["AuthToken"] = token;
        return payload;
    }

    /// <summary>
    /// Temp files are not deleted; the handler reads the document content from this path.
    /// </summary>
    private static string TempFile(string text)
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, text);
        return file;
    }

    [Fact]
    public async Task AddedDocumentIsReadBackUpdatedAndDeleted()
    {
        await using var session = await Session.Start();

        // No DokNr means add; the reply carries the new number used by every later request.
        var added = await session.Request("AddOrUpdateDocumentRequest", Document(new { Bereich = "Kunde", FKey1 = 7, FileName = TempFile("first"), Bemerkung = "b" }));
        var dokNr = added.Payload.GetProperty("DokNr").GetInt32();
        var first = await session.Request("GetDocumentRequest", Document(new { Bereich = "Kunde", DokNr = dokNr }));
        // Passing DokNr updates that document, so the reply must keep the same number.
        var updated = await session.Request("AddOrUpdateDocumentRequest", Document(new { Bereich = "Kunde", DokNr = dokNr, FKey1 = 7, FileName = TempFile("second"), Bemerkung = "b" }));
        var second = await session.Request("GetDocumentRequest", Document(new { Bereich = "Kunde", DokNr = dokNr }));
        var deleted = await session.Request("DeleteDocumentRequest", Document(new { Bereich = "Kunde", DokNr = dokNr }));
        var gone = await session.Request("GetDocumentRequest", Document(new { Bereich = "Kunde", DokNr = dokNr }));

        Assert.Equal(200, added.Payload.GetProperty("StatusCode").GetInt32());
        // "Filename" in the reply is a local file holding the fetched content, not the uploaded
        // name.
        Assert.Equal("first", File.ReadAllText(first.Payload.GetProperty("Filename").GetString()!));
        Assert.Equal(dokNr, updated.Payload.GetProperty("DokNr").GetInt32());
        Assert.Equal("second", File.ReadAllText(second.Payload.GetProperty("Filename").GetString()!));
        Assert.True(deleted.Payload.GetProperty("Successful").GetBoolean());
        // A missing document comes back as StatusCode 404, not as an IpcErrorResponse.
        Assert.Equal(404, gone.Payload.GetProperty("StatusCode").GetInt32());
    }

    [Fact]
    public async Task WrongTokenGivesStatusCode401()
    {
        await using var session = await Session.Start();

        // A rejected token is still a GetDocumentResponse, only with StatusCode 401.
        var reply = await session.Request("GetDocumentRequest", Document(new { Bereich = "Kunde", DokNr = 1 }, "wrong"));

        Assert.Equal("GetDocumentResponse", reply.Type);
        Assert.Equal(401, reply.Payload.GetProperty("StatusCode").GetInt32());
    }

    [Fact]
    public async Task HttpCallsSendMethodHeadersAndBody()
    {
        await using var session = await Session.Start();
        var url = services.BaseUrl + "/api/DokumentVerwaltung/Document";
        var headers = new Dictionary<string, string> { ["Authorization"] = "Bearer " + ServicesFixture.Token };
        // Hand-written multipart: boundary "b" must match ContentType; part Data holds JSON, part
        // Dokument the file.
        var form = "--b\r\nContent-Disposition: form-data; name=Data\r\n\r\n{\"Bereich\":\"Http\"}\r\n"
            + "--b\r\nContent-Disposition: form-data; name=Dokument; filename=a.txt\r\n\r\nposted\r\n--b--\r\n";

        var post = await session.Request("HttpClientRequest", new { Method = "POST", Url = url, Headers = headers, Body = form, ContentType = "multipart/form-data; boundary=b" });
        // The GET relies on the POST having been given DokNr 1.
        var get = await session.Request("HttpClientRequest", new { Method = "GET", Url = url + "?bereich=Http&dokNr=1", Headers = headers });
        // Without the Authorization header the 401 is a normal HttpClientResponse, not an error.
        var unauthorized = await session.Request("HttpClientRequest", new { Method = "GET", Url = url + "?bereich=Http&dokNr=1" });

        Assert.Equal((200, "{\"DokNr\":1}"), (post.Payload.GetProperty("StatusCode").GetInt32(), post.Payload.GetProperty("Body").GetString()));
        Assert.Equal((200, "posted"), (get.Payload.GetProperty("StatusCode").GetInt32(), get.Payload.GetProperty("Body").GetString()));
        Assert.Equal("HttpClientResponse", unauthorized.Type);
        Assert.Equal(401, unauthorized.Payload.GetProperty("StatusCode").GetInt32());
    }
}
