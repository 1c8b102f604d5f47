/*
 * Models values on an evaluation stack and the integer arithmetic on them, plus helpers that
 * decode a byte signature and pin objects in memory. StackValue gives each value boxed access and
 * default conversions that run Convert on that box; ValueBase marks numeric values, and Int32Value
 * replaces those conversions with direct casts on its stored int. The static operators read both
 * operands through ToInt32 or ToInt64, so any StackValue subclass can be an operand, and each
 * returns a new value instead of changing its inputs. Where present, the un flag reads operands as
 * unsigned and the ovf flag makes the operation checked.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class ConstantEvaluator
{
	private sealed partial class SignatureDecoder
	{
		public System.Type ResolvedType
		{
			get
			{
				return declaringType;
			}
		}

		/// <summary>
		/// The first byte picks the layout. If its 0x10 bit is set, a uint element count follows,
		/// and the low four bits select what comes next. For example, 0x13 reads the element count,
		/// then kind 3 reads a count, the declaring type and that many parameter types. Fields that
		/// a branch does not assign keep whatever they held before.
		/// </summary>
		public void DecodeSignature(byte[] signature, Module module)
		{
			ByteReader reader = new ByteReader(signature);
			elementType = (ElementType)reader.ReadByte();
			if (((uint)elementType & 0x10u) != 0)
			{
				elementCount = reader.ReadUInt32();
			}
			int kind = (int)elementType & 0x0F;
			switch (kind)
			{
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 8:
			case 9:
			case 11:
				{
					uint count = reader.ReadUInt32();
					declaringType = reader.ReadType(module);
					parameterTypes = new Type[(int)count];
					for (int num = 0; num < count; num++)
					{
						parameterTypes[num] = reader.ReadType(module);
					}
					return;
				}
			case 6:
				{
					declaringType = reader.ReadType(module);
					return;
				}
			// These kinds carry parameter types but no declaring type, so ResolvedType is not
			// updated here.
			case 7:
			case 10:
				{
					uint count = reader.ReadUInt32();
					parameterTypes = new Type[(int)count];
					for (int num = 0; num < count; num++)
					{
						parameterTypes[num] = reader.ReadType(module);
					}
					return;
				}
			// Kinds 12 to 15 have no layout and throw a COMException with a fixed HRESULT.
			default:
				throw new COMException(null, unchecked((int)0x80131239));
			}
		}

		public Type[] GetTypeArguments()
		{
			// Returns the stored array itself, so a caller who writes into it changes what later
			// callers see.
			return parameterTypes;
		}
	}

	/// <summary>
	/// Keeps objects pinned so the addresses from Pin stay valid until Dispose. Dispose frees every
	/// handle and clears the list, so a second Dispose does nothing.
	/// </summary>
	private sealed class ArgumentBuffer : IDisposable
	{
		private List<GCHandle> handles;

		public ArgumentBuffer()
		{
			handles = new List<GCHandle>();
		}

		public void Dispose()
		{
			foreach (GCHandle item in handles)
			{
				item.Free();
			}
			handles.Clear();
		}

		public nint Pin(object value)
		{
			GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
			handles.Add(handle);
			return handle.AddrOfPinnedObject();
		}
	}

	private abstract partial class StackValue
	{
		public abstract void AssignFrom(object value);

		public abstract object GetBoxedValue();

		public abstract StackValue Copy();

		/// <summary>
		/// The base members that throw InvalidOperationException mark operations that only some
		/// subclasses support.
		/// </summary>
		public virtual Type GetClrType()
		{
			throw new InvalidOperationException();
		}

		public virtual unsafe void* GetPointer()
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// The default conversions go through Convert on the boxed value. A null box gives 0 or
		/// false, and an out-of-range value throws OverflowException.
		/// </summary>
		public virtual double ToDouble()
		{
			return Convert.ToDouble(GetBoxedValue());
		}

		public virtual object GetMember(Type type, bool flag)
		{
			throw new InvalidOperationException();
		}

		public virtual uint ToUInt32()
		{
			return Convert.ToUInt32(GetBoxedValue());
		}

		public virtual ulong ToUInt64()
		{
			return Convert.ToUInt64(GetBoxedValue());
		}

		/// <summary>
		/// Returns null instead of a string when the boxed value is null.
		/// </summary>
		public override string ToString()
		{
			object obj = GetBoxedValue();
			if (obj != null)
			{
				return Convert.ToString(obj);
			}
			return null;
		}

		public virtual bool IsByRef()
		{
			return false;
		}

		protected StackValue()
		{
		}

		public virtual long ToInt64()
		{
			return Convert.ToInt64(GetBoxedValue());
		}

		public virtual byte ToByte()
		{
			return Convert.ToByte(GetBoxedValue());
		}

		public virtual TypeCode GetTypeCode()
		{
			throw new InvalidOperationException();
		}

		public virtual char ToChar()
		{
			return Convert.ToChar(GetBoxedValue());
		}

		public virtual ushort ToUInt16()
		{
			return Convert.ToUInt16(GetBoxedValue());
		}

		public virtual bool ToBoolean()
		{
			return Convert.ToBoolean(GetBoxedValue());
		}

		public virtual float ToSingle()
		{
			return Convert.ToSingle(GetBoxedValue());
		}

		public virtual ValueBase AsNumeric()
		{
			throw new InvalidOperationException();
		}

		public virtual sbyte ToSByte()
		{
			return Convert.ToSByte(GetBoxedValue());
		}

		public virtual int ToInt32()
		{
			return Convert.ToInt32(GetBoxedValue());
		}

		public virtual void SetFieldValue(FieldInfo field, object value)
		{
			object obj = GetBoxedValue();
			field.SetValue(obj, value);
		}

		public virtual StackValue ToPointerValue()
		{
			return this;
		}

		public virtual short ToInt16()
		{
			return Convert.ToInt16(GetBoxedValue());
		}

		/// <summary>
		/// This only succeeds when the boxed value is exactly a nuint. Any other type, or null,
		/// throws.
		/// </summary>
		public virtual nuint ToNativeUInt()
		{
			object obj = GetBoxedValue();
			Type type = obj != null ? obj.GetType() : null;
			if (type == typeof(nuint))
			{
				return (nuint)obj;
			}
			throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Numeric values report TypeCode.Empty unless a subclass overrides it, and AsNumeric returns
	/// the value itself instead of throwing.
	/// </summary>
	private abstract class ValueBase : StackValue
	{
		public override TypeCode GetTypeCode()
		{
			return TypeCode.Empty;
		}

		public override ValueBase AsNumeric()
		{
			return this;
		}
	}

	private sealed partial class Int32Value : ValueBase
	{
		private int int32Value;

		public override nuint ToNativeUInt()
		{
			return new UIntPtr((uint)int32Value);
		}

		/// <summary>
		/// Keeps the same 32 bits read as unsigned, so -1 becomes a UInt32Value holding 4294967295.
		/// </summary>
		public sealed override StackValue ToPointerValue()
		{
			return new UInt32Value((uint)int32Value);
		}

		/// <summary>
		/// Any nonzero value is true, including negatives: -1 cast to uint is 4294967295, which is
		/// greater than 0.
		/// </summary>
		public sealed override bool ToBoolean()
		{
			return (uint)int32Value > 0;
		}

		public sealed override TypeCode GetTypeCode()
		{
			return TypeCode.Int32;
		}

		/// <summary>
		/// The narrowing casts keep only the low bits. -1 becomes 65535 here, and ToByte turns 300
		/// into 44.
		/// </summary>
		public sealed override ushort ToUInt16()
		{
			return (ushort)int32Value;
		}

		public static StackValue ExclusiveOr(StackValue @this, StackValue that)
		{
			int num = @this.ToInt32();
			int num2 = that.ToInt32();
			return new Int32Value(num ^ num2);
		}

		public override nint ToNativeInt()
		{
			return new IntPtr(int32Value);
		}

		public sealed override uint ToUInt32()
		{
			return (uint)int32Value;
		}

		public sealed override sbyte ToSByte()
		{
			return (sbyte)int32Value;
		}

		/// <summary>
		/// Values above 2^24 in magnitude can round: 16777217 becomes 16777216.
		/// </summary>
		public sealed override float ToSingle()
		{
			return int32Value;
		}

		/// <summary>
		/// Unchecked by default, so negating int.MinValue gives int.MinValue again.
		/// </summary>
		public static StackValue Negate(StackValue @this)
		{
			int num = @this.ToInt32();
			return new Int32Value(-num);
		}

		public static StackValue And(StackValue @this, StackValue that)
		{
			int num = @this.ToInt32();
			int num2 = that.ToInt32();
			return new Int32Value(num & num2);
		}

		public sealed override byte ToByte()
		{
			return (byte)int32Value;
		}

		public override object GetBoxedValue()
		{
			return int32Value;
		}

		public static StackValue Not(StackValue @this)
		{
			int num = @this.ToInt32();
			return new Int32Value(~num);
		}

		public sealed override char ToChar()
		{
			return (char)int32Value;
		}

		/// <summary>
		/// A zero divisor throws DivideByZeroException. With un set, both operands are read as uint
		/// before the remainder is taken.
		/// </summary>
		public static StackValue Remainder(StackValue that, StackValue other, bool un)
		{
			if (un)
			{
				uint num = that.ToUInt32();
				uint num2 = other.ToUInt32();
				return new Int32Value((int)(num % num2));
			}
			int num3 = that.ToInt32();
			int num4 = other.ToInt32();
			return new Int32Value(num3 % num4);
		}

		/// <summary>
		/// With ovf and un both set, only the uint addition is checked. 4000000000 + 300000000
		/// throws OverflowException, while a sum that fits in uint is kept with the same bits in
		/// the int. Without ovf the result wraps modulo 2^32.
		/// </summary>
		public static StackValue AddWithFlags(StackValue this_, StackValue other, bool ovf, bool un)
		{
			int num;
			if (un)
			{
				uint num2 = this_.ToUInt32();
				uint num4 = other.ToUInt32();
				if (ovf)
				{
					num = (int)checked(num2 + num4);
				}
				else
				{
					num = (int)(num2 + num4);
				}
				return new Int32Value(num);
			}
			int num7 = this_.ToInt32();
			int num8 = other.ToInt32();
			if (ovf)
			{
				num = checked(num7 + num8);
			}
			else
			{
				num = num7 + num8;
			}
			return new Int32Value(num);
		}

		public sealed override int ToInt32()
		{
			return int32Value;
		}

		public static StackValue MultiplyWithFlag(StackValue this_, StackValue other, bool ovf, bool un)
		{
			if (un)
			{
				uint num = this_.ToUInt32();
				uint num8 = other.ToUInt32();
				uint num7;
				if (ovf)
				{
					num7 = checked(num * num8);
				}
				else
				{
					num7 = num * num8;
				}
				return new Int32Value((int)num7);
			}
			int num2 = this_.ToInt32();
			int num3 = other.ToInt32();
			int num4;
			if (!ovf)
			{
				num4 = num2 * num3;
			}
			else
			{
				num4 = checked(num2 * num3);
			}
			return new Int32Value(num4);
		}

		/// <summary>
		/// Signed division of int.MinValue by -1 throws OverflowException, and a zero divisor
		/// throws DivideByZeroException in both modes.
		/// </summary>
		public static StackValue Divide(StackValue that, StackValue other, bool un)
		{
			int value;
			if (un)
			{
				uint num = that.ToUInt32();
				uint num2 = other.ToUInt32();
				value = (int)(num / num2);
			}
			else
			{
				int num4 = that.ToInt32();
				int num5 = other.ToInt32();
				value = num4 / num5;
			}
			return new Int32Value(value);
		}

		public override double ToDouble()
		{
			return int32Value;
		}

		/// <summary>
		/// The shift count keeps only its low five bits, so 33 shifts by 1. The unsigned path uses
		/// a logical shift: -8 gives 2147483644, while the signed path gives -4.
		/// </summary>
		public static StackValue ShiftRight(StackValue that, StackValue other, bool un)
		{
			if (un)
			{
				uint num = that.ToUInt32();
				int num2 = other.ToInt32();
				int num3 = checked(num2 & 0x1F);
				return new Int32Value((int)num >>> num3);
			}
			int num4 = that.ToInt32();
			int num5 = other.ToInt32();
			int num6 = num5 & 0x1F;
			return new Int32Value(num4 >> num6);
		}

		/// <summary>
		/// Zero-extends, so -1 becomes 4294967295. ToInt64 sign-extends instead.
		/// </summary>
		public override ulong ToUInt64()
		{
			return (uint)int32Value;
		}

		public override long ToInt64()
		{
			return int32Value;
		}

		public sealed override StackValue Copy()
		{
			return new Int32Value(int32Value);
		}

		public sealed override short ToInt16()
		{
			return (short)int32Value;
		}

		/// <summary>
		/// Returns 4 for equal, 2 for less and 16 for greater. Signed, -1 against 1 gives 2; with
		/// un, -1 reads as 4294967295 and gives 16.
		/// </summary>
		public static StackValue Compare(StackValue that, StackValue other, bool un)
		{
			int result;
			if (un)
			{
				uint num = that.ToUInt32();
				uint num2 = other.ToUInt32();
				if (num == num2)
				{
					result = 4;
				}
				else if (num <= num2)
				{
					result = 2;
				}
				else
				{
					result = 16;
				}
			}
			else
			{
				int num3 = that.ToInt32();
				int num4 = other.ToInt32();
				if (num3 == num4)
				{
					result = 4;
				}
				else if (num3 <= num4)
				{
					result = 2;
				}
				else
				{
					result = 16;
				}
			}
			return new Int32Value(result);
		}

		/// <summary>
		/// Convert.ToInt32 rounds doubles to the nearest even integer and throws OverflowException
		/// when the value does not fit in an int.
		/// </summary>
		public override void AssignFrom(object value)
		{
			int32Value = Convert.ToInt32(value);
		}

		public static StackValue Or(StackValue this_, StackValue rhs)
		{
			int num = this_.ToInt32();
			int val = rhs.ToInt32();
			return new Int32Value(num | val);
		}

		public static StackValue SubtractWithFlags(StackValue this_, StackValue rhs, bool ovf, bool un)
		{
			if (un)
			{
				uint num = this_.ToUInt32();
				uint num2 = rhs.ToUInt32();
				uint num8;
				if (ovf)
				{
					num8 = checked(num - num2);
				}
				else
				{
					num8 = num - num2;
				}
				return new Int32Value((int)num8);
			}
			int num3 = this_.ToInt32();
			int num4 = rhs.ToInt32();
			if (!ovf)
			{
				return new Int32Value(num3 - num4);
			}
			return new Int32Value(checked(num3 - num4));
		}

		/// <summary>
		/// The count is masked to five bits as in ShiftRight, so shifting by 32 leaves the value
		/// unchanged.
		/// </summary>
		public static StackValue ShiftLeft(StackValue this_, StackValue rhs)
		{
			int num = this_.ToInt32();
			int num2 = rhs.ToInt32();
			return new Int32Value(num << (num2 & 0x1F));
		}
	}

	private sealed partial class Int64Value : ValueBase
	{
		private long int64Value;

		/// <summary>
		/// Operands are widened through ToInt64, so an Int32Value -1 is sign-extended and -1 ^ 0
		/// gives -1 as a 64-bit value.
		/// </summary>
		public static StackValue ExclusiveOr(StackValue this_, StackValue that)
		{
			long num = this_.ToInt64();
			long num2 = that.ToInt64();
			return new Int64Value(num ^ num2);
		}
	}
}
