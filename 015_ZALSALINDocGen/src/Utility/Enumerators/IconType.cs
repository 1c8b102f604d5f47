/*
 * Lists thirty-three icon kinds with implicit values 0 to 32: AIcon through ZIcon, AtIcon, then
 * six symbol icons.
 */
namespace ZALSALIN.DocGen.Utility.Enumerators
{
    public enum IconType
    {
        AIcon, BIcon, CIcon, DIcon, EIcon, FIcon, GIcon, HIcon, IIcon,
        JIcon, KIcon, LIcon, MIcon, NIcon, OIcon, PIcon, QIcon, RIcon,
        SIcon, TIcon, UIcon, VIcon, WIcon, XIcon, YIcon, ZIcon, AtIcon, 
        MaleMilitaryIcon, FemaleMilitaryIcon, ExclamationIcon, QuestionIcon,
        BullhornIcon, RedlightIcon
    }
}
