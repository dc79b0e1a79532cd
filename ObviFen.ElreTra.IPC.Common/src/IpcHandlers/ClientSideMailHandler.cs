/*
 * Handles mail IPC requests on the client side: HandleIpcRequest routes each of six request types
 * to a private method, and each method branches on the endpoint's ApiType string to an IMAP, SMTP,
 * Gmail API or Microsoft Graph path. OAuth credentials for Gmail and Graph are kept in two static
 * dictionaries keyed by the endpoint's application-prefixed local session identifier. An authorize
 * request must therefore succeed before send or compose requests for that session can find a
 * credential. Graph authentication records are also written to a file under the user's application
 * data folder so that a later process can reuse the login. Logout deletes stored token files and
 * drops the cached credential. Each send or compose request builds its message once, as a
 * MimeMessage for IMAP, SMTP and Gmail, or as a Graph Message object for Graph.
 */
namespace ObviFen.ElreTra.IPC.Common.IpcHandlers
{
    // Native mail client implementations for IPC clients.
    // Different client implementations are provided for:
    // - IMAP with basic server + port + username + password authentication
    // - GMail with API authentication (ClientId and Client Secret)
    // - Microsoft Graph with ClientId authentication (interactive)

    using Google.Apis.Auth.OAuth2;
    using Google.Apis.Gmail.v1;
    using Google.Apis.Gmail.v1.Data;
    using Google.Apis.Http;
    using Google.Apis.Services;
    using MailKit;
    using MailKit.Net.Imap;
    using MailKit.Net.Smtp;
    using MailKit.Security;
    using Microsoft.Graph;
    using Microsoft.Graph.Models;
    using Microsoft.Kiota.Abstractions.Extensions;
    using MimeKit;
    using ObviFen.ElreTra.IPC.Common.IpcPayloadHandlers;
    using ObviFen.ElreTra.IPC.Common.Payloads;
    using Serilog;
    using System.Text.Encodings.Web;
    using Directory = System.IO.Directory;
    using Message = Microsoft.Graph.Models.Message;
    using SpecialFolder = MailKit.SpecialFolder;

    /// <summary>
    /// Implements IIpcHandler; an instance holds only its logger, while credentials live in static
    /// fields shared by every instance in the process.
    /// </summary>
    public class ClientSideMailHandler : IIpcHandler
    {
        /// <summary>
        /// ApiType values recognised by the handlers, compared with string equality. An endpoint
        /// whose ApiType matches none of them gets each method's fall-through result: authorized
        /// for IsAuthorized, Authorize and ReAuthorize, an empty Logout response, and a
        /// MailException for Send and Compose.
        /// </summary>
        public class WellKnowApiTypes
        {
            /// <summary>
            /// Used only by Compose, which files a draft over IMAP; a Send request with this type
            /// reaches the "Client not implemented" exception.
            /// </summary>
            public static string ImapWithUsernamePassword = "ImapWithUsernamePassword";
            /// <summary>
            /// Used only by Send; a Compose request with this type reaches the "Client not
            /// implemented" exception.
            /// </summary>
            public static string SmtpWithUsernamePassword = "SmtpWithUsernamePassword";
            public static string GmailWithApi = "GmailWithApi";
            public static string MicrosoftGraphApi = "MicrosoftGraphApi";
        }

        /// <summary>
        /// Composite format for the Graph authentication record file name; {0} is the local session
        /// identifier, so session id X gives the file MicrosoftGraphAuthenticationRecord-X inside
        /// the application's folder under ApplicationData.
        /// </summary>
        private const string MicrosoftGraphAuthenticationRecordFileName = "MicrosoftGraphAuthenticationRecord-{0}";
        /// <summary>
        /// Gmail credentials per local session identifier. Authorize adds or replaces an entry,
        /// Logout removes it only after a successful revoke, and Send, Compose, IsAuthorized and
        /// ReAuthorize read it. Being static, entries outlive the handler instance but not the
        /// process.
        /// </summary>
        private static Dictionary<string, Google.Apis.Auth.OAuth2.UserCredential> _googleOAuthCredentialsByLocalSessionIdentifier = new Dictionary<string, Google.Apis.Auth.OAuth2.UserCredential>();
        /// <summary>
        /// Graph credentials per local session identifier. Authorize creates one only when absent
        /// and reuses it afterwards, and Logout removes it so that the next Authorize builds a
        /// fresh one.
        /// </summary>
        private static Dictionary<string, Azure.Identity.InteractiveBrowserCredential> _microsoftTokenCredentialsByLocalSessionIdentifier = new Dictionary<string, Azure.Identity.InteractiveBrowserCredential>();

