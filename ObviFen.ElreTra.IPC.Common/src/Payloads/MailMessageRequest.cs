/*
 * Request data for one mail message: the sender, lists of recipients, the body with its format,
 * attachment paths, whether to send or compose, and the service's base URL and token.
 */
namespace ObviFen.ElreTra.IPC.Common.Payloads;

public class MailMessageRequest : IpcPayloadBase
{
    public class MessageAddress
    {
        public string? Name { get; set; }

        public string? Email { get; set; }
    }

    /// <summary>
    /// MimeMessageBuilder.SetBody treats Html as HTML and every other value as plain text.
    /// </summary>
    public enum BodyType
    {
        Plain,
        Html
    }

    public enum MessageHandleType
    {
        Send,
        Compose
    }

    public string? BaseUrl { get; set; }

    public string? AuthToken { get; set; }

    public MessageAddress? From { get; set; }

    /// <summary>
    /// The recipient lists are null when absent; To, Cc and Bcc each hold a name and an address.
    /// </summary>
    public List<MessageAddress>? To { get; set; }

    public List<MessageAddress>? Cc { get; set; }

    public List<MessageAddress>? Bcc { get; set; }

    public string? Subject { get; set; }

    public string? Body { get; set; }

    /// <summary>
    /// With no value given, this defaults to Plain, the enum's first member.
    /// </summary>
    public BodyType MessageType { get; set; }

    /// <summary>
    /// Paths that the receiving process opens as written.
    /// </summary>
    public List<string>? FileAttachmentPaths { get; set; }

    public MessageHandleType HandleType { get; set; }
}

public class MailMessageResponse : IpcPayloadBase
{
    public int StatusCode { get; set; }
}
