/*
 * Lets arithmetic code read and write storage locations and special values through one value
 * interface. FieldReference writes a field through its target value. ArraySlot reads and writes
 * one array element, narrowing integers to the element type first. MethodReference, IntPtrSlot,
 * UIntPtrSlot and EnumSlot hold a single value, and all but MethodReference forward numeric
 * conversions to an inner integer value rebuilt whenever the value is set. PointerAccessor reads
 * primitives straight from unmanaged memory. Clone builds a new wrapper from the same field and
 * target, array and index, or held value.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class Arithmetic
{
	private sealed partial class FieldReference : Accessor
	{
		/// <summary>
		/// Going through the target's SetFieldValue means that, when the target is an ArraySlot
		/// holding a struct, the changed boxed copy is stored back into the array.
		/// </summary>
		public override void SetObject(object value)
		{
			target.SetFieldValue(field, value);
		}

		public override IValue Clone()
		{
			return new FieldReference(field, target);
		}

		public override Type GetValueType()
		{
			return field.FieldType;
		}

		public FieldReference(FieldInfo field, IValue target)
		{
			this.field = field;
			this.target = target;
		}
	}

	private sealed partial class ArraySlot : Accessor
	{
		private int index;

		private Array array;

		public override object GetObject()
		{
			return array.GetValue(index);
		}

		public override void SetObject(object value)
		{
			// Array.SetValue only widens, so a boxed int stored into a byte[] would throw; Convert
			// narrows first and throws OverflowException when out of range, such as 300 into a
			// byte[]. Other element types, such as float, bool or reference types, pass through
			// unconverted.
			switch (Type.GetTypeCode(array.GetType().GetElementType()))
			{
			case TypeCode.Char:
				value = Convert.ToChar(value);
				break;
			case TypeCode.SByte:
				value = Convert.ToSByte(value);
				break;
			case TypeCode.Byte:
				value = Convert.ToByte(value);
				break;
			case TypeCode.Int16:
				value = Convert.ToInt16(value);
				break;
			case TypeCode.UInt16:
				value = Convert.ToUInt16(value);
				break;
			case TypeCode.Int32:
				value = Convert.ToInt32(value);
				break;
			case TypeCode.UInt32:
				value = Convert.ToUInt32(value);
				break;
			case TypeCode.Int64:
				value = Convert.ToInt64(value);
				break;
			case TypeCode.UInt64:
				value = Convert.ToUInt64(value);
				break;
			}
			array.SetValue(value, index);
		}

		public override void SetFieldValue(FieldInfo field, object value)
		{
			// For a struct element GetObject returns a boxed copy, so the field is set on that
			// copy rather than on the array.
			object obj = GetObject();
			field.SetValue(obj, value);
			// The modified copy has to be written back, or the change would be lost; a
			// reference-type element is changed in place and needs no write-back.
			if (obj is ValueType)
			{
				SetObject(obj);
			}
		}

		public override IValue Clone()
		{
			return new ArraySlot(array, index);
		}

		public override Type GetValueType()
		{
			return array.GetType().GetElementType();
		}
	}

	private sealed partial class MethodReference : ValueBase
	{
		private MethodBase method;

		public override bool ToBoolean()
		{
			// True exactly when a method is held.
			return method != null;
		}

		public override IntPtr ToNativeInt()
		{
			// Yields the native entry point of the held method.
			return method.MethodHandle.GetFunctionPointer();
		}

		public override IValue Clone()
		{
			return new MethodReference(method);
		}

		public override object GetObject()
		{
			return method;
		}

		public override void SetObject(object value)
		{
			method = (MethodBase)value;
		}
	}

	private sealed partial class IntPtrSlot : ValueBase
	{
		/// <summary>
		/// Numeric view of handle; it is only correct while it is rebuilt every time handle
		/// changes, as SetObject does.
		/// </summary>
		private IValue inner;

		private IntPtr handle;

		public override double ToDouble()
		{
			return inner.ToDouble();
		}

		public override UIntPtr ToNativeUInt()
		{
			return inner.ToNativeUInt();
		}

		public override uint ToUInt32()
		{
			return inner.ToUInt32();
		}

		public override short ToInt16()
		{
			return inner.ToInt16();
		}

		public override ulong ToUInt64()
		{
			return inner.ToUInt64();
		}

		public override IntPtr ToNativeInt()
		{
			return handle;
		}

		public override void SetObject(object value)
		{
			handle = (IntPtr)value;
			// Rebuilding here keeps inner in step with the new handle.
			inner = CreateFromIntPtr(handle);
		}

		public override int ToInt32()
		{
			return inner.ToInt32();
		}

		public override object ConvertTo(Type type, bool invokeConstructors)
		{
			return inner.ConvertTo(type, invokeConstructors);
		}

		public override unsafe void* ToPointer()
		{
			return handle.ToPointer();
		}

		public override TypeCode GetTypeCode()
		{
			return inner.GetTypeCode();
		}

		public override ushort ToUInt16()
		{
			return inner.ToUInt16();
		}

		public override object GetObject()
		{
			return handle;
		}

		public override byte ToByte()
		{
			return inner.ToByte();
		}

		private static IValue CreateFromIntPtr(IntPtr value)
		{
			// Picks the inner width from the process pointer size: a 4-byte process keeps the
			// pointer as an int, otherwise as a long.
			if (IntPtr.Size == 4)
			{
				return new ValueFactory(value.ToInt32());
			}
			return new Int64Value(value.ToInt64());
		}

		public override long ToInt64()
		{
			return inner.ToInt64();
		}

		public override bool ToBoolean()
		{
			// Tested on the raw handle, so any nonzero address is true.
			return handle != IntPtr.Zero;
		}

		public override float ToSingle()
		{
			return inner.ToSingle();
		}

		public override IValue Clone()
		{
			return new IntPtrSlot(handle);
		}

		public override sbyte ToSByte()
		{
			return inner.ToSByte();
		}
	}

	private sealed class UIntPtrSlot : ValueBase
	{
		/// <summary>
		/// Numeric view of handle, rebuilt together with it in SetObject and the constructor.
		/// </summary>
		private IValue inner;

		private UIntPtr handle;

		public override TypeCode GetTypeCode()
		{
			return inner.GetTypeCode();
		}

		public override ulong ToUInt64()
		{
			return inner.ToUInt64();
		}

		public override int ToInt32()
		{
			return inner.ToInt32();
		}

		public override bool ToBoolean()
		{
			return handle != UIntPtr.Zero;
		}

		public override object ConvertTo(Type type, bool invokeConstructors)
		{
			return inner.ConvertTo(type, invokeConstructors);
		}

		public override uint ToUInt32()
		{
			return inner.ToUInt32();
		}

		public override object GetObject()
		{
			return handle;
		}

		public override float ToSingle()
		{
			return inner.ToSingle();
		}

		public override short ToInt16()
		{
			return inner.ToInt16();
		}

		public override sbyte ToSByte()
		{
			return inner.ToSByte();
		}

		public override double ToDouble()
		{
			return inner.ToDouble();
		}

		public override unsafe void* ToPointer()
		{
			return handle.ToPointer();
		}

		public override ushort ToUInt16()
		{
			return inner.ToUInt16();
		}

		public override void SetObject(object value)
		{
			handle = (UIntPtr)value;
			inner = CreateFromUIntPtr(handle);
		}

		public override byte ToByte()
		{
			return inner.ToByte();
		}

		public override long ToInt64()
		{
			return inner.ToInt64();
		}

		public override UIntPtr ToNativeUInt()
		{
			return handle;
		}

		public override IValue Clone()
		{
			return new UIntPtrSlot(handle);
		}

		/// <summary>
		/// Goes through the signed inner value, unlike ToNativeUInt, which returns the raw handle.
		/// </summary>
		public override IntPtr ToNativeInt()
		{
			return inner.ToNativeInt();
		}

		private static IValue CreateFromUIntPtr(UIntPtr value)
		{
			if (IntPtr.Size == 4)
			{
				// With the default unchecked arithmetic these casts keep the bit pattern, so an
				// unsigned value such as 0xFFFFFFFF becomes -1 in inner and signed conversions see
				// a negative number.
				return new ValueFactory((int)value.ToUInt32());
			}
			return new Int64Value((long)value.ToUInt64());
		}

		public UIntPtrSlot(UIntPtr value)
		{
			handle = value;
			inner = CreateFromUIntPtr(handle);
		}
	}

	private sealed class EnumSlot : ValueBase
	{
		private IValue inner;

		private Enum enumValue;

		public override object GetObject()
		{
			return enumValue;
		}

		public override uint ToUInt32()
		{
			return inner.ToUInt32();
		}

		public override IValue Clone()
		{
			return new EnumSlot(enumValue);
		}

		/// <summary>
		/// Picks the inner value by the enum's underlying type. Unsigned types up to 32 bits are
		/// stored as an int bit pattern, so a UInt32 value of 4000000000 is held as -294967296. Any
		/// other type code throws InvalidOperationException.
		/// </summary>
		private static IValue CreateFromEnum(Enum value)
		{
			switch (value.GetTypeCode())
			{
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
				return new ValueFactory((int)Convert.ToUInt32(value));
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
				return new ValueFactory(Convert.ToInt32(value));
			case TypeCode.UInt64:
				return new Int64Value((long)Convert.ToUInt64(value));
			case TypeCode.Int64:
				return new Int64Value(Convert.ToInt64(value));
			default:
				throw new InvalidOperationException();
			}
		}

		public override int ToInt32()
		{
			return inner.ToInt32();
		}

		public override IntPtr ToNativeInt()
		{
			// Matches the process pointer size: a 4-byte process takes the 32-bit value and widens
			// it to long for the IntPtr constructor.
			if (IntPtr.Size == 4)
			{
				long value = ToInt32();
				return new IntPtr(value);
			}
			long value2 = ToInt64();
			return new IntPtr(value2);
		}

		public override UIntPtr ToNativeUInt()
		{
			ulong value = IntPtr.Size == 4 ? ToUInt32() : ToUInt64();
			return new UIntPtr(value);
		}

		public override object ConvertTo(Type type, bool invokeConstructors)
		{
			return inner.ConvertTo(type, invokeConstructors);
		}

		public override ulong ToUInt64()
		{
			return inner.ToUInt64();
		}

		public override void SetObject(object value)
		{
			// Null is rejected before the cast; a non-enum value fails the cast instead.
			if (value == null)
			{
				throw new ArgumentException();
			}
			enumValue = (Enum)value;
			inner = CreateFromEnum(enumValue);
		}

		public override long ToInt64()
		{
			return inner.ToInt64();
		}

		public override ushort ToUInt16()
		{
			return inner.ToUInt16();
		}

		public override float ToSingle()
		{
			return inner.ToSingle();
		}

		public override short ToInt16()
		{
			return inner.ToInt16();
		}

		public override double ToDouble()
		{
			return inner.ToDouble();
		}

		public override TypeCode GetTypeCode()
		{
			return inner.GetTypeCode();
		}

		public override Type GetValueType()
		{
			// Returns the enum's own type, not its underlying integer type.
			return enumValue.GetType();
		}

		public override sbyte ToSByte()
		{
			return inner.ToSByte();
		}

		public override byte ToByte()
		{
			return inner.ToByte();
		}

		public override IValue ToNumericValue()
		{
			return inner.ToNumericValue();
		}

		public EnumSlot(Enum enumValue)
		{
			if (enumValue == null)
			{
				throw new ArgumentException();
			}
			this.enumValue = enumValue;
			inner = CreateFromEnum(this.enumValue);
		}
	}

	private sealed partial class PointerAccessor : Accessor
	{
		/// <summary>
		/// Type the pointed-to memory is read as in GetObject; the other reads ignore it.
		/// </summary>
		private Type TargetType;

		/// <summary>
		/// Unmanaged address read on every call; nothing is cached, so each read sees the memory's
		/// current contents.
		/// </summary>
		private IntPtr Pointer;

		public override IntPtr ToNativeInt()
		{
			// Reads 4 or 8 bytes to match the process pointer size.
			if (IntPtr.Size == 4)
			{
				return new IntPtr(Marshal.ReadInt32(Pointer));
			}
			return new IntPtr(Marshal.ReadInt64(Pointer));
		}

		public override object GetObject()
		{
			// Only value types can be marshaled out of raw memory as a structure; any reference
			// type throws.
			if (TargetType.IsValueType)
			{
				return Marshal.PtrToStructure(Pointer, TargetType);
			}
			throw new InvalidOperationException();
		}

		public override ulong ToUInt64()
		{
			return (ulong)Marshal.ReadInt64(Pointer);
		}

		public override UIntPtr ToNativeUInt()
		{
			if (IntPtr.Size == 4)
			{
				return new UIntPtr((uint)Marshal.ReadInt32(Pointer));
			}
			return new UIntPtr((ulong)Marshal.ReadInt64(Pointer));
		}

		public override long ToInt64()
		{
			return Marshal.ReadInt64(Pointer);
		}

		public override Type GetValueType()
		{
			// Reports the reflection Pointer type and, below, TypeCode.Empty rather than the
			// pointed-to type.
			return typeof(System.Reflection.Pointer);
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.Empty;
		}

		public override sbyte ToSByte()
		{
			// Reads one byte and reinterprets it as signed, so 0xFF gives -1.
			return (sbyte)Marshal.ReadByte(Pointer);
		}

		public override char ToChar()
		{
			// Reads two bytes as one UTF-16 code unit.
			return (char)Marshal.ReadInt16(Pointer);
		}

		public override short ToInt16()
		{
			return Marshal.ReadInt16(Pointer);
		}

		public override float ToSingle()
		{
			// Reinterprets the four bytes as a float through a byte array; both conversions use
			// machine byte order, so the bit pattern is kept.
			byte[] value = BitConverter.GetBytes(Marshal.ReadInt32(Pointer));
			return BitConverter.ToSingle(value, 0);
		}

		public override uint ToUInt32()
		{
			return (uint)Marshal.ReadInt32(Pointer);
		}
	}
}
