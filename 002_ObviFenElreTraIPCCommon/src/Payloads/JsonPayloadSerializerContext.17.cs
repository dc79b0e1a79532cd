using System.Text.Json.Serialization;

namespace ObviFen.ElreTra.IPC.Common.Payloads;

//PdCs
[JsonSerializable(typeof(AreaCalculationRequest))]
[JsonSerializable(typeof(AreaCalculationResponse))]
//PdGui
[JsonSerializable(typeof(ExecuteFastReportOperationRequest))]
[JsonSerializable(typeof(HttpClientRequest))]
[JsonSerializable(typeof(HttpClientResponse))]
//Scanner
[JsonSerializable(typeof(QrDecodeFromPdfRequest))]
[JsonSerializable(typeof(QrDecodeFromPdfResponse))]
//IPC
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
public partial class JsonPayloadSerializerContext : JsonSerializerContext { }
