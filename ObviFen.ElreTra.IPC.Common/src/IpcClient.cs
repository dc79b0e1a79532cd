/*
 * Connects to the host's named pipe and answers its requests while also sending events of its own.
 * HandleMessages reads line after line and hands each one to Dispatch. A line that carries ReplyTo
 * completes the matching task in pendingReplies, which SendAsync is awaiting. Any other line is
 * run on the thread pool by HandleRequest, which finds the handler by the wire Type name and
 * writes back the result or an IpcErrorResponse. All writes go through Write, one at a time.
 * SendAsync can only write once HandleMessages has set the pipe.
 */
using ObviFen.ElreTra.IPC.Common.Payloads;
using Serilog;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ObviFen.ElreTra.IPC.Common;

/// <summary>
/// The program's end of the host's named pipe. Each message is one UTF-8 JSON object per line:
/// a request {Id, Type, Payload} is handed to the handler that lists Type and answered with
/// {ReplyTo, Type, Payload}; requests run concurrently. Events go the other way through SendAsync.
/// </summary>
public class IpcClient
{
    private readonly string pipeName;
    private readonly ILogger logger;
    /// <summary>
    /// Keyed by Type.Name alone and filled only in the constructor, so the concurrent request tasks
    /// only read it.
    /// </summary>
    private readonly Dictionary<string, (Type Type, IIpcHandler Handler)> handlersByTypeName = [];
    /// <summary>
    /// Holds SendAsync's open events by id. An entry leaves when Dispatch matches a reply, when the
    /// write fails, or when HandleMessages fails it on close.
    /// </summary>
    private readonly ConcurrentDictionary<long, TaskCompletionSource<JsonElement>> pendingReplies = new();
    /// <summary>
    /// Lets one writer at a time onto the pipe, so lines from concurrent replies and events never
    /// interleave.
    /// </summary>
    private readonly SemaphoreSlim writeLock = new(1, 1);
    // Only JSON's own escapes, so that the lines stay readable (no HTML on the pipe).
    private static readonly JsonSerializerOptions LineOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private NamedPipeClientStream? pipe;
    /// <summary>
    /// Written by the read loop and read by SendAsync on other threads.
    /// </summary>
    private volatile bool closed;
    /// <summary>
    /// Ids for this side's events only; the host's requests bring their own Id, and replies are
    /// told apart by ReplyTo.
    /// </summary>
    private long lastEventId;

    public IpcClient(string pipeName, IEnumerable<IIpcHandler> handlers, ILogger logger)
    {
        this.pipeName = pipeName;
        this.logger = logger;
        foreach (var handler in handlers)
        {
            foreach (var type in handler.HandledMessageTypes)
            {
                // If two handlers list types with the same Name, the one registered later takes
                // the entry.
                handlersByTypeName[type.Name] = (type, handler);
            }
        }
    }

