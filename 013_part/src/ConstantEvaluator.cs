using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

public partial class ConstantEvaluator
{
	private static readonly Module ResolutionModule;

	private static readonly Dictionary<int, object> MemberCache;

	private ConstantEvaluator.BufferEntry currentFrame;

	private ConstantEvaluator.InputStream reader;

	private Exception pendingException;

	private ConstantEvaluator.EvalStack evalStack;

	private static readonly Dictionary<object, DynamicMethod> dynamicMethodCache;

	private ConstantEvaluator.CodeEmitter Scopes;

	private List<IntPtr> AllocatedBuffers;

	private readonly Dictionary<uint, ConstantEvaluator.LabelInfo> labelTable;

	private void StoreElement()
	{
		// Stack order is array, index, value.
		Type type = this.ResolveType(this.reader.ReadInt32());
		ConstantEvaluator.StackValue value = this.evalStack.PopLast();
		ConstantEvaluator.StackValue index = this.evalStack.PopLast();
		Array array = this.evalStack.PopLast().GetBoxedValue() as Array;
		if (array == null)
		{
			throw new System.ArgumentException();
		}
		// The value is coerced twice: first to the operand type, then to the array's actual
		// element type.
		ConstantEvaluator.StackValue typedValue = this.WrapValue(value, type);
		Type elementType = array.GetType().GetElementType();
		object element = this.WrapValue(typedValue, elementType).GetBoxedValue();
		array.SetValue(element, index.ToInt32());
	}

	private void LoadField()
	{
		int token = this.reader.ReadInt32();
		FieldInfo field = this.drd(token);
		this.evalStack.AddItem(new ConstantEvaluator.FieldAccess(field, this));
	}

	private void ConvertTop()
	{
		Type type = this.ResolveType(this.reader.ReadInt32());
		object value = this.evalStack.PopLast().GetBoxedValue();
		this.evalStack.AddItem(this.WrapValue(value, type));
	}

	private void LoadInt32()
	{
		this.evalStack.AddItem(new ConstantEvaluator.Int32Value(this.reader.ReadInt32()));
	}

