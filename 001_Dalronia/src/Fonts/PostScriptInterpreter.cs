/*
 * Interprets the PostScript found in font programs and CMaps. Callers push literals through the
 * Push methods and pass each executable token to ExecuteName. ExecuteName either runs a registered
 * operator, defers the token while a { } procedure is being collected, or resolves it through the
 * dictionary stack. Operators share one operand stack and one dictionary stack, while BraceDepth,
 * RecursionDepth and LoopToken coordinate procedure building, nested execution and exit. eexec
 * decrypts the rest of the data stream and replays it through a JsonTokenReplayer that takes over
 * the same two stacks. Fonts and resources are stored in the caller's GlobalDict, and CMap section
 * operators collect their entries into arrays in the current dictionary.
 */
namespace Dalronia.Fonts.Programs
{
    using OpcodeHandler = Dalronia.Fonts.NotifyHandler;
	/// <summary>
	/// Holds the operator table, both stacks and the counters that drive procedure and loop
	/// handling; one instance can be reused for another program through Reset.
	/// </summary>
	class PostScriptInterpreter
	{

		/// <summary>
		/// Loop generation counter. Each loop operator increments it and remembers the new value,
		/// exit decrements it, and every running procedure or loop stops as soon as the value
		/// differs from the one it captured.
		/// </summary>
		protected int LoopToken;

		/// <summary>
		/// Number of "{" seen without a matching "}". While it is above zero, names are collected
		/// as data instead of being executed, so a procedure body can be built on the operand
		/// stack.
		/// </summary>
		protected ushort BraceDepth;

		/// <summary>
		/// Number of procedures currently running. ExecuteObject runs an executable array only when
		/// this is zero; inside a procedure such arrays are pushed so that if, ifelse and loops can
		/// pop them as operands.
		/// </summary>
		protected ushort RecursionDepth;

		/// <summary>
		/// Operand stack shared by all operators. Index 0 is the bottom, as OpIndex computes
		/// positions from Count downwards.
		/// </summary>
		protected Dalronia.Core.GlyphPathBuffer OperandStack;

		/// <summary>
		/// Dictionary stack. Index 0 holds the system dictionary pushed first by the constructors
		/// and Reset, and name lookups scan upwards from there.
		/// </summary>
		protected Dalronia.Core.GlyphPathBuffer DictionaryStack;

		/// <summary>
		/// Program source read by readstring, wrapped by currentfile and consumed by eexec.
		/// </summary>
		protected System.IO.Stream DataStream;

		/// <summary>
		/// Caller-owned dictionary that outlives the dictionary stack. definefont and findfont keep
		/// fonts under its "Font" entry, and the resource operators keep one sub-dictionary per
		/// category name.
		/// </summary>
		protected DictionaryValue GlobalDict;

		protected Programs.Font DefaultFont;

		/// <summary>
		/// Maps operator keywords to their handlers; filled once by InitOperators and kept across
		/// Reset.
		/// </summary>
		protected System.Collections.Hashtable OperatorTable;

		/// <summary>
		/// Receives moveto and answers currentpoint; it must be set through CMapTarget before a
		/// program uses either operator.
		/// </summary>
		private CharStringSink cmapTarget;

		/// <summary>
		/// Builds the three-level dictionary stack. From bottom to top it holds the system
		/// dictionary (with "findfont" bound to an empty dictionary and "userdict" bound to the
		/// user dictionary), a separate local dictionary, and the user dictionary. A def issued
		/// before any begin therefore lands in userdict. The local dictionary is not the GlobalDict
		/// argument, which is kept only in the field.
		/// </summary>
		public PostScriptInterpreter(DictionaryValue globalDict, System.IO.Stream stream)
		{
			DictionaryStack = new Dalronia.Core.GlyphPathBuffer();
			OperandStack = new Dalronia.Core.GlyphPathBuffer();
			DataStream = stream;
			GlobalDict = globalDict;
			RecursionDepth = 0;
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
			InitOperators();
		}
		/// <summary>
		/// Same setup as the stream-only constructor, also recording the font in DefaultFont.
		/// </summary>
		public PostScriptInterpreter(DictionaryValue globalDict, System.IO.Stream stream, Programs.Font font)
		{
			DictionaryStack = new Dalronia.Core.GlyphPathBuffer();
			OperandStack = new Dalronia.Core.GlyphPathBuffer();
			DefaultFont = font;
			DataStream = stream;
			GlobalDict = globalDict;
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
			InitOperators();
		}
		/// <summary>
		/// Same dictionary setup without a data stream, so the operators that read DataStream
		/// (currentfile, readstring, eexec) have nothing to work on.
		/// </summary>
		public PostScriptInterpreter(DictionaryValue globalDict, Programs.Font font)
		{
			DictionaryStack = new Dalronia.Core.GlyphPathBuffer();
			OperandStack = new Dalronia.Core.GlyphPathBuffer();
			DefaultFont = font;
			GlobalDict = globalDict;
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
			InitOperators();
		}
		/// <summary>
		/// Same dictionary setup with neither a stream nor a font.
		/// </summary>
		public PostScriptInterpreter(DictionaryValue globalDict)
		{
			DictionaryStack = new Dalronia.Core.GlyphPathBuffer();
			OperandStack = new Dalronia.Core.GlyphPathBuffer();
			GlobalDict = globalDict;
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
			InitOperators();
		}

		/// <summary>
		/// Only builds the operator table. Both stacks stay unset until the Operands and
		/// Dictionaries setters supply them.
		/// </summary>
		public PostScriptInterpreter()
		{
			InitOperators();
		}

		/// <summary>
		/// Prepares the instance for another program. It clears both counters and LoopToken,
		/// empties both stacks and rebuilds the same three dictionaries as the constructors. The
		/// operator table, DataStream and CMapTarget are left as they are.
		/// </summary>
		public void Reset(DictionaryValue globalDict, Programs.Font font)
		{
			GlobalDict = globalDict;
			BraceDepth = 0;
			RecursionDepth = 0;
			LoopToken = 0;
			DefaultFont = font;
			while (DictionaryStack.Count > 0)
			{
				DictionaryStack.Pop();
			}
			while (OperandStack.Count > 0)
			{
				OperandStack.Pop();
			}
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
		}
		/// <summary>
		/// Same as the other Reset overload, except that DefaultFont keeps its current value.
		/// </summary>
		public void Reset(DictionaryValue globalDict)
		{
			GlobalDict = globalDict;
			BraceDepth = 0;
			RecursionDepth = 0;
			LoopToken = 0;
			while (DictionaryStack.Count > 0)
			{
				DictionaryStack.Pop();
			}
			while (OperandStack.Count > 0)
			{
				OperandStack.Pop();
			}
			DictionaryValue systemDict = new DictionaryValue();
			DictionaryValue userDict = new DictionaryValue();
			DictionaryValue globalDictionary = new DictionaryValue();
			DictionaryValue fontDict = new DictionaryValue();
			systemDict["findfont"] = fontDict;
			systemDict["userdict"] = userDict;
			DictionaryStack.Push(systemDict);
			DictionaryStack.Push(globalDictionary);
			DictionaryStack.Push(userDict);
		}

		/// <summary>
		/// These helpers let a tokenizer place literal values on the operand stack; PushName always
		/// marks the name as literal.
		/// </summary>
		public void PushNull()
		{
			OperandStack.Push(NullValue.Instance);
		}
		public void PushBool(bool value)
		{
			OperandStack.Push(new BooleanValue(value));
		}
		public void PushInt(int value)
		{
			OperandStack.Push(new IntegerValue(value));
		}
		public void PushReal(double value)
		{
			OperandStack.Push(new RealValue(value));
		}
		public void PushString(string text)
		{
			OperandStack.Push(new StringValue(text));
		}
		public void PushName(string text)
		{
			OperandStack.Push(new NameValue(text, true));
		}

		/// <summary>
		/// Dispatches one executable token. At brace depth zero, registered operators win over any
		/// dictionary definition of the same name, so redefining an operator with def has no effect
		/// here. Braces always run, so nesting is counted even inside a procedure body. Otherwise
		/// the name is looked up and its value executed, an unknown name is pushed as a name, and
		/// inside braces every name is pushed unexecuted.
		/// </summary>
		public void ExecuteName(string name)
		{
			if (BraceDepth == 0 && OperatorTable.ContainsKey(name))
			{
				((OpcodeHandler)OperatorTable[name]).Invoke();
				return;
			}
			// Without this branch a nested "{" inside a body would be stored as a plain name and
			// BraceDepth would never rise, so the inner "}" would close the outer procedure.
			if (name == PostScriptKeywords.OpenBrace || name == PostScriptKeywords.CloseBrace)
			{
				((OpcodeHandler)OperatorTable[name]).Invoke();
				return;
			}
			if (BraceDepth == 0)
			{
				// The scan visits every dictionary from the bottom and keeps the last hit, so the
				// topmost definition wins. For example, a name defined in both systemdict and
				// userdict resolves to the userdict value.
				CffValue value;
				CffValue found = null;
				{
					int count = DictionaryStack.Count;
					DictionaryValue dict;
					int i = 0;
					for (; i < count; i++)
					{
						dict = (DictionaryValue)DictionaryStack[i];
						value = dict[name];
						if (value != null)
						{
							found = value;
						}
					}
				}
				if (found != null)
				{
					// A name bound to an executable array runs it through ExecuteProcedure
					// directly, which bypasses the RecursionDepth check in ExecuteObject, so named
					// procedures also run when called from inside another procedure.
					if (found.Type == CffValueType.Array && ((ArrayValue)found).Indirect)
					{
						ExecuteProcedure((ArrayValue)found);
						return;
					}
					ExecuteObject(found);
					return;
				}
				OperandStack.Push(new NameValue(name));
				return;
			}
			OperandStack.Push(new NameValue(name));
		}
		/// <summary>
		/// Exposes the operand stack so that other code can share it or swap it, in the same way
		/// eexec hands it to its replay step.
		/// </summary>
		public Dalronia.Core.GlyphPathBuffer Operands
		{
			get
			{
				return OperandStack;
			}
			set
			{
				OperandStack = value;
			}
		}

