using System.Xml.Linq;

namespace QualeVex.OpenXml.DocProperties
{
    /// <summary>
    /// The host's standard document properties: a docProperties element whose groups give the
    /// default track and dataColumnName values of each known tag.
    /// </summary>
    public interface IStandardDocPropertiesProvider
    {
        XElement StandardDocProperties { get; }
    }
}
