/*
 * Builds one MimeMessage. The addresses and headers go straight onto the message, while body and
 * attachments collect in a BodyBuilder. Every step returns the builder, so calls can be chained.
 * Build must come last, because it is what turns the BodyBuilder into the message's Body; a second
 * call rebuilds the body on the same message object.
 */
using MimeKit;
using ObviFen.ElreTra.IPC.Common.Payloads;

namespace ObviFen.ElreTra.IPC.Common.IpcPayloadHandlers;

/// <summary>
/// Builds a MimeMessage step by step. Blank or null addresses are skipped.
/// </summary>
public class MimeMessageBuilder
{
    private readonly MimeMessage message = new();
    private readonly BodyBuilder bodyBuilder = new();

    public MimeMessageBuilder SetFrom(string? email)
    {
        if (!string.IsNullOrWhiteSpace(email))
        {
            // MailboxAddress.Parse throws a ParseException on text that is not an address.
            message.From.Add(MailboxAddress.Parse(email));
        }
        return this;
    }

    public MimeMessageBuilder SetSubject(string? subject)
    {
        // A null subject becomes an empty one.
        message.Subject = subject ?? string.Empty;
        return this;
    }

    public MimeMessageBuilder AddRecipient(string? email, string? name = null)
        => Add(message.To, email, name);

    public MimeMessageBuilder AddCcRecipient(string? email)
        => Add(message.Cc, email, null);

    public MimeMessageBuilder AddBccRecipient(string? email)
        => Add(message.Bcc, email, null);

    public MimeMessageBuilder SendAsPrivate(bool sendAsPrivate)
    {
        // false leaves any Sensitivity header from an earlier call in place.
        if (sendAsPrivate)
        {
            message.Headers[HeaderId.Sensitivity] = "Private";
        }
        return this;
    }

    public MimeMessageBuilder SetBody(MailMessageRequest.BodyType bodyType, string body)
    {
        // Only Html goes to the HTML part, and every other value to the text part. If both parts
        // are set by two calls, ToMessageBody produces a multipart/alternative body.
        if (bodyType == MailMessageRequest.BodyType.Html)
        {
            bodyBuilder.HtmlBody = body;
        }
        else
        {
            bodyBuilder.TextBody = body;
        }
        return this;
    }

    public MimeMessageBuilder AddAttachments(List<string>? filePaths)
    {
        foreach (var filePath in filePaths ?? [])
        {
            // BodyBuilder reads each file as it is added, so a path that cannot be read throws
            // here rather than in Build.
            bodyBuilder.Attachments.Add(filePath);
        }
        return this;
    }

    public MimeMessage Build()
    {
        message.Body = bodyBuilder.ToMessageBody();
        return message;
    }

    private MimeMessageBuilder Add(InternetAddressList list, string? email, string? name)
    {
        // Blank addresses are skipped; name may be null, which gives an address without a display
        // name.
        if (!string.IsNullOrWhiteSpace(email))
        {
            list.Add(new MailboxAddress(name, email));
        }
        return this;
    }
}
