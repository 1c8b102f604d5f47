/*
 * Wraps each primitive kind (double, string, 16-bit and 8-bit integers, bool, char, 32- and 64-bit
 * unsigned, object, pointer) in a small nested class that holds one field and overrides the shared
 * conversion members. Narrowing conversions are plain C# casts, so they keep low-order bits
 * instead of range-checking. SetObject replaces the stored field through System.Convert, and Clone
 * builds a new wrapper around the same field value. ToSequence widens small integers to an int
 * passed to ValueFactory, while the 64-bit unsigned value goes to Int64Value. Static helpers such
 * as Subtract and SubtractPointers take two operands plus overflow and unsigned flags and return a
 * new value.
 */
using System;
using System.Reflection;

public partial class Arithmetic
{
	#region Double

	private sealed partial class DoubleValue : ValueBase
	{
		/// <summary>
		/// When unsigned is set, both operands go through ToUnsigned before being read as doubles,
		/// so the difference is always floating point; for example, 5.5 and 2 give a DoubleValue of
		/// 3.5.
		/// </summary>
		public static IValue Subtract(IValue left, IValue right, Boolean checkOverflow, Boolean unsigned)
		{
			IValue leftValue = unsigned ? left.ToUnsigned() : left;
			double leftNumber = leftValue.ToDouble();

			IValue rightValue = unsigned ? right.ToUnsigned() : right;
			double rightNumber = rightValue.ToDouble();

			return new DoubleValue(leftNumber - rightNumber);
		}

		public override UIntPtr ToNativeUInt()
		{
			ulong result;
			// UIntPtr(ulong) throws OverflowException in a 32-bit process when the value exceeds
			// uint, so on that width the double is cast to uint first; either cast drops the
			// fraction, so 3.9 becomes 3.
			if (IntPtr.Size != 4)
			{
				result = (ulong)doubleValue;
			}
			else
			{
				result = (uint)doubleValue;
			}
			return new UIntPtr(result);
		}

		public override void SetObject(Object value) { this.doubleValue = Convert.ToDouble(value); }
	}

	#endregion

	#region String

	private sealed class StringValue : ValueBase
	{
		/// <summary>
		/// May be null, and ToBoolean reports whether it is.
		/// </summary>
		private string stringValue;

		public StringValue(string value)
		{
			stringValue = value;
		}

		public override IValue Clone() { return new StringValue(stringValue); }

		/// <summary>
		/// True for any non-null reference, whatever its contents.
		/// </summary>
		public override Boolean ToBoolean() { return stringValue != null; }

		public override string ToString() { return stringValue; }

		public override Object GetObject() { return stringValue; }

		/// <summary>
		/// Convert.ToString maps a null object to an empty string, so null is stored directly to
		/// keep ToBoolean false.
		/// </summary>
		public override void SetObject(Object value) { this.stringValue = value == null ? null : Convert.ToString(value); }

		/// <summary>
		/// Reports Object rather than String, so type-code switches treat it as a reference value.
		/// </summary>
		public override TypeCode GetTypeCode() { return TypeCode.Object; }
	}

	#endregion

	#region Int16

	private sealed partial class Int16Value : IValue
	{
		private short shortValue;

		public override IValue Clone() { return new Int16Value(shortValue); }

		/// <summary>
		/// Narrowing casts keep only the low bits: 300 gives 44 as sbyte, and -1 gives 65535
		/// through ToUInt16.
		/// </summary>
		public override sbyte ToSByte() { return (sbyte)shortValue; }

		public override void SetObject(Object value) { this.shortValue = Convert.ToInt16(value); }

		public override short ToInt16() { return shortValue; }

		public override int ToInt32() { return shortValue; }

		public override byte ToByte() { return (byte)shortValue; }

		public override ushort ToUInt16() { return (ushort)shortValue; }

		public override uint ToUInt32() { return (uint)shortValue; }

		/// <summary>
		/// Widens to int before handing off, as the other small integer kinds do.
		/// </summary>
		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override Object GetObject() { return shortValue; }
	}

