using System.Collections.Generic;

/// <summary>
/// Plans is public and null until assigned.
/// </summary>
public class PackageCatalog
{
    public List<ExportPlan> Plans;
    private Options options;
    private Journal journal;
}
