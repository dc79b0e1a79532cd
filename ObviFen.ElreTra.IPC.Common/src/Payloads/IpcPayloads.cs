namespace ObviFen.ElreTra.IPC.Common.Payloads;

/// <summary>
/// Base of every message that goes through the pipe. The message's Type on the wire is the
/// payload class's name.
/// </summary>
public abstract class IpcPayloadBase
{
}

public class IpcEmptyResponse : IpcPayloadBase
{
}

public class AsyncAcceptedResponse : IpcPayloadBase
{
}

/// <summary>
/// Answer to a request whose handler threw, or whose type no handler lists.
/// </summary>
public class IpcErrorResponse : IpcPayloadBase
{
    public string? ExceptionName { get; set; }

    public string? Message { get; set; }
}

public class Sha256Request : IpcPayloadBase
{
    public string? FileName { get; set; }
}

public class Sha256Response : IpcPayloadBase
{
    /// <summary>
    /// Lower-case hex of the file's SHA-256.
    /// </summary>
    public string? Hash { get; set; }
}

public class AreaCalculationRequest : IpcPayloadBase
{
    public class Point
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    public List<Point> Points { get; set; } = [];
}

public class AreaCalculationResponse : IpcPayloadBase
{
    public double Area { get; set; }
}

public class HttpClientRequest : IpcPayloadBase
{
    public string? Method { get; set; }

    public string? Url { get; set; }

    public Dictionary<string, string>? Headers { get; set; }

    public string? Body { get; set; }

    public string? ContentType { get; set; }
}

public class HttpClientResponse : IpcPayloadBase
{
    public int StatusCode { get; set; }

    public string? Body { get; set; }
}

public class QrDecodeFromPdfRequest : IpcPayloadBase
{
    public string? FileName { get; set; }
}

public class QrDecodeFromPdfResponse : IpcPayloadBase
{
    public List<string> QrCodes { get; set; } = [];
}

public class ExecuteFastReportOperationRequest : IpcPayloadBase
{
    public string? ReportFileName { get; set; }

    public string? ExportFileName { get; set; }

    public bool ShowWatermark { get; set; }
}
