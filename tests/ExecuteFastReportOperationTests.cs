namespace ObviFen.ElreTra.IPC.Common.Tests;

public class ExecuteFastReportOperationTests
{
    [Fact]
    public async Task WatermarkIsExportedOnlyWhenShown()
    {
        // The exported lines asserted below come from this report.
        var report = Path.Combine(AppContext.BaseDirectory, "Sample.frx");
        var hidden = Path.GetTempFileName();
        var shown = Path.GetTempFileName();
        await using var session = await Session.Start();

        var hiddenReply = await session.Request("ExecuteFastReportOperationRequest", new { ReportFileName = report, ExportFileName = hidden, ShowWatermark = false });
        var shownReply = await session.Request("ExecuteFastReportOperationRequest", new { ReportFileName = report, ExportFileName = shown, ShowWatermark = true });
        // Reuses the hidden export path; the later check on its contents shows a failing report
        // leaves that file alone.
        var missing = await session.Request("ExecuteFastReportOperationRequest", new { ReportFileName = "/no/such/report.frx", ExportFileName = hidden, ShowWatermark = true });

        // A successful export answers with an empty response, not a result payload.
        Assert.Equal("IpcEmptyResponse", hiddenReply.Type);
        Assert.Equal("IpcEmptyResponse", shownReply.Type);
        Assert.Equal(["Rechnung 42: CHF 1949.75"], File.ReadAllLines(hidden));
        Assert.Equal(["Rechnung 42: CHF 1949.75", "ENTWURF"], File.ReadAllLines(shown));
        Assert.Equal("IpcErrorResponse", missing.Type);
    }
}
