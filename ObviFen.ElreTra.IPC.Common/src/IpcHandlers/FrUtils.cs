/*
 * Helpers for FastReport reports: watermark objects are recognised by a name starting with PDEXT
 * in any casing, and empty lines can be stripped from text.
 */
using FastReport;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

public static class FrUtils
{
	public static void SetWatermarkVisibility(bool visible, Report report)
	{
		foreach (Base c in report.AllObjects)
		{
			// Only ReportComponentBase objects carry Printable, so other matching objects are left
			// unchanged; Refresh then applies the change.
			if (c is ReportComponentBase rcb && rcb.Name != null && rcb.Name.StartsWith("PDEXT", StringComparison.InvariantCultureIgnoreCase))
			{
				rcb.Printable = visible;
			}
		}
		report.Refresh();
	}

	public static bool HasWatermark(Report report)
	{
		foreach (Base c in report.AllObjects)
		{
			if (c is ComponentBase rcb && rcb.Name != null && rcb.Name.StartsWith("PDEXT", StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	public static string? RemoveEmptyLines(string? s)
	{
		if (s == null)
		{
			return null;
		}

		var parts = s.Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);
		return string.Join(Environment.NewLine, parts);
	}
}
