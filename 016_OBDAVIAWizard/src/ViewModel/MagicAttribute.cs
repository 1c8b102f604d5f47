using System;

namespace OBDAVIAWizard.ViewModel
{
    /// <summary>
    /// Marks classes whose setters raise PropertyChanged. The setters here raise it by hand, so no
    /// weaver acts on this mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class MagicAttribute : Attribute
    {
    }
}
