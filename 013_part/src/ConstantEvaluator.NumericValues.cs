/*
 * Represents numeric constants for an evaluator as heap objects deriving from ValueBase, one class
 * each for 64-bit integers, single-precision floats and doubles. Each class converts its stored
 * value to the other primitive, native-integer and pointer forms, and the static operators read
 * both operands through those conversions and wrap the outcome in a new value object. Integer
 * operators take flags that choose unsigned reading and overflow checking, and the comparison
 * operators encode their outcome as a small integer flag.
 */
using System;

public partial class ConstantEvaluator
{
    private sealed partial class Int64Value : ValueBase
    {
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Int64;
        }

        public override float ToSingle()
        {
            return int64Value;
        }

        public override short ToInt16()
        {
            return (short)int64Value;
        }

        public override long ToInt64()
        {
            return int64Value;
        }

        /// <summary>
        /// The isUnsigned flag only changes how the operands are read. Both branches store the same
        /// 64 bits in an Int64Value, so an unsigned sum above long.MaxValue comes back negative.
        /// </summary>
        public static StackValue Add(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            long result;
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                // With checkOverflow, checked throws OverflowException when the ulong sum exceeds
                // ulong.MaxValue. Without it the sum wraps, so ulong.MaxValue + 1 gives 0.
                result = (long)(checkOverflow ? checked(a + b) : a + b);
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a + b) : a + b;
            }
            return new Int64Value(result);
        }

        public static StackValue BitwiseNot(StackValue value)
        {
            return new Int64Value(~value.ToInt64());
        }

        public override int ToInt32()
        {
            return (int)int64Value;
        }

        public override uint ToUInt32()
        {
            return (uint)int64Value;
        }

        public override StackValue Copy()
        {
            return new Int64Value(int64Value);
        }

        public override double ToDouble()
        {
            return int64Value;
        }

        // Result flags: 2 = less, 4 = equal, 16 = greater.
        public static StackValue CompareEqual(StackValue left, StackValue right, bool isUnsigned)
        {
            int result;
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                if (a == b)
                {
                    result = 4;
                }
                else
                {
                    // The two operands are already known to differ here, so a <= b can only mean a
                    // < b. For example, 3 against 5 gives 2.
                    result = a <= b ? 2 : 16;
                }
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                if (a == b)
                {
                    result = 4;
                }
                else
                {
                    result = a <= b ? 2 : 16;
                }
            }
            return new Int32Value(result);
        }

        public override ulong ToUInt64()
        {
            return (ulong)int64Value;
        }

        public static StackValue BitwiseAnd(StackValue left, StackValue right)
        {
            return new Int64Value(left.ToInt64() & right.ToInt64());
        }

        public static StackValue Subtract(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            long result;
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                // For unsigned 1 - 2, checked throws OverflowException. Unchecked, the result
                // wraps to ulong.MaxValue, which is stored as -1.
                result = (long)(checkOverflow ? checked(a - b) : a - b);
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a - b) : a - b;
            }
            return new Int64Value(result);
        }

        /// <summary>
        /// A zero divisor throws DivideByZeroException in both branches. Unsigned reading changes
        /// the quotient: -2 / 2 gives -1 when signed, but 0x7FFFFFFFFFFFFFFF when unsigned.
        /// </summary>
        public static StackValue Divide(StackValue left, StackValue right, bool isUnsigned)
        {
            long result;
            if (isUnsigned)
            {
                result = (long)(left.ToUInt64() / right.ToUInt64());
            }
            else
            {
                result = left.ToInt64() / right.ToInt64();
            }
            return new Int64Value(result);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)int64Value;
        }

        public override object GetBoxedValue()
        {
            return int64Value;
        }

        public static StackValue Multiply(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            long result;
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                result = (long)(checkOverflow ? checked(a * b) : a * b);
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                result = checkOverflow ? checked(a * b) : a * b;
            }
            return new Int64Value(result);
        }

        public override unsafe void* GetPointer()
        {
            // This goes through ToIntPtr, so on a 4-byte platform the address is truncated to its
            // low 32 bits.
            return ToIntPtr().ToPointer();
        }

        public static StackValue Negate(StackValue value)
        {
            return new Int64Value(-value.ToInt64());
        }

        public override void AssignFrom(object value)
        {
            // Convert.ToInt64 rounds fractional inputs to the nearest even integer, so 2.5 becomes
            // 2. It throws when the value lies outside the long range.
            int64Value = Convert.ToInt64(value);
        }

        public static StackValue BitwiseOr(StackValue left, StackValue right)
        {
            return new Int64Value(left.ToInt64() | right.ToInt64());
        }

        public override IntPtr ToIntPtr()
        {
            // On a 32-bit platform, new IntPtr(long) throws OverflowException for values outside
            // the int range. Casting to int first truncates those values instead.
            if (IntPtr.Size != 4)
            {
                return new IntPtr(int64Value);
            }
            return new IntPtr((int)int64Value);
        }

        public override bool ToBoolean()
        {
            return int64Value != 0;
        }

        public override ushort ToUInt16()
        {
            return (ushort)int64Value;
        }

        public override StackValue ToPointerValue()
        {
            // The same bits are reinterpreted as unsigned, so -1 becomes ulong.MaxValue. The
            // unsigned float operators depend on this conversion to read their operands.
            return new UInt64Value((ulong)int64Value);
        }

        public static StackValue ShiftLeft(StackValue left, StackValue right)
        {
            long value = left.ToInt64();
            int shift = right.ToInt32();
            // Masking keeps the shift count between 0 and 63, so a count of 65 shifts by 1.
            return new Int64Value(value << (shift & 63));
        }

        public static StackValue Remainder(StackValue left, StackValue right, bool isUnsigned)
        {
            if (isUnsigned)
            {
                // Like Divide, a zero divisor throws DivideByZeroException in either branch.
                return new Int64Value((long)(left.ToUInt64() % right.ToUInt64()));
            }
            return new Int64Value(left.ToInt64() % right.ToInt64());
        }

        public override UIntPtr ToNativeUInt()
        {
            if (UIntPtr.Size == 4)
            {
                return new UIntPtr((uint)int64Value);
            }
            return new UIntPtr((ulong)int64Value);
        }

        /// <summary>
        /// The unsigned branch fills the vacated bits with zeros, while the signed branch copies
        /// the sign bit. For -8 shifted by 1, the signed result is -4 and the unsigned result is
        /// 0x7FFFFFFFFFFFFFFC.
        /// </summary>
        public static StackValue ShiftRight(StackValue left, StackValue right, bool isUnsigned)
        {
            if (isUnsigned)
            {
                ulong value = left.ToUInt64();
                int shift = right.ToInt32();
                return new Int64Value((long)(value >> (shift & 63)));
            }
            long signedValue = left.ToInt64();
            int signedShift = right.ToInt32();
            return new Int64Value(signedValue >> (signedShift & 63));
        }

        public override byte ToByte()
        {
            return (byte)int64Value;
        }

        public override char ToChar()
        {
            return (char)int64Value;
        }

        public override Type GetClrType()
        {
            return typeof(long);
        }
    }

    /// <summary>
    /// Holds a 32-bit float. Its static operators always return a new SingleValue or Int32Value and
    /// never change their operands.
    /// </summary>
    private sealed class SingleValue : ValueBase
    {
        private float singleValue;

        public override short ToInt16()
        {
            return (short)singleValue;
        }

        public override TypeCode GetTypeCode()
        {
            return TypeCode.Single;
        }

        public override StackValue Copy()
        {
            return new SingleValue(singleValue);
        }

        public static StackValue DivideSingle(StackValue left, StackValue right, bool isUnsigned)
        {
            // When isUnsigned is set, each operand is first converted to its pointer form and only
            // then to float. For an Int64Value that form is an unsigned reinterpretation, so -1 is
            // read as about 1.8E19.
            StackValue a = isUnsigned ? left.ToPointerValue() : left;
            StackValue b = isUnsigned ? right.ToPointerValue() : right;
            // Float division does not throw. Dividing a nonzero value by zero gives an infinity,
            // and 0 / 0 gives NaN.
            return new SingleValue(a.ToSingle() / b.ToSingle());
        }

        public override object GetBoxedValue()
        {
            return singleValue;
        }

        public override double ToDouble()
        {
            return singleValue;
        }

        public override void AssignFrom(object value)
        {
            singleValue = Convert.ToSingle(value);
        }

        public override ushort ToUInt16()
        {
            return (ushort)singleValue;
        }

        public static StackValue AddSingle(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            StackValue a = isUnsigned ? left.ToPointerValue() : left;
            StackValue b = isUnsigned ? right.ToPointerValue() : right;
            return new SingleValue(a.ToSingle() + b.ToSingle());
        }

        public override float ToSingle()
        {
            return singleValue;
        }

        public override bool ToBoolean()
        {
            // Convert.ToBoolean is true for every nonzero value, including NaN.
            return Convert.ToBoolean(singleValue);
        }

        public override char ToChar()
        {
            // The value goes through ushort first, so the char is built from a 16-bit unsigned
            // integer.
            return (char)(ushort)singleValue;
        }

        public override int ToInt32()
        {
            return (int)singleValue;
        }

        public override byte ToByte()
        {
            return (byte)singleValue;
        }

        public static StackValue NegateSingle(StackValue value)
        {
            return new SingleValue(-value.ToSingle());
        }

        public override ulong ToUInt64()
        {
            return (ulong)singleValue;
        }

        public static StackValue SubtractSingle(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            StackValue a = isUnsigned ? left.ToPointerValue() : left;
            StackValue b = isUnsigned ? right.ToPointerValue() : right;
            return new SingleValue(a.ToSingle() - b.ToSingle());
        }

        public override uint ToUInt32()
        {
            return (uint)singleValue;
        }

        public static StackValue MultiplySingle(StackValue left, StackValue right, bool checkOverflow, bool isUnsigned)
        {
            StackValue a = isUnsigned ? left.ToPointerValue() : left;
            StackValue b = isUnsigned ? right.ToPointerValue() : right;
            // The product can overflow to an infinity instead of raising an error.
            return new SingleValue(a.ToSingle() * b.ToSingle());
        }

        // Result flags: 2 = less or unordered, 4 = equal, 16 = greater.
        public static StackValue CompareSingle(StackValue left, StackValue right, bool isUnsigned)
        {
            StackValue a = isUnsigned ? left.ToPointerValue() : left;
            float first = a.ToSingle();
            StackValue b = isUnsigned ? right.ToPointerValue() : right;
            float second = b.ToSingle();
            int result;
            // Float equality treats -0.0 and +0.0 as equal, so comparing them gives 4.
            if (first == second)
            {
                result = 4;
            }
            else
            {
                // When either side is NaN, both == and > are false, so the result falls to 2.
                result = first > second ? 16 : 2;
            }
            return new Int32Value(result);
        }

        public override IntPtr ToIntPtr()
        {
            if (IntPtr.Size != 4)
            {
                return new IntPtr((long)singleValue);
            }
            // On a 4-byte platform the float is cast to int before building the IntPtr, because
            // new IntPtr(long) throws for values outside the int range there.
            return new IntPtr((int)singleValue);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)singleValue;
        }

        public override long ToInt64()
        {
            return (long)singleValue;
        }

        public override UIntPtr ToNativeUInt()
        {
            // This checks IntPtr.Size, which always equals UIntPtr.Size, to choose between a
            // 32-bit and a 64-bit unsigned conversion.
            if (IntPtr.Size == 4)
            {
                return new UIntPtr((uint)singleValue);
            }
            return new UIntPtr((ulong)singleValue);
        }

        public SingleValue(float value)
        {
            singleValue = value;
        }
    }

    private sealed partial class DoubleValue : ValueBase
    {
        /// <summary>
        /// Holds the double value. Conversions read it, and Copy builds a new DoubleValue from it.
        /// </summary>
        private double doubleValue;

        public override ulong ToUInt64()
        {
            return (ulong)doubleValue;
        }

        public override StackValue Copy()
        {
            return new DoubleValue(doubleValue);
        }

        public override bool ToBoolean()
        {
            // Convert.ToBoolean is true for any nonzero value, and also for NaN.
            return Convert.ToBoolean(doubleValue);
        }

        public override byte ToByte()
        {
            return (byte)doubleValue;
        }

        public override object GetBoxedValue()
        {
            return doubleValue;
        }

        public override int ToInt32()
        {
            return (int)doubleValue;
        }

        public override short ToInt16()
        {
            return (short)doubleValue;
        }
    }
}
