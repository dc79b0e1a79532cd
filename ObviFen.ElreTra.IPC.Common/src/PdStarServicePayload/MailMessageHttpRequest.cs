using ObviFen.ElreTra.IPC.Common.Payloads;

namespace ObviFen.ElreTra.IPC.Common.PdStarServicePayload;

/// <summary>
/// Mail message payload sent over IPC. The From address, subject, body and attachment map may all
/// be null.
/// </summary>
public class MailMessageHttpRequest : IpcPayloadBase
{
    public class MailAdresse
    {
        /// <summary>
        /// Name
        /// </summary>
        public string? Name { get; set; }
        
        /// <summary>
        /// E-Mail-Adresse
        /// </summary>
        public string? Email { get; set; }
    }

    /// <summary>
    /// Absender als MailAddress
    /// </summary>
    public MailAdresse? From { get; set; }

    /// <summary>
    /// Empfänger als Liste von MailAddress
    /// </summary>
    public List<MailAdresse> To { get; set; }

    /// <summary>
    /// CC-Empfänger als Liste von MailAddress
    /// </summary>
    public List<MailAdresse> Cc { get; set; }

    /// <summary>
    /// BCC-Empfänger als Liste von MailAddress
    /// </summary>
    public List<MailAdresse> Bcc { get; set; }

    public string? Subject { get; set; }

    /// <summary>
    /// Defaults to Plain when never set, because Plain is the zero value of EMailBodyType.
    /// </summary>
    public EMailBodyType BodyType { get; set; }

    public string? Body { get; set; }

    /// <summary>
    /// Dictionary: key = Anhangname, value = Filename
    /// </summary>
    public Dictionary<string, string>? FileNameMap { get; set; }

    /// <summary>
    /// Keep Plain first: reordering changes the default body type and the numeric values of both
    /// members.
    /// </summary>
    public enum EMailBodyType
    {
        Plain,
        Html
    }
}
