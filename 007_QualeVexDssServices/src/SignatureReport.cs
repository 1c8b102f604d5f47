/*
 * Exposes one Signature element of a validation simple report as typed properties, read through
 * the ReportBase helpers, with its signature scopes wrapped and sorted by name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace QualeVex.Dss.Services;

public class SignatureReport(XElement signature) : ReportBase(signature)
{
    public string Id => (string)RootElement.Attribute("Id")!;

    public string SignatureFormat => (string)RootElement.Attribute("SignatureFormat")!;

    public string? Filename => GetElementValue("Filename");

    public string? Indication => GetElementValue("Indication");

    public string SubIndication => GetElementValue("SubIndication") ?? "N/A";

    public string? SigningDateAndTime => GetElementValue("SigningTime");

    /// <summary>
    /// Parses SigningTime as UTC when it has no offset and converts any offset to UTC, so a
    /// 10:15:30+02:00 time reads as 08:15:30 UTC; with no SigningTime the parse throws.
    /// </summary>
    public string? SigningDate => System.DateTime.Parse(SigningDateAndTime!, null, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToString("yyyy-MM-dd");

    public string? SigningTime => System.DateTime.Parse(SigningDateAndTime!, null, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToString("HH:mm:ss UTC");

    public string? SignedBy => GetElementValue("SignedBy");

    public IList<SignatureScopeReport> SignatureScopes { get; } = signature.Elements()
        .Where(e => e.Name.LocalName == "SignatureScope")
        .Select(e => new SignatureScopeReport(e))
        .OrderBy(scr => scr.Name)
        .ToList();
}
