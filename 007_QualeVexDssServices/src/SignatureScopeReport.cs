/*
 * Wraps one SignatureScope element, reading its name, scope, state and newName attributes through
 * the ReportBase attribute helper.
 */
using System.Xml.Linq;

namespace QualeVex.Dss.Services;

public class SignatureScopeReport(XElement signatureScope) : ReportBase(signatureScope)
{
    public string? Name => GetAttributeValue("name");

    public string? Scope => GetAttributeValue("scope");

    public string? State => GetAttributeValue("state");

    public string? NewName => GetAttributeValue("newName");
}