        private readonly Serilog.ILogger logger;

        /// <summary>
        /// Lists the six request types that HandleIpcRequest dispatches; a new array is created on
        /// each read.
        /// </summary>
        public IEnumerable<Type> HandledMessageTypes { get => [typeof(MailAuthorizeRequest), typeof(MailLogoutRequest), typeof(MailReAuthorizeRequest), typeof(MailIsAuthorizedRequest), typeof(MailSendRequest), typeof(MailComposeRequest)]; }

        public ClientSideMailHandler(Serilog.ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Dispatches on the runtime type of the request and awaits the matching handler; a type
        /// with no match raises ArgumentException.
        /// </summary>
        public async Task<object> HandleIpcRequest(object request)
        {
            if (request is MailIsAuthorizedRequest isAuthorizedRequest)
                return await IsAuthorized(isAuthorizedRequest);

            // A MailReAuthorizeRequest is accepted where a MailAuthorizeRequest is expected,
            // because ReAuthorize passes it to Authorize. This test must therefore stay before the
            // MailAuthorizeRequest test, or re-authorization requests would be routed to
            // Authorize.
            if (request is MailReAuthorizeRequest reAuthorizeRequest)
                return await ReAuthorize(reAuthorizeRequest);

            if (request is MailAuthorizeRequest authorizeRequest)
                return await Authorize(authorizeRequest);

            if (request is MailLogoutRequest logoutRequest)
                return await Logout(logoutRequest);

            if (request is MailSendRequest sendRequest)
                return await Send(sendRequest);

            if (request is MailComposeRequest composeRequest)
                return await Compose(composeRequest);

            throw new ArgumentException($"No handler for request type {request.GetType()}", nameof(request));
        }

        /// <summary>
        /// Reports whether the endpoint's session currently holds a usable token, without starting
        /// an interactive login.
        /// </summary>
        private async Task<MailIsAuthorizedResponse> IsAuthorized(MailIsAuthorizedRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();

                // Try silent re-authorization if not currently authorized
                if (!_googleOAuthCredentialsByLocalSessionIdentifier.ContainsKey(localSessionId))
                {
                    await TrySilentGoogleLogin(r);
                }

                // With no credential cached for the session the answer is false. Otherwise a stale
                // token is refreshed, and the result reflects whether that left a usable token.
                if (!_googleOAuthCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
                    return new MailIsAuthorizedResponse { IsAuthorized = false };

                var isValid = await EnsureGoogleTokenIsValid(tokenCredential);
                return new MailIsAuthorizedResponse { IsAuthorized = isValid };
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.MicrosoftGraphApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();
                // Only a credential already created by Authorize in this process is considered;
                // with none, the session counts as not authorized.
                if (!_microsoftTokenCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
                    return new MailIsAuthorizedResponse { IsAuthorized = false };

                try
                {
                    // Asks for a token with the User.Read and Mail.Send scopes. Any exception is
                    // logged and reported as not authorized rather than thrown.
                    var token = await tokenCredential.GetTokenAsync(new Azure.Core.TokenRequestContext(["User.Read", "Mail.Send"]), CancellationToken.None).ConfigureAwait(false);
                    // A token whose expiry is at or before the current UTC time counts as
                    // unauthorized.
                    if (token.ExpiresOn <= DateTimeOffset.UtcNow)
                        return new MailIsAuthorizedResponse { IsAuthorized = false };
                }
                catch (Exception e)
                {
                    logger.Error(e, "Error checking Microsoft Graph API authorization");
                    return new MailIsAuthorizedResponse { IsAuthorized = false };
                }

                return new MailIsAuthorizedResponse { IsAuthorized = true };
            }

            // IMAP, SMTP and unknown types have no token to check and are reported as authorized.
            return new MailIsAuthorizedResponse { IsAuthorized = true };
        }

        /// <summary>
        /// Runs the interactive OAuth login for Gmail or Graph and caches the resulting credential
        /// under the session identifier.
        /// </summary>
        private async Task<MailAuthorizeResponse> Authorize(MailAuthorizeRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                try
                {
                    var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();
                    // Only send and compose access is requested from the Gmail API.
                    string[] scopes = [GmailService.Scope.GmailSend, GmailService.Scope.GmailCompose];
                    // ClientJson holds the OAuth client secrets as JSON text; it is wrapped in a
                    // UTF-8 stream because GoogleClientSecrets reads from a stream.
                    using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(r.Endpoint.Authentication.ClientJson));
                    var clientSecrets = GoogleClientSecrets.FromStream(stream).Secrets;
                    // The local session identifier is the user key for the broker's stored token,
                    // which is how Logout later finds the token files to delete. The login is
                    // cancelled after 120 seconds.
                    var tokenCredential = await GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets, scopes, localSessionId, GetTimeoutToken(120), null, null).ConfigureAwait(false);
                    // The credential is cached before validation, so a token that fails the check
                    // below still stays available for a later ReAuthorize.
                    _googleOAuthCredentialsByLocalSessionIdentifier.AddOrReplace(localSessionId, tokenCredential);

                    if (!await EnsureGoogleTokenIsValid(tokenCredential))
                        return new MailAuthorizeResponse { IsAuthorized = false };

                    return new MailAuthorizeResponse { IsAuthorized = true, ErrorMessage = null };
                }
                catch (Exception e)
                {
                    // Failures, including a timed-out login, are logged and returned as
                    // ErrorMessage instead of being thrown.
                    logger.Error(e, "Error refreshing Google OAuth token");
                    return new MailAuthorizeResponse { IsAuthorized = false, ErrorMessage = e.Message };
                }
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.MicrosoftGraphApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();
                var clientId = r.Endpoint.Authentication.ClientID;
                // Mail.ReadWrite is included alongside Mail.Send so that one login covers both
                // Compose, which stores messages in the mailbox, and Send.
                var scopes = new[] { "User.Read", "Mail.Send", "Mail.ReadWrite" };

                // May be null when the record file is missing or unreadable; the credential is
                // then created without a remembered account.
                var authenticationRecord = TryLoadPreviousAuthenticationRecord(r.Endpoint.Authentication.ApplicationName, localSessionId);

                // A credential already cached for the session is reused as is, so the loaded
                // record only matters for the first Authorize in a process.
                if (!_microsoftTokenCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
                {
                    // Authentication flow outlined:
                    // https://learn.microsoft.com/en-us/graph/sdks/choose-authentication-providers?tabs=csharp#authenticating-a-user-with-interactivebrowserauthenticationprovider
                    tokenCredential = new Azure.Identity.InteractiveBrowserCredential(new Azure.Identity.InteractiveBrowserCredentialOptions
                    {
                        ClientId = clientId,
                        RedirectUri = new Uri("http://localhost"),
                        AuthenticationRecord = authenticationRecord,
                        // Cache settings enables persistent login outside current app instance
                        // https://github.com/Azure/azure-sdk-for-net/issues/50516
                        TokenCachePersistenceOptions = new Azure.Identity.TokenCachePersistenceOptions()
                    });

                    _microsoftTokenCredentialsByLocalSessionIdentifier.AddOrReplace(localSessionId, tokenCredential);
                }

                // Ensure a valid authentication token is created (does nothing if token credential already is authenticated/cached)
                var authRecord = await tokenCredential.AuthenticateAsync(new Azure.Core.TokenRequestContext(scopes), GetTimeoutToken(120)).ConfigureAwait(false);

                // The record is saved after every successful authentication, keeping the file in
                // step with the latest account. This branch catches no exceptions, so a failed or
                // timed-out AuthenticateAsync propagates to the caller instead of producing
                // IsAuthorized false.
                await TrySaveMicrosoftAuthRecord(authRecord, r.Endpoint.Authentication.ApplicationName, localSessionId).ConfigureAwait(false);

                return new MailAuthorizeResponse { IsAuthorized = true, ErrorMessage = null };
            }

            // Other types need no login and report success.
            return new MailAuthorizeResponse { IsAuthorized = true, ErrorMessage = null };
        }