	#endregion

	#region UInt16

	private sealed partial class UInt16Value : IValue
	{
		private ushort ushortValue;

		public override sbyte ToSByte() { return (sbyte)ushortValue; }

		public override byte ToByte() { return (byte)ushortValue; }

		public override ushort ToUInt16() { return ushortValue; }

		public override int ToInt32() { return ushortValue; }

		public override uint ToUInt32() { return ushortValue; }

		public override Object GetObject() { return ushortValue; }

		/// <summary>
		/// Reinterprets the bits, so 40000 becomes 40000 - 65536 = -25536; ToSByte of 200 likewise
		/// gives -56.
		/// </summary>
		public override short ToInt16() { return (short)ushortValue; }

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override void SetObject(Object value) { this.ushortValue = Convert.ToUInt16(value); }

		public override Type GetValueType() { return typeof(ushort); }

		public override IValue Clone() { return new UInt16Value(ushortValue); }
	}

	#endregion

	#region Boolean

	private sealed class BoolValue : IValue
	{
		private bool boolValue;

		public BoolValue(bool value)
		{
			boolValue = value;
		}

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		/// <summary>
		/// Convert.ToBoolean treats any nonzero number as true and parses the strings True and
		/// False.
		/// </summary>
		public override void SetObject(Object value) { this.boolValue = Convert.ToBoolean(value); }

		public override Type GetValueType() { return typeof(bool); }

		public override IValue Clone() { return new BoolValue(boolValue); }

		public override Object GetObject() { return boolValue; }

		/// <summary>
		/// Maps to 1 or 0, which is what ToSequence passes on.
		/// </summary>
		public override int ToInt32() { return boolValue ? 1 : 0; }
	}

	#endregion

	#region Char

	private sealed partial class CharValue : IValue
	{
		private char charValue;

		public override ushort ToUInt16() { return charValue; }

		public override Object GetObject() { return charValue; }

		/// <summary>
		/// Keeps the low byte of the UTF-16 code unit, so 0x141 becomes 0x41; the wider conversions
		/// keep the full code unit.
		/// </summary>
		public override byte ToByte() { return (byte)charValue; }

		public override Type GetValueType() { return typeof(char); }

		/// <summary>
		/// Convert.ToChar throws for strings whose length is not one.
		/// </summary>
		public override void SetObject(Object value) { this.charValue = Convert.ToChar(value); }

		public override int ToInt32() { return charValue; }

		public override IValue Clone() { return new CharValue(charValue); }

		public override uint ToUInt32() { return charValue; }

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override sbyte ToSByte() { return (sbyte)charValue; }

		public override short ToInt16() { return (short)charValue; }
	}

	#endregion

	#region Byte

	private sealed partial class ByteValue : IValue
	{
		private byte byteValue;

		public override int ToInt32() { return byteValue; }

		public override void SetObject(Object value) { this.byteValue = Convert.ToByte(value); }

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override short ToInt16() { return byteValue; }

		public override byte ToByte() { return byteValue; }

		public override uint ToUInt32() { return byteValue; }

		/// <summary>
		/// Bytes above 127 wrap negative, so 255 gives -1.
		/// </summary>
		public override sbyte ToSByte() { return (sbyte)byteValue; }

		public override Object GetObject() { return byteValue; }

		public override IValue Clone() { return new ByteValue(byteValue); }

		public override ushort ToUInt16() { return byteValue; }
	}

	#endregion

	#region SByte

	private sealed class SByteValue : IValue
	{
		private sbyte sbyteValue;

		public SByteValue(sbyte value)
		{
			sbyteValue = value;
		}

		public override Object GetObject() { return sbyteValue; }

		public override short ToInt16() { return sbyteValue; }

		public override sbyte ToSByte() { return sbyteValue; }

		public override IValue Clone() { return new SByteValue(sbyteValue); }

