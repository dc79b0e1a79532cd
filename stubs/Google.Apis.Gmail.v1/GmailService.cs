// Stand-in for the Gmail client library, which NuGet does not serve: only the members that
// ClientSideMailHandler calls, built on the served Google.Apis request classes. Messages.Send and
// Drafts.Create post a message's base64url Raw to the Gmail REST API under the user's id.
using Google.Apis.Discovery;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public static class Scope
        {
            public const string GmailSend = "https://www.googleapis.com/auth/gmail.send";
            public const string GmailCompose = "https://www.googleapis.com/auth/gmail.compose";
        }

        public GmailService(Initializer initializer) : base(initializer)
            => Users = new UsersResource(this);

        public UsersResource Users { get; }

        public override string Name => "gmail";

        public override string BaseUri => BaseUriOverride ?? "https://gmail.googleapis.com/";

        public override string BasePath => "";

        public override IList<string> Features => [];
    }

    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
            Drafts = new DraftsResource(service);
        }

        public MessagesResource Messages { get; }

        public DraftsResource Drafts { get; }

        public class MessagesResource(IClientService service)
        {
            public GmailRequest<Message> Send(Message body, string userId)
                => new(service, "send", "gmail/v1/users/{userId}/messages/send", body, userId);
        }

        public class DraftsResource(IClientService service)
        {
            public GmailRequest<Draft> Create(Draft body, string userId)
                => new(service, "create", "gmail/v1/users/{userId}/drafts", body, userId);
        }
    }

    /// <summary>
    /// A POST of a JSON body to a path under the user's id.
    /// </summary>
    public class GmailRequest<TBody> : ClientServiceRequest<TBody>
    {
        private readonly TBody body;

        public GmailRequest(IClientService service, string methodName, string restPath, TBody body, string userId) : base(service)
        {
            MethodName = methodName;
            RestPath = restPath;
            this.body = body;
            UserId = userId;
            InitParameters();
            RequestParameters.Add("userId", new Parameter { Name = "userId", IsRequired = true, ParameterType = "path" });
        }

        [RequestParameter("userId", RequestParameterType.Path)]
        public virtual string UserId { get; }

        public override string MethodName { get; }

        public override string RestPath { get; }

        public override string HttpMethod => "POST";

        protected override object GetBody() => body!;
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    using Newtonsoft.Json;

    public class Message
    {
        [JsonProperty("id")]
        public virtual string? Id { get; set; }

        /// <summary>
        /// The whole RFC 822 message, base64url encoded.
        /// </summary>
        [JsonProperty("raw")]
        public virtual string? Raw { get; set; }
    }

    public class Draft
    {
        [JsonProperty("id")]
        public virtual string? Id { get; set; }

        [JsonProperty("message")]
        public virtual Message? Message { get; set; }
    }
}