        /// <summary>
        /// Repeats the interactive login for an existing Gmail credential, or performs a first
        /// login when none is cached.
        /// </summary>
        private async Task<MailAuthorizeResponse> ReAuthorize(MailReAuthorizeRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();

                if (!_googleOAuthCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
                {
                    // With nothing cached, this falls back to the full Authorize flow for the same
                    // endpoint.
                    return await Authorize(r);
                }

                try
                {
                    // Runs the interactive flow again for the existing credential object, with the
                    // same 120-second limit.
                    await GoogleWebAuthorizationBroker.ReauthorizeAsync(tokenCredential, GetTimeoutToken(120)).ConfigureAwait(false);

                    if (!await EnsureGoogleTokenIsValid(tokenCredential))
                        return new MailAuthorizeResponse { IsAuthorized = false };
                }
                catch (Exception e)
                {
                    logger.Error(e, "Error refreshing Google OAuth token");
                    return new MailAuthorizeResponse { IsAuthorized = false, ErrorMessage = e.Message };
                }

                return new MailAuthorizeResponse { IsAuthorized = true, ErrorMessage = null };
            }

            // Only Gmail has a re-authorization path; every other type, Graph included, reports
            // success without doing anything.
            return new MailAuthorizeResponse { IsAuthorized = true, ErrorMessage = null };
        }

