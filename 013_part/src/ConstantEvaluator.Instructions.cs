using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

public partial class ConstantEvaluator {
	/// <summary>
	/// A boxed Nullable is either null or the boxed underlying value, so these members can be
	/// answered from the box alone. Returns false for any other member so the caller falls back to
	/// a normal call.
	/// </summary>
	private bool TryEvaluateNullableMember(MethodBase methodBase, object instance, ref object result, object[] arguments) {
		Type declaringType = methodBase.DeclaringType;
		if (declaringType == null) {
			return false;
		}
		if (Nullable.GetUnderlyingType(declaringType) == null) {
			return false;
		}
		if (string.Equals(methodBase.Name, "get_HasValue", StringComparison.Ordinal)) {
			result = instance != null;
			return true;
		}
		if (string.Equals(methodBase.Name, "get_Value", StringComparison.Ordinal)) {
			if (instance == null) {
				throw new InvalidOperationException();
			}
			result = instance;
			return true;
		}
		if (methodBase.Name.Equals("GetValueOrDefault", StringComparison.Ordinal)) {
			if (instance == null) {
				// An empty nullable yields the underlying type's default, for example 0 for int?.
				instance = Activator.CreateInstance(Nullable.GetUnderlyingType(methodBase.DeclaringType));
			}
			result = instance;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Value types must match the boxed type exactly, so an int boxed as a long is rejected rather
	/// than widened. A null box always throws, even for a reference target type.
	/// </summary>
	private void UnboxAny() {
		Type type = this.ResolveType(this.reader.ReadInt32());
		object value = this.evalStack.PopLast().GetBoxedValue();
		if (value == null) {
			throw new NullReferenceException();
		}
		if (type.IsValueType) {
			if (type != value.GetType()) {
				throw new InvalidCastException();
			}
			this.evalStack.AddItem(this.WrapValue(value, type));
			return;
		}
		switch (Type.GetTypeCode(type)) {
		case TypeCode.Boolean:
			this.evalStack.AddItem(new ConstantEvaluator.BoolValue((bool)value));
			return;
		case TypeCode.Char:
			this.evalStack.AddItem(new ConstantEvaluator.CharValue((char)value));
			return;
		case TypeCode.SByte:
			this.evalStack.AddItem(new ConstantEvaluator.SByteValue((sbyte)value));
			return;
		case TypeCode.Byte:
			this.evalStack.AddItem(new ConstantEvaluator.ByteValue((byte)value));
			return;
		case TypeCode.Int16:
			this.evalStack.AddItem(new ConstantEvaluator.Int16Value((short)value));
			return;
		case TypeCode.UInt16:
			this.evalStack.AddItem(new ConstantEvaluator.UInt16Value((ushort)value));
			return;
		case TypeCode.Int32:
			this.evalStack.AddItem(new ConstantEvaluator.Int32Value((int)value));
			return;
		case TypeCode.UInt32:
			this.evalStack.AddItem(new ConstantEvaluator.UInt32Value((uint)value));
			return;
		case TypeCode.Int64:
			this.evalStack.AddItem(new ConstantEvaluator.Int64Value((long)value));
			return;
		case TypeCode.UInt64:
			this.evalStack.AddItem(new ConstantEvaluator.UInt64Value((ulong)value));
			return;
		case TypeCode.Single:
			this.evalStack.AddItem(new ConstantEvaluator.SingleValue((float)value));
			return;
		case TypeCode.Double:
			this.evalStack.AddItem(new ConstantEvaluator.DoubleValue((double)value));
			return;
		default:
			throw new InvalidCastException();
		}
	}

	private FieldInfo ResolveField(int fieldToken) {
		FieldInfo field;
		object cached;
		// Fields and methods share one cache keyed by metadata token. The token's high byte names
		// its table, so a field token and a method token never collide.
		Dictionary<int, object> cache = MemberCache;
		// Resolving inside the lock means two threads can't both miss and then both Add the same
		// token, which would throw on the duplicate key.
		Monitor.Enter(cache);
		try {
			if (MemberCache.TryGetValue(fieldToken, out cached)) {
				field = (FieldInfo)cached;
			} else {
				field = ResolutionModule.ResolveField(fieldToken);
				MemberCache.Add(fieldToken, field);
			}
		} finally {
			Monitor.Exit(cache);
		}
		return field;
	}

	private void Subtract() {
		ConstantEvaluator.StackValue right = this.evalStack.PopLast();
		ConstantEvaluator.StackValue left = this.evalStack.PopLast();
		// Both operands are popped before the flag byte is read. Bit 4 feeds firstOption, bit 2
		// feeds secondOption, and other bits are ignored.
		byte flags = this.reader.ReadByte();
		bool secondOption = (flags & 2) > 0;
		bool firstOption = (flags & 4) > 0;
		TypeCode typeCode = this.CompareTypeCodes(left, right);
		switch (typeCode) {
		case TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.SubtractWithFlags(left, right, firstOption, secondOption));
			return;
		case TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.Subtract(left, right, firstOption, secondOption));
			return;
		case TypeCode.Single:
			this.evalStack.AddItem(ConstantEvaluator.SingleValue.SubtractSingle(left, right, firstOption, secondOption));
			return;
		case TypeCode.Double:
			this.evalStack.AddItem(ConstantEvaluator.DoubleValue.Subtract(left, right, firstOption, secondOption));
			return;
		case TypeCode.UInt32:
		case TypeCode.UInt64:
			this.evalStack.AddItem(ConstantEvaluator.BranchOps.Subtract(left, right, firstOption, secondOption));
			return;
		default:
			throw new InvalidOperationException();
		}
	}

