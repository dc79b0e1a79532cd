/*
 * Reports a pipe server error, keeping its exception name and a "name: message" text.
 */
namespace ObviFen.ElreTra.IPC.Common;

[Serializable]
public sealed class PipeServerException : PipeInteropException
{
    public string ExceptionName { get; set; }

    public PipeServerException(string exceptionName, string message)
        : base($"{exceptionName}: {message}") => ExceptionName = exceptionName;
}
