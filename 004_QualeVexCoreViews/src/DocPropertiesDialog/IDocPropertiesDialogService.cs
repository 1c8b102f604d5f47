using System.Collections.Generic;
using System.Xml.Linq;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    public interface IDocPropertiesDialogService
    {
        /// <summary>
        /// Lets the user pick properties to insert as content controls; Cancel gives an empty list.
        /// </summary>
        IList<XElement> SelectDocumentProperties(XElement docProperties);

        /// <summary>
        /// Lets the user edit the properties; bound tags cannot be renamed or deleted. Cancel gives
        /// back docProperties itself.
        /// </summary>
        XElement EditDocumentProperties(XElement docProperties, IReadOnlyCollection<string> boundTags);
    }
}
