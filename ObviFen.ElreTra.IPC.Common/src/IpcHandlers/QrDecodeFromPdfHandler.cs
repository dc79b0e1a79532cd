/*
 * Renders each page of the PDF to a bitmap and scans it for QR codes. Only texts that SpcLineRegex
 * matches are kept, in page order and, within a page, in the order DecodeMultiple returns them. A
 * file that cannot be opened or rendered throws, and the host receives an error response.
 */
using ObviFen.ElreTra.IPC.Common.Payloads;
using PDFtoImage;
using Serilog;
using SkiaSharp;
using System.Text.RegularExpressions.Generated;
using ZXing;
using ZXing.Common;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

/// <summary>
/// Reads the Swiss QR-bill codes (texts that begin with SPC and CRLF) on a PDF's pages, in page order.
/// </summary>
public class QrDecodeFromPdfHandler : IIpcHandler
{
	private readonly ILogger logger;

	public IEnumerable<Type> HandledMessageTypes => [typeof(QrDecodeFromPdfRequest)];

	public QrDecodeFromPdfHandler(ILogger logger)
		=> this.logger = logger;

	public Task<object> HandleIpcRequest(object request)
	{
		var fileName = ((QrDecodeFromPdfRequest)request).FileName!;
		logger.Information("QR codes of {FileName}", fileName);
		var reader = new BarcodeReaderGeneric
		{
			Options = new DecodingOptions { PossibleFormats = [BarcodeFormat.QR_CODE], TryHarder = true },
		};

		var response = new QrDecodeFromPdfResponse();
		using var pdf = File.OpenRead(fileName);
		foreach (var rendered in Conversion.ToImages(pdf))
		{
			// Each page bitmap is disposed once it has been scanned.
			using var bitmap = rendered;
			// ZXing reads the pixels as BGRA.
			using var converted = bitmap.ColorType == SKColorType.Bgra8888 ? null : bitmap.Copy(SKColorType.Bgra8888);
			// converted is null when no copy was needed; a using statement accepts null.
			var page = converted ?? bitmap;
			var source = new RGBLuminanceSource(page.Bytes, page.Width, page.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
			// DecodeMultiple gives null when a page has no code, so such a page adds nothing.
			foreach (var result in reader.DecodeMultiple(source) ?? [])
			{
				if (SpcLineRegex.Instance.IsMatch(result.Text))
				{
					response.QrCodes.Add(result.Text);
				}
			}
		}
		return Task.FromResult<object>(response);
	}
}