        /// <summary>
        /// Removes stored login state for Gmail or Graph; other types pass through with an empty
        /// response.
        /// </summary>
        private static async Task<MailLogoutResponse> Logout(MailLogoutRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();

                // Delete various token stored by "GoogleWebAuthorizationBroker" (fixed code path, see https://github.com/googleapis/google-cloud-dotnet/blob/21de081a81fb901cc404f936de14173c9c17a5cb/apis/Google.Apis.Auth/Google.Apis.Auth/OAuth2/GoogleWebAuthorizationBroker.cs#L42)
                var tokenDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GoogleWebAuthorizationBroker.Folder);
                // Deletes every file in the broker's folder whose name contains the session
                // identifier. A missing folder yields no files, and a file that cannot be deleted
                // is skipped silently.
                foreach (var tokenFile in (Directory.Exists(tokenDirectory) ? Directory.GetFiles(tokenDirectory) : []).Where(f => Path.GetFileName(f).Contains(localSessionId)))
                {
                    try
                    {
                        File.Delete(tokenFile);
                    }
                    catch
                    {
                    }
                }

                // The token is revoked only when a credential is cached in this process. A failed
                // revoke throws MailException and leaves the credential cached, because the
                // removal comes afterwards.
                if (_googleOAuthCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
                {
                    try
                    {
                        await tokenCredential.RevokeTokenAsync(GetTimeoutToken(120)).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        throw new MailException("Error revoking Google OAuth token");
                    }

                    _googleOAuthCredentialsByLocalSessionIdentifier.Remove(localSessionId);
                }
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.MicrosoftGraphApi)
            {
                var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();

                // Builds the same path that TrySaveMicrosoftAuthRecord writes, so the next
                // Authorize starts without a remembered account. Unlike the Gmail branch, a failed
                // delete here is not caught.
                var authenticationRecordFilePath = Path.Combine(GetMicrosoftGraphAuthenticationRecordFolder(r.Endpoint.Authentication.ApplicationName), string.Format(MicrosoftGraphAuthenticationRecordFileName, localSessionId));

                if (File.Exists(authenticationRecordFilePath))
                    File.Delete(authenticationRecordFilePath);

                // Remove Microsoft Graph token credential to force re-authentication on next use
                _microsoftTokenCredentialsByLocalSessionIdentifier.Remove(localSessionId);
            }

            // The response carries no data; success is signalled by not throwing.
            return new MailLogoutResponse { };
        }

