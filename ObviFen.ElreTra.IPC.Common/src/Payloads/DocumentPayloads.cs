namespace ObviFen.ElreTra.IPC.Common.Payloads;

/// <summary>
/// A request to the document web API: the service's base URL and the Bearer token.
/// </summary>
public interface IPdStarServiceRequest
{
    string? BaseUrl { get; set; }

    string? AuthToken { get; set; }
}

public class GetDocumentRequest : IpcPayloadBase, IPdStarServiceRequest
{
    public string? BaseUrl { get; set; }

    public string? AuthToken { get; set; }

    public string? Bereich { get; set; }

    public int DokNr { get; set; }
}

public class GetDocumentResponse : IpcPayloadBase
{
    public int StatusCode { get; set; }

    /// <summary>
    /// Temporary file that holds the document.
    /// </summary>
    public string? Filename { get; set; }
}

public class AddOrUpdateDocumentRequest : IpcPayloadBase, IPdStarServiceRequest
{
    public string? BaseUrl { get; set; }

    public string? AuthToken { get; set; }

    public string? Bereich { get; set; }

    /// <summary>
    /// Null or 0 adds a document; any other number updates that document.
    /// </summary>
    public int? DokNr { get; set; }

    public int FKey1 { get; set; }

    public int? FKey2 { get; set; }

    public string? FileName { get; set; }

    public string? Bemerkung { get; set; }
}

public class AddOrUpdateDocumentResponse : IpcPayloadBase
{
    public int StatusCode { get; set; }

    public int? DokNr { get; set; }
}

public class DeleteDocumentRequest : IpcPayloadBase, IPdStarServiceRequest
{
    public string? BaseUrl { get; set; }

    public string? AuthToken { get; set; }

    public string? Bereich { get; set; }

    public int DokNr { get; set; }
}

public class DeleteDocumentResponse : IpcPayloadBase
{
    public int StatusCode { get; set; }

    public bool Successful { get; set; }
}
