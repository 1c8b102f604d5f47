/*
 * Wraps 64-bit integers, single floats and double floats as value objects that convert to each
 * primitive width, plus static helpers that compute arithmetic, bitwise and comparison results.
 * Each helper reads its operands only through the IValue conversion methods, so operands of any
 * kind can be mixed, and it returns a fresh value object instead of changing an operand. When
 * isUnsigned is set, operands are read as unsigned (ToUInt64 or ToUnsigned) before computing.
 * Comparisons produce an integer code: 1 for equal, 4 for greater, 32 otherwise.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
public partial class Arithmetic
{
    private sealed partial class Int64Value : Arithmetic.ValueBase
    {
        public override sbyte ToSByte()
        {
            return (sbyte)longValue;
        }
        public override nuint ToNativeUInt()
        {
            // A 32-bit process has a 32-bit nuint, so the value goes through int and uint and
            // keeps only its low 32 bits; for example, -1 becomes 0xFFFFFFFF.
            if (IntPtr.Size == 4) {
                return (nuint)(uint)(int)longValue;
            }
            return (nuint)(ulong)longValue;
        }
        public override bool ToBoolean()
        {
            // Casting to ulong turns negative values into large positive ones, so every nonzero
            // value, including -1, gives true and only zero gives false.
            return (ulong)longValue > 0;
        }
        public static Arithmetic.IValue OnesComplement(Arithmetic.IValue value)
        {
            // The operand is converted with ToInt64 first, so a float operand is truncated before
            // the bits are inverted; for example, 5 becomes -6.
            return new Arithmetic.Int64Value(~value.ToInt64());
        }
        public override nint ToNativeInt()
        {
            // On a 64-bit process nint holds the full long; otherwise only the low 32 bits survive
            // the cast through int.
            if (IntPtr.Size == 8) {
                return (nint)longValue;
            }
            return (nint)(int)longValue;
        }
        public override byte ToByte()
        {
            return (byte)longValue;
        }
        public override char ToChar()
        {
            return (char)longValue;
        }
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Int64;
        }
        public override System.Type GetValueType()
        {
            return typeof(long);
        }
        public static Arithmetic.IValue Multiply(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            long num;
            // The signedness flag decides which range overflow is checked against: -1 * 2 is -2
            // signed, but read unsigned it is 0xFFFF...FFFF * 2, which overflows.
            if (!isUnsigned) {
                long num2 = left.ToInt64();
                long num3 = right.ToInt64();
                if (checkOverflow) {
                    // With checkOverflow set, a product outside the long range throws
                    // OverflowException instead of wrapping.
                    num = checked(num2 * num3);
                } else {
                    num = num2 * num3;
                }
            } else {
                ulong num4 = left.ToUInt64();
                ulong num5 = right.ToUInt64();
                ulong num6;
                if (!checkOverflow) {
                    num6 = num4 * num5;
                } else {
                    checked {
                        num6 = num4 * num5;
                    }
                }
                // The unsigned product keeps its 64 bits and is stored in the long field as the
                // same bit pattern.
                num = (long)num6;
            }
            return new Int64Value(num);
        }
        public static Arithmetic.IValue Negate(Arithmetic.IValue value)
        {
            // Negating long.MinValue has no positive counterpart, so in an unchecked context it
            // gives long.MinValue again.
            return new Int64Value(-value.ToInt64());
        }
        public static Arithmetic.IValue Xor(Arithmetic.IValue left, Arithmetic.IValue right)
        {
            return new Int64Value(left.ToInt64() ^ right.ToInt64());
        }
        public static Arithmetic.IValue ShiftRight(Arithmetic.IValue value, Arithmetic.IValue shift, bool isUnsigned)
        {
            if (!isUnsigned) {
                // The shift count is masked to 0 through 63 to fit the 64-bit width, so a count of
                // 65 shifts by 1; the signed shift copies the sign bit into the vacated bits.
                return new Int64Value(value.ToInt64() >> (shift.ToInt32() & 0x3F));
            }
            // Reading the value as ulong makes the shift fill with zeros; for example, -8 shifted
            // by 1 gives 0x7FFFFFFFFFFFFFFC.
            ulong num = value.ToUInt64();
            int n = shift.ToInt32();
            return new Int64Value((long)(num >> (n & 0x3F)));
        }
        public override Arithmetic.IValue Clone()
        {
            return new Int64Value(longValue);
        }
        public override int ToInt32()
        {
            return (int)longValue;
        }
        public override ushort ToUInt16()
        {
            return (ushort)longValue;
        }
        public override float ToSingle()
        {
            // Float has a 24-bit significand, so longs larger than 2^24 in magnitude can be
            // rounded.
            return longValue;
        }
        public override double ToDouble()
        {
            return longValue;
        }
        public override long ToInt64()
        {
            return longValue;
        }
        public override object GetObject()
        {
            return longValue;
        }
    }
    private sealed class SingleValue : Arithmetic.ValueBase
    {
        private float singleValue;
        public override long ToInt64()
        {
            return (long)singleValue;
        }
        public override ulong ToUInt64()
        {
            return (ulong)singleValue;
        }
        public override nuint ToNativeUInt()
        {
            if (IntPtr.Size == 8) {
                return (nuint)(ulong)singleValue;
            }
            return (nuint)(uint)singleValue;
        }
        public static Arithmetic.IValue DivideSingles(Arithmetic.IValue left, Arithmetic.IValue right, bool isUnsigned)
        {
            // In unsigned mode a negative operand is first reinterpreted as unsigned, so it
            // becomes a large positive float; division by zero gives infinity or NaN instead of
            // throwing.
            float num = ((!isUnsigned) ? left : left.ToUnsigned()).ToSingle();
            float num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToSingle();
            return new Arithmetic.SingleValue(num / num2);
        }
        public override bool ToBoolean()
        {
            // Convert.ToBoolean is true for any value other than zero, so NaN and negative numbers
            // both give true.
            return Convert.ToBoolean(singleValue);
        }
        public static Arithmetic.IValue AddSingles(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            float num = ((!isUnsigned) ? left : left.ToUnsigned()).ToSingle();
            float num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToSingle();
            return new Arithmetic.SingleValue(num + num2);
        }
        public static Arithmetic.IValue SubtractSingles(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            float num = ((!isUnsigned) ? left : left.ToUnsigned()).ToSingle();
            float num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToSingle();
            return new Arithmetic.SingleValue(num - num2);
        }
        public override float ToSingle()
        {
            return singleValue;
        }
        public static Arithmetic.IValue CompareSingles(Arithmetic.IValue left, Arithmetic.IValue right, bool isUnsigned)
        {
            float num = ((!isUnsigned) ? left : left.ToUnsigned()).ToSingle();
            float num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToSingle();
            int result;
            // Equality is tested first; a value that is neither equal nor greater, including any
            // comparison involving NaN, falls to 32. For example, 2 against 3 gives 32 and 3
            // against 2 gives 4.
            if (num == num2) {
                result = 1;
            }
            else {
                result = ((!(num > num2)) ? 32 : 4);
            }
            return new Arithmetic.ValueFactory(result);
        }
        public static Arithmetic.IValue MultiplySingles(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            float num = (isUnsigned ? left.ToUnsigned() : left).ToSingle();
            float num2 = (isUnsigned ? right.ToUnsigned() : right).ToSingle();
            return new SingleValue(num * num2);
        }
        public static Arithmetic.IValue NegateSingle(Arithmetic.IValue value)
        {
            // Subtracting from 0f gives +0 for a zero operand where unary negation would give -0.
            return new Arithmetic.SingleValue(0f - value.ToSingle());
        }
        public override double ToDouble()
        {
            return singleValue;
        }
        public override byte ToByte()
        {
            return (byte)singleValue;
        }
        public override sbyte ToSByte()
        {
            return (sbyte)singleValue;
        }
        public override short ToInt16()
        {
            return (short)singleValue;
        }
        public override char ToChar()
        {
            return (char)singleValue;
        }
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Single;
        }
        public override System.Type GetValueType()
        {
            return typeof(float);
        }
        public override nint ToNativeInt()
        {
            if (IntPtr.Size == 8) {
                return (nint)(long)singleValue;
            }
            return (nint)(int)singleValue;
        }
        public override int ToInt32()
        {
            return (int)singleValue;
        }
        public override uint ToUInt32()
        {
            return (uint)singleValue;
        }
        public override ushort ToUInt16()
        {
            return (ushort)singleValue;
        }
        public override Arithmetic.IValue Clone()
        {
            return new Arithmetic.SingleValue(singleValue);
        }
        public override object GetObject()
        {
            return singleValue;
        }
        public override void SetObject(object value)
        {
            // Unlike the value-producing helpers, this changes the object in place;
            // Convert.ToSingle throws when the object cannot be converted.
            singleValue = Convert.ToSingle(value);
        }
        public SingleValue(float value)
        {
            singleValue = value;
        }
    }
    private sealed partial class DoubleValue : Arithmetic.ValueBase
    {
        private double doubleValue;
        public override long ToInt64()
        {
            return (long)doubleValue;
        }
        public override ulong ToUInt64()
        {
            return (ulong)doubleValue;
        }
        public override int ToInt32()
        {
            return (int)doubleValue;
        }
        public override short ToInt16()
        {
            return (short)doubleValue;
        }
        public override nint ToNativeInt()
        {
            long result;
            // A 32-bit process truncates through int first, so the result fits a 32-bit nint.
            if (IntPtr.Size != 8) {
                result = (int)doubleValue;
            }
            else {
                result = (long)doubleValue;
            }
            return (nint)result;
        }
        public override uint ToUInt32()
        {
            return (uint)doubleValue;
        }
        public override byte ToByte()
        {
            return (byte)doubleValue;
        }
        public override sbyte ToSByte()
        {
            return (sbyte)doubleValue;
        }
        public override float ToSingle()
        {
            // Narrowing to float can round, and magnitudes beyond the float range become infinity.
            return (float)doubleValue;
        }
        public override double ToDouble()
        {
            return doubleValue;
        }
        public override object GetObject()
        {
            return doubleValue;
        }
        public override char ToChar()
        {
            return (char)doubleValue;
        }
        public override Arithmetic.IValue Clone()
        {
            return new DoubleValue(doubleValue);
        }
        public override ushort ToUInt16()
        {
            return (ushort)doubleValue;
        }
        public override TypeCode GetTypeCode()
        {
            return TypeCode.Double;
        }
        public override System.Type GetValueType()
        {
            return typeof(double);
        }
        public static Arithmetic.IValue MultiplyDoubles(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            // The checkOverflow argument is not read here; floating-point products go to infinity
            // instead of throwing.
            double num = (isUnsigned ? left.ToUnsigned() : left).ToDouble();
            double num2 = (isUnsigned ? right.ToUnsigned() : right).ToDouble();
            return new Arithmetic.DoubleValue(num * num2);
        }
        public static Arithmetic.IValue AddDoubles(Arithmetic.IValue left, Arithmetic.IValue right, bool checkOverflow, bool isUnsigned)
        {
            double num = ((!isUnsigned) ? left : left.ToUnsigned()).ToDouble();
            // Each operand is converted to unsigned separately before both are widened to double
            // and added.
            double num2 = (isUnsigned ? right.ToUnsigned() : right).ToDouble();
            return new DoubleValue(num + num2);
        }
        public static Arithmetic.IValue DivideDoubles(Arithmetic.IValue left, Arithmetic.IValue right, bool isUnsigned)
        {
            double num = ((!isUnsigned) ? left : left.ToUnsigned()).ToDouble();
            double num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToDouble();
            // Dividing by zero yields infinity, or NaN for 0/0, instead of an exception.
            return new Arithmetic.DoubleValue(num / num2);
        }
        public static Arithmetic.IValue NegateDouble(Arithmetic.IValue value)
        {
            // As with singles, 0.0 minus a zero operand yields +0, not -0.
            return new Arithmetic.DoubleValue(0.0 - value.ToDouble());
        }
        public override bool ToBoolean()
        {
            return Convert.ToBoolean(doubleValue);
        }
        public static Arithmetic.IValue CompareDoubles(Arithmetic.IValue left, Arithmetic.IValue right, bool isUnsigned)
        {
            double num = ((!isUnsigned) ? left : left.ToUnsigned()).ToDouble();
            double num2 = ((!isUnsigned) ? right : right.ToUnsigned()).ToDouble();
            int result;
            // Same codes as CompareSingles: 1 when equal, 4 when the left is greater, and 32 when
            // it is less or either side is NaN.
            if (num == num2) {
                result = 1;
            }
            else {
                result = ((!(num > num2)) ? 32 : 4);
            }
            return new Arithmetic.ValueFactory(result);
        }
    }
}
