/*
 * Licence details whose strings default to empty, holder and plan to null, and Seats to -1.
 */
using System.Windows.Forms;
using WCommLib;
using ScintillaNet;

public class LicenseRecord
{
    public string Key = "";
    public string Name = "";
    public Archive Holder = null;
    public Tracker Plan = null;
    public int Seats = -1;
    public string Email = "";
    public string Company = "";
}
