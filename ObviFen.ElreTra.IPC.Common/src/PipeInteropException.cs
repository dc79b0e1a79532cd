/*
 * A serializable exception that carries only a message, with no members of its own.
 */
namespace ObviFen.ElreTra.IPC.Common;

[Serializable]
public class PipeInteropException : Exception
{
    public PipeInteropException(string message) : base(message)
    {
    }
}