	private void ShiftLeft()
	{
		// The shift count is on top. The result type follows the shifted value, and only Int32 and
		// Int64 are accepted.
		ConstantEvaluator.StackValue shift = this.evalStack.PopLast();
		ConstantEvaluator.StackValue value = this.evalStack.PopLast();
		switch (value.GetTypeCode())
		{
		case System.TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.ShiftLeft(value, shift));
			return;
		case System.TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.ShiftLeft(value, shift));
			return;
		}
		throw new System.InvalidOperationException();
	}

	private void And()
	{
		ConstantEvaluator.StackValue rhs = this.evalStack.PopLast();
		ConstantEvaluator.StackValue lhs = this.evalStack.PopLast();
		switch (this.CompareTypeCodes(lhs, rhs))
		{
		case System.TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.And(lhs, rhs));
			return;
		case System.TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.BitwiseAnd(lhs, rhs));
			return;
		}
		throw new System.InvalidOperationException();
	}

	private void AddExceptionClause()
	{
		byte tag = this.reader.ReadByte();
		int tryStart = this.reader.ReadInt32();
		int tryEnd = this.reader.ReadInt32();
		int handlerOffset = this.reader.ReadInt32();
		int handlerLength = this.reader.ReadInt32();
		// The operand order is fixed: tag, try start, try end, handler offset, length. The tag
		// goes in as the third argument.
		this.Scopes.InsertEntry(tryStart, tryEnd, tag, handlerOffset, handlerLength);
	}

	private void Not()
	{
		ConstantEvaluator.StackValue value = this.evalStack.PopLast();
		switch (value.GetTypeCode())
		{
		case System.TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.Not(value));
			return;
		case System.TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.BitwiseNot(value));
			return;
		}
		throw new System.InvalidOperationException();
	}

	private void DuplicateTop()
	{
		this.evalStack.AddItem(this.evalStack.GetLast().Copy());
	}

	private void HandleException()
	{
		this.evalStack.RemoveCurrent();
		this.reader.Reset();
		while (this.Scopes.GetStackDepth() != 0)
		{
			List<ConstantEvaluator.BufferEntry> list = this.Scopes.PeekGroup().GetEntries();
			// Resume just past the filter entry that declined. When no filter is pending, or the
			// entry is not in this group (IndexOf gives -1), the scan starts at 0.
			int num = (this.currentFrame != null) ? (list.IndexOf(this.currentFrame) + 1) : 0;
			// Cleared so outer groups are scanned from their first entry.
			this.currentFrame = null;
			for (; num < list.Count; num++)
			{
				ConstantEvaluator.BufferEntry item = list[num];
				byte b = item.GetTag();
				if (b == 0)
				{
					Type exceptionType = this.pendingException.GetType();
					Type catchType = this.ResolveType(item.GetOffset());
					// A catch entry matches the exact type or any subclass of it.
					if ((object)exceptionType == (object)catchType || exceptionType.IsSubclassOf(catchType))
					{
						// The group is popped before jumping, so an exception thrown inside the
						// handler is not matched against this group again.
						this.Scopes.PopGroup();
						this.evalStack.AddItem(new ConstantEvaluator.ObjectValue(this.pendingException));
						this.reader.Seek(item.GetLength());
						return;
					}
				}
				else if (b == 1)
				{
					// The filter entry is remembered so EndFilter can jump to its handler, or
					// resume the scan after it if the filter declines.
					this.currentFrame = item;
					this.evalStack.AddItem(new ConstantEvaluator.ObjectValue(this.pendingException));
					this.reader.Seek(item.GetOffset());
					return;
				}
			}
			this.Scopes.PopGroup();
			// Tag 2 and tag 4 entries are queued from last to first.
			for (int count = list.Count; count > 0; count--)
			{
				ConstantEvaluator.BufferEntry entry = list[count - 1];
				byte tag = entry.GetTag();
				if (tag == 2 || tag == 4)
				{
					this.reader.PushPosition(entry.GetLength());
				}
			}
			// If any position was queued, execution resumes there with the exception still
			// pending. Otherwise the next enclosing group is searched.
			if (this.reader.GetStackDepth() != 0)
			{
				this.reader.PopPosition();
				return;
			}
		}
		// No group handled it, so the same exception object leaves the interpreter.
		throw this.pendingException;
	}

	private void CastAndPush()
	{
		ConstantEvaluator.StackValue atc = this.evalStack.PopLast();
		this.evalStack.AddItem(this.WrapValue(atc, atc.GetClrType()));
	}

	private void LoadLocal()
	{
		short item = this.reader.ReadInt16();
		// The slot stays in place. Only a copy is pushed.
		ConstantEvaluator.StackValue atc = this.evalStack.GetAt(item);
		this.evalStack.AddItem(atc.Copy());
	}

	private void ConvertToType()
	{
		int item = this.reader.ReadInt32();
		Type left = this.ResolveType(item);
		ConstantEvaluator.StackValue atc = this.evalStack.PopLast();
		object obj = atc.GetMember(left, false);
		this.evalStack.AddItem(this.WrapValue(obj, left));
	}

	private void CheckFloatConversion()
	{
		ConstantEvaluator.StackValue atc = this.evalStack.PopLast();
		object obj = atc.GetBoxedValue();
		// A value that is not IConvertible becomes NaN and is pushed without throwing. A
		// convertible value that is NaN or infinite, such as 1.0/0, throws instead.
		if (!(obj is IConvertible))
		{
			atc = new ConstantEvaluator.DoubleValue(double.NaN);
		}
		else
		{
			double num = atc.ToDouble();
			if (double.IsNaN(num) || double.IsInfinity(num))
			{
				throw new OverflowException();
			}
		}
		this.evalStack.AddItem(atc);
	}

	private void Multiply()
	{
		ConstantEvaluator.StackValue rhs = this.evalStack.PopLast();
		ConstantEvaluator.StackValue lhs = this.evalStack.PopLast();
		byte flags = this.reader.ReadByte();
		// Bit 0x04 is passed before bit 0x02.
		bool value2 = (flags & 2) != 0;
		bool value = (flags & 4) != 0;
		switch (this.CompareTypeCodes(lhs, rhs))
		{
		case System.TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.MultiplyWithFlag(lhs, rhs, value, value2));
			return;
		case System.TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.Multiply(lhs, rhs, value, value2));
			return;
		case System.TypeCode.Single:
			this.evalStack.AddItem(ConstantEvaluator.SingleValue.MultiplySingle(lhs, rhs, value, value2));
			return;
		case System.TypeCode.Double:
			this.evalStack.AddItem(ConstantEvaluator.DoubleValue.Multiply(lhs, rhs, value, value2));
			return;
		}
		throw new System.InvalidOperationException();
	}

	private void Remainder()
	{
		ConstantEvaluator.StackValue rhs = this.evalStack.PopLast();
		ConstantEvaluator.StackValue lhs = this.evalStack.PopLast();
		bool unsigned = (this.reader.ReadByte() & 2) != 0;
		// The type comes from the left operand alone. Bit 0x02 selects the unsigned form.
		switch (lhs.GetTypeCode())
		{
		case System.TypeCode.Int32:
			this.evalStack.AddItem(ConstantEvaluator.Int32Value.Remainder(lhs, rhs, unsigned));
			return;
		case System.TypeCode.Int64:
			this.evalStack.AddItem(ConstantEvaluator.Int64Value.Remainder(lhs, rhs, unsigned));
			return;
		}
		throw new System.InvalidOperationException();
	}

	private void EndFilter()
	{
		// This is the filter's result. Zero means declined, so the handler search continues after
		// the current filter entry.
		if (this.evalStack.PopLast().ToInt32() == 0)
		{
			this.HandleException();
			return;
		}
		this.Scopes.PopGroup();
		this.evalStack.AddItem(new ConstantEvaluator.ObjectValue(this.pendingException));
		// On acceptance, execution jumps to the handler start stored with the filter entry.
		this.reader.Seek(this.currentFrame.GetLength());
		this.currentFrame = null;
	}

	private void LoadLocalAddress()
	{
		short index = this.reader.ReadInt16();
		ConstantEvaluator.StackValue local = this.evalStack.GetAt(index);
		if (local.__nf2171f194dafa7edf2bb1dca())
		{
			throw new System.ArgumentException();
		}
		this.evalStack.AddItem(new ConstantEvaluator.FieldAccessor(local));
	}
}