	private void Rethrow() {
		if (this.pendingException != null) {
			throw this.pendingException;
		}
		throw new InvalidOperationException();
	}

	private void StoreLocal() {
		short index = this.reader.ReadInt16();
		ConstantEvaluator.StackValue target = this.evalStack.GetAt(index);
		ConstantEvaluator.StackValue value = this.evalStack.PopLast();
		// An empty slot takes the popped value itself. A filled slot keeps its type: the value is
		// converted to it and assigned in place.
		if (target == null) {
			if (!value.__nf2171f194dafa7edf2bb1dca()) {
				throw new ArgumentException();
			}
			this.evalStack.SetAt(index, value);
			return;
		}
		object converted = this.WrapValue(value, target.GetClrType()).GetBoxedValue();
		target.AssignFrom(converted);
	}

	private bool IsInstanceOfType(object value, Type type) {
		if (value == null) {
			return true;
		}
		Type valueType = value.GetType();
		return valueType == type || type.IsAssignableFrom(valueType);
	}

	private MethodBase ResolveMethod(int methodToken) {
		MethodBase methodBase;
		object cached;
		Dictionary<int, object> cache = MemberCache;
		Monitor.Enter(cache);
		try {
			if (MemberCache.TryGetValue(methodToken, out cached)) {
				methodBase = (MethodBase)cached;
			} else {
				methodBase = ResolutionModule.ResolveMethod(methodToken);
				MemberCache.Add(methodToken, methodBase);
			}
		} finally {
			Monitor.Exit(cache);
		}
		return methodBase;
	}

	private void Leave() {
		int leaveOffset = this.reader.ReadInt32();
		// The leave target is pushed first so it is resumed only after every collected handler has
		// run.
		this.reader.PushPosition(this.evalStack.PopLast().ToInt32());
		List<int> handlerOffsets = new List<int>();
		// Unwinds every scope whose key is below the leave offset, innermost first, and keeps the
		// entries tagged 2.
		while (this.Scopes.GetStackDepth() != 0 && leaveOffset > this.Scopes.PeekGroup().GetKey()) {
			List<ConstantEvaluator.BufferEntry> entries = this.Scopes.PopGroup().GetEntries();
			for (int i = 0; i < entries.Count; i++) {
				ConstantEvaluator.BufferEntry entry = entries[i];
				if (entry.GetTag() == 2) {
					handlerOffsets.Add(entry.GetLength());
				}
			}
		}
		// The handlers are pushed in reverse, so the innermost ends on top. The final PopPosition
		// jumps to it, and each EndFinally pops on to the next.
		for (int i = handlerOffsets.Count; i > 0; i--) {
			this.reader.PushPosition(handlerOffsets[i - 1]);
		}
		this.pendingException = null;
		this.evalStack.RemoveCurrent();
		this.reader.PopPosition();
	}

	private void LoadDouble() {
		this.evalStack.AddItem(new ConstantEvaluator.DoubleValue(this.reader.ReadDouble()));
	}

	private void NewArray() {
		Type elementType = this.ResolveType(this.reader.ReadInt32());
		this.evalStack.AddItem(new ConstantEvaluator.ArrayValue(Array.CreateInstance(elementType, this.evalStack.PopLast().ToInt32())));
	}

	private void LoadInt64() {
		this.evalStack.AddItem(new ConstantEvaluator.Int64Value(this.reader.ReadInt64()));
	}

	private void Xor() {
		ConstantEvaluator.StackValue right = this.evalStack.PopLast();
		ConstantEvaluator.StackValue left = this.evalStack.PopLast();
		TypeCode typeCode = this.CompareTypeCodes(left, right);
		if (typeCode == TypeCode.Int32) {
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.ExclusiveOr(left, right));
			return;
		}
		if (typeCode == TypeCode.Int64) {
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.ExclusiveOr(left, right));
			return;
		}
		throw new InvalidOperationException();
	}

	private void EndFinally() {
		// While an exception is pending, the handler search continues instead of returning to the
		// leave target.
		if (this.pendingException != null) {
			this.HandleException();
			return;
		}
		this.reader.PopPosition();
	}

	private void LocalAlloc() {
		ConstantEvaluator.StackValue size = this.evalStack.PopLast();
		// AllocHGlobal memory isn't reclaimed by the garbage collector, so each buffer is recorded
		// in AllocatedBuffers.
		IntPtr buffer = Marshal.AllocHGlobal(size.__nde77729edc957a5dd145f25d());
		this.AllocatedBuffers.Add(buffer);
		this.evalStack.AddItem(new ConstantEvaluator.IntPtrValue(buffer));
	}

	private void StoreIndirect() {
		// The target is on top of the stack and the value beneath it.
		ConstantEvaluator.StackValue target = this.evalStack.PopLast();
		ConstantEvaluator.StackValue value = this.evalStack.PopLast();
		object converted = this.WrapValue(value, target.GetClrType()).GetBoxedValue();
		target.AssignFrom(converted);
	}

	private void LoadSingle() {
		this.evalStack.AddItem(new ConstantEvaluator.SingleValue(this.reader.ReadSingle()));
	}
}
