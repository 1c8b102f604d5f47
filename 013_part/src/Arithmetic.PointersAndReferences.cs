/*
 * Nested value types let an interpreter treat unmanaged pointers, arrays, boxed structs and field
 * references through the shared ValueBase interface. PointerValue keeps a boxed
 * System.Reflection.Pointer next to a numeric view built from it, and does pointer addition and
 * comparison at the process's pointer width. FieldCopier and ArrayValue hold a struct or an array,
 * while BoxedValue, PairExpression and FieldReference forward reads and writes to other values.
 * ReferenceWrapper forwards most members to an inner value and puts a full memory barrier after
 * each read and before each write it forwards.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public partial class Arithmetic
{
    private sealed partial class PointerValue : ValueBase
    {
        private const int CompareEqual = 1;
        private const int CompareLess = 32;
        private const int CompareGreater = 4;

        /// <summary>
        /// Numeric conversions are answered by inner, the view built from the boxed pointer, not by
        /// boxedObject.
        /// </summary>
        public override double ToDouble()
        {
            return inner.ToDouble();
        }

        public override IntPtr ToNativeInt()
        {
            return inner.ToNativeInt();
        }

        public override sbyte ToSByte()
        {
            return inner.ToSByte();
        }

        /// <summary>
        /// At least one operand must be a PointerValue, or the cast throws InvalidCastException;
        /// the result keeps that operand's pointer type. Width comes from GetTypeCode, so a 32-bit
        /// process adds as int or uint and a 64-bit one as long or ulong. With checkOverflow, a
        /// 32-bit unsigned 0xFFFFFFFF + 1 throws OverflowException; without it, the sum wraps to 0.
        /// </summary>
        public static unsafe IValue Add(IValue left, IValue right, bool checkOverflow, bool isUnsigned)
        {
            PointerValue pointer = left as PointerValue != null ? (PointerValue)left : (PointerValue)right;
            IntPtr address;
            if (pointer.GetTypeCode() == TypeCode.UInt32)
            {
                int sum;
                if (isUnsigned)
                {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    uint total = checkOverflow ? checked(a + b) : unchecked(a + b);
                    // The unchecked cast keeps the bit pattern: an unsigned total of 0x80000000
                    // becomes int.MinValue, and IntPtr then holds the same address.
                    sum = unchecked((int)total);
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    sum = checkOverflow ? checked(a + b) : unchecked(a + b);
                }
                address = new IntPtr(sum);
                object boxedSmall = Pointer.Box(address.ToPointer(), pointer.GetValueType());
                return new PointerValue(boxedSmall, pointer.GetValueType());
            }

            long longSum;
            if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                ulong total = checkOverflow ? checked(a + b) : unchecked(a + b);
                longSum = unchecked((long)total);
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                longSum = checkOverflow ? checked(a + b) : unchecked(a + b);
            }
            // This path runs only when IntPtr.Size is not 4, so a 64-bit IntPtr can hold any long.
            address = new IntPtr(longSum);
            object boxed = Pointer.Box(address.ToPointer(), pointer.GetValueType());
            return new PointerValue(boxed, pointer.GetValueType());
        }

        /// <summary>
        /// The code depends on the process's pointer size, not on the stored value: 4-byte IntPtr
        /// gives UInt32, any other size gives UInt64.
        /// </summary>
        public override TypeCode GetTypeCode()
        {
            if (IntPtr.Size != 4)
            {
                return TypeCode.UInt64;
            }
            return TypeCode.UInt32;
        }

        public override float ToSingle()
        {
            return inner.ToSingle();
        }

        /// <summary>
        /// boxedObject and inner must stay in step, because ToPointer reads boxedObject while the
        /// numeric conversions read inner.
        /// </summary>
        public override void SetObject(object value)
        {
            boxedObject = value;
            inner = FromNativeInt(value);
        }

        /// <summary>
        /// At least one operand must be a PointerValue, or the cast throws. The result is one of
        /// CompareEqual, CompareLess or CompareGreater, wrapped in a ValueFactory. isUnsigned
        /// decides how the same bits are ordered: on 32-bit, 0xFFFFFFFF is greater than 1 when
        /// unsigned, but as the signed -1 it is less.
        /// </summary>
        public static IValue Compare(IValue left, IValue right, bool isUnsigned)
        {
            PointerValue pointer = left as PointerValue != null ? (PointerValue)left : (PointerValue)right;
            int result;
            if (pointer.GetTypeCode() == TypeCode.UInt32)
            {
                if (isUnsigned)
                {
                    uint a = left.ToUInt32();
                    uint b = right.ToUInt32();
                    if (a == b)
                    {
                        result = CompareEqual;
                    }
                    else
                    {
                        // Equal values have already been handled, so <= here acts as a strict
                        // less-than.
                        result = a <= b ? CompareLess : CompareGreater;
                    }
                }
                else
                {
                    int a = left.ToInt32();
                    int b = right.ToInt32();
                    if (a == b)
                    {
                        result = CompareEqual;
                    }
                    else
                    {
                        result = a <= b ? CompareLess : CompareGreater;
                    }
                }
            }
            else if (isUnsigned)
            {
                ulong a = left.ToUInt64();
                ulong b = right.ToUInt64();
                if (a == b)
                {
                    result = CompareEqual;
                }
                else
                {
                    result = a <= b ? CompareLess : CompareGreater;
                }
            }
            else
            {
                long a = left.ToInt64();
                long b = right.ToInt64();
                if (a == b)
                {
                    result = CompareEqual;
                }
                else
                {
                    result = a <= b ? CompareLess : CompareGreater;
                }
            }
            return new ValueFactory(result);
        }

        public override uint ToUInt32()
        {
            return inner.ToUInt32();
        }

        public override int ToInt32()
        {
            return inner.ToInt32();
        }

        public override byte ToByte()
        {
            return inner.ToByte();
        }

        public override ushort ToUInt16()
        {
            return inner.ToUInt16();
        }

        /// <summary>
        /// Pointer.Unbox throws ArgumentException unless boxedObject is a boxed Pointer, so
        /// SetObject must be given one.
        /// </summary>
        public override unsafe void* ToPointer()
        {
            return Pointer.Unbox(boxedObject);
        }

        public override UIntPtr ToNativeUInt()
        {
            return inner.ToNativeUInt();
        }

        public override object ConvertTo(Type type, bool strict)
        {
            return inner.ConvertTo(type, strict);
        }

        /// <summary>
        /// Both the boxed form and the numeric view come from the same object, so they start out
        /// matching.
        /// </summary>
        public PointerValue(object boxed, Type type)
        {
            boxedObject = boxed;
            valueType = type;
            inner = FromNativeInt(boxed);
        }
    }

    private sealed partial class FieldCopier : ValueBase
    {
        private object source;

        /// <summary>
        /// Makes a shallow copy of a boxed struct. It creates a default instance and copies each
        /// instance field, public and non-public, one at a time. A field that holds a reference is
        /// copied as that reference, so the clone and the source share the referenced object. A
        /// null source gives a clone with null.
        /// </summary>
        public override IValue Clone()
        {
            object copy;
            if (source == null)
            {
                copy = null;
            }
            else
            {
                Type type = source.GetType();
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // For a value type, CreateInstance returns a boxed default. SetValue on that box
                // changes the box itself, so the field copies stay in copy.
                copy = Activator.CreateInstance(type);
                for (int i = 0; i < fields.Length; i++)
                {
                    FieldInfo field = fields[i];
                    field.SetValue(copy, field.GetValue(source));
                }
            }
            return new FieldCopier(copy);
        }

        public override object GetObject()
        {
            return source;
        }

        /// <summary>
        /// Accepts only null or a boxed value type, which keeps Clone's reflection copy working on
        /// structs; a class instance throws ArgumentException.
        /// </summary>
        public override void SetObject(object value)
        {
            if (value != null && !(value is ValueType))
            {
                throw new ArgumentException();
            }
            source = value;
        }
    }

    private sealed partial class ArrayValue : ValueBase
    {
        private Array elements;

        /// <summary>
        /// The new wrapper shares the same Array instance, so writing an element through either
        /// wrapper shows in both.
        /// </summary>
        public override IValue Clone()
        {
            return new ArrayValue(elements);
        }

        public override void SetObject(object value)
        {
            elements = (Array)value;
        }

        public override bool HasValue()
        {
            return elements != null;
        }

        public override object GetObject()
        {
            return elements;
        }
    }

    /// <summary>
    /// Subclasses report IsNull as true unless they override it; BoxedValue and PairExpression do
    /// not.
    /// </summary>
    private abstract class Accessor : ValueBase
    {
        protected Accessor()
        {
        }

        public override bool IsNull()
        {
            return true;
        }
    }

    /// <summary>
    /// Passes every member to the wrapped IValue. Clone wraps that same instance, so the clone and
    /// the original read and write one shared value.
    /// </summary>
    private sealed class BoxedValue : Accessor
    {
        private IValue inner;

        public override Type GetValueType()
        {
            return inner.GetValueType();
        }

        public override bool HasValue()
        {
            return inner != null;
        }

        public override void SetObject(object value)
        {
            inner.SetObject(value);
        }

        public override IValue Clone()
        {
            return new BoxedValue(inner);
        }

        public override object GetObject()
        {
            return inner.GetObject();
        }

        public override void SetFieldValue(FieldInfo field, object value)
        {
            inner.SetFieldValue(field, value);
        }

        public BoxedValue(IValue value)
        {
            inner = value;
        }
    }

    /// <summary>
    /// A barrier after each forwarded read stops later memory accesses from moving ahead of it. A
    /// barrier before each write makes earlier accesses finish first. GetTypeCode, GetValueType and
    /// IsNull are forwarded with no barrier.
    /// </summary>
    private sealed class ReferenceWrapper : ValueBase
    {
        private IValue inner;

        public override IValue Clone()
        {
            // Cloning is not supported and always throws.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns this instance, so the sequence view keeps the barrier behavior.
        /// </summary>
        public override ValueBase ToSequence()
        {
            return this;
        }

        public override object GetObject()
        {
            object value = inner.GetObject();
            Thread.MemoryBarrier();
            return value;
        }

        public override long ToInt64()
        {
            long value = inner.ToInt64();
            Thread.MemoryBarrier();
            return value;
        }

        public override ushort ToUInt16()
        {
            ushort value = inner.ToUInt16();
            Thread.MemoryBarrier();
            return value;
        }

        public override short ToInt16()
        {
            short value = inner.ToInt16();
            Thread.MemoryBarrier();
            return value;
        }

        public override TypeCode GetTypeCode()
        {
            return inner.GetTypeCode();
        }

        public override void SetFieldValue(FieldInfo field, object value)
        {
            Thread.MemoryBarrier();
            inner.SetFieldValue(field, value);
        }

        public override bool IsNull()
        {
            return inner.IsNull();
        }

        public override sbyte ToSByte()
        {
            sbyte value = inner.ToSByte();
            Thread.MemoryBarrier();
            return value;
        }

        public override double ToDouble()
        {
            double value = inner.ToDouble();
            Thread.MemoryBarrier();
            return value;
        }

        public override Type GetValueType()
        {
            return inner.GetValueType();
        }

        public override void SetObject(object value)
        {
            Thread.MemoryBarrier();
            inner.SetObject(value);
        }

        public override float ToSingle()
        {
            float value = inner.ToSingle();
            Thread.MemoryBarrier();
            return value;
        }

        public override byte ToByte()
        {
            byte value = inner.ToByte();
            Thread.MemoryBarrier();
            return value;
        }

        public override ulong ToUInt64()
        {
            ulong value = inner.ToUInt64();
            Thread.MemoryBarrier();
            return value;
        }

        public override int ToInt32()
        {
            int value = inner.ToInt32();
            Thread.MemoryBarrier();
            return value;
        }

        public override bool HasValue()
        {
            bool value = inner.HasValue();
            Thread.MemoryBarrier();
            return value;
        }

        public override uint ToUInt32()
        {
            uint value = inner.ToUInt32();
            Thread.MemoryBarrier();
            return value;
        }
    }

    private sealed partial class PairExpression : Accessor
    {
        private IValue first;
        private IValue second;

        /// <summary>
        /// second stores the value first. first then gets whatever second returns, so both hold the
        /// same result even if second converts the value as it stores it.
        /// </summary>
        public override void SetObject(object value)
        {
            second.SetObject(value);
            first.SetObject(second.GetObject());
        }

        public override Type GetValueType()
        {
            return second.GetValueType();
        }

        public override IValue Clone()
        {
            return new PairExpression(second, first);
        }

        /// <summary>
        /// Every read comes from second. first is only written to.
        /// </summary>
        public override object GetObject()
        {
            return second.GetObject();
        }

        /// <summary>
        /// Checks only that the second reference is set, not whether its value is empty.
        /// </summary>
        public override bool HasValue()
        {
            return second != null;
        }
    }

    private sealed partial class FieldReference : Accessor
    {
        private IValue target;
        private FieldInfo field;

        /// <summary>
        /// When target is a pointer to the struct that declares the field, the struct is copied out
        /// of unmanaged memory and the field is read from that copy. Otherwise the field is read
        /// from target's managed object. The pointer path only reads the field, so nothing is
        /// written back to native memory.
        /// </summary>
        public override object GetObject()
        {
            object instance;
            if (target.GetValueType().IsPointer && field.DeclaringType.IsValueType)
            {
                instance = Marshal.PtrToStructure(target.ToNativeInt(), field.DeclaringType);
            }
            else
            {
                instance = target.GetObject();
            }
            return field.GetValue(instance);
        }
    }
}
