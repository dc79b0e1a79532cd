/*
 * Signals a broken pipe with a fixed message and no further data.
 */
namespace ObviFen.ElreTra.IPC.Common;

[Serializable]
public sealed class PipeServerBrokenPipeException : PipeInteropException
{
    public PipeServerBrokenPipeException() : base("Pipe is broken")
    {
    }
}
