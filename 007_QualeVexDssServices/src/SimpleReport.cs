/*
 * Wraps a validation simple report root, reading document name and container type and wrapping
 * each direct Signature child, matched by local name in any namespace, as a SignatureReport in
 * document order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace QualeVex.Dss.Services;

public class SimpleReport : ReportBase
{
    public SimpleReport(XElement report) : base(report)
    {
        DocumentName = GetElementValue("DocumentName");
        Signatures = report.Elements()
            .Where(e => e.Name.LocalName == "Signature")
            .Select(e => new SignatureReport(e))
            .ToList();
        ContainerType = GetElementValue("ContainerType");
    }

    public string? DocumentName { get; }

    public string? ContainerType { get; }

    public IList<SignatureReport> Signatures { get; }
}
