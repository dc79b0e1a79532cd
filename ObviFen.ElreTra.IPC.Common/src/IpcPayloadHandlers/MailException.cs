/*
 * An exception that carries only a message, with no members of its own.
 */
namespace ObviFen.ElreTra.IPC.Common.IpcPayloadHandlers;

public class MailException : Exception
{
    public MailException(string message) : base(message)
    {
    }
}
