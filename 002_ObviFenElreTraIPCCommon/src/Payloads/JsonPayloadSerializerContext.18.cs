using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads;

// Source-generated serialisation metadata: only the types listed here can be serialised through
// this context, so a new message type must get its own attribute or serialising it through this
// context fails at run time. Base types and nested types such as Endpoint and Authentication are
// listed alongside the messages so they get metadata of their own. The class must stay partial
// because the System.Text.Json source generator emits the rest of it at compile time.
[JsonSerializable(typeof(AreaCalculationRequest))]
[JsonSerializable(typeof(AreaCalculationResponse))]
[JsonSerializable(typeof(ExecuteFastReportOperationRequest))]
[JsonSerializable(typeof(HttpClientRequest))]
[JsonSerializable(typeof(HttpClientResponse))]
[JsonSerializable(typeof(QrDecodeFromPdfRequest))]
[JsonSerializable(typeof(QrDecodeFromPdfResponse))]
[JsonSerializable(typeof(IpcEmptyResponse))]
[JsonSerializable(typeof(IpcErrorResponse))]
[JsonSerializable(typeof(AsyncAcceptedResponse))]
[JsonSerializable(typeof(Sha256Request))]
[JsonSerializable(typeof(Sha256Response))]
[JsonSerializable(typeof(GetDocumentRequest))]
[JsonSerializable(typeof(GetDocumentResponse))]
[JsonSerializable(typeof(AddOrUpdateDocumentRequest))]
[JsonSerializable(typeof(AddOrUpdateDocumentResponse))]
[JsonSerializable(typeof(DeleteDocumentRequest))]
[JsonSerializable(typeof(DeleteDocumentResponse))]
[JsonSerializable(typeof(MailMessageRequest))]
[JsonSerializable(typeof(MailMessageResponse))]
[JsonSerializable(typeof(MailRequestBase))]
[JsonSerializable(typeof(Endpoint))]
[JsonSerializable(typeof(MailWithBodyRequestBase))]
[JsonSerializable(typeof(MailIsAuthorizedRequest))]
[JsonSerializable(typeof(MailIsAuthorizedResponse))]
[JsonSerializable(typeof(MailAuthorizeRequest))]
[JsonSerializable(typeof(MailAuthorizeResponse))]
[JsonSerializable(typeof(MailLogoutRequest))]
[JsonSerializable(typeof(MailLogoutResponse))]
[JsonSerializable(typeof(MailReAuthorizeRequest))]
[JsonSerializable(typeof(MailReAuthorizeResponse))]
[JsonSerializable(typeof(Authentication))]
[JsonSerializable(typeof(MailSendRequest))]
[JsonSerializable(typeof(MailSendResponse))]
[JsonSerializable(typeof(MailComposeRequest))]
[JsonSerializable(typeof(MailComposeResponse))]
[JsonSerializable(typeof(PdStarServicePayload.MailMessageHttpRequest))]
[JsonSerializable(typeof(ConnectToMobileScanWebServiceRequest))]
[JsonSerializable(typeof(ConnectToMobileScanWebServiceResponse))]
[JsonSerializable(typeof(MobileScanMessageReceivedEvent))]
public partial class JsonPayloadSerializerContext : JsonSerializerContext
{
}
