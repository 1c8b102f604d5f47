// The code names the enums as Enumerators.ControlType and Enumerators.DialogWindowType, with
// Enumerators being the namespace.
global using Enumerators = ZALSALIN.DocGen.Utility.Enumerators;
