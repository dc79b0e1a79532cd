/*
 * Payloads of the mail requests. Every request carries an Endpoint: an API type, a server and
 * port, and the Authentication data. Send and compose requests share MailWithBodyRequestBase. The
 * type name is the wire Type, so the derived classes are separate messages even where they add no
 * fields.
 */
namespace ObviFen.ElreTra.IPC.Common.Payloads;

public class Authentication
{
    public string? ApplicationName { get; set; }

    public string? LocalSessionIdentifier { get; set; }

    public string? ClientID { get; set; }

    public string? ClientJson { get; set; }

    public string? Username { get; set; }

    public string? Password { get; set; }

    /// <summary>
    /// For example, ApplicationName "App" and LocalSessionIdentifier "42" give "App-42". If both
    /// are null the result is "-".
    /// </summary>
    public string GetLocalSessionIdentifierPrefixedWithApplicationName()
        => $"{ApplicationName}-{LocalSessionIdentifier}";
}

public class Endpoint
{
    /// <summary>
    /// One of ClientSideMailHandler.WellKnowApiTypes.
    /// </summary>
    public string? ApiType { get; set; }

    public string? Server { get; set; }

    public int? Port { get; set; }

    /// <summary>
    /// Starts as an empty object, so a payload without Authentication still gives a non-null one.
    /// </summary>
    public Authentication Authentication { get; set; } = new();
}

public class MailRequestBase : IpcPayloadBase
{
    /// <summary>
    /// Likewise starts empty, so Endpoint is set even when the payload omits it.
    /// </summary>
    public Endpoint Endpoint { get; set; } = new();
}

public class MailWithBodyRequestBase : MailRequestBase
{
    public string? Sender { get; set; }

    public string? RecipientEmail { get; set; }

    public string? RecipientName { get; set; }

    /// <summary>
    /// Unlike MailMessageRequest, Cc and Bcc here are single strings, not lists.
    /// </summary>
    public string? Cc { get; set; }

    public string? Bcc { get; set; }

    public bool BccToSender { get; set; }

    public bool SendAsPrivate { get; set; }

    public string? Subject { get; set; }

    public string? Body { get; set; }

    public MailMessageRequest.BodyType BodyFormat { get; set; }

    public List<string>? Attachments { get; set; }

    public DateTime? DeferredSendTime { get; set; }

    /// <summary>
    /// The sender, or the endpoint's user name where no sender is given.
    /// </summary>
    public string? GetSender()
        => string.IsNullOrWhiteSpace(Sender) ? Endpoint.Authentication.Username : Sender;
}

public class MailIsAuthorizedRequest : MailRequestBase
{
}

public class MailIsAuthorizedResponse : IpcPayloadBase
{
    public bool IsAuthorized { get; set; }
}

public class MailAuthorizeRequest : MailRequestBase
{
}

public class MailAuthorizeResponse : IpcPayloadBase
{
    public bool IsAuthorized { get; set; }

    public string? ErrorMessage { get; set; }
}

/// <summary>
/// Has the same fields as MailAuthorizeRequest but reaches a handler under its own type name.
/// </summary>
public class MailReAuthorizeRequest : MailAuthorizeRequest
{
}

public class MailReAuthorizeResponse : MailAuthorizeResponse
{
}

public class MailLogoutRequest : MailRequestBase
{
}

public class MailLogoutResponse : IpcPayloadBase
{
}

public class MailSendRequest : MailWithBodyRequestBase
{
}

public class MailSendResponse : IpcPayloadBase
{
    public string? MailId { get; set; }
}

public class MailComposeRequest : MailWithBodyRequestBase
{
}

public class MailComposeResponse : IpcPayloadBase
{
    public string? MailId { get; set; }

    public string? ComposeMailItemUrl { get; set; }

    public string? ViewMailItemUrl { get; set; }
}
