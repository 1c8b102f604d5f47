using System.Collections.Generic;

namespace QualeVex.Core.Views.DocPropertiesDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface ICustomXmlElementsSelector
    {
        /// <summary>
        /// The selection can be read here but not changed through this interface.
        /// </summary>
        IEnumerable<CustomXmlElement> SelectedCustomXmlElements { get; }
    }
}
