/*
 * Streams the named file through SHA-256 and answers with the hash as lower-case hex. The 32-byte
 * hash becomes 64 characters; a missing file throws.
 */
using ObviFen.ElreTra.IPC.Common.Payloads;
using Serilog;
using System.Security.Cryptography;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

public class Sha256Handler : IIpcHandler
{
	private readonly ILogger logger;

	public IEnumerable<Type> HandledMessageTypes => [typeof(Sha256Request)];

	public Sha256Handler(ILogger logger)
		=> this.logger = logger;

	public async Task<object> HandleIpcRequest(object request)
	{
		var sha256Request = (Sha256Request)request;
		logger.Information("Sha256 of {FileName}", sha256Request.FileName);
		await using var stream = File.OpenRead(sha256Request.FileName!);
		var hash = await SHA256.HashDataAsync(stream);
		return new Sha256Response { Hash = Convert.ToHexStringLower(hash) };
	}
}
