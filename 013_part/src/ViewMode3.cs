/// <summary>
/// An int-backed enum whose values fall into groups: 0 to 3, 100 to 103, 200 to 204 and 300 to 302.
/// </summary>
public enum ViewMode3 : int
{
    Unknown = 0,
    Normal = 1,
    Selected = 2,
    Hidden = 3,
    Compact = 100,
    Standard = 101,
    Wide = 102,
    Expanded = 103,
    Small = 200,
    Large = 201,
    Huge = 202,
    Tiny = 203,
    Giant = 204,
    Mini = 300,
    Extra = 301,
    Maximum = 302,
}
