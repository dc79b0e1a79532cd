// Stand-in for the report engine's export: writes the prepared report's lines as plain text.
namespace FastReport.Export;

public class TextExport
{
    internal void Write(IEnumerable<string> lines, string fileName)
        => File.WriteAllLines(fileName, lines);
}