		/// <summary>
		/// Exposes the dictionary stack for the same kind of sharing as Operands.
		/// </summary>
		public Dalronia.Core.GlyphPathBuffer Dictionaries
		{
			get
			{
				return DictionaryStack;
			}
			set
			{
				DictionaryStack = value;
			}
		}

		public CharStringSink CMapTarget
		{
			get
			{
				return cmapTarget;
			}
			set
			{
				cmapTarget = value;
			}
		}

		/// <summary>
		/// Structural equality used by eq and ne. Numbers compare as doubles, so 1 equals 1.0, and
		/// a number never equals a non-number. Streams compare by reference, names and strings
		/// compare by their text, and booleans and nulls compare by type and value. Other types are
		/// never equal.
		/// </summary>
		private bool Compare(CffValue first, CffValue second)
		{
			ArrayValue secondArray, firstArray;
			int i;
			CffValue secondItem, firstItem;
			DictionaryValue secondDict, firstDict;
			CffValue firstEntry, secondEntry;
			CffValueType type = first.Type;
			switch (type)
			{
				case CffValueType.Numeric:
				case CffValueType.Real:
					return second is NumericBase && ((NumericBase)first).AsDouble == ((NumericBase)second).AsDouble;
				case CffValueType.Stream:
					return (object)first == (object)second;
				case CffValueType.Name:
				case CffValueType.String:
					return first.ToString() == second.ToString();
				// Arrays are equal when they are the same object or have equal length and
				// pairwise-equal elements, compared recursively. A null element matches only
				// another null in the same slot.
				case CffValueType.Array:
					secondArray = second as ArrayValue;
					firstArray = first as ArrayValue;
					if (secondArray == null)
					{
						return false;
					}
					if ((object)first == (object)second)
					{
						return true;
					}
					if (secondArray.Count != ((ArrayValue)first).Count)
					{
						return false;
					}
					for (i = 0; i < secondArray.Count; i++)
					{
						secondItem = secondArray[i];
						firstItem = firstArray[i];
						if ((object)secondItem != (object)firstItem)
						{
							if (secondItem == null || firstItem == null)
							{
								return false;
							}
							if (!Compare(secondItem, firstItem))
							{
								return false;
							}
						}
					}

					return true;
				// Dictionaries need the same count and, for every key of the first, an equal value
				// in the second. Because the counts match, a key missing from the second yields
				// null there and the comparison fails.
				case CffValueType.Dictionary:
					secondDict = second as DictionaryValue;
					firstDict = first as DictionaryValue;
					if (secondDict == null)
					{
						return false;
					}
					if ((object)second == (object)first)
					{
						return true;
					}
					if (secondDict.Count != firstDict.Count)
					{
						return false;
					}
					foreach (NameValue key in firstDict.Keys)
					{
						firstEntry = firstDict[key];
						secondEntry = secondDict[key];
						if ((object)firstEntry != (object)secondEntry)
						{
							if (firstEntry == null || secondEntry == null)
							{
								return false;
							}
							if (!Compare(firstEntry, secondEntry))
							{
								return false;
							}
						}
					}

					return true;
				case CffValueType.Boolean:
					if (second.Type != CffValueType.Boolean)
					{
						return false;
					}
					return ((BooleanValue)first).Value == ((BooleanValue)second).Value;
				case CffValueType.Null:
					if (second.Type == CffValueType.Null)
					{
						return true;
					}
					return false;
				default:
					return false;
			}
		}
		/// <summary>
		/// Runs the elements of a procedure in order. The token captured from LoopToken at entry
		/// stops the loop as soon as an exit changes it. RecursionDepth is raised for the duration,
		/// so nested executable arrays met as elements are pushed rather than run.
		/// </summary>
		private void ExecuteProcedure(ArrayValue procedure)
		{
			RecursionDepth++;
			int count = procedure.Count;
			for (int token = LoopToken, i = 0; i < count && LoopToken == token; i++)
			{
				ExecuteObject(procedure[i]);
			}
			RecursionDepth--;
		}
		/// <summary>
		/// Executes one object. Numbers, booleans and strings are pushed as newly built values.
		/// Dictionaries, streams, Type1Mode and Type2 values are pushed as the same object. Literal
		/// names are pushed as names, and executable names are resolved through ExecuteName. Types
		/// without a case are silently ignored.
		/// </summary>
		public void ExecuteObject(CffValue value)
		{
			switch (value.Type)
			{
				default:
					return;
				case CffValueType.Numeric:
					OperandStack.Push(new IntegerValue(((IntegerValue)value).AsLong));
					return;
				case CffValueType.Real:
					OperandStack.Push(new RealValue(((NumericBase)value).AsDouble));
					return;
				case CffValueType.Boolean:
					OperandStack.Push(new BooleanValue(((BooleanValue)value).Value));
					return;
				case CffValueType.String:
					OperandStack.Push(new StringValue(((StringValue)value).Value));
					return;
				case CffValueType.Dictionary:
				case CffValueType.Stream:
				case CffValueType.Type1Mode:
				case CffValueType.Type2:
					OperandStack.Push(value);
					return;
				case CffValueType.Null:
					OperandStack.Push(NullValue.Instance);
					return;
				case CffValueType.Name:
					if (((NameValue)value).Literal)
					{
						OperandStack.Push(new NameValue(((NameValue)value).Value));
						return;
					}
					ExecuteName(((NameValue)value).Value);
					return;
				// An executable array runs only at top level. Inside a procedure it is pushed, so
				// a body such as "{ x } if" leaves the inner procedure as the operand that if
				// pops.
				case CffValueType.Array:
					if (((ArrayValue)value).Indirect && RecursionDepth == 0)
					{
						ExecuteProcedure((ArrayValue)value);
						return;
					}
					OperandStack.Push(value);
					return;
			}
		}
		/// <summary>
		/// Two integers give an integer sum computed in long arithmetic; if either operand is real,
		/// the sum is a real. The same rule applies to sub and mul.
		/// </summary>
		private void OpAdd()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			if (right.Type == CffValueType.Numeric && left.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(right.AsLong + left.AsLong));
				return;
			}
			OperandStack.Push(new RealValue(right.AsDouble + left.AsDouble));
		}
		private void OpSub()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			if (right.Type == CffValueType.Numeric && left.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(left.AsLong - right.AsLong));
				return;
			}
			OperandStack.Push(new RealValue(left.AsDouble - right.AsDouble));
		}
		private void OpMul()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			if (right.Type == CffValueType.Numeric && left.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(left.AsLong * right.AsLong));
				return;
			}
			OperandStack.Push(new RealValue(left.AsDouble * right.AsDouble));
		}
		/// <summary>
		/// div always yields a real, so 7 2 div gives 3.5. A zero divisor follows double arithmetic
		/// instead of throwing.
		/// </summary>
		private void OpDiv()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			OperandStack.Push(new RealValue(left.AsDouble / right.AsDouble));
		}
		/// <summary>
		/// idiv and mod work on long values. C# integer division truncates toward zero, the sign of
		/// the remainder follows the dividend, and a zero divisor throws DivideByZeroException.
		/// </summary>
		private void OpIdiv()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			OperandStack.Push(new IntegerValue(left.AsLong / right.AsLong));
		}
		private void OpMod()
		{
			NumericBase right = (NumericBase)OperandStack.Pop();
			NumericBase left = (NumericBase)OperandStack.Pop();
			OperandStack.Push(new IntegerValue(left.AsLong % right.AsLong));
		}
		private void OpAbs()
		{
			NumericBase operand = (NumericBase)OperandStack.Pop();
			if (operand.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(System.Math.Abs(operand.AsLong)));
				return;
			}
			OperandStack.Push(new RealValue(System.Math.Abs(operand.AsDouble)));
		}
		private void OpNeg()
		{
			NumericBase operand = (NumericBase)OperandStack.Pop();
			if (operand.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(-operand.AsLong));
				return;
			}
			OperandStack.Push(new RealValue(-operand.AsDouble));
		}
		/// <summary>
		/// ceiling turns the rounded-up double into an integer object, so 2.1 becomes the integer
		/// 3.
		/// </summary>
		private void OpCeiling()
		{
			OperandStack.Push(new IntegerValue((long)System.Math.Ceiling(((NumericBase)OperandStack.Pop()).AsDouble)));
		}
		private void OpFloor()
		{
			OperandStack.Push(new IntegerValue(((NumericBase)OperandStack.Pop()).AsLong));
		}
		/// <summary>
		/// Integers pass through unchanged. For reals, 0.5 is added and the cast to int truncates,
		/// so 2.5 gives 3 and 2.4 gives 2.
		/// </summary>
		private void OpRound()
		{
			NumericBase operand = (NumericBase)OperandStack.Pop();
			if (operand.Type == CffValueType.Numeric)
			{
				OperandStack.Push(new IntegerValue(operand.AsLong));
				return;
			}
			OperandStack.Push(new IntegerValue((int)(operand.AsDouble + 0.5)));
		}
		private void OpTruncate()
		{
			OperandStack.Push(new IntegerValue(((NumericBase)OperandStack.Pop()).AsLong));
		}
		private void OpDup()
		{
			OperandStack.Push(OperandStack.Peek());
		}
		/// <summary>
		/// Makes a dictionary the current one for def and the innermost one for lookups; any other
		/// operand raises FontErrorException.
		/// </summary>
		private void OpBegin()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Dictionary)
			{
				DictionaryStack.Push(operand);
				return;
			}
			throw new FontErrorException("Invalid 'begin' operand");
		}
		private void OpEnd()
		{
			DictionaryStack.Pop();
		}
		/// <summary>
		/// Access-control operators such as readonly, executeonly and noaccess are accepted and do
		/// nothing, leaving their operand on the stack.
		/// </summary>
		private void OpReadOnly()
		{
		}
		/// <summary>
		/// Pops the value, then the key beneath it, and stores the pair in the dictionary on top of
		/// the dictionary stack. The key must be a name.
		/// </summary>
		private void OpDef()
		{
			CffValue value = (CffValue)OperandStack.Pop();
			CffValue key = (CffValue)OperandStack.Pop();
			if (key.Type == CffValueType.Name)
			{
				((DictionaryValue)DictionaryStack.Peek())[((NameValue)key).Value] = value;
				return;
			}
			throw new FontErrorException("Invalid object found(FName expected)!");
		}
		/// <summary>
		/// The capacity operand is discarded, and the new dictionary grows as needed.
		/// </summary>
		private void OpDict()
		{
			OperandStack.Pop();
			OperandStack.Push(new DictionaryValue());
		}
		/// <summary>
		/// Pushes false instead of raising an error when the container is not a dictionary or the
		/// key is not a name.
		/// </summary>
		private void OpKnown()
		{
			CffValue key = (CffValue)OperandStack.Pop();
			CffValue dict = (CffValue)OperandStack.Pop();
			if (dict.Type != CffValueType.Dictionary || key.Type != CffValueType.Name)
			{
				OperandStack.Push(new BooleanValue(false));
				return;
			}
			if (((DictionaryValue)dict)[((NameValue)key).Value] != null)
			{
				OperandStack.Push(new BooleanValue(true));
				return;
			}
			OperandStack.Push(new BooleanValue(false));
		}
		/// <summary>
		/// "[" leaves a name marker that "]" later searches for.
		/// </summary>
		private void OpArrayStart()
		{
			OperandStack.Push(new NameValue("["));
		}
		/// <summary>
		/// Pops items until the "[" marker, inserting each at the front to restore source order.
		/// For example, "[ 1 2 3 ]" pops 3, 2, 1 and builds [1 2 3]. The marker itself is consumed
		/// but not stored.
		/// </summary>
		private void OpArrayEnd()
		{
			ArrayValue array = new ArrayValue();
			bool collecting = true;
			do
			{
				CffValue item = (CffValue)OperandStack.Pop();
				if (item.Type == CffValueType.Name && item.ToString() == PostScriptKeywords.OpenBracket)
				{
					collecting = false;
				}
				if (collecting)
				{
					array.Insert(0, item);
				}
			}
			while (collecting);
			OperandStack.Push(array);
		}
		/// <summary>
		/// Pushes a "{" marker and raises BraceDepth, so that ExecuteName defers every following
		/// name until the matching "}".
		/// </summary>
		private void OpProcStart()
		{
			OperandStack.Push(new NameValue("{"));
			BraceDepth++;
		}
		/// <summary>
		/// Collects items back to the "{" marker in source order, flags the array as executable and
		/// lowers BraceDepth. The matching "}" therefore turns "{ 1 add }" into a two-element
		/// procedure.
		/// </summary>
		private void OpProcEnd()
		{
			ArrayValue procedure = new ArrayValue();
			bool collecting = true;
			do
			{
				CffValue item = (CffValue)OperandStack.Pop();
				if (item.Type == CffValueType.Name && item.ToString() == PostScriptKeywords.OpenBrace)
				{
					collecting = false;
				}
				if (collecting)
				{
					procedure.Insert(0, item);
				}
			}
			while (collecting);
			procedure.Indirect = true;
			OperandStack.Push(procedure);
			BraceDepth--;
		}
		/// <summary>
		/// n index copies the item n places below the top. With a b c on the stack, 0 index pushes
		/// c and 2 index pushes a. Depths outside 0..Count-1 raise FontErrorException.
		/// </summary>
		private void OpIndex()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Numeric)
			{
				int depth = ((NumericBase)operand).AsInt;
				if (depth < 0 || depth >= OperandStack.Count)
				{
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorINDEX()");
				}
				OperandStack.Push(OperandStack[OperandStack.Count - depth - 1]);
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorINDEX()");
		}
		/// <summary>
		/// n j roll rotates the top n items by j places. The count must lie between 0 and the stack
		/// size, and a count of zero does nothing.
		/// </summary>
		private void OpRoll()
		{
			CffValue shiftValue = (CffValue)OperandStack.Pop();
			CffValue countValue = (CffValue)OperandStack.Pop();
			if (shiftValue.Type == CffValueType.Numeric && countValue.Type == CffValueType.Numeric)
			{
				long requested = ((NumericBase)countValue).AsLong;
				if (requested < 0 || requested > OperandStack.Count)
				{
					throw new FontErrorException("Invalid 'roll' operand");
				}
				int count = (int)requested;
				if (count == 0)
				{
					return;
				}
				// Adding count turns a negative shift of at most count into the equivalent
				// positive one. For example, with count 3 a shift of -1 becomes 2.
				int shift = (int)(count + ((NumericBase)shiftValue).AsLong) % count;
				// The pops fill the queue top-first, rotating by shift moves items to the back,
				// and the stack reverses the order again for pushing. For "a b c 3 1 roll" the
				// queue c,b,a becomes b,a,c and the result is c a b, with b on top.
				System.Collections.Queue queue = new System.Collections.Queue();
				int i;
				for (i = 0; i < count; i++)
				{
					queue.Enqueue(OperandStack.Pop());
				}
				int j;
				for (j = 0; j < shift; j++)
				{
					queue.Enqueue(queue.Dequeue());
				}
				System.Collections.Stack reversed = new System.Collections.Stack();
				for (int k = 0; k < count; k++)
				{
					reversed.Push(queue.Dequeue());
				}
				for (int m = 0; m < count; m++)
				{
					OperandStack.Push(reversed.Pop());
				}
				return;
			}
			throw new FontErrorException("Invalid 'roll' operand");
		}
		private void OpCurrentDict()
		{
			OperandStack.Push(DictionaryStack.Peek());
		}
		/// <summary>
		/// Each call wraps DataStream in a new stream object, which eexec and closefile later
		/// receive as their operand.
		/// </summary>
		private void OpCurrentFile()
		{
			OperandStack.Push(new SubStream2(DataStream));
		}
		/// <summary>
		/// Decrypts the encrypted section that follows eexec in the data stream and runs it. It
		/// skips whitespace, measures the section up to a trailer of ASCII '0' characters,
		/// recognizes hex or binary form, decrypts byte by byte into memory, and replays the
		/// plaintext with the current stacks. Afterwards it positions the stream just past the
		/// section.
		/// </summary>
		private void OpEexec()
		{
			// The running key starts at this value and is updated after every byte using the two
			// constants that follow.
			ushort key = 55665;
			ushort c1 = 52845;
			ushort c2 = 22719;
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type != CffValueType.Stream)
			{
				throw new FontErrorException("Invalid argument found. Stream expected");
			}
			;
			SubStream2 file = (SubStream2)operand;
			byte ch;
			// Skips spaces, LF and CR, then steps back one byte so that start is the first byte of
			// the encrypted data.
			do
			{
				ch = (byte)file.ReadByte();
			}
			while (ch == 32 || (ch == 10 || ch == 13));
			file.Seek(-1L, System.IO.SeekOrigin.Current);
			int start = (int)file.Position;
			file.Seek(0L, System.IO.SeekOrigin.End);
			// The length and the bulk read both go through DataStream after seeking the wrapper,
			// which relies on the wrapper's seeks moving DataStream's position.
			int length = (int)(DataStream.Position - start);
			byte[] data = new byte[length];
			file.Seek((long)start, System.IO.SeekOrigin.Begin);
			DataStream.Read(data, 0, length);
			// Scans backwards from the end counting ASCII '0' bytes and ignoring LF and CR. Any
			// other byte resets the count and stops the scan, so the section is cut short only
			// when the data ends in zeros. Reaching 512 zeros stops with index on the first zero
			// of the trailer.
			int zeroCount = 0;
			int index = length - 1;
			for (; index > 0; index--)
			{
				if (data[index] == 48)
				{
					zeroCount++;
				}
				else
				{
					if (data[index] != 10 && data[index] != 13)
					{
						zeroCount = 0;
						break;
					}
				}
				if (zeroCount == 512)
				{
					break;
				}
			}
			int dataEnd;
			if (zeroCount == 0)
			{
				dataEnd = length;
			}
			else
			{
				dataEnd = index;
			}
			// Trailing LF and CR bytes before the cut are dropped from the section as well.
			if (dataEnd > 0)
			{
				for (; data[dataEnd - 1] == 10 || data[dataEnd - 1] == 13; dataEnd--)
				{
				}
			}
			// The data counts as hex only if each of its first four bytes is 0-9, A-F or a-f;
			// otherwise the section is decrypted as raw binary.
			bool isHex = true;
			index = 0;
			for (; index < 4; index++)
			{
				if (data[index] > 57 && data[index] < 65 || (data[index] > 70 && data[index] < 97 || (data[index] > 102 || data[index] < 48)))
				{
					isHex = false;
				}
			}
			byte decoded;
			System.IO.MemoryStream decrypted = new System.IO.MemoryStream();
			byte[] single = new byte[1];
			index = 0;
			while (index < dataEnd)
			{
				if (!isHex)
				{
					// Shift binds tighter than XOR, so the plain byte is the cipher byte XOR the
					// key's high byte. The key is then advanced from the cipher byte, not the
					// plain byte, and truncated to 16 bits.
					single[0] = (byte)(data[index] ^ key >> 8);
					key = (ushort)((data[index] + key) * c1 + c2);
					decrypted.Write(single, 0, 1);
					index++;
					continue;
				}
				// In hex form, line breaks may fall between any two digits and are skipped before
				// each nibble.
				for (; (data[index] == 10 || data[index] == 13) && index < dataEnd; index++)
				{
				}
				if (data[index] >= 48 && data[index] <= 57)
				{
					decoded = (byte)(data[index] - 48);
				}
				else
				{
					if (data[index] >= 65 && data[index] <= 70)
					{
						decoded = (byte)(data[index] - 65 + 10);
					}
					else
					{
						if (data[index] >= 97 && data[index] <= 102)
						{
							decoded = (byte)(data[index] - 97 + 10);
						}
						else
						{
							decoded = 255;
						}
					}
				}
				// Each pair of hex digits forms one cipher byte. For example, "A3" gives 10 * 16 +
				// 3 = 163. The high nibble is at most 15, so the multiplication fits in a byte.
				decoded *= 16;
				index++;
				for (; (data[index] == 10 || data[index] == 13) && index < dataEnd; index++)
				{
				}
				if (data[index] >= 48 && data[index] <= 57)
				{
					decoded += (byte)(data[index] - 48);
				}
				else
				{
					if (data[index] >= 65 && data[index] <= 70)
					{
						decoded += (byte)(data[index] - 65 + 10);
					}
					else
					{
						if (data[index] >= 97 && data[index] <= 102)
						{
							decoded += (byte)(data[index] - 97 + 10);
						}
						else
						{
							decoded += 255;
						}
					}
				}
				index++;
				single[0] = (byte)(decoded ^ key >> 8);
				key = (ushort)((decoded + key) * c1 + c2);
				decrypted.Write(single, 0, 1);
			}

			// The first four decrypted bytes are dropped, and only the rest is interpreted.
			Dalronia.Core.SubStream body = new Dalronia.Core.SubStream(decrypted, 4L, decrypted.Length - 4L);
			JsonTokenReplayer interpreter = new JsonTokenReplayer(GlobalDict, (System.IO.Stream)body);
			// The replayer works on this instance's stacks and may replace them, so both are read
			// back afterwards to keep its definitions and operands.
			interpreter.Settings = OperandStack;
			interpreter.Formatting = DictionaryStack;
			interpreter.Replay();
			DictionaryStack = interpreter.Formatting;
			OperandStack = interpreter.Settings;
			// Moving to start + dataEnd places the stream after the encrypted bytes, so the caller
			// resumes at the zero trailer or the data that follows it.
			file.Seek((long)(start + dataEnd), System.IO.SeekOrigin.Begin);
		}
		private void OpExecuteOnly()
		{
		}
		/// <summary>
		/// The mark is a name object whose text is the mark keyword, and cleartomark and the CMap
		/// end operators search for it.
		/// </summary>
		private void OpMark()
		{
			OperandStack.Push(new NameValue(PostScriptKeywords.MarkOp));
		}
		/// <summary>
		/// Sends the stream operand to its end, so reads through it find no more data. The popped
		/// value must be a Stream object.
		/// </summary>
		private void OpCloseFile()
		{
			((System.IO.Stream)(object)(CffValue)OperandStack.Pop()).Seek(0L, System.IO.SeekOrigin.End);
		}
		/// <summary>
		/// Registers a font dictionary under its name in GlobalDict's "Font" dictionary, creating
		/// that dictionary on first use, and leaves the font on the stack. A redefinition with the
		/// same name replaces the earlier font.
		/// </summary>
		private void OpDefineFont()
		{
			CffValue font = (CffValue)OperandStack.Pop();
			CffValue key = (CffValue)OperandStack.Pop();
			if (font.Type != CffValueType.Dictionary || key.Type != CffValueType.Name)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorDEFINEFONT");
			}
			;
			DictionaryValue fonts = (DictionaryValue)GlobalDict["Font"];
			if (fonts == null)
			{
				fonts = new DictionaryValue();
				GlobalDict["Font"] = fonts;
			}
			;
			fonts[((NameValue)key).Value] = font;
			OperandStack.Push(font);
		}
		private void OpExch()
		{
			CffValue top = (CffValue)OperandStack.Pop();
			CffValue below = (CffValue)OperandStack.Pop();
			OperandStack.Push(top);
			OperandStack.Push(below);
		}
		/// <summary>
		/// Reads an array element by integer index or a dictionary entry by name. A wrong key type,
		/// an unsupported container or a missing entry raises FontErrorException, so get never
		/// pushes null.
		/// </summary>
		private void OpGet()
		{
			CffValue key = (CffValue)OperandStack.Pop();
			CffValue container = (CffValue)OperandStack.Pop();
			CffValue result;
			switch (container.Type)
			{
				case CffValueType.Array:
					if (key.Type != CffValueType.Numeric)
					{
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorGET()");
					}
					;
					result = ((ArrayValue)container)[((IntegerValue)key).AsInt];
					break;
				case CffValueType.Dictionary:
					if (key.Type != CffValueType.Name)
					{
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorGET()");
					}
					;
					result = ((DictionaryValue)container)[((NameValue)key).Value];
					break;
				default:
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorGET()");
			}
			;
			if (result == null)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorGET(). Object not found!");
			}
			;
			OperandStack.Push(result);
		}
		/// <summary>
		/// Stores into an array by integer index or into a dictionary by name. Nothing is pushed
		/// back, and any other container type raises FontErrorException.
		/// </summary>
		private void OpPut()
		{
			CffValue value = (CffValue)OperandStack.Pop();
			CffValue key = (CffValue)OperandStack.Pop();
			CffValue container = (CffValue)OperandStack.Pop();
			switch (container.Type)
			{
				case CffValueType.Array:
					if (key.Type != CffValueType.Numeric)
					{
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorPUT()");
					}
					;
					((ArrayValue)container)[((IntegerValue)key).AsInt] = value;
					return;
				case CffValueType.Dictionary:
					if (key.Type != CffValueType.Name)
					{
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorPUT()");
					}
					;
					((DictionaryValue)container)[((NameValue)key).Value] = value;
					return;
				default:
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorPUT()");
			}
		}
		private void OpArray()
		{
			OperandStack.Push(new ArrayValue(((NumericBase)OperandStack.Pop()).AsInt));
		}
		/// <summary>
		/// The new string is filled with as many spaces as requested, and readstring later uses its
		/// length as the read size.
		/// </summary>
		private void OpString()
		{
			NumericBase size = (NumericBase)OperandStack.Pop();
			string text = new string(' ', size.AsInt);
			OperandStack.Push(new StringValue(text));
		}
		/// <summary>
		/// Pops the buffer string and then the file operand beneath it. It reads as many bytes as
		/// the buffer holds directly from DataStream, then pushes the bytes as a new string
		/// followed by true in every case.
		/// </summary>
		private void OpReadString()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type != CffValueType.String)
			{
				throw new FontErrorException("Invalid argument, string expected!");
			}
			;
			string text = ((StringValue)operand).Value;
			OperandStack.Pop();
			byte[] buffer = new byte[text.Length];
			DataStream.Read(buffer, 0, text.Length);
			OperandStack.Push(new StringValue(buffer));
			OperandStack.Push(new BooleanValue(true));
		}
		private void OpPop()
		{
			OperandStack.Pop();
		}
		private void OpNoAccess()
		{
		}
		/// <summary>
		/// Pops every item down to and including the nearest mark.
		/// </summary>
		private void OpClearToMark()
		{
			CffValue item;
			bool clearing = true;
			while (clearing)
			{
				item = (CffValue)OperandStack.Pop();
				if (item.Type == CffValueType.Name && ((NameValue)item).Value == PostScriptKeywords.MarkOp)
				{
					clearing = false;
				}
			}
		}
		/// <summary>
		/// The condition must be a boolean. The chosen branch runs through ExecuteProcedure, so
		/// both branch operands are expected to be arrays.
		/// </summary>
		private void OpIfElse()
		{
			CffValue elseProc = (CffValue)OperandStack.Pop();
			CffValue thenProc = (CffValue)OperandStack.Pop();
			CffValue condition = (CffValue)OperandStack.Pop();
			if (condition.Type != CffValueType.Boolean)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorIFELSE()");
			}
			if (((BooleanValue)condition).Value)
			{
				ExecuteProcedure((ArrayValue)thenProc);
				return;
			}
			ExecuteProcedure((ArrayValue)elseProc);
		}
		private void OpIf()
		{
			CffValue proc = (CffValue)OperandStack.Pop();
			CffValue condition = (CffValue)OperandStack.Pop();
			if (condition.Type != CffValueType.Boolean)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorIF()");
			}
			if (((BooleanValue)condition).Value)
			{
				ExecuteProcedure((ArrayValue)proc);
			}
		}
		/// <summary>
		/// Looks up a font that definefont stored in GlobalDict. If the "Font" dictionary is
		/// missing, the key is not a name or the font is absent, FontErrorException is raised.
		/// </summary>
		private void OpFindFont()
		{
			CffValue key = (CffValue)OperandStack.Pop();
			DictionaryValue fonts = (DictionaryValue)GlobalDict["Font"];
			if (fonts == null || key.Type != CffValueType.Name)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorFINDFONT()");
			}
			;
			CffValue font = fonts[((NameValue)key).Value];
			if (font == null)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorFINDFONT()");
			}
			;
			OperandStack.Push(font);
		}
		/// <summary>
		/// Takes four operands: initial, step, limit and the procedure. The three numbers must be
		/// integers, as reals raise FontErrorException. A non-negative step counts up while the
		/// counter is at most limit, and a negative step counts down while it is at least limit.
		/// For example, 1 2 5 runs with 1, 3 and 5.
		/// </summary>
		private void OpFor()
		{
			CffValue proc = (CffValue)OperandStack.Pop();
			CffValue limitValue = (CffValue)OperandStack.Pop();
			CffValue stepValue = (CffValue)OperandStack.Pop();
			CffValue initialValue = (CffValue)OperandStack.Pop();
			if (limitValue.Type != CffValueType.Numeric || stepValue.Type != CffValueType.Numeric || initialValue.Type != CffValueType.Numeric)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorFOR()");
			}
			;
			int initial = ((IntegerValue)initialValue).AsInt;
			int step = ((IntegerValue)stepValue).AsInt;
			int limit = ((IntegerValue)limitValue).AsInt;
			LoopToken++;
			int token = LoopToken;
			if (step >= 0)
			{
				int counter = initial;
				while (counter <= limit && token == LoopToken)
				{
					PushInt(counter);
					ExecuteProcedure((ArrayValue)proc);
					counter += step;
				}
			}
			else
			{
				int counter = initial;
				while (counter >= limit && token == LoopToken)
				{
					PushInt(counter);
					ExecuteProcedure((ArrayValue)proc);
					counter += step;
				}
			}
			// Restoring LoopToken to one less than the captured token cancels this loop's
			// increment, whether or not exit ended it early, so enclosing loops see their own
			// token again.
			LoopToken = token - 1;
		}
		/// <summary>
		/// Only flags the array on top as executable. No operator names inside it are replaced.
		/// </summary>
		private void OpBind()
		{
			((ArrayValue)OperandStack.Peek()).Indirect = true;
		}
		/// <summary>
		/// Finds the topmost dictionary that defines the name, using the same bottom-up scan as
		/// ExecuteName. It pushes that dictionary and true, or only false.
		/// </summary>
		private void OpWhere()
		{
			DictionaryValue owner = null;
			CffValue key = (CffValue)OperandStack.Pop();
			if (key.Type != CffValueType.Name)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorWHERE()");
			}
			CffValue value;
			{
				int count = DictionaryStack.Count;
				DictionaryValue dict;
				int i = 0;
				for (; i < count; i++)
				{
					dict = (DictionaryValue)DictionaryStack[i];
					value = dict[((NameValue)key).Value];
					if (value != null)
					{
						owner = dict;
					}
				}
			}
			;
			if (owner != null)
			{
				OperandStack.Push(owner);
				OperandStack.Push(new BooleanValue(true));
				return;
			}
			OperandStack.Push(new BooleanValue(false));
		}
		/// <summary>
		/// Reads "userdict" from the bottom dictionary, which the constructors and Reset always
		/// fill first.
		/// </summary>
		private void OpUserDict()
		{
			DictionaryValue systemDict = (DictionaryValue)DictionaryStack[0];
			OperandStack.Push(systemDict["userdict"]);
		}
		/// <summary>
		/// With an integer n, the top n items are duplicated in order: a b c 2 copy gives a b c b
		/// c. With an array on top, that array is cleared, refilled with the elements of the array
		/// beneath it and pushed, while the source array is consumed.
		/// </summary>
		private void OpCopy()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			ArrayValue items = new ArrayValue();
			int i, count;
			switch (operand.Type)
			{
				case CffValueType.Numeric:
					count = ((IntegerValue)operand).AsInt;
					if (count < 0 || count > OperandStack.Count)
					{
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorCOPY()");
					}
					i = 0;
					for (; i < count; i++)
					{
						items.Insert(0, (CffValue)OperandStack.Pop());
					}
					i = 0;
					for (; i < count; i++)
					{
						OperandStack.Push(items[i]);
					}
					i = 0;
					for (; i < count; i++)
					{
						OperandStack.Push(items[i]);
					}
					return;
				case CffValueType.Array:
					CffValue source = (CffValue)OperandStack.Pop();
					((ArrayValue)operand).Clear();
					count = ((ArrayValue)source).Count;
					i = 0;
					for (; i < count; i++)
					{
						((ArrayValue)operand).Add(((ArrayValue)source)[i]);
					}
					OperandStack.Push(operand);
					return;
				default:
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorCOPY()");
			}
		}
		private void OpLength()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			CffValue result;
			switch (operand.Type)
			{
				case CffValueType.Array:
					result = new IntegerValue(((ArrayValue)operand).Count);
					break;
				case CffValueType.Dictionary:
					result = new IntegerValue(((DictionaryValue)operand).Count);
					break;
				case CffValueType.String:
					result = new IntegerValue(((StringValue)operand).Value.Length);
					break;
				default:
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorLENGTH()");
			}
			;
			OperandStack.Push(result);
		}
		/// <summary>
		/// Looks up key in the GlobalDict category named by the top operand. A missing category or
		/// key yields a fresh empty dictionary, which is pushed but not stored.
		/// </summary>
		private void OpFindResource()
		{
			CffValue category = (CffValue)OperandStack.Pop();
			CffValue key = (CffValue)OperandStack.Pop();
			DictionaryValue resources = (DictionaryValue)GlobalDict[((NameValue)category).Value];
			CffValue resource = null;
			if (resources == null)
			{
				resource = new DictionaryValue();
			}
			else
			{
				resource = resources[((NameValue)key).Value];
			}
			;
			if (resource == null)
			{
				resource = new DictionaryValue();
			}
			OperandStack.Push(resource);
		}
		/// <summary>
		/// begincmap and endcmap need no state; the CMap data goes into the current dictionary
		/// through def and the section operators below.
		/// </summary>
		private void OpBeginCMap()
		{
		}
		private void OpEndCMap()
		{
		}
		/// <summary>
		/// Each begin section operator discards its entry count and pushes a mark, and the matching
		/// end operator pops entries back to that mark.
		/// </summary>
		private void OpBeginCodespaceRange()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// Entries pop in reverse, so the last pair written is stored first. For example,
		/// "&lt;00&gt; &lt;7F&gt; &lt;80&gt; &lt;FF&gt;" appends 80, FF and then 00, 7F. Each pair
		/// is stored low then high, and the array is created on first use and then extended by
		/// later sections.
		/// </summary>
		private void OpEndCodespaceRange()
		{
			bool done = false;
			ArrayValue ranges = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["codespacerange"];
			if (ranges == null)
			{
				ranges = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["codespacerange"] = ranges;
			}
			while (!done)
			{
				CffValue high = (CffValue)OperandStack.Pop();
				if (high.Type == CffValueType.Name && ((NameValue)high).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue low = (CffValue)OperandStack.Pop();
					ranges.Add(low);
					ranges.Add(high);
				}
			}
		}
		private void OpBeginNotdefRange()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// Each entry pops as target, high, then low, and is stored as low, high, target. The later
		/// entries of a section come first in the array.
		/// </summary>
		private void OpEndNotdefRange()
		{
			bool done = false;
			ArrayValue ranges = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["notdefrange"];
			if (ranges == null)
			{
				ranges = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["notdefrange"] = ranges;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue high = (CffValue)OperandStack.Pop();
					CffValue low = (CffValue)OperandStack.Pop();
					ranges.Add(low);
					ranges.Add(high);
					ranges.Add(target);
				}
			}
		}
		private void OpBeginCidRange()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// Stores cidrange triples the same way, low, high and then the target, under "cidrange" in
		/// the current dictionary.
		/// </summary>
		private void OpEndCidRange()
		{
			bool done = false;
			ArrayValue ranges = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["cidrange"];
			if (ranges == null)
			{
				ranges = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["cidrange"] = ranges;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue high = (CffValue)OperandStack.Pop();
					CffValue low = (CffValue)OperandStack.Pop();
					ranges.Add(low);
					ranges.Add(high);
					ranges.Add(target);
				}
			}
		}
		/// <summary>
		/// Takes key, resource and category, with the category on top. It stores the resource under
		/// the key in GlobalDict's category dictionary, creating that dictionary if needed, and
		/// leaves the resource on the stack.
		/// </summary>
		private void OpDefineResource()
		{
			CffValue category = (CffValue)OperandStack.Pop();
			CffValue resource = (CffValue)OperandStack.Pop();
			CffValue key = (CffValue)OperandStack.Pop();
			DictionaryValue resources = (DictionaryValue)GlobalDict[((NameValue)category).Value];
			if (resources == null)
			{
				resources = new DictionaryValue();
				GlobalDict[((NameValue)category).Value] = resources;
			}
			;
			resources[((NameValue)key).Value] = resource;
			OperandStack.Push(resource);
		}
		private void OpBeginCidChar()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// Each cidchar entry pops as target then code and is stored as code, target. The pair
		/// order is kept and the order of entries is reversed, as in the other sections.
		/// </summary>
		private void OpEndCidChar()
		{
			bool done = false;
			ArrayValue entries = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["cidchar"];
			if (entries == null)
			{
				entries = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["cidchar"] = entries;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue code = (CffValue)OperandStack.Pop();
					entries.Add(code);
					entries.Add(target);
				}
			}
		}
		private void OpBeginBfChar()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// bfchar pairs are stored as code and target under "bfchar", in the same way as cidchar.
		/// </summary>
		private void OpEndBfChar()
		{
			bool done = false;
			ArrayValue entries = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["bfchar"];
			if (entries == null)
			{
				entries = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["bfchar"] = entries;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue code = (CffValue)OperandStack.Pop();
					entries.Add(code);
					entries.Add(target);
				}
			}
		}
		private void OpBeginBfRange()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// bfrange triples are stored as low, high and then the target under "bfrange", with the
		/// target taken as it appears, whatever its type.
		/// </summary>
		private void OpEndBfRange()
		{
			bool done = false;
			ArrayValue entries = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["bfrange"];
			if (entries == null)
			{
				entries = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["bfrange"] = entries;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue high = (CffValue)OperandStack.Pop();
					CffValue low = (CffValue)OperandStack.Pop();
					entries.Add(low);
					entries.Add(high);
					entries.Add(target);
				}
			}
		}
		private void OpBeginNotdefChar()
		{
			OperandStack.Pop();
			OpMark();
		}
		/// <summary>
		/// notdefchar pairs are stored as code and target under "notdefchar".
		/// </summary>
		private void OpEndNotdefChar()
		{
			bool done = false;
			ArrayValue entries = (ArrayValue)((DictionaryValue)DictionaryStack.Peek())["notdefchar"];
			if (entries == null)
			{
				entries = new ArrayValue();
				((DictionaryValue)DictionaryStack.Peek())["notdefchar"] = entries;
			}
			while (!done)
			{
				CffValue target = (CffValue)OperandStack.Pop();
				if (target.Type == CffValueType.Name && ((NameValue)target).Value == PostScriptKeywords.MarkOp)
				{
					done = true;
				}
				else
				{
					CffValue code = (CffValue)OperandStack.Pop();
					entries.Add(code);
					entries.Add(target);
				}
			}
		}
		/// <summary>
		/// Booleans are inverted. Integers are complemented bitwise by XOR with 32 one-bits, so 5
		/// becomes -6. Any other operand raises FontErrorException.
		/// </summary>
		private void OpNot()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Boolean)
			{
				if (((BooleanValue)operand).Value)
				{
					PushBool(false);
					return;
				}
				PushBool(true);
				return;
			}
			if (operand.Type == CffValueType.Numeric)
			{
				PushInt((int)(((IntegerValue)operand).AsInt ^ 4294967295L));
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorNOT()!");
		}
		/// <summary>
		/// An executable array runs directly. A name is looked up and its value executed, and any
		/// array found runs even if it is not flagged executable. An unknown name leaves null on
		/// the stack. Other objects go through ExecuteObject.
		/// </summary>
		private void OpExec()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Array && ((ArrayValue)operand).Indirect)
			{
				ExecuteProcedure((ArrayValue)operand);
				return;
			}
			if (operand.Type == CffValueType.Name)
			{
				CffValue value;
				CffValue found = null;
				{
					DictionaryValue dict;
					int count = DictionaryStack.Count;
					int i = 0;
					for (; i < count; i++)
					{
						dict = (DictionaryValue)DictionaryStack[i];
						value = dict[((NameValue)operand).Value];
						if (value != null)
						{
							found = value;
						}
					}
				}
				if (found != null)
				{
					if (found.Type == CffValueType.Array)
					{
						ExecuteProcedure((ArrayValue)found);
						return;
					}
					ExecuteObject(found);
					return;
				}
				PushNull();
				return;
			}
			ExecuteObject(operand);
		}
		private void OpSystemDict()
		{
			OperandStack.Push((DictionaryValue)DictionaryStack[0]);
		}
		/// <summary>
		/// The pop order does not matter here, since Compare is applied to the popped pair and its
		/// tests apply the same way in either order.
		/// </summary>
		private void OpNe()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			PushBool(!Compare(right, left));
		}
		private void OpEq()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			PushBool(Compare(right, left));
		}
		/// <summary>
		/// Repeats the procedure until an exit inside it decrements LoopToken. A procedure with no
		/// exit keeps the loop running forever.
		/// </summary>
		private void OpLoop()
		{
			CffValue proc = (CffValue)OperandStack.Pop();
			if (proc.Type != CffValueType.Array)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorLOOP()");
			}
			int token = LoopToken = LoopToken + 1;
			while (token == LoopToken)
			{
				ExecuteProcedure((ArrayValue)proc);
			}
			LoopToken = token - 1;
		}
		/// <summary>
		/// Runs the procedure count times, stopping early when exit changes LoopToken. A count of
		/// zero or less runs nothing.
		/// </summary>
		private void OpRepeat()
		{
			CffValue proc = (CffValue)OperandStack.Pop();
			CffValue countValue = (CffValue)OperandStack.Pop();
			if (proc.Type != CffValueType.Array || countValue.Type != CffValueType.Numeric)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorREPEAT()");
			}
			int token = LoopToken = LoopToken + 1;
			int count, i;
			for (count = ((IntegerValue)countValue).AsInt, i = 0; i < count && token == LoopToken; i++)
			{
				ExecuteProcedure((ArrayValue)proc);
			}
			LoopToken = token - 1;
		}
		/// <summary>
		/// Decrementing the shared token makes every procedure and loop that captured the current
		/// value stop, and the loop operator then restores the counter.
		/// </summary>
		private void OpExit()
		{
			LoopToken--;
		}
		/// <summary>
		/// The string buffer operand is only type-checked. A new string is pushed, holding the text
		/// of a name or string, or the text "--nostringval--" for anything else.
		/// </summary>
		private void OpCvs()
		{
			CffValue target = (CffValue)OperandStack.Pop();
			CffValue value = (CffValue)OperandStack.Pop();
			if (target.Type != CffValueType.String)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorCVS");
			}
			;
			StringValue result;
			switch (value.Type)
			{
				case CffValueType.Name:
				case CffValueType.String:
					result = new StringValue(value.ToString());
					break;
				default:
					result = new StringValue("--nostringval--");
					break;
			}
			;
			OperandStack.Push(result);
		}
		/// <summary>
		/// Both operands must be strings. On a match it pushes post, match and pre, then true:
		/// "abcde" "c" search gives "de" "c" "ab" true. Without a match it pushes the original
		/// string and false.
		/// </summary>
		private void OpSearch()
		{
			if (((CffValue)OperandStack.Peek()).Type != CffValueType.String)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorSEARCH()");
			}
			;
			StringValue seek = (StringValue)OperandStack.Pop();
			if (((CffValue)OperandStack.Peek()).Type != CffValueType.String)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorSEARCH()");
			}
			;
			StringValue source = (StringValue)OperandStack.Pop();
			string seekText = seek.Value;
			string text = source.Value;
			int position = text.IndexOf(seekText, 0);
			if (position < 0)
			{
				OperandStack.Push(source);
				PushBool(false);
				return;
			}
			PushString(text.Substring(position + seekText.Length));
			OperandStack.Push(seek);
			PushString(text.Substring(0, position));
			PushBool(true);
		}
		/// <summary>
		/// Resolves the name through the dictionary stack, topmost definition winning, without
		/// executing it. An unknown name is pushed back unchanged.
		/// </summary>
		private void OpLoad()
		{
			CffValue key = (CffValue)OperandStack.Pop();
			if (key.Type != CffValueType.Name)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorLOAD()");
			}
			CffValue value;
			CffValue found = null;
			{
				DictionaryValue dict;
				int count = DictionaryStack.Count;
				int i = 0;
				for (; i < count; i++)
				{
					dict = (DictionaryValue)DictionaryStack[i];
					value = dict[key.ToString()];
					if (value != null)
					{
						found = value;
					}
				}
			}
			if (found == null)
			{
				OperandStack.Push(key);
				return;
			}
			OperandStack.Push(found);
		}
		/// <summary>
		/// Pushes each element and runs the procedure for it. Dictionaries supply a name and value
		/// pair per key, and strings supply one-character strings. The shared LoopToken lets exit
		/// skip the remaining elements.
		/// </summary>
		private void OpForall()
		{
			ArrayValue proc = (ArrayValue)OperandStack.Pop();
			CffValue source = (CffValue)OperandStack.Pop();
			if (proc == null)
			{
				throw new FontErrorException("Error : FTMBObjectFactory::OperatorFORALL()");
			}
			int token = LoopToken = LoopToken + 1;
			int count, i;
			string text;
			int charIndex;
			{
				CffValueType type = source.Type;
				switch (type)
				{
					case CffValueType.Array:
						for (count = ((ArrayValue)source).Count, i = 0; i < count; i++)
						{
							if (token == LoopToken)
							{
								OperandStack.Push(((ArrayValue)source)[i]);
								ExecuteProcedure(proc);
							}
						}
						break;
					case CffValueType.Dictionary:
						foreach (object key in ((DictionaryValue)source).Keys)
						{
							if (token == LoopToken)
							{
								OperandStack.Push(new NameValue(key.ToString()));
								OperandStack.Push(((DictionaryValue)source)[key.ToString()]);
								ExecuteProcedure(proc);
							}
						}
						break;
					case CffValueType.String:
						text = source.ToString();
						for (charIndex = 0; charIndex < text.Length && token == LoopToken; charIndex++)
						{
							PushString(text.Substring(charIndex, 1));
							ExecuteProcedure(proc);
						}

						break;
					default:
						throw new FontErrorException("Error : FTMBObjectFactory::OperatorFORALL()");
				}
				LoopToken = token - 1;
			}
		}
		/// <summary>
		/// Numbers compare as doubles, and strings compare with string.CompareTo, which orders by
		/// the current culture.
		/// </summary>
		private void OpGt()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			if (left.Type == CffValueType.Numeric || left.Type == CffValueType.Real)
			{
				PushBool((((NumericBase)left).AsDouble > ((NumericBase)right).AsDouble));
				return;
			}
			if (left.Type == CffValueType.String)
			{
				PushBool((left.ToString().CompareTo(right.ToString()) > 0));
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorGT()");
		}
		/// <summary>
		/// Always reports a maximum length of 100, whatever dictionary is given.
		/// </summary>
		private void OpMaxLength()
		{
			OperandStack.Pop();
			PushInt(100);
		}
		private void OpOr()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			if (left.Type == CffValueType.Boolean && right.Type == CffValueType.Boolean)
			{
				PushBool(((BooleanValue)left).Value || ((BooleanValue)right).Value);
				return;
			}
			if (left.Type == CffValueType.Numeric && right.Type == CffValueType.Numeric)
			{
				PushInt(((IntegerValue)left).AsInt | ((IntegerValue)right).AsInt);
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorOR()");
		}
		/// <summary>
		/// Numbers convert through AsInt. Strings go through int.Parse, which throws
		/// FormatException for text that is not an integer.
		/// </summary>
		private void OpCvi()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Real || operand.Type == CffValueType.Numeric)
			{
				PushInt(((NumericBase)operand).AsInt);
				return;
			}
			if (operand.Type == CffValueType.String)
			{
				PushInt(int.Parse(operand.ToString()));
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorCVI()");
		}
		private void OpCvx()
		{
			if (((CffValue)OperandStack.Peek()).Type == CffValueType.Array)
			{
				((ArrayValue)OperandStack.Peek()).Indirect = true;
			}
		}
		/// <summary>
		/// Executes a type name such as "dicttype". Unless a dictionary defines it, ExecuteName
		/// pushes the name itself, which then serves as the type result.
		/// </summary>
		private void OpType()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			switch (operand.Type)
			{
				case CffValueType.Dictionary:
					ExecuteName("dicttype");
					return;
				case CffValueType.Array:
					ExecuteName("arraytype");
					return;
				case CffValueType.String:
					ExecuteName("stringtype");
					return;
				case CffValueType.Real:
					ExecuteName("realtype");
					return;
				case CffValueType.Numeric:
					ExecuteName("integertype");
					return;
				case CffValueType.Name:
					ExecuteName("nametype");
					return;
				case CffValueType.Boolean:
					ExecuteName("booleantype");
					return;
				default:
					throw new FontErrorException("Error : FTMBObjectFactory::OperatorTYPE()");
			}
		}
		private void OpAnd()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			if (right.Type == CffValueType.Boolean && left.Type == CffValueType.Boolean)
			{
				PushBool(((BooleanValue)right).Value && ((BooleanValue)left).Value);
				return;
			}
			if (right.Type == CffValueType.Numeric && left.Type == CffValueType.Numeric)
			{
				PushInt(((IntegerValue)right).AsInt & ((IntegerValue)left).AsInt);
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorAND()");
		}
		/// <summary>
		/// Only arrays can be executable here, so every other type reports false.
		/// </summary>
		private void OpXcheck()
		{
			CffValue operand = (CffValue)OperandStack.Pop();
			if (operand.Type == CffValueType.Array)
			{
				PushBool(((ArrayValue)operand).Indirect);
				return;
			}
			PushBool(false);
		}
		private void OpLt()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			if (left.Type == CffValueType.String && right.Type == CffValueType.String)
			{
				PushBool((left.ToString().CompareTo(right.ToString()) < 0));
				return;
			}
			if (left is NumericBase && right is NumericBase)
			{
				PushBool((((NumericBase)left).AsDouble < ((NumericBase)right).AsDouble));
				return;
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorLT()");
		}
		private void OpLe()
		{
			CffValue right = (CffValue)OperandStack.Pop();
			CffValue left = (CffValue)OperandStack.Pop();
			if (left.Type == CffValueType.String && right.Type == CffValueType.String)
			{
				PushBool((left.ToString().CompareTo(right.ToString()) <= 0));
				return;
			}
			if (left.Type == CffValueType.Numeric || left.Type == CffValueType.Real)
			{
				if (right.Type == CffValueType.Numeric || right.Type == CffValueType.Real)
				{
					PushBool((((NumericBase)left).AsDouble <= ((NumericBase)right).AsDouble));
					return;
				}
			}
			throw new FontErrorException("Error : FTMBObjectFactory::OperatorLE()");
		}
		/// <summary>
		/// Pops the CMap operand and records it in the current dictionary under the literal name
		/// usecmap, by reusing def with the name pushed beneath it.
		/// </summary>
		private void OpUseCMap()
		{
			CffValue cmap = (CffValue)OperandStack.Pop();
			PushName("usecmap");
			OperandStack.Push(cmap);
			OpDef();
		}
		/// <summary>
		/// Reads the current point from CMapTarget as integers, x first so y ends on top.
		/// </summary>
		private void OpCurrentPoint()
		{
			OperandStack.Push(new IntegerValue(cmapTarget.GetCurrentX()));
			OperandStack.Push(new IntegerValue(cmapTarget.GetCurrentY()));
		}
		private void OpNewPath()
		{
		}
		/// <summary>
		/// Pops y and then x, and moves CMapTarget to their integer values.
		/// </summary>
		private void OpMoveTo()
		{
			NumericBase y = (NumericBase)OperandStack.Pop();
			NumericBase x = (NumericBase)OperandStack.Pop();
			cmapTarget.MoveTo(x.AsInt, y.AsInt);
		}
		private void OpGsave()
		{
		}
		private void OpGrestore()
		{
		}
		private void OpCount()
		{
			PushInt(OperandStack.Count);
		}
		/// <summary>
		/// Registers every supported operator under its PostScriptKeywords name. ExecuteName checks
		/// this table before the dictionary stack, so a new operator needs both a handler and an
		/// entry here.
		/// </summary>
		private void InitOperators()
		{
			OperatorTable = new System.Collections.Hashtable();
			OperatorTable[PostScriptKeywords.AddOp] = new OpcodeHandler(OpAdd);
			OperatorTable[PostScriptKeywords.SubOp] = new OpcodeHandler(OpSub);
			OperatorTable[PostScriptKeywords.MulOp] = new OpcodeHandler(OpMul);
			OperatorTable[PostScriptKeywords.DivOp] = new OpcodeHandler(OpDiv);
			OperatorTable[PostScriptKeywords.IdivOp] = new OpcodeHandler(OpIdiv);
			OperatorTable[PostScriptKeywords.ModOp] = new OpcodeHandler(OpMod);
			OperatorTable[PostScriptKeywords.AbsOp] = new OpcodeHandler(OpAbs);
			OperatorTable[PostScriptKeywords.NegOp] = new OpcodeHandler(OpNeg);
			OperatorTable[PostScriptKeywords.CeilingOp] = new OpcodeHandler(OpCeiling);
			OperatorTable[PostScriptKeywords.FloorOp] = new OpcodeHandler(OpFloor);
			OperatorTable[PostScriptKeywords.RoundOp] = new OpcodeHandler(OpRound);
			OperatorTable[PostScriptKeywords.TruncateOp] = new OpcodeHandler(OpTruncate);
			OperatorTable[PostScriptKeywords.DupOp] = new OpcodeHandler(OpDup);
			OperatorTable[PostScriptKeywords.BeginOp] = new OpcodeHandler(OpBegin);
			OperatorTable[PostScriptKeywords.EndOp] = new OpcodeHandler(OpEnd);
			OperatorTable[PostScriptKeywords.ReadOnlyOp] = new OpcodeHandler(OpReadOnly);
			OperatorTable[PostScriptKeywords.DefOp] = new OpcodeHandler(OpDef);
			OperatorTable[PostScriptKeywords.DictOp] = new OpcodeHandler(OpDict);
			OperatorTable[PostScriptKeywords.KnownOp] = new OpcodeHandler(OpKnown);
			OperatorTable[PostScriptKeywords.OpenBracket] = new OpcodeHandler(OpArrayStart);
			OperatorTable[PostScriptKeywords.CloseBracket] = new OpcodeHandler(OpArrayEnd);
			OperatorTable[PostScriptKeywords.OpenBrace] = new OpcodeHandler(OpProcStart);
			OperatorTable[PostScriptKeywords.CloseBrace] = new OpcodeHandler(OpProcEnd);
			OperatorTable[PostScriptKeywords.IndexKey] = new OpcodeHandler(OpIndex);
			OperatorTable[PostScriptKeywords.RollOp] = new OpcodeHandler(OpRoll);
			OperatorTable[PostScriptKeywords.CurrentDictOp] = new OpcodeHandler(OpCurrentDict);
			OperatorTable[PostScriptKeywords.CurrentFileOp] = new OpcodeHandler(OpCurrentFile);
			OperatorTable[PostScriptKeywords.EexecOp] = new OpcodeHandler(OpEexec);
			OperatorTable[PostScriptKeywords.ExecuteOnlyOp] = new OpcodeHandler(OpExecuteOnly);
			OperatorTable[PostScriptKeywords.MarkOp] = new OpcodeHandler(OpMark);
			OperatorTable[PostScriptKeywords.CloseFileOp] = new OpcodeHandler(OpCloseFile);
			OperatorTable[PostScriptKeywords.DefineFontOp] = new OpcodeHandler(OpDefineFont);
			OperatorTable[PostScriptKeywords.ExchOp] = new OpcodeHandler(OpExch);
			OperatorTable[PostScriptKeywords.GetOp] = new OpcodeHandler(OpGet);
			OperatorTable[PostScriptKeywords.PutOp] = new OpcodeHandler(OpPut);
			OperatorTable[PostScriptKeywords.ArrayOp] = new OpcodeHandler(OpArray);
			OperatorTable[PostScriptKeywords.StringOp] = new OpcodeHandler(OpString);
			OperatorTable[PostScriptKeywords.ReadStringOp] = new OpcodeHandler(OpReadString);
			OperatorTable[PostScriptKeywords.PopOp] = new OpcodeHandler(OpPop);
			OperatorTable[PostScriptKeywords.NoAccessOp] = new OpcodeHandler(OpNoAccess);
			OperatorTable[PostScriptKeywords.ClearToMarkOp] = new OpcodeHandler(OpClearToMark);
			OperatorTable[PostScriptKeywords.IfelseOp] = new OpcodeHandler(OpIfElse);
			OperatorTable[PostScriptKeywords.IfOp] = new OpcodeHandler(OpIf);
			OperatorTable[PostScriptKeywords.FindFontOp] = new OpcodeHandler(OpFindFont);
			OperatorTable[PostScriptKeywords.ForOp] = new OpcodeHandler(OpFor);
			OperatorTable[PostScriptKeywords.NotOp] = new OpcodeHandler(OpNot);
			OperatorTable[PostScriptKeywords.BindOp] = new OpcodeHandler(OpBind);
			OperatorTable[PostScriptKeywords.WhereOp] = new OpcodeHandler(OpWhere);
			OperatorTable[PostScriptKeywords.UserDictOp] = new OpcodeHandler(OpUserDict);
			OperatorTable[PostScriptKeywords.CopyOp] = new OpcodeHandler(OpCopy);
			OperatorTable[PostScriptKeywords.LengthKey] = new OpcodeHandler(OpLength);
			OperatorTable[PostScriptKeywords.ExecOp] = new OpcodeHandler(OpExec);
			OperatorTable[PostScriptKeywords.SystemDictOp] = new OpcodeHandler(OpSystemDict);
			OperatorTable[PostScriptKeywords.NeOp] = new OpcodeHandler(OpNe);
			OperatorTable[PostScriptKeywords.EqOp] = new OpcodeHandler(OpEq);
			OperatorTable[PostScriptKeywords.LoopOp] = new OpcodeHandler(OpLoop);
			OperatorTable[PostScriptKeywords.RepeatOp] = new OpcodeHandler(OpRepeat);
			OperatorTable[PostScriptKeywords.ExitOp] = new OpcodeHandler(OpExit);
			OperatorTable[PostScriptKeywords.BeginCmapOp] = new OpcodeHandler(OpBeginCMap);
			OperatorTable[PostScriptKeywords.EndCmapOp] = new OpcodeHandler(OpEndCMap);
			OperatorTable[PostScriptKeywords.BeginCodespaceRangeOp] = new OpcodeHandler(OpBeginCodespaceRange);
			OperatorTable[PostScriptKeywords.EndCodespaceRangeOp] = new OpcodeHandler(OpEndCodespaceRange);
			OperatorTable[PostScriptKeywords.BeginNotdefrangeOp] = new OpcodeHandler(OpBeginNotdefRange);
			OperatorTable[PostScriptKeywords.EndNotdefrangeOp] = new OpcodeHandler(OpEndNotdefRange);
			OperatorTable[PostScriptKeywords.BeginCidrangeOp] = new OpcodeHandler(OpBeginCidRange);
			OperatorTable[PostScriptKeywords.EndCidrangeOp] = new OpcodeHandler(OpEndCidRange);
			OperatorTable[PostScriptKeywords.BeginCidcharOp] = new OpcodeHandler(OpBeginCidChar);
			OperatorTable[PostScriptKeywords.EndCidcharOp] = new OpcodeHandler(OpEndCidChar);
			OperatorTable[PostScriptKeywords.BeginBfcharOp] = new OpcodeHandler(OpBeginBfChar);
			OperatorTable[PostScriptKeywords.EndBfcharOp] = new OpcodeHandler(OpEndBfChar);
			OperatorTable[PostScriptKeywords.BeginBfrangeOp] = new OpcodeHandler(OpBeginBfRange);
			OperatorTable[PostScriptKeywords.EndBfrangeOp] = new OpcodeHandler(OpEndBfRange);
			OperatorTable[PostScriptKeywords.BeginNotdefcharOp] = new OpcodeHandler(OpBeginNotdefChar);
			OperatorTable[PostScriptKeywords.EndNotdefcharOp] = new OpcodeHandler(OpEndNotdefChar);
			OperatorTable[PostScriptKeywords.CvsOp] = new OpcodeHandler(OpCvs);
			OperatorTable[PostScriptKeywords.SearchOp] = new OpcodeHandler(OpSearch);
			OperatorTable[PostScriptKeywords.LoadOp] = new OpcodeHandler(OpLoad);
			OperatorTable[PostScriptKeywords.ForallOp] = new OpcodeHandler(OpForall);
			OperatorTable[PostScriptKeywords.GtOp] = new OpcodeHandler(OpGt);
			OperatorTable[PostScriptKeywords.MaxLengthOp] = new OpcodeHandler(OpMaxLength);
			OperatorTable[PostScriptKeywords.OrOp] = new OpcodeHandler(OpOr);
			OperatorTable[PostScriptKeywords.CviOp] = new OpcodeHandler(OpCvi);
			OperatorTable[PostScriptKeywords.CvxOp] = new OpcodeHandler(OpCvx);
			OperatorTable[PostScriptKeywords.TypeKey] = new OpcodeHandler(OpType);
			OperatorTable[PostScriptKeywords.AndOp] = new OpcodeHandler(OpAnd);
			OperatorTable[PostScriptKeywords.XcheckOp] = new OpcodeHandler(OpXcheck);
			OperatorTable[PostScriptKeywords.LeOp] = new OpcodeHandler(OpLe);
			OperatorTable[PostScriptKeywords.LtOp] = new OpcodeHandler(OpLt);
			OperatorTable[PostScriptKeywords.FindResourceOp] = new OpcodeHandler(OpFindResource);
			OperatorTable[PostScriptKeywords.DefineResourceOp] = new OpcodeHandler(OpDefineResource);
			OperatorTable[PostScriptKeywords.UseCMapOp] = new OpcodeHandler(OpUseCMap);
			OperatorTable[PostScriptKeywords.NewPathOp] = new OpcodeHandler(OpNewPath);
			OperatorTable[PostScriptKeywords.MoveToOp] = new OpcodeHandler(OpMoveTo);
			OperatorTable[PostScriptKeywords.CurrentPointOp] = new OpcodeHandler(OpCurrentPoint);
			OperatorTable[PostScriptKeywords.GsaveOp] = new OpcodeHandler(OpGsave);
			OperatorTable[PostScriptKeywords.GrestoreOp] = new OpcodeHandler(OpGrestore);
			OperatorTable[PostScriptKeywords.CountKey] = new OpcodeHandler(OpCount);
		}
	}
}