		/// <summary>
		/// -1 becomes 255 here, and 4294967295 through ToUInt32, because the sign is extended
		/// before the bits are reinterpreted.
		/// </summary>
		public override byte ToByte() { return (byte)sbyteValue; }

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override void SetObject(Object value) { this.sbyteValue = Convert.ToSByte(value); }

		public override ushort ToUInt16() { return (ushort)sbyteValue; }

		public override int ToInt32() { return sbyteValue; }

		public override Type GetValueType() { return typeof(sbyte); }

		public override uint ToUInt32() { return (uint)sbyteValue; }
	}

	#endregion

	#region UInt32

	private sealed partial class UInt32Operand : IValue
	{
		private uint uintValue;

		public override Object GetObject() { return uintValue; }

		public override ValueBase ToSequence() { return new ValueFactory(ToInt32()); }

		public override ushort ToUInt16() { return (ushort)uintValue; }

		public override sbyte ToSByte() { return (sbyte)uintValue; }

		/// <summary>
		/// Values above int.MaxValue wrap, so 4294967295 gives -1, and ToSequence passes that
		/// negative int on.
		/// </summary>
		public override int ToInt32() { return (int)uintValue; }

		public override byte ToByte() { return (byte)uintValue; }

		public override short ToInt16() { return (short)uintValue; }

		public override void SetObject(Object value) { this.uintValue = Convert.ToUInt32(value); }

		public override uint ToUInt32() { return uintValue; }

		public override IValue Clone() { return new UInt32Operand(uintValue); }
	}

	#endregion

	#region UInt64

	private sealed partial class UInt64Operand : IValue
	{
		private ulong ulongValue;

		public override int ToInt32() { return (int)ulongValue; }

		public override sbyte ToSByte() { return (sbyte)ulongValue; }

		public override uint ToUInt32() { return (uint)ulongValue; }

		public override Object GetObject() { return ulongValue; }

		public override ulong ToUInt64() { return ulongValue; }

		public override short ToInt16() { return (short)ulongValue; }

		public override long ToInt64() { return (long)ulongValue; }

		public override IValue Clone() { return new UInt64Operand(ulongValue); }

		/// <summary>
		/// Uses ToInt64, so values above long.MaxValue wrap negative; for example, ulong.MaxValue
		/// becomes -1.
		/// </summary>
		public override ValueBase ToSequence() { return new Int64Value(ToInt64()); }

		public override ushort ToUInt16() { return (ushort)ulongValue; }

		public override void SetObject(Object value) { this.ulongValue = Convert.ToUInt64(value); }

		public override byte ToByte() { return (byte)ulongValue; }
	}

	#endregion

	#region Object

	private sealed partial class ObjectValue : ValueBase
	{
		private object objectValue;

		public override TypeCode GetTypeCode() { return TypeCode.Object; }

		public override Boolean ToBoolean() { return objectValue != null; }

		/// <summary>
		/// == on two object references compares identity, so two separately boxed equal numbers
		/// differ. The codes traced: the same reference, or both null, gives 1; a null right with a
		/// non-null left gives 4; anything else gives 32.
		/// </summary>
		public static IValue Compare(IValue left, IValue right)
		{
			Object leftObject = left.GetObject();
			Object rightObject = right.GetObject();

			int result;
			if (leftObject == rightObject)
			{
				result = 1;
			}
			else if (rightObject == null)
			{
				result = 4;
			}
			else
			{
				result = 32;
			}
			return new ValueFactory(result);
		}

		public override Object GetObject() { return objectValue; }

		public override IValue Clone() { return new ObjectValue(objectValue); }

		/// <summary>
		/// Stores the reference as given, without conversion.
		/// </summary>
		public override void SetObject(Object value) { this.objectValue = value; }
	}

	#endregion

	#region Pointer

	private sealed partial class PointerValue : ValueBase
	{
		/// <summary>
		/// inner backs the numeric conversions, boxedObject holds the reflection Pointer box
		/// returned by GetObject, and valueType is the pointer type used for boxing.
		/// </summary>
		private IValue inner;

