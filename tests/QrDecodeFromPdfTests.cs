/*
 * Builds PDFs with SkiaSharp whose pages carry QR codes rendered by ZXing, then sends them through
 * a live Session as QR decode requests. The tests check three things: only the bill text constant
 * comes back when a page with another code precedes it, blank pages give an empty list, and a path
 * with no file gives an error reply instead of a response.
 */
using SkiaSharp;
using ZXing;
using ZXing.QrCode;

namespace ObviFen.ElreTra.IPC.Common.Tests;

public class QrDecodeFromPdfTests
{
    private const string QrBill = "SPC\r\n0200\r\n1\r\nCH4431999123000889012\r\nS\r\nMax Muster\r\nMusterstrasse\r\n1\r\n8000\r\nZürich\r\nCH\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n1949.75\r\nCHF\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nNON\r\n\r\nRechnung 42\r\nEPD";

    /// <summary>
    /// Writes a PDF with one page per entry: a QR code of that text, or a blank page for null.
    /// </summary>
    private static string WritePdf(params string?[] pages)
    {
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");
        // The nested usings close before the return, so the PDF is finished and written to disk by
        // the time its path is handed to the handler.
        using (var stream = File.Create(file))
        using (var document = SKDocument.CreatePdf(stream))
        {
            foreach (var text in pages)
            {
                var canvas = document.BeginPage(595, 842);
                if (text != null)
                {
                    var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Width = 400, Height = 400, Margin = 4 } };
                    var pixels = writer.Write(text);
                    // FromPixelCopy copies the raw pixels, so the image no longer depends on the
                    // writer's buffer after this line.
                    using var image = SKImage.FromPixelCopy(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul), pixels.Pixels);
                    canvas.DrawImage(image, 100, 200);
                }
                document.EndPage();
            }
        }
        return file;
    }

    [Fact]
    public async Task QrBillCodeIsReadAndOtherQrCodesAreLeftOut()
    {
        await using var session = await Session.Start();

        var reply = await session.Request("QrDecodeFromPdfRequest", new { FileName = WritePdf("https://example.org/not-a-bill", QrBill) });

        Assert.Equal("QrDecodeFromPdfResponse", reply.Type);
        // Both pages hold a QR code, but the list must be exactly the one-element sequence with
        // the bill text.
        Assert.Equal([QrBill], reply.Payload.GetProperty("QrCodes").EnumerateArray().Select(c => c.GetString()));
    }

    [Fact]
    public async Task PdfWithoutCodesGivesAnEmptyListAndAMissingFileAnError()
    {
        await using var session = await Session.Start();

        var empty = await session.Request("QrDecodeFromPdfRequest", new { FileName = WritePdf(null, null) });
        var missing = await session.Request("QrDecodeFromPdfRequest", new { FileName = "/no/such/file.pdf" });

        Assert.Equal(0, empty.Payload.GetProperty("QrCodes").GetArrayLength());
        Assert.Equal("IpcErrorResponse", missing.Type);
    }
}
