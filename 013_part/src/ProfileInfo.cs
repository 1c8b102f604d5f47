using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

/// <summary>
/// Newtonsoft.Json writes public fields under their names and enums as integers by default.
/// Renaming a field or renumbering Category breaks stored JSON.
/// </summary>
public class ProfileInfo
{
    public string Author;
    public int Characters;
    public int Checksum;
    public Placement Config;
    public Anchor Anchor;
    public int DefaultZoom;
    public int EKey;
    public Category Encoding;
    public string Files;
    public string[] Groups;
    public string IORSymbol;
    public string Manufacturer;
    public string Model;
    public int ProductId;
    public string Version;
}
