/*
 * Handles a report request by loading the report file, setting the watermark's visibility, then
 * preparing and exporting the report as text to the target file. The answer is an empty response;
 * any failure is thrown and reaches the host as an error response.
 */
using FastReport;
using FastReport.Export;
using ObviFen.ElreTra.IPC.Common.Payloads;
using Serilog;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

/// <summary>
/// Loads a report, shows or hides its watermark, prepares it and exports it to a file.
/// </summary>
public class ExecuteFastReportOperationHandler : IIpcHandler
{
	private readonly ILogger logger;

	public IEnumerable<Type> HandledMessageTypes => [typeof(ExecuteFastReportOperationRequest)];

	public ExecuteFastReportOperationHandler(ILogger logger)
		=> this.logger = logger;

	public Task<object> HandleIpcRequest(object request)
	{
		var operation = (ExecuteFastReportOperationRequest)request;
		logger.Information("Report {ReportFileName} to {ExportFileName}, watermark {ShowWatermark}", operation.ReportFileName, operation.ExportFileName, operation.ShowWatermark);
		var report = new Report();
		report.Load(operation.ReportFileName!);
		// Visibility is changed only on reports that FrUtils.HasWatermark reports as having a
		// watermark.
		if (FrUtils.HasWatermark(report))
		{
			FrUtils.SetWatermarkVisibility(operation.ShowWatermark, report);
		}
		// Must come after the watermark change and before Export, since Report.Export throws
		// InvalidOperationException on an unprepared report.
		report.Prepare();
		report.Export(new TextExport(), operation.ExportFileName!);
		return Task.FromResult<object>(new IpcEmptyResponse());
	}
}