		private Type valueType;

		private object boxedObject;

		public override IValue Clone() { return new PointerValue(boxedObject, valueType); }

		/// <summary>
		/// A null value is read as address zero; otherwise Pointer.Unbox yields the raw address.
		/// The result is int-sized in a 32-bit process and long-sized otherwise.
		/// </summary>
		private static unsafe IValue FromNativeInt(Object value)
		{
			IntPtr pointer;
			if (value == null)
			{
				pointer = IntPtr.Zero;
			}
			else
			{
				pointer = new IntPtr(Pointer.Unbox(value));
			}

			if (IntPtr.Size == 4)
			{
				return new ValueFactory(pointer.ToInt32());
			}
			return new Int64Value(pointer.ToInt64());
		}

		public override Boolean ToBoolean() { return boxedObject != null; }

		public override Object GetObject() { return boxedObject; }

		public override long ToInt64() { return inner.ToInt64(); }

		public static unsafe IValue SubtractPointers(IValue left, IValue right, Boolean checkOverflow, Boolean unsigned)
		{
			// The left operand is preferred when it is a pointer; if it is not, the right must be,
			// or the cast throws InvalidCastException.
			PointerValue pointerValue = left as PointerValue ?? (PointerValue)right;

			IntPtr difference;
			// A UInt32 type code selects 32-bit arithmetic, and every other code uses 64-bit
			// arithmetic.
			if (pointerValue.GetTypeCode() == TypeCode.UInt32)
			{
				int result;
				if (unsigned)
				{
					uint leftNumber = left.ToUInt32();
					uint rightNumber = right.ToUInt32();
					uint unsignedResult;
					// Unchecked unsigned subtraction wraps: 2 - 5 gives 4294967293, which the cast
					// below turns into -3. In the checked branch the same input throws
					// OverflowException.
					if (!checkOverflow)
					{
						unsignedResult = leftNumber - rightNumber;
					}
					else
					{
						unsignedResult = checked(leftNumber - rightNumber);
					}
					result = (int)unsignedResult;
				}
				else
				{
					int leftNumber = left.ToInt32();
					int rightNumber = right.ToInt32();
					if (!checkOverflow)
					{
						result = leftNumber - rightNumber;
					}
					else
					{
						result = checked(leftNumber - rightNumber);
					}
				}
				difference = new IntPtr(result);
			}
			else
			{
				long result;
				if (unsigned)
				{
					ulong leftNumber = left.ToUInt64();
					ulong rightNumber = right.ToUInt64();
					ulong unsignedResult;
					if (!checkOverflow)
					{
						unsignedResult = leftNumber - rightNumber;
					}
					else
					{
						unsignedResult = checked(leftNumber - rightNumber);
					}
					// The cast reinterprets the bits, so a wrapped unsigned difference becomes a
					// negative long.
					result = (long)unsignedResult;
				}
				else
				{
					long leftNumber = left.ToInt64();
					long rightNumber = right.ToInt64();
					if (!checkOverflow)
					{
						result = leftNumber - rightNumber;
					}
					else
					{
						result = checked(leftNumber - rightNumber);
					}
				}
				// IntPtr(long) throws OverflowException in a 32-bit process when the difference
				// does not fit in 32 bits.
				difference = new IntPtr(result);
			}

			// The difference is re-boxed as a pointer of the same type as the pointer operand, so
			// the result is a PointerValue rather than a plain integer.
			void* unboxed = difference.ToPointer();
			object boxedPointer = Pointer.Box(unboxed, pointerValue.GetValueType());
			return new PointerValue(boxedPointer, pointerValue.GetValueType());
		}

		public override Type GetValueType() { return valueType; }

		/// <summary>
		/// Delegates to inner, as ToInt64 and ToInt16 do.
		/// </summary>
		public override ulong ToUInt64() { return inner.ToUInt64(); }

		public override short ToInt16() { return inner.ToInt16(); }
	}

	#endregion
}
