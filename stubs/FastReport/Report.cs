// Stand-in for the FastReport report engine, which NuGet does not serve: only the members that
// this project calls. Load reads an .frx file's XML, where each element with a Name becomes an
// object; Prepare and TextExport are a plain replacement for the engine's renderer that write the
// text of each printable text object, one per line.
using FastReport.Export;
using System.Xml.Linq;

namespace FastReport;

public class Base
{
    public string? Name { get; set; }
}

public class ComponentBase : Base
{
}

public class ReportComponentBase : ComponentBase
{
    public bool Printable { get; set; } = true;
}

public class TextObject : ReportComponentBase
{
    public string? Text { get; set; }
}

public class Report
{
    private readonly List<Base> allObjects = [];
    private List<string>? preparedLines;

    public IEnumerable<Base> AllObjects => allObjects;

    public void Load(string fileName)
    {
        allObjects.Clear();
        preparedLines = null;
        foreach (var element in XDocument.Load(fileName).Descendants())
        {
            var name = (string?)element.Attribute("Name");
            if (name == null)
            {
                continue;
            }
            ReportComponentBase component = element.Name.LocalName == nameof(TextObject)
                ? new TextObject { Text = (string?)element.Attribute("Text") }
                : new ReportComponentBase();
            component.Name = name;
            component.Printable = (bool?)element.Attribute("Printable") ?? true;
            allObjects.Add(component);
        }
    }

    /// <summary>
    /// Renders a prepared report again, so that changed objects show.
    /// </summary>
    public void Refresh()
    {
        if (preparedLines != null)
        {
            Prepare();
        }
    }

    public bool Prepare()
    {
        preparedLines = allObjects.OfType<TextObject>().Where(t => t.Printable).Select(t => t.Text ?? string.Empty).ToList();
        return true;
    }

    public void Export(TextExport export, string fileName)
    {
        if (preparedLines == null)
        {
            throw new InvalidOperationException("The report is not prepared.");
        }
        export.Write(preparedLines, fileName);
    }
}
