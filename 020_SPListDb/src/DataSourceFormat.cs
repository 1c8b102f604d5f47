/*
 * Defines three data source formats as fixed integer values that COM clients can use.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ClosedXML.Excel;
using Microsoft.SharePoint.Client;
using SPListDb.Properties;

namespace SPListDb
{
    [ComVisible(true)]
    public enum DataSourceFormat
    {
        /// <summary>
        /// Explicit numbers keep the values seen by COM callers stable if members are reordered.
        /// </summary>
        Xlsx = 0,
        Csv = 1,
        Mdb = 2,
    }
}