        /// <summary>
        /// Creates an unsent draft through the endpoint's API and returns its id and, where
        /// available, links to open it.
        /// </summary>
        private static async Task<MailComposeResponse> Compose(MailComposeRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.ImapWithUsernamePassword)
            {
                return await ComposeImap(r);
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                return ComposeGmail(r);
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.MicrosoftGraphApi)
            {
                return await ComposeMicrosoftGraph(r);
            }
            else
            {
                throw new MailException("Client not implemented");
            }
        }

        private static async Task<MailComposeResponse> ComposeMicrosoftGraph(MailComposeRequest r)
        {
            // Throws UnauthorizedAccessException if Authorize has not cached a credential for this
            // session.
            var client = GetMicrosoftGraphClient(r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName(), ["User.Read", "Mail.ReadWrite"]);
            var message = BuildMicrosoftGraphMessage(r);

            // Posting to the signed-in user's message collection stores the message without
            // sending it; the returned message supplies the id and web link used below.
            var mailFolderMessages = await client.Me.Messages.PostAsync(message);

            // The compose link is the Outlook web deep link with the URL-encoded message id, while
            // the view link is the message's own WebLink.
            return new MailComposeResponse
            {
                MailId = mailFolderMessages.Id,
                ComposeMailItemUrl = $"https://outlook.office365.com/mail/deeplink/compose/{UrlEncoder.Default.Encode(mailFolderMessages.Id)}",
                ViewMailItemUrl = mailFolderMessages.WebLink
            };
        }

        /// <summary>
        /// Creates a Gmail draft synchronously and returns a browser link that opens it for
        /// editing.
        /// </summary>
        private static MailComposeResponse ComposeGmail(MailComposeRequest r)
        {
            var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();
            if (!_googleOAuthCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
            {
                throw new MailException("Google OAuth credentials are not set.");
            }

            // The cached credential serves as the HTTP client initializer, so every request from
            // this service carries its access token.
            var service = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = tokenCredential,
                ApplicationName = r.Endpoint.Authentication.ApplicationName
            });

            // The MIME message is serialised into the unpadded base64url text that the Gmail API
            // expects in Raw.
            var draft = MimeMessageToGmailBase64Raw(BuildMimeMessage(r));

            // Create a Draft message
            var currentUsersDraft = service.Users.Drafts.Create(new Draft
            {
                Message = new Google.Apis.Gmail.v1.Data.Message
                {
                    Raw = draft
                }
            }, "me").Execute();

            // Open created draft in GMail
            var userId = r.GetSender();
            // The link picks the account by the sender address and opens the draft by its message
            // id, whereas MailId returns the draft id, which is a different identifier.
            var composeMail = $"https://mail.google.com/mail/u/{userId}/#inbox?compose={UrlEncoder.Default.Encode(currentUsersDraft.Message.Id)}";

            return new MailComposeResponse
            {
                MailId = currentUsersDraft.Id,
                ComposeMailItemUrl = composeMail,
                ViewMailItemUrl = composeMail
            };
        }

        /// <summary>
        /// Appends the message to the Drafts folder of an IMAP account, logging in with username
        /// and password for this one call.
        /// </summary>
        private static async Task<MailComposeResponse> ComposeImap(MailComposeRequest r)
        {
            var message = BuildMimeMessage(r);

            using var client = new ImapClient();

            var credentials = new SaslMechanismLogin(r.Endpoint.Authentication.Username, r.Endpoint.Authentication.Password);

            // Port defaults to 993 when the endpoint gives none; SecureSocketOptions.Auto lets
            // MailKit choose between TLS and STARTTLS.
            await client.ConnectAsync(r.Endpoint.Server, r.Endpoint.Port ?? 993, SecureSocketOptions.Auto);
            // Only the login step receives the 120-second cancellation token.
            await client.AuthenticateAsync(credentials, GetTimeoutToken(120));
            await client.Inbox.OpenAsync(FolderAccess.ReadWrite);

            // GetFolder resolves the server's Drafts special folder, which is then opened
            // read-write so that the append can proceed.
            var draftsFolder = client.GetFolder(SpecialFolder.Drafts);

            await draftsFolder.OpenAsync(FolderAccess.ReadWrite);
            // The returned UID may be null, which leaves MailId null in the response.
            UniqueId? id = await draftsFolder.AppendAsync(message);

            // Passing true sends a logout command before the connection closes.
            await client.DisconnectAsync(true).ConfigureAwait(false);

            return new MailComposeResponse { MailId = id?.ToString() };
        }

        /// <summary>
        /// Sends the message immediately through the endpoint's API and returns the sent message's
        /// id when the API provides one.
        /// </summary>
        private static async Task<MailSendResponse> Send(MailSendRequest r)
        {
            if (r.Endpoint.ApiType == WellKnowApiTypes.SmtpWithUsernamePassword)
            {
                // SMTP sending yields no id, so this branch falls through to the empty response at
                // the end.
                await SendSmtp(r);
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.GmailWithApi)
            {
                return SendGmail(r);
            }
            else if (r.Endpoint.ApiType == WellKnowApiTypes.MicrosoftGraphApi)
            {
                return await SendMicrosoftGraph(r);
            }
            else
            {
                throw new MailException("Client not implemented");
            }

            return new MailSendResponse { };
        }

        private static async Task<MailSendResponse> SendMicrosoftGraph(MailSendRequest r)
        {
            // The client is scoped to User.Read and Mail.Send, but the credential itself must
            // still come from an earlier Authorize.
            var client = GetMicrosoftGraphClient(r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName(), ["User.Read", "Mail.Send"]);

            var message = BuildMicrosoftGraphMessage(r);

            // Notes:
            // - Sent mails are stored in the "Sent" folder by default
            // - When using API to send mail one should always enable auditions on the mail box exchange configuration. Otherwise sent mail will not be audited and/or even visible in the sender mail box!
            //   "Set-mailbox X.Y@Z.com -AuditEnabled $true -AuditOwner @{add="MailboxFolderCreate","MailboxLogin" }"
            await client.Me.SendMail.PostAsync(new Microsoft.Graph.Me.SendMail.SendMailPostRequestBody
            {
                Message = message,
                SaveToSentItems = true,
            });

            // The sendMail call returns no message, so no id is available to report.
            return new MailSendResponse { MailId = null };
        }

        private static MailSendResponse SendGmail(MailSendRequest r)
        {
            var localSessionId = r.Endpoint.Authentication.GetLocalSessionIdentifierPrefixedWithApplicationName();
            if (!_googleOAuthCredentialsByLocalSessionIdentifier.TryGetValue(localSessionId, out var tokenCredential))
            {
                throw new MailException("Google OAuth credentials are not set.");
            }

            var service = new GmailService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = tokenCredential,
                ApplicationName = r.Endpoint.Authentication.ApplicationName
            });

            var draft = MimeMessageToGmailBase64Raw(BuildMimeMessage(r));

            // Messages.Send for user "me" sends at once, synchronously through Execute, and the
            // returned Gmail message id becomes MailId.
            Google.Apis.Gmail.v1.Data.Message response
                = service.Users.Messages.Send(new Google.Apis.Gmail.v1.Data.Message
                {
                    Raw = draft
                }, "me").Execute();

            return new MailSendResponse { MailId = response.Id };
        }

        // SMTP client is used to send mails over Simple Mail Transfer Protocol.
        private static async Task SendSmtp(MailSendRequest r)
        {
            var message = BuildMimeMessage(r);

            using var client = new SmtpClient();

            var credentials = new SaslMechanismLogin(r.Endpoint.Authentication.Username, r.Endpoint.Authentication.Password);

            // Port defaults to 587 when the endpoint gives none; only the login step below has the
            // 120-second cancellation token.
            await client.ConnectAsync(r.Endpoint.Server, r.Endpoint.Port ?? 587, SecureSocketOptions.Auto);

            await client.AuthenticateAsync(credentials, GetTimeoutToken(120));

            await client.SendAsync(message);

            await client.DisconnectAsync(true);
        }

        private static GraphServiceClient GetMicrosoftGraphClient(string localSessionIdentifier, string[] scopes)
        {
            if (!_microsoftTokenCredentialsByLocalSessionIdentifier.TryGetValue(localSessionIdentifier, out var tokenCredential))
                throw new UnauthorizedAccessException("Mail not yet authorized");

            // A new client is built on every call, wrapping the cached credential and the given
            // scopes.
            return new GraphServiceClient(tokenCredential, scopes);
        }

        /// <summary>
        /// Converts a send or compose request into a Graph Message, using the request's sender as
        /// the From address.
        /// </summary>
        private static Message BuildMicrosoftGraphMessage(MailWithBodyRequestBase r)
        {
            var message = new Message
            {
                From = new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = r.GetSender(),
                    }
                },
                Subject = r.Subject,
                Body = new ItemBody
                {
                    ContentType = r.BodyFormat == MailMessageRequest.BodyType.Html ? BodyType.Html : BodyType.Text,
                    Content = r.Body ?? string.Empty,
                },
                ToRecipients = [
                    new Recipient
                    {
                        // There is exactly one To recipient, and it is the only one given a
                        // display name.
                        EmailAddress = new EmailAddress
                        {
                            Address = r.RecipientEmail,
                            Name = r.RecipientName
                        }
                    }
                ],
                CcRecipients = string.IsNullOrWhiteSpace(r.Cc) ? [] : [new Recipient
                {
                    // Cc is treated as a single address string; null, empty or whitespace gives an
                    // empty list instead of a recipient.
                    EmailAddress = new EmailAddress
                    {
                        Address = r.Cc,
                    }
                }],
                BccRecipients = string.IsNullOrWhiteSpace(r.Bcc) ? [] : [new Recipient
                {
                    // Bcc follows the same rule as Cc.
                    EmailAddress = new EmailAddress
                    {
                        Address = r.Bcc,
                    }
                }],
                Attachments = r.Attachments?.Select<string, FileAttachment>(filePath =>
                {
                    // Each attachment file is read fully into memory, so a missing file throws out
                    // of the builder. The MIME type is derived from the file name, and null
                    // Attachments yields an empty list.
                    var content = File.ReadAllBytes(filePath);
                    return new FileAttachment
                    {
                        OdataType = "#microsoft.graph.fileAttachment",
                        Name = Path.GetFileName(filePath),
                        ContentBytes = content,
                        ContentType = MimeKit.MimeTypes.GetMimeType(filePath)
                    };
                }).ToList<Attachment>() ?? []
            };

            if (r.DeferredSendTime != null)
            {
                message.SingleValueExtendedProperties ??= [];
                // Stores the deferred send time converted to UTC in round-trip format; a local
                // 10:00 at UTC+2 is stored as 08:00 with a trailing Z.
                message.SingleValueExtendedProperties.Add(new() { Id = "SystemTime 0x3FEF", Value = r.DeferredSendTime.Value.ToUniversalTime().ToString("o") });
            }

            return message;
        }

        /// <summary>
        /// Builds the MimeMessage used by the IMAP, SMTP and Gmail paths from the common request
        /// fields.
        /// </summary>
        private static MimeMessage BuildMimeMessage(MailWithBodyRequestBase r)
        {
            // Until we have a way to set the recipient name for all relevant SMTP scenarios (e.g. TO/CC/BCC/FROM), we only set the name for the TO recipient
            var messageBuilder = new MimeMessageBuilder()
                .SetFrom(r.GetSender())
                .SetSubject(r.Subject);

            // BccToSender adds the sender as an extra Bcc recipient, and null is passed when the
            // flag is off. SendAsPrivate is handed to the builder unchanged.
            messageBuilder
                .AddRecipient(r.RecipientEmail, r.RecipientName)
                .AddCcRecipient(r.Cc)
                .AddBccRecipient(r.Bcc)
                .AddBccRecipient(r.BccToSender ? r.GetSender() : null)
                .SendAsPrivate(r.SendAsPrivate)
                .SetBody(r.BodyFormat, r.Body ?? string.Empty);

            // Attachments are passed as a list of file paths, or as null when the request has
            // none.
            return messageBuilder
                .AddAttachments(r.Attachments?.ToList())
                .Build();
        }

        /// <summary>
        /// Gmail needs base64url without padding: '+' becomes '-', '/' becomes '_', and '=' is
        /// dropped. For example, 5 bytes encode to 8 characters with one '=', which leaves 7.
        /// </summary>
        private static string MimeMessageToGmailBase64Raw(MimeMessage message)
        {
            using var memoryStream = new MemoryStream();
            message.WriteTo(memoryStream);
            return Convert.ToBase64String(memoryStream.ToArray()).Replace('+', '-').Replace('/', '_').Replace("=", "");
        }

        /// <summary>
        /// Returns the Graph authentication record saved for this session, or null when the folder
        /// or file is missing or anything fails.
        /// </summary>
        private Azure.Identity.AuthenticationRecord TryLoadPreviousAuthenticationRecord(string applicationName, string localSessionIdentifier)
        {
            try
            {
                string authenticationRecordFolder = GetMicrosoftGraphAuthenticationRecordFolder(applicationName);
                if (!Directory.Exists(authenticationRecordFolder))
                    return null!;

                string authenticationRecordFileName = Path.Combine(authenticationRecordFolder, string.Format(MicrosoftGraphAuthenticationRecordFileName, localSessionIdentifier));
                // Deserialisation blocks on the async call, and any exception, such as one from a
                // corrupt file, ends in the null return below.
                if (File.Exists(authenticationRecordFileName))
                    using (var fileStream = new FileStream(authenticationRecordFileName, FileMode.Open, FileAccess.Read))
                        return Azure.Identity.AuthenticationRecord.DeserializeAsync(fileStream, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch
            {
            }

            return null!;
        }

        /// <summary>
        /// FileMode.Create overwrites an older record, and every failure is silently ignored.
        /// </summary>
        private static async Task TrySaveMicrosoftAuthRecord(Azure.Identity.AuthenticationRecord authenticationRecord, string applicationName, string localSessionIdentifier)
        {
            try
            {
                // This is the same folder and file name that TryLoadPreviousAuthenticationRecord
                // and Logout use, so a saved record is found by the next Authorize for the session
                // after a restart.
                string authenticationRecordFolder = GetMicrosoftGraphAuthenticationRecordFolder(applicationName);
                if (!Directory.Exists(authenticationRecordFolder))
                    Directory.CreateDirectory(authenticationRecordFolder);

                string authenticationRecordFileName = Path.Combine(authenticationRecordFolder, string.Format(MicrosoftGraphAuthenticationRecordFileName, localSessionIdentifier));
                using var fileStream = new FileStream(authenticationRecordFileName, FileMode.Create, FileAccess.Write);
                await authenticationRecord.SerializeAsync(fileStream, CancellationToken.None).ConfigureAwait(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Joins ApplicationData with the application name; sessions of one application share this
        /// folder and are kept apart by file name.
        /// </summary>
        private static string GetMicrosoftGraphAuthenticationRecordFolder(string applicationName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationName);
        }

        /// <summary>
        /// Refreshes a stale Gmail token and reports whether the credential now holds a usable
        /// token.
        /// </summary>
        private async Task<bool> EnsureGoogleTokenIsValid(UserCredential? tokenCredential)
        {
            // A refresh is attempted only when the token is stale; a token that is not stale
            // returns true without a refresh.
            if (tokenCredential?.Token.IsStale ?? false)
            {
                try
                {
                    await tokenCredential.RefreshTokenAsync(CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Error refreshing Google OAuth token");
                    // Failed to refresh token, likely due to revoked access
                    return false;
                }
            }

            // The token is checked again after the refresh, so a refresh that still leaves it
            // stale reports false.
            return tokenCredential?.Token.IsStale != true;
        }

        private static Task TrySilentGoogleLogin(MailIsAuthorizedRequest r)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call creates a new source, so the 120-second window starts at the moment of the
        /// call and not when the handler was created.
        /// </summary>
        private static CancellationToken GetTimeoutToken(int seconds)
        {
            return new CancellationTokenSource(TimeSpan.FromSeconds(seconds)).Token;
        }
    }
}