    /// <summary>
    /// Connects to the pipe and answers requests until the host closes it.
    /// </summary>
    public async Task HandleMessages()
    {
        pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await pipe.ConnectAsync();
        logger.Information("Connected to pipe {PipeName}", pipeName);
        try
        {
            // leaveOpen stops the reader's disposal from disposing the pipe, which Write also
            // uses. UTF8Encoding(false) together with no byte-order-mark detection reads the
            // stream as plain UTF-8.
            using var reader = new StreamReader(pipe, new UTF8Encoding(false), false, 4096, leaveOpen: true);
            string? line;
            // ReadLineAsync gives null at end of stream, that is, when the host closes its end.
            while ((line = await reader.ReadLineAsync()) != null)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // Dispatch does not wait for requests to finish, so reading goes on while
                    // handlers run.
                    Dispatch(line);
                }
            }
        }
        catch (IOException e)
        {
            logger.Warning(e, "Pipe {PipeName} broken", pipeName);
        }
        finally
        {
            // Set first so that later SendAsync calls fail at once. The remaining waiters are then
            // failed with PipeServerBrokenPipeException.
            closed = true;
            foreach (var id in pendingReplies.Keys)
            {
                // TryRemove makes sure that, if Dispatch completes a reply at the same moment,
                // only one of the two does so.
                if (pendingReplies.TryRemove(id, out var reply))
                {
                    reply.TrySetException(new PipeServerBrokenPipeException());
                }
            }
        }
        logger.Information("Pipe {PipeName} closed by the host", pipeName);
    }

    /// <summary>
    /// Sends an event to the host and waits for its answer. An IpcErrorResponse answer throws
    /// PipeServerException; a pipe that is or gets closed first throws PipeServerBrokenPipeException.
    /// </summary>
    public async Task SendAsync(IpcPayloadBase message)
    {
        // Gives 1 to the first event, 2 to the next, and so on, even across threads.
        var id = Interlocked.Increment(ref lastEventId);
        // RunContinuationsAsynchronously keeps the caller's continuation off the read loop's
        // thread, which completes this task in Dispatch.
        var reply = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered before writing, so that a reply arriving quickly finds its entry.
        pendingReplies[id] = reply;
        try
        {
            if (closed || pipe == null)
            {
                throw new IOException("Pipe is not connected");
            }
            await Write("Id", id, message);
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or InvalidOperationException)
        {
            pendingReplies.TryRemove(id, out _);
            throw new PipeServerBrokenPipeException();
        }

        var answer = await reply.Task;
        // The answer is the whole reply line; only its Type tells an error apart from success.
        if (answer.GetProperty("Type").GetString() == nameof(IpcErrorResponse))
        {
            var error = answer.GetProperty("Payload").Deserialize(JsonPayloadSerializerContext.Default.IpcErrorResponse);
            // Fields missing from the error payload become empty strings.
            throw new PipeServerException(error?.ExceptionName ?? string.Empty, error?.Message ?? string.Empty);
        }
    }

    private void Dispatch(string line)
    {
        JsonElement message;
        try
        {
            using var document = JsonDocument.Parse(line);
            // Clone is needed because the JsonDocument, and with it RootElement, is disposed at
            // the end of the using.
            message = document.RootElement.Clone();
        }
        catch (JsonException e)
        {
            logger.Error(e, "Unreadable message {Line}", line);
            return;
        }

        // An unknown or already failed ReplyTo id is silently ignored.
        if (message.TryGetProperty("ReplyTo", out var replyTo))
        {
            if (pendingReplies.TryRemove(replyTo.GetInt64(), out var reply))
            {
                reply.TrySetResult(message);
            }
            return;
        }

        // Running each request on the thread pool keeps a slow handler from blocking reading or
        // other requests.
        _ = Task.Run(() => HandleRequest(message));
    }

    private async Task HandleRequest(JsonElement message)
    {
        var id = message.GetProperty("Id").GetInt64();
        var typeName = message.TryGetProperty("Type", out var type) ? type.GetString() : null;
        object response;
        try
        {
            // A missing Type or an unlisted name becomes a NotSupportedException, which is
            // answered below as an IpcErrorResponse.
            if (typeName == null || !handlersByTypeName.TryGetValue(typeName, out var entry))
            {
                throw new NotSupportedException($"Message type {typeName} is not supported.");
            }

            logger.Information("Request {Id}: {Type}", id, typeName);
            var typeInfo = JsonPayloadSerializerContext.Default.GetTypeInfo(entry.Type)!;
            // With no Payload, "{}" yields a request with default property values.
            var payload = message.TryGetProperty("Payload", out var p) ? p.GetRawText() : "{}";
            // A payload of JSON null deserializes to null and is rejected here.
            var request = JsonSerializer.Deserialize(payload, typeInfo)
                ?? throw new ArgumentNullException("Payload", $"Request {id} has no payload");
            response = await entry.Handler.HandleIpcRequest(request);
        }
        catch (Exception e)
        {
            logger.Error(e, "Request {Id}: {Type} failed", id, typeName);
            // Any failure is answered rather than dropped. For example, a missing file in
            // Sha256Handler gives ExceptionName "FileNotFoundException" with that exception's
            // message.
            response = new IpcErrorResponse { ExceptionName = e.GetType().Name, Message = e.Message };
        }

        try
        {
            // If the reply cannot be written it is only logged, and the host gets no answer for
            // this Id.
            await Write("ReplyTo", id, response);
        }
        catch (Exception e)
        {
            logger.Error(e, "Reply to request {Id} not sent", id);
        }
    }

    private async Task Write(string idName, long id, object payload)
    {
        // Only payload types registered in JsonPayloadSerializerContext can be sent.
        var typeInfo = JsonPayloadSerializerContext.Default.GetTypeInfo(payload.GetType())
            ?? throw new NotSupportedException($"Message type {payload.GetType().Name} is not in JsonPayloadSerializerContext.");
        // For example, a reply to request 7 becomes
        // {"ReplyTo":7,"Type":"Sha256Response","Payload":{...}}.
        var message = new JsonObject
        {
            [idName] = id,
            ["Type"] = payload.GetType().Name,
            ["Payload"] = JsonSerializer.SerializeToNode(payload, typeInfo),
        };
        // Serialized before taking the lock, so the lock covers only the I/O. The JSON has no raw
        // line breaks, so the added "\n" ends the message.
        var bytes = Encoding.UTF8.GetBytes(message.ToJsonString(LineOptions) + "\n");

        await writeLock.WaitAsync();
        try
        {
            await pipe!.WriteAsync(bytes);
            // Flushing makes the whole line reach the host now rather than sitting in a buffer.
            await pipe.FlushAsync();
        }
        finally
        {
            writeLock.Release();
        }
    }
}
