/*
 * Enumerations that describe parsed expression nodes: the operator of a binary or unary expression
 * and the type of a literal value.
 */
namespace NCalc.Domain
{
    public enum BinaryExpressionType
    {
        And = 0,
        Or = 1,
        NotEqual = 2,
        LesserOrEqual = 3,
        GreaterOrEqual = 4,
        Lesser = 5,
        Greater = 6,
        Equal = 7,
        Minus = 8,
        Plus = 9,
        Modulo = 10,
        Div = 11,
        Times = 12,
        BitwiseOr = 13,
        BitwiseAnd = 14,
        BitwiseXOr = 15,
        LeftShift = 16,
        RightShift = 17,
        Unknown = 18,
    }

    public enum UnaryExpressionType
    {
        Not = 0,
        Negate = 1,
        BitwiseNot = 2,
    }

    /// <summary>
    /// Inside this namespace the name ValueType refers to this enum and hides System.ValueType.
    /// </summary>
    public enum ValueType
    {
        Integer = 0,
        String = 1,
        DateTime = 2,
        Float = 3,
        Boolean = 4,
    }
}
