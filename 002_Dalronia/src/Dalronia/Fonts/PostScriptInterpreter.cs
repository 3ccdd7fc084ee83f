/*
 * Interprets a PostScript program, typically a Type 1 font, read through PostScriptLexer. The
 * constructor builds the dictionary stack and the operator table, then Parse pulls objects one by
 * one and hands each to Execute. Execute pushes data objects onto the operand stack and sends
 * names to ExecuteName, which runs a registered operator delegate, stores the name while a { }
 * procedure is being assembled, or resolves it through the dictionary stack. Loop operators and
 * ExecuteArray share the loopLevel counter so that exit can stop them, and eexec re-enters Parse
 * on a decrypted stream. Fonts and other resources go into a resource dictionary that CurrentFont
 * reads back, while path operators forward coordinates to the GlyphData given by SetGlyph.
 */
namespace Dalronia.Fonts
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.Text;

	#endregion

	/// <summary>
	/// PostScript language interpreter. Actually, the PostScript language is made up of language constructs called
	/// objects. This class handles the implementation of the PS objects.
	/// </summary>
	internal class PostScriptInterpreter
	{
	    #region Fields

		// private static fields
		// =====================

		/// <summary>
		/// Standard encoding vector shared by all interpreters.
		/// </summary>
		private static PsArray standardEncoding;

		// Private fields
		// ==============
		
		/// <summary>
		/// Levels of deepness of executed procedures.
		/// </summary>
		private int executionDepth;

		/// <summary>
		/// Levels of deepness of procedures being assembled.
		/// </summary>
		private int procedureDepth;

		/// <summary>
		/// Comments.
		/// </summary>
		private List<string> headerComments = new List<string>();

		// Private fields
		// ==============
		
		/// <summary>
		/// Translation table for encoding function.
		/// </summary>
		private Type1FontHeader fontHeader = null;

		// Private fields
		// ==============
		
		/// <summary>
		/// Delegate method
		/// </summary>
		private delegate void OperatorHandler();

		/// <summary>
		/// Operand stack
		/// </summary>
		private Stack<IFontObject> operandStack = new Stack<IFontObject>();

		/// <summary>
		/// Dictionary stack.
		/// </summary>
		private List<PsDictionary> dictionaryStack = new List<PsDictionary>();

		/// <summary>
		/// Operators.
		/// </summary>
		private Hashtable operators = new Hashtable();

		/// <summary>
		/// Resource dictionary.
		/// </summary>
		private PsDictionary resources = new PsDictionary();

		/// <summary>
		/// First spotted comment.
		/// </summary>
		private bool readingHeader = true;

		/// <summary>
		/// Current stream to parse PostScript.
		/// </summary>
		private PostScriptLexer lexer = null;

		/// <summary>
		/// Current loop level.
		/// </summary>
		private int loopLevel;

		/// <summary>
		/// Glyph receiving the path operations.
		/// </summary>
		private GlyphData glyph = null;

		/// <summary>
		/// Flag indicating that static interpreter has been initialized which means that all system-specific objects
		/// (like encoding) are ready to go.
		/// </summary>
		private static bool initialized = false;

	    #endregion

	    #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PostScriptInterpreter"/> class.
		/// </summary>
		/// <param name="stream">Specifies stream with PostScript code.</param>
		public PostScriptInterpreter(Stream stream)
		{
			// The system, user, global and font dictionaries are new for each interpreter; only
			// the standard encoding is shared across instances, through a static field.
			PsDictionary systemDictionary = new PsDictionary();
			PsDictionary userDictionary = new PsDictionary();
			PsDictionary globalDictionary = new PsDictionary();
			PsDictionary fontDictionary = new PsDictionary();

			// This "findfont" is an entry in the system dictionary, separate from the findfont
			// operator. At top level ExecuteName checks operators first, so this entry is reached
			// only through dictionary lookups such as load, where or get.
			systemDictionary["findfont"] = fontDictionary;
			// OpUserDict reads userdict back through this entry, so the system dictionary must
			// stay at index 0 of the dictionary stack.
			systemDictionary["userdict"] = userDictionary;

			// Must run before the next line, because standardEncoding stays null until the first
			// interpreter has built it.
			InitializeStatic();
			// Each interpreter stores its own Clone() of the shared array, so StandardEncoding can
			// be found by name without handing out the static instance itself.
			systemDictionary["StandardEncoding"] = standardEncoding.Clone();
			
			// The order is fixed: index 0 is system, 1 is global and 2 is user. OpSystemDict and
			// OpGlobalDict read these indexes directly, begin appends above them, and def writes
			// to the last entry, so a fresh interpreter defines into userdict.
			dictionaryStack.Add(systemDictionary);
			dictionaryStack.Add(globalDictionary);
			dictionaryStack.Add(userDictionary);

			// Initialize all known PS operators.
			InitializeOperators();

			// Perform parsing of PostScript
			Parse(new PostScriptLexer(stream));
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Performs static initialization of virtual machine.
		/// </summary>
		private void InitializeStatic()
		{
			// The static encoding is built once per process, and later interpreters use it as it
			// is.
			if (initialized)
				return;

			// CffTables.StandardEncoding maps each code position to an index into
			// CffTables.StandardStrings. The loop therefore stores, at position i, the name found
			// at that index, created with the true flag.
			standardEncoding = new PsArray(CffTables.StandardEncoding.Length, false);
			for (int i = 0; i < CffTables.StandardEncoding.Length; i++)
			{
				standardEncoding[i] = new PsName(CffTables.StandardStrings[CffTables.StandardEncoding[i]], true);
			}

			// The flag is set only after the whole array is filled, so a throw inside the loop
			// leaves the next constructor to build the array again.
			initialized = true;
		}

		/// <summary>
		/// Puts the operand token onto the stack.
		/// </summary>
		/// <param name="Name">Operand name token.</param>
		private void ExecuteName(PsName Name)
		{
            // Registered operators run only at top level. Inside a procedure being assembled they
            // must be stored as names, to be run later when the procedure is executed.
            if (procedureDepth == 0 && operators.ContainsKey(Name.Value))
            {
                ((OperatorHandler)(operators[Name.Value]))();
                return;
            }

			// Braces are handled even inside a procedure. This keeps procedureDepth balanced for
			// nested { } pairs and collapses each inner procedure into an array before the outer
			// one closes.
			if (Name.Value == CffTables.Operators.BeginProcedure || Name.Value == CffTables.Operators.EndProcedure)
			{
				((OperatorHandler)(operators[Name.Value]))();
				return;
			}
			// Push the literal name on the operand stack if it was immediate.
			if (procedureDepth != 0)
			{
				// While a procedure is being assembled, every other name is stored unresolved and
				// is looked up only when the procedure runs.
				operandStack.Push(Name);
				return;
			}

			IFontObject found;
			IFontObject result = null;

			// The dictionary stack is scanned from the bottom (system) to the top, and each hit
			// overwrites result, so the topmost definition wins. For example, a name defined both
			// in userdict and in a dictionary opened with begin resolves to the begin dictionary's
			// value.
			int count = dictionaryStack.Count;

			for (int i = 0; i < count; i++)
			{
				found = dictionaryStack[i][Name.Value];
				if (found != null)
					result = found;
			}

			// An executable array found here runs directly even when executionDepth is above zero,
			// unlike an array met as a token in Execute; this is how a procedure stored with def
			// is called by name. When nothing is found, the name itself is pushed, so an undefined
			// name never throws here.
			if (result != null)
			{
				PsArray procedure = result as PsArray;
				if (procedure != null && procedure.IsExecutable)
				{
					ExecuteArray(procedure);
					return;
				}

				// Any other value goes through Execute, which pushes data objects; a value that is
				// itself an unflagged name is sent back through ExecuteName and resolved in turn.
				Execute(result);
			}
			else
				operandStack.Push(Name);
		}

		/// <summary>
		/// Parses an executable array.
		/// </summary>
		/// <param name="procedure">Array object.</param>
		private void ExecuteArray(PsArray procedure)
		{
            // executionDepth lets Execute tell a token read at top level from an element of a
            // running procedure. Executable arrays met above depth zero are pushed as operands,
            // which is how the bodies for if, loop and for reach the stack.
            executionDepth++;
            // level captures loopLevel on entry, and the remaining elements are skipped once an
            // exit has lowered loopLevel. Example: at loopLevel 1, the body { a exit b } runs a,
            // exit sets loopLevel to 0, and b never runs.
            for (int level = loopLevel, n = 0; n < procedure.Count && loopLevel == level; n++)
            {
				Execute(procedure[n]);
			}
			executionDepth--;
		}

		/// <summary>
		/// Parses the PS-stream.
		/// </summary>
		/// <param name="lexer">PostScript command stream.</param>
		private void Parse(PostScriptLexer lexer)
		{
			// The previous lexer is saved and restored so that eexec can parse a decrypted stream
			// recursively and then resume the outer stream, with currentfile and readstring
			// reading from the right source again.
			PostScriptLexer previousLexer = this.lexer;
			this.lexer = lexer;

			IFontObject token;

			// Parsing stops only at the EOF object. Every other object, including comments that
			// come after the header, is passed to Execute, which has no case for comments and
			// drops them.
			while ((token = lexer.NextObject()).Type != PdfObjectType.EOF)
			{
				// Only the comments that come before the first non-comment object are collected;
				// the Comments property later hands them to Type1FontHeader.
				if (readingHeader && token.Type == PdfObjectType.Comment)
				{
					headerComments.Add(((PsComment)token).Value);
				}
				else
				{
					Execute(token);
					// This is cleared after the first executed object and never set again, not
					// even by nested Parse calls from eexec.
					readingHeader = false;
				}
			}

			this.lexer = previousLexer;
		}

		/// <summary>
		/// Initializes operator table.
		/// </summary>
		private void InitializeOperators()
		{
			// The table maps each operator name string from CffTables.Operators to a handler
			// delegate. ExecuteName consults it only at top level or for the brace names, and a
			// repeated key replaces the earlier delegate.
			this.operators[CffTables.Operators.Def] = new OperatorHandler(OpDef);
			this.operators[CffTables.Operators.Dup] = new OperatorHandler(OpDup);
			this.operators[CffTables.Operators.Exch] = new OperatorHandler(OpExch);
			this.operators[CffTables.Operators.Roll] = new OperatorHandler(OpRoll);
			this.operators[CffTables.Operators.BeginProcedure] = new OperatorHandler(OpBeginProcedure);
			this.operators[CffTables.Operators.EndProcedure] = new OperatorHandler(OpEndProcedure);
			this.operators[CffTables.Operators.BeginArray] = new OperatorHandler(OpBeginArray);
			this.operators[CffTables.Operators.EndArray] = new OperatorHandler(OpEndArray);
			this.operators[CffTables.Operators.Begin] = new OperatorHandler(OpBegin);
			this.operators[CffTables.Operators.End] = new OperatorHandler(OpEnd);
			this.operators[CffTables.Operators.Dict] = new OperatorHandler(OpDict);
			this.operators[CffTables.Operators.CurrentDict] = new OperatorHandler(OpCurrentDict);
			this.operators[CffTables.Operators.CurrentFile] = new OperatorHandler(OpCurrentFile);
			this.operators[CffTables.Operators.Eexec] = new OperatorHandler(OpEexec);
			this.operators[CffTables.Operators.Put] = new OperatorHandler(OpPut);
			this.operators[CffTables.Operators.PfbDecryptAscii] = new OperatorHandler(OpPfbDecryptAscii);
			this.operators[CffTables.Operators.PfbConvertToPfa] = new OperatorHandler(OpPfbConvertToPfa);
			this.operators[CffTables.Operators.Index] = new OperatorHandler(OpIndex);
			this.operators[CffTables.Operators.If] = new OperatorHandler(OpIf);
			this.operators[CffTables.Operators.IfElse] = new OperatorHandler(OpIfElse);
			this.operators[CffTables.Operators.CloseFile] = new OperatorHandler(OpCloseFile);
			this.operators[CffTables.Operators.Mark] = new OperatorHandler(OpMark);
			this.operators[CffTables.Operators.ClearToMark] = new OperatorHandler(OpClearToMark);
			this.operators[CffTables.Operators.For] = new OperatorHandler(OpFor);
			this.operators[CffTables.Operators.Pop] = new OperatorHandler(OpPop);
			this.operators[CffTables.Operators.Get] = new OperatorHandler(OpGet);
			this.operators[CffTables.Operators.DefineFont] = new OperatorHandler(OpDefineFont);
			this.operators[CffTables.Operators.Array] = new OperatorHandler(OpArray);
			this.operators[CffTables.Operators.SelfCall] = new OperatorHandler(OpSelfCall);
			this.operators[CffTables.Operators.FindResource] = new OperatorHandler(OpFindResource);
			this.operators[CffTables.Operators.FindFont] = new OperatorHandler(OpFindFont);
			this.operators[CffTables.Operators.DefineResource] = new OperatorHandler(OpDefineResource);
			this.operators[CffTables.Operators.Exec] = new OperatorHandler(OpExec);
			this.operators[CffTables.Operators.Not] = new OperatorHandler(OpNot);
			this.operators[CffTables.Operators.Known] = new OperatorHandler(OpKnown);
			this.operators[CffTables.Operators.String] = new OperatorHandler(OpString);
			this.operators[CffTables.Operators.Mul] = new OperatorHandler(OpMul);
			this.operators[CffTables.Operators.Sub] = new OperatorHandler(OpSub);
			this.operators[CffTables.Operators.Cvi] = new OperatorHandler(OpCvi);
			this.operators[CffTables.Operators.Cvs] = new OperatorHandler(OpCvs);
			this.operators[CffTables.Operators.Cvx] = new OperatorHandler(OpCvx);
			this.operators[CffTables.Operators.ReadString] = new OperatorHandler(OpReadString);
			this.operators[CffTables.Operators.Add] = new OperatorHandler(OpAdd);
			this.operators[CffTables.Operators.Le] = new OperatorHandler(OpLe);
			this.operators[CffTables.Operators.SystemDict] = new OperatorHandler(OpSystemDict);
			this.operators[CffTables.Operators.UserDict] = new OperatorHandler(OpUserDict);
			this.operators[CffTables.Operators.GlobalDict] = new OperatorHandler(OpGlobalDict);
			this.operators[CffTables.Operators.Gt] = new OperatorHandler(OpGt);
			this.operators[CffTables.Operators.Loop] = new OperatorHandler(OpLoop);
			this.operators[CffTables.Operators.Repeat] = new OperatorHandler(OpRepeat);
			this.operators[CffTables.Operators.Exit] = new OperatorHandler(OpExit);
			this.operators[CffTables.Operators.ForAll] = new OperatorHandler(OpForAll);
			this.operators[CffTables.Operators.ExecuteOnly] = new OperatorHandler(OpExecuteOnly);
			this.operators[CffTables.Operators.MoveTo] = new OperatorHandler(OpMoveTo);
			this.operators[CffTables.Operators.LineTo] = new OperatorHandler(OpLineTo);
			this.operators[CffTables.Operators.NewPath] = new OperatorHandler(OpNewPath);
			this.operators[CffTables.Operators.Stroke] = new OperatorHandler(OpStroke);
			this.operators[CffTables.Operators.SetCacheDevice] = new OperatorHandler(OpSetCacheDevice);
			this.operators[CffTables.Operators.SetCacheDevice2] = new OperatorHandler(OpSetCacheDevice2);
			this.operators[CffTables.Operators.Known] = new OperatorHandler(OpKnown);
			this.operators[CffTables.Operators.Copy] = new OperatorHandler(OpCopy);
			this.operators[CffTables.Operators.RMoveTo] = new OperatorHandler(OpRMoveTo);
			this.operators[CffTables.Operators.RLineTo] = new OperatorHandler(OpRLineTo);
			this.operators[CffTables.Operators.CurrentPoint] = new OperatorHandler(OpCurrentPoint);
			this.operators[CffTables.Operators.CurveTo] = new OperatorHandler(OpCurveTo);
			this.operators[CffTables.Operators.RCurveTo] = new OperatorHandler(OpRCurveTo);
			this.operators[CffTables.Operators.ClosePath] = new OperatorHandler(OpClosePath);
			this.operators[CffTables.Operators.Arc] = new OperatorHandler(OpArc);
			this.operators[CffTables.Operators.ArcN] = new OperatorHandler(OpArcN);
			this.operators[CffTables.Operators.InitColorSpace] = new OperatorHandler(OpInitColorSpace);
			this.operators[CffTables.Operators.FlattenPath] = new OperatorHandler(OpFlattenPath);
			this.operators[CffTables.Operators.Translate] = new OperatorHandler(OpTranslate);
			this.operators[CffTables.Operators.Rotate] = new OperatorHandler(OpRotate);
			this.operators[CffTables.Operators.Scale] = new OperatorHandler(OpScale);
			this.operators[CffTables.Operators.Show] = new OperatorHandler(OpShow);
			this.operators[CffTables.Operators.SetLineWidth] = new OperatorHandler(OpSetLineWidth);
			this.operators[CffTables.Operators.SetMiterLimit] = new OperatorHandler(OpSetMiterLimit);
			this.operators[CffTables.Operators.SetLineCap] = new OperatorHandler(OpSetLineCap);
			this.operators[CffTables.Operators.SetLineJoin] = new OperatorHandler(OpSetLineJoin);
			this.operators[CffTables.Operators.Sin] = new OperatorHandler(OpSin);
			this.operators[CffTables.Operators.Cos] = new OperatorHandler(OpCos);
			this.operators[CffTables.Operators.NegMatrix] = new OperatorHandler(OpNegMatrix);
			this.operators[CffTables.Operators.Eq] = new OperatorHandler(OpEq);
			this.operators[CffTables.Operators.Ne] = new OperatorHandler(OpNe);
			this.operators[CffTables.Operators.Abs] = new OperatorHandler(OpAbs);
			this.operators[CffTables.Operators.EoStroke] = new OperatorHandler(OpEoStroke);
			this.operators[CffTables.Operators.ALoad] = new OperatorHandler(OpALoad);
			this.operators[CffTables.Operators.Load] = new OperatorHandler(OpLoad);
			this.operators[CffTables.Operators.AStore] = new OperatorHandler(OpAStore);
			this.operators[CffTables.Operators.Matrix] = new OperatorHandler(OpMatrix);
			this.operators[CffTables.Operators.Neg] = new OperatorHandler(OpNeg);
			this.operators[CffTables.Operators.Div] = new OperatorHandler(OpDiv);
			this.operators[CffTables.Operators.BeginDictionary] = new OperatorHandler(OpBeginDictionary);
			this.operators[CffTables.Operators.EndDictionary] = new OperatorHandler(OpEndDictionary);
			this.operators[CffTables.Operators.Bind] = new OperatorHandler(OpBind);
			this.operators[CffTables.Operators.ArcT] = new OperatorHandler(OpArcT);
			this.operators[CffTables.Operators.ArcTo] = new OperatorHandler(OpArcTo);
			this.operators[CffTables.Operators.EditMode] = new OperatorHandler(OpEditMode);
			this.operators[CffTables.Operators.SetRgbColor] = new OperatorHandler(OpSetRgbColor);
			this.operators[CffTables.Operators.CurrentRgbColor] = new OperatorHandler(OpCurrentRgbColor);
			this.operators[CffTables.Operators.WindowsEscape] = new OperatorHandler(OpWindowsEscape);
			this.operators[CffTables.Operators.SetCharWidth] = new OperatorHandler(OpSetCharWidth);
			this.operators[CffTables.Operators.SetGray] = new OperatorHandler(OpSetGray);
			this.operators[CffTables.Operators.CurrentGray] = new OperatorHandler(OpCurrentGray);
			this.operators[CffTables.Operators.SetCmykColor] = new OperatorHandler(OpSetCmykColor);
			this.operators[CffTables.Operators.CurrentCmykColor] = new OperatorHandler(OpCurrentCmykColor);
			this.operators[CffTables.Operators.ShowPage] = new OperatorHandler(OpShowPage);
			this.operators[CffTables.Operators.SetColor] = new OperatorHandler(OpSetColor);
			this.operators[CffTables.Operators.CurrentColor] = new OperatorHandler(OpCurrentColor);
			this.operators[CffTables.Operators.SetDash] = new OperatorHandler(OpSetDash);
			this.operators[CffTables.Operators.CurrentDash] = new OperatorHandler(OpCurrentDash);
			this.operators[CffTables.Operators.SetColorSpace] = new OperatorHandler(OpSetColorSpace);
			this.operators[CffTables.Operators.CurrentColorSpace] = new OperatorHandler(OpCurrentColorSpace);
			this.operators[CffTables.Operators.SetBBox] = new OperatorHandler(OpSetBBox);
			this.operators[CffTables.Operators.CurrentLineCap] = new OperatorHandler(OpCurrentLineCap);
			this.operators[CffTables.Operators.CurrentLineJoin] = new OperatorHandler(OpCurrentLineJoin);
			this.operators[CffTables.Operators.CurrentLineWidth] = new OperatorHandler(OpCurrentLineWidth);
			this.operators[CffTables.Operators.CurrentMiterLimit] = new OperatorHandler(OpCurrentMiterLimit);
			this.operators[CffTables.Operators.HandleError] = new OperatorHandler(OpHandleError);
			this.operators[CffTables.Operators.InitMatrix] = new OperatorHandler(OpInitMatrix);
			this.operators[CffTables.Operators.InternalDict] = new OperatorHandler(OpInternalDict);
			this.operators[CffTables.Operators.Where] = new OperatorHandler(OpWhere);
		}

		/// <summary>
		/// Searches for object in all dictionaries.
		/// </summary>
		/// <param name="key">Name to look up.</param>
		/// <returns>The found object or null.</returns>
		private IFontObject Lookup(PsName key)
		{
			// The scan runs from the system dictionary upward and keeps the last hit, so the
			// definition in the topmost dictionary wins. It returns null when no dictionary has
			// the key, and it is the same rule as the lookups inside ExecuteName and OpLoad.
			int count = dictionaryStack.Count;

			IFontObject found;
			IFontObject result = null;
			for (int i = 0; i < count; i++)
			{
				found = dictionaryStack[i][key];
				if (found != null)
					result = found;
			}

			return result;
		}

		#endregion

		#region Class specific methods

		/// <summary>
		/// LOOP.
		/// Pops from the stack the executable array and executes it repeatedly, until either exited 
		/// with an exit instruction or terminated with a stop instruction.
		/// 
		/// proc LOOP -
		/// </summary>
		private void OpLoop()
		{
			// The body must be an array; any other operand becomes null through the as cast and
			// raises the exception below.
			PsArray procedure = operandStack.Pop() as PsArray;
			if (procedure == null)
				throw new Exception("Incorrect using of operator LOOP");

			// Each loop takes the next level number. OpExit lowers loopLevel by one, which stops
			// the current ExecuteArray and also ends this while loop.
			int level = ++loopLevel;
			while (level == loopLevel)
			{
				ExecuteArray(procedure);
			}
			// The while loop ends only after an exit has lowered loopLevel. Resetting to level - 1
			// restores the value seen before this loop, so an enclosing loop at the previous level
			// continues normally.
			loopLevel = level - 1;
		}

		/// <summary>
		/// EXECUTEONLY.
		/// Marks the array on top of the stack as executable.
		///
		/// proc EXECUTEONLY proc
		/// </summary>
		private void OpExecuteOnly()
		{
			// The operand stays on the stack and only its flag changes. An operand that is not an
			// array becomes null here, and the next line then throws a NullReferenceException.
			PsArray procedure = (operandStack.Peek() as PsArray);

			procedure.IsExecutable = true;
		}

		/// <summary>
		/// REPEAT.
		/// Executes the procedure proc the number of times specified by the integer
		/// count on the operand stack.
		///
		/// count proc REPEAT - due to page 508 of the Red PostScript book
		/// </summary>
		private void OpRepeat()
		{
			// count sits below proc on the stack, so proc is popped first.
			PsArray procedure = operandStack.Pop() as PsArray;
			PdfInteger count = operandStack.Pop() as PdfInteger;

			if (procedure == null || count == null)
				throw new Exception("Incorrect using of operator REPEAT");

			int level = ++loopLevel;
			int times, i;
			// times is read once, and a count of zero or less runs nothing. Example: 3 { ... }
			// repeat runs the body three times unless an exit lowers loopLevel earlier.
			for (times = count.IntValue, i = 0; i < times && level == loopLevel; i++)
			{
				ExecuteArray(procedure);
			}
			loopLevel = level - 1;
		}

		/// <summary>
		/// EXIT.
		/// Terminates execution of the innermost enveloping
		/// looping context (LOOP, FORALL, or REPEAT). Execution
		/// continues with the next object after the enveloping context.
		///
		/// - EXIT -
		///
		/// </summary>
		private void OpExit()
		{
			// exit unwinds nothing itself; the enclosing loop and every ExecuteArray started
			// inside it compare loopLevel with their saved level and stop. Example: an exit inside
			// an if body inside a loop at level 2 sets loopLevel to 1, so the if body, the loop
			// body and the loop all stop.
			loopLevel--;
		}

		/// <summary>
		/// FORALL.
		///
		/// Executes the procedure proc once for each element of the
		/// composite object. The object may be an array, a packed array,
		/// a dictionary, or a string. For arrays and packed arrays, the
		/// procedure is called with each element of the array (not a
		/// subarray) as an argument. For strings, the procedure is
		/// called with each character of the string. For a dictionary,
		/// the procedure is called with two arguments per iteration
		/// (the key and the value). Only the top level of the dictionary
		/// is examined; recursive application to inner dictionaries is
		/// not performed.
		///
		/// array/dictionary/string proc FORALL -
		///
		/// Red book - page 463
		/// </summary>
		private void OpForAll()
		{
			// The container sits below the procedure. Both are popped before the procedure check,
			// so a bad call still consumes two operands.
			PsArray procedure = operandStack.Pop() as PsArray;
			IFontObject container = operandStack.Pop();

			if (procedure == null)
				throw new Exception("Incorrect using of operator FORALL");

			int level = ++loopLevel;
			PsArray array;
			int count, index;
			PsDictionary dictionary;
			string text;
			int position;
			// Each array element is pushed once per iteration. A dictionary pushes two objects,
			// the key as a new name and then its value. A string pushes one-character PsString
			// objects, so (ab) gives (a) and then (b) rather than character codes.
			switch (container.Type)
			{
				case PdfObjectType.Array:
					array = (PsArray)container;
					for (count = array.Count, index = 0; index < count; index++)
					{
						// After an exit, the array loop still counts up to count but skips the
						// body, so the exit only suppresses the remaining iterations.
						if (level == loopLevel)
						{
							operandStack.Push(array[index]);
							ExecuteArray(procedure);
						}
					}
					break;
				case PdfObjectType.Dictionary:
					dictionary = (PsDictionary)container;
					// Each key is wrapped again as a PsName from its ToString text, and the value
					// is read back using that same text.
					foreach (object key in dictionary.Keys)
					{
						if (level == loopLevel)
						{
							operandStack.Push(new PsName(key.ToString()));
							operandStack.Push(dictionary[key.ToString()]);
							ExecuteArray(procedure);
						}
					}
					break;
				case PdfObjectType.String:
					text = container.ToString();
					for (position = 0; position < text.Length && level == loopLevel; position++)
					{
						operandStack.Push(new PsString(text.Substring(position, 1)));
						ExecuteArray(procedure);
					}
					break;
				default:
					throw new Exception("Incorrect using of operator FORALL");
			}

			// Restores the level from before this call, whether iteration finished or an exit
			// ended it early.
			loopLevel = level - 1;
		}

		/// <summary>
		/// GT.
		///
		/// any1 any2 GT bool
		///
		/// Red book - page 456
		/// </summary>
		private void OpGt()
		{
			// any2 is on top, so it is popped first and becomes the right-hand side: 5 3 gt tests
			// 5 > 3 and pushes true.
			IFontObject second = operandStack.Pop();
			IFontObject first = operandStack.Pop();
			bool result;

			// Two strings are compared with String.CompareTo, which uses the current culture's
			// ordering rather than byte values.
			if (first.Type == PdfObjectType.String && second.Type == PdfObjectType.String)
			{
				result = first.ToString().CompareTo(second.ToString()) > 0;
				operandStack.Push(new PsBoolean(result));
			}
			else if (first is INumericObject && second is INumericObject)
			{
				// Mixed integer and real operands are compared through RealValue, so 2 1.5 gt is
				// true.
				result = ((INumericObject)first).RealValue > ((INumericObject)second).RealValue;
				operandStack.Push(new PsBoolean(result));
			}
			else
				throw new Exception("Incorrect using of operator GT");
		}

		/// <summary>
		/// GLOBALDICT.
		///
		/// - GLOBALDICT dict
		/// </summary>
		private void OpGlobalDict()
		{
			// This relies on the constructor placing the global dictionary at index 1.
			operandStack.Push(dictionaryStack[1]);
		}

		/// <summary>
		/// USERDICT.
		///
		/// - USERDICT userdict
		///
		/// Red book - page 518
		/// </summary>
		private void OpUserDict()
		{
			// Reads the userdict entry that the constructor put into the system dictionary; it is
			// the same object held at index 2 of the dictionary stack.
			operandStack.Push(dictionaryStack[0]["userdict"]);
		}

		/// <summary>
		/// WHERE.
		///
		/// key WHERE dict true or false
		///
		/// Red book - page 532
		/// </summary>
		private void OpWhere()
		{
            // A key that is not a name becomes null through the as cast and throws.
            PsName key = operandStack.Pop() as PsName;
			if (key == null)
				throw new Exception("Incorrect using of operator WHERE");

            int count = dictionaryStack.Count;
			// The search runs from the top of the dictionary stack down and stops at the first
			// dictionary holding the key, then pushes that dictionary followed by true. A miss
			// pushes only false.
			for (int i = count - 1; i >= 0; i--)
			{
				if (dictionaryStack[i].ContainsKey(key))
				{
					operandStack.Push(dictionaryStack[i]);
					operandStack.Push(new PsBoolean(true));
					return;
				}
			}

			operandStack.Push(new PsBoolean(false));
		}

		/// <summary>
		/// INITMATRIX.
		///
		/// -> initmatrix
		///
		/// Red book - page 506
		/// </summary>
		private void OpInitMatrix()
		{
			// Pushes the identity matrix as the six-element array [1 0 0 1 0 0]. No current
			// transformation is kept, so this array on the stack is the only effect.
			PsArray matrix = new PsArray(6, false);
			matrix[0] = new PdfInteger(1);
			matrix[1] = new PdfInteger(0);
			matrix[2] = new PdfInteger(0);
			matrix[3] = new PdfInteger(1);
			matrix[4] = new PdfInteger(0);
			matrix[5] = new PdfInteger(0);

			operandStack.Push(matrix);
		}

		/// <summary>
		/// EXEC.
		///
		/// any EXEC -
		/// </summary>
		private void OpExec()
		{
			IFontObject operand = operandStack.Pop();
			PsArray array;
			IFontObject value;
            PdfObjectType type = operand.Type;
			switch (type)
			{
				case PdfObjectType.Name:
					// Unlike Execute, a name operand runs an array value even when that array is
					// not flagged executable, and a name with no definition leaves the shared null
					// object instead of the name.
					value = Lookup((PsName)operand);
					if (value != null)
					{
						if (value.Type == PdfObjectType.Array)
							ExecuteArray((PsArray)value);
						else
							Execute(value);
					}
					else
					{
						operandStack.Push(PsNull.Instance);
					}
					break;
				case PdfObjectType.Array:
					array = (PsArray)operand;
					// A non-executable array goes through Execute, which pushes it back unchanged.
					if (array.IsExecutable)
						ExecuteArray(array);
					else
						Execute(array);
					break;
				default:
					// Any other operand is handled like a token read from the stream: numbers and
					// strings are pushed back, and names are resolved.
					Execute(operand);
					break;
			}
		}

		/// <summary>
		/// INTERNALDICT.
		///
		/// index INTERNALDICT dict
		/// 
		/// Red book - page 523.
		/// </summary>
		private void OpInternalDict()
		{
			// Only the exact integer tested here is accepted; any other integer, or an operand
			// that is not an integer, throws. A new empty dictionary is pushed on each call, so
			// values put into it do not carry over to the next call.
			PdfInteger password = operandStack.Pop() as PdfInteger;
			if (password == null || password.Value != 1183615869)
				throw new Exception("Incorrect using of operator INTERNALDICT");

			operandStack.Push(new PsDictionary());
		}

		/// <summary>
		/// NOT.
		///
		/// bool1 NOT bool2
		///
		/// Red book - page 530
		/// </summary>
		private void OpNot()
		{
			IFontObject operand = operandStack.Pop();
			switch (operand.Type)
			{
				case PdfObjectType.Boolean:
                    if (((PsBoolean)operand).Value)
						operandStack.Push(new PsBoolean(false));
					else
						operandStack.Push(new PsBoolean(true));

					break;
				case PdfObjectType.Integer:
					// An integer gets a bitwise not: XOR with the 32-bit all-ones value flips
					// every bit, so 5 gives -6 and 0 gives -1.
					int inverted = (int)(((PdfInteger)operand).IntValue ^ 4294967295);
					operandStack.Push(new PdfInteger(inverted));
					break;
				default:
					throw new Exception("Incorrect using of operator NOT");
			}
		}

		/// <summary>
		/// KNOWN.
		///
		/// dict key KNOWN bool
		///
		/// Red book - page 464
		/// </summary>
		private void OpKnown()
		{
			// key is on top. A non-dictionary or non-name operand yields false rather than an
			// error, and otherwise the only test is whether the dictionary indexer returns null
			// for that name.
			IFontObject key = operandStack.Pop();
			IFontObject dictionary = operandStack.Pop();

			if (dictionary.Type != PdfObjectType.Dictionary || key.Type != PdfObjectType.Name)
			{
				operandStack.Push(new PsBoolean(false));
				return;
			}

			if (((PsDictionary)dictionary)[((PsName)key).Value] != null)
				operandStack.Push(new PsBoolean(true));
			else
				operandStack.Push(new PsBoolean(false));
		}

		/// <summary>
		/// STRING.
		///
		/// int STRING string
		///
		/// Red book - page 570
		/// </summary>
		private void OpString()
		{
			// Builds a string of that many space characters; readstring later uses only its Length
			// to decide how many bytes to read. A negative length makes the string constructor
			// throw ArgumentOutOfRangeException.
			INumericObject length = (INumericObject)operandStack.Pop();

			string text = new string(' ', length.IntValue);

			operandStack.Push(new PsString(text));
		}

		/// <summary>
		/// MUL.
		///
		/// num1 num2 MUL result
		///
		/// Red book - page 514
		/// </summary>
		private void OpMul()
		{
			// Two integers are multiplied as 64-bit values and the result stays an integer; any
			// real operand makes the result a PdfReal, so 3 2.5 mul gives 7.5.
			INumericObject second = (INumericObject)operandStack.Pop();
			INumericObject first = (INumericObject)operandStack.Pop();

			if (second.Type == PdfObjectType.Integer && first.Type == PdfObjectType.Integer)
			{
				operandStack.Push(new PdfInteger(first.LongValue * second.LongValue));
			}
			else
			{
				operandStack.Push(new PdfReal(first.RealValue * second.RealValue));
			}
		}

		/// <summary>
		/// SUB.
		///
		/// num1 num2 SUB difference
		///
		/// Red book - page 551
		/// </summary>
		private void OpSub()
		{
			// first is the lower operand, so 10 3 sub gives 7. As in mul, two integers give an
			// integer and any real gives a real.
			INumericObject second = (INumericObject)operandStack.Pop();
			INumericObject first = (INumericObject)operandStack.Pop();

			if (second.Type == PdfObjectType.Integer && first.Type == PdfObjectType.Integer)
			{
				operandStack.Push(new PdfInteger(first.LongValue - second.LongValue));
			}
			else
			{
				operandStack.Push(new PdfReal(first.RealValue - second.RealValue));
			}
		}

		/// <summary>
		/// CVI.
		///
		/// num CVI int
		/// string CVI int
		///
		/// Red book - page 488
		/// </summary>
		private void OpCvi()
		{
			IFontObject operand = operandStack.Pop();
			switch (operand.Type)
			{
				case PdfObjectType.Integer:
				case PdfObjectType.Real:
					// Integers and reals are both converted through IntValue into a new
					// PdfInteger.
					operandStack.Push(new PdfInteger(((INumericObject)operand).IntValue));
					break;
				case PdfObjectType.String:
					// Strings go through int.Parse, so (12) works, while (3.5) or text containing
					// non-digit characters throws FormatException.
					operandStack.Push(new PdfInteger(int.Parse(operand.ToString())));
					break;
				default:
					throw new Exception("Incorrect using of operator CVI");
			}
		}

		/// <summary>
		/// CVS.
		///
		/// any string CVS substring
		///
		/// Red book - page 489
		/// </summary>
		private void OpCvs()
		{
			// The buffer is only type-checked. The result is a new PsString rather than text
			// written into the buffer, so the buffer's length does not limit the output.
			IFontObject buffer = operandStack.Pop();
			IFontObject value = operandStack.Pop();
			if (buffer.Type != PdfObjectType.String)
				throw new Exception("Incorrect using of operator CVS");

			PsString result;
			switch (value.Type)
			{
				case PdfObjectType.Name:
				case PdfObjectType.Boolean:
				case PdfObjectType.String:
					result = new PsString(value.ToString());
					break;
				case PdfObjectType.Integer:
					int intValue = ((PdfInteger)value).IntValue;
					result = new PsString(intValue.ToString());
					break;
				case PdfObjectType.Real:
					double realValue = ((PdfReal)value).RealValue;
					// Reals are formatted with double.ToString under the current culture, which
					// may use a comma as the decimal separator.
					result = new PsString(realValue.ToString());
					break;
				default:
					// Types without a text form, such as arrays or dictionaries, give this fixed
					// placeholder text.
					result = new PsString("--nostringval--");
					break;
			}

			operandStack.Push(result);
		}

		/// <summary>
		/// CVX.
		/// Marks the array on top of the stack as executable.
		/// 
		/// any CVX any
		/// </summary>
		private void OpCvx()
		{
			// Only arrays are flagged; any other object is left on the stack unchanged, and
			// nothing is popped or pushed.
			if (operandStack.Peek().Type == PdfObjectType.Array)
				((PsArray)operandStack.Peek()).IsExecutable = true;
		}

		/// <summary>
		/// READSTRING.
		///
		/// file string READSTRING substring bool
		///
		/// Red book - page 492
		/// </summary>
		private void OpReadString()
		{
			// Only the buffer's Length decides how many bytes are taken from the current lexer;
			// its contents are ignored.
			IFontObject buffer = operandStack.Pop();

			if (buffer.Type != PdfObjectType.String)
				throw new Exception("Incorrect using of operator READSTRING");

			string text = ((PsString)buffer).Value;
			// The file operand is discarded. Bytes always come from the lexer of the stream being
			// parsed, which is the decrypted stream while eexec's nested Parse runs.
			operandStack.Pop();

			operandStack.Push(new PsString(lexer.GetBytes(text.Length)));
			// true is always pushed after the bytes, whatever GetBytes returned.
			operandStack.Push(new PsBoolean(true));
		}

		/// <summary>
		/// ADD.
		///
		/// num1 num2 ADD sum
		///
		/// Red book - page 448
		/// </summary>
		private void OpAdd()
		{
			INumericObject second = (INumericObject)operandStack.Pop();
			INumericObject first = (INumericObject)operandStack.Pop();

			if (second.Type == PdfObjectType.Integer && first.Type == PdfObjectType.Integer)
			{
				operandStack.Push(new PdfInteger(second.LongValue + first.LongValue));
			}
			else
			{
				operandStack.Push(new PdfReal(second.RealValue + first.RealValue));
			}
		}

		/// <summary>
		/// LE.
		///
		/// any1 any2 LE bool
		///
		/// Red book - page 511
		/// </summary>
		private void OpLe()
		{
			IFontObject second = operandStack.Pop();
			IFontObject first = operandStack.Pop();

			if (first.Type == PdfObjectType.String && second.Type == PdfObjectType.String)
			{
				operandStack.Push(new PsBoolean(first.ToString().CompareTo(second.ToString()) <= 0));
			}
			else if (first is INumericObject && second is INumericObject)
			{
				operandStack.Push(new PsBoolean(((INumericObject)first).RealValue <= ((INumericObject)second).RealValue));
			}
			else
				throw new Exception("Incorrect using of operator LE");
		}

		/// <summary>
		/// SYSTEMDICT.
		///
		/// - SYSTEMDICT dict
		/// </summary>
		private void OpSystemDict()
		{
			operandStack.Push(dictionaryStack[0]);
		}

		/// <summary>
		/// PFBDECRYPTEEXEC.
		///
		/// PFBDECRYPTEEXEC (Xmask, Xcrypt)
		///
		/// - PFBDECRYPTEEXEC 
		/// </summary>
		private void OpEexec()
		{
			// Expects the stream that currentfile pushed. The handler decrypts from it, rewinds
			// the result and parses it with a nested Parse, so definitions made in the encrypted
			// part land in the same dictionaries and resources; when that Parse returns, the
			// previous lexer is restored.
			PsStream encrypted = operandStack.Pop() as PsStream;
			if (encrypted == null)
				throw new Exception("Invalid argument found. Stream expected");

			Stream decrypted = StreamDecoder.DecryptStream(encrypted);
			decrypted.Seek(0, SeekOrigin.Begin);

			Parse(new PostScriptLexer(decrypted));
		}

        /// <summary>
        /// PUT.
        ///
        /// array index any PUT -
        /// dict key value PUT -
        /// string index int PUT -
        /// 
        /// Red - page 555
        /// </summary>
        private void OpPut()
		{
			// Operands are popped in reverse order: the value, then the index or key, then the
			// container.
			IFontObject value = operandStack.Pop();
			IFontObject key = operandStack.Pop();
			IFontObject container = operandStack.Pop();
			switch (container.Type)
			{
				case PdfObjectType.Array:
					// Array indexes and dictionary keys are type-checked before the casts, and
					// dictionary entries are stored under the name's string Value.
					if (key.Type != PdfObjectType.Integer)
						throw new Exception("Incorrect using of operator PUT");
					((PsArray)container)[((PdfInteger)key).IntValue] = value;
					break;
				case PdfObjectType.Dictionary:
					if (key.Type != PdfObjectType.Name)
						throw new Exception("Incorrect using of operator PUT");
					((PsDictionary)container)[((PsName)key).Value] = value;
					break;
				case PdfObjectType.String:
					if (key.Type != PdfObjectType.Integer)
						throw new Exception("Incorrect using of operator PUT");
					string text = ((PsString)container).Value;
					int index = ((PdfInteger)key).IntValue;
					int character = ((PdfInteger)value).IntValue;
					text = text.Substring(0, index) + (char)character + text.Substring(index + 1, text.Length - index - 1);
					container = new PsString(text);
					break;
				default:
					throw new Exception("Incorrect using of operator PUT");
			}
		}

		/// <summary>
		/// PFBDECRYPTEASII.
		///
		/// PFBDECRYPTEASII (Xmask, 4)
		///
		/// - PFBDECRYPTEASII -
		/// </summary>
		private void OpPfbDecryptAscii()
		{
		}

		/// <summary>
		/// PFBCONVERTTOPFA.
		///
		/// PFBCONVERTTOPFA (Xmask)
		///
		/// - PFBCONVERTTOPFA -
		/// </summary>
		private void OpPfbConvertToPfa()
		{
		}

		/// <summary>
		/// CLOSEFILE.
		///
		/// file CLOSEFILE -
		/// Set file position to EOF
		/// </summary>
		private void OpCloseFile()
		{
			Stream file = (Stream)operandStack.Pop();
			file.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// MARK.
		///
		/// - MARK mark
		///
		/// Red - page 515
		/// </summary>
		private void OpMark()
		{
			// The mark is a name whose text is the Mark operator's own name; OpClearToMark
			// recognises it by comparing that text.
			operandStack.Push(new PsName(CffTables.Operators.Mark));
		}

		/// <summary>
		/// CLEARTOMARK.
		///
		/// mark obj1 ... objn CLEARTOMARK -
		///
		/// Red - page 479
		/// </summary>
		private void OpClearToMark()
		{
			// Pops until a name equal to the mark text has been removed, discarding everything
			// above it. If no mark exists, the stack empties and Stack.Pop throws
			// InvalidOperationException.
			bool searching = true;
			while (searching)
			{
				IFontObject item = operandStack.Pop();
				if (item.Type == PdfObjectType.Name)
				{
					if (((PsName)item).Value == CffTables.Operators.Mark)
						searching = false;
				}
			}
		}

		/// <summary>
		/// DEFINERESOURCE.
		///
		/// key instance category DEFINERESOURCE instance
		/// </summary>
		private void OpDefineResource()
		{
			// The stack order is key instance category, so category is popped first.
			IFontObject category = operandStack.Pop();
			IFontObject instance = operandStack.Pop();
			IFontObject key = operandStack.Pop();

			// A category dictionary is created on first use. Both category and key must be names,
			// or the casts throw.
			PsDictionary categoryDictionary = (PsDictionary)resources[((PsName)category).Value];
			if (categoryDictionary == null)
			{
				categoryDictionary = new PsDictionary();
				resources[((PsName)category).Value] = categoryDictionary;
			}

			categoryDictionary[((PsName)key).Value] = instance;

			// The instance is pushed back, so defineresource leaves it for the caller just as
			// definefont does.
			operandStack.Push(instance);
		}

		/// <summary>
		/// FINDFONT.
		///
		/// key FINDFONT font
		///
		/// Red - page 518
		/// </summary>
		private void OpFindFont()
		{
			// Fonts are read only from the Font category of the resource store, which definefont
			// and defineresource with category Font fill.
			IFontObject key = operandStack.Pop();

			PsDictionary fonts = (PsDictionary)resources["Font"];
			if (fonts == null || key.Type != PdfObjectType.Name)
				throw new Exception("Incorrect using of operator FINDFONT");

			IFontObject font = fonts[((PsName)key).Value];
			// A missing font throws here, unlike findresource, which returns an empty dictionary.
			if (font == null)
				throw new Exception("Incorrect using of operator FINDFONT");

			operandStack.Push(font);
		}

		/// <summary>
		/// FINDRESOURCE.
		///
		/// key category FINDRESOURCE instance
		/// </summary>
		private void OpFindResource()
		{
			IFontObject category = operandStack.Pop();
			IFontObject key = operandStack.Pop();

			PsDictionary categoryDictionary = (PsDictionary)resources[((PsName)category).Value];
			IFontObject instance = null;

			// A missing category or key never throws: an empty dictionary is pushed, so the caller
			// always gets a dictionary to work with.
			if (categoryDictionary == null)
			{
				instance = new PsDictionary();
			}
			else
			{
				instance = categoryDictionary[((PsName)key).Value];
			}

			if (instance == null)
				instance = new PsDictionary();

			operandStack.Push(instance);
		}

		/// <summary>
		/// FOR.
		///
		/// initial increment limit proc FOR -
		/// </summary>
		private void OpFor()
		{
			// Operands are popped from the top down: proc, limit, increment, initial. Any operand
			// of the wrong kind becomes null through the as casts and throws below.
			PsArray procedure = operandStack.Pop() as PsArray;
			INumericObject limitObject = operandStack.Pop() as INumericObject;
			INumericObject incrementObject = operandStack.Pop() as INumericObject;
			INumericObject initialObject = operandStack.Pop() as INumericObject;

			if (procedure == null || limitObject == null || incrementObject == null || initialObject == null)
				throw new Exception("Incorrect using of operator FOR");

			// All three values are handled as doubles, so integer loops and real loops share one
			// code path.
			double initial = initialObject.RealValue;
			double increment = incrementObject.RealValue;
			double limit = limitObject.RealValue;

			// loopLevel is raised before level is captured, following the same numbering as loop
			// and repeat.
			loopLevel++;
			int level = loopLevel;

			INumericObject control;
			// The sign of the increment picks the test: 0 1 3 runs 0, 1, 2, 3 using <=, and 3 -1 0
			// runs 3, 2, 1, 0 using >=. A zero increment stays in the first branch and repeats
			// until an exit lowers loopLevel.
			if (increment >= 0)
			{
				for (double i = initial; i <= limit && level == loopLevel; i += increment)
				{
					// Whole values are pushed as integers and others as reals, so 0 0.5 1 pushes
					// 0, 0.5 and 1, with the first and the last as PdfInteger.
					if (i.Equals(Math.Floor(i)))
						control = new PdfInteger((int)i);
					else
						control = new PdfReal(i);
					// Execute pushes the control value, so the body finds it on top of the stack.
					Execute(control);
					ExecuteArray(procedure);
				}
			}
			else
			{
				for (double i = initial; i >= limit && level == loopLevel; i += increment)
				{
					if (i.Equals(Math.Floor(i)))
						control = new PdfInteger((int)i);
					else
						control = new PdfReal(i);
					Execute(control);
					ExecuteArray(procedure);
				}
			}

			// Restores the previous level once the limit is passed or an exit ends the loop.
			loopLevel = level - 1;
		}

		/// <summary>
		/// POP.
		///
		/// any POP -
		///
		/// Red book - page 527
		/// </summary>
		private void OpPop()
		{
			operandStack.Pop();
		}

		/// <summary>
		/// GET.
		///
		/// array index GET any
		/// dict key GET any
		/// string index GET int
		///
		/// Red book - page 461
		/// </summary>
		private void OpGet()
		{
			// key is on top and the container lies below it.
			IFontObject key = operandStack.Pop();
			IFontObject container = operandStack.Pop();
			IFontObject result = null;
			switch (container.Type)
			{
				case PdfObjectType.Array:
					if (key.Type != PdfObjectType.Integer)
						throw new Exception("Incorrect using of operator GET");
					result = ((PsArray)container)[((PdfInteger)key).IntValue];
                    break;
				case PdfObjectType.Dictionary:
					if (key.Type != PdfObjectType.Name)
						throw new Exception("Incorrect using of operator GET");
					result = ((PsDictionary)container)[((PsName)key).Value];
					break;
				case PdfObjectType.String:
					if (key.Type != PdfObjectType.Integer)
						throw new Exception("Incorrect using of operator GET");
					// A string yields the character code as an integer, so index 0 of (A) gives
					// 65.
					char character = ((PsString)container)[((PdfInteger)key).IntValue];
					result = new PdfInteger(character);
					break;
				default:
					throw new Exception("Incorrect using of operator GET");
			}

			// A missing dictionary key or a null element becomes the shared null object, so the
			// stack never holds a C# null.
			if (result == null)
				result = PsNull.Instance;

			operandStack.Push(result);
		}

		/// <summary>
		/// DEFINEFONT.
		///
		/// key font DEFINEFONT font
		///
		/// Red book - page 466
		/// </summary>
		private void OpDefineFont()
		{
			IFontObject font = operandStack.Pop();
			IFontObject key = operandStack.Pop();
			if (font.Type != PdfObjectType.Dictionary || key.Type != PdfObjectType.Name)
				throw new Exception("Incorrect using of operator DEFINEFONT");
       
			// The Font category is created on first use. definefont, defineresource with category
			// Font, and findfont all share resources["Font"], and CurrentFont later returns its
			// first entry.
			PsDictionary fonts = (PsDictionary)resources["Font"];
			if (fonts == null)
			{
				fonts = new PsDictionary();
				resources["Font"] = fonts;
			}

			fonts[((PsName)key).Value] = font;

			operandStack.Push(font);
		}

		/// <summary>
		/// ARRAY.
		///
		/// int ARRAY array
		///
		/// Red book - page 440
		/// </summary>
		private void OpArray()
		{
			// The size must be an integer object. The array is created with the same false flag
			// that [ ] arrays use.
			PdfInteger size = operandStack.Pop() as PdfInteger;
			if (size == null)
				throw new Exception("incorrect using of operator ARRAY");

			operandStack.Push(new PsArray(size.IntValue, false));
		}

		/// <summary>
		/// SELFCALL.
		///
		/// Accepted without effect.
		/// </summary>
		private void OpSelfCall()
		{
		}

		/// <summary>
		/// INDEX.
		///
		/// anyn ... any0 n INDEX anyn ... any0 anyn
		///
		/// Red book - page 521
		/// </summary>
		private void OpIndex()
		{
			PdfInteger depth = operandStack.Pop() as PdfInteger;
			if (depth == null)
				throw new Exception("Incorrect using of operator INDEX");

			// The top depth items are moved to a temporary stack, the next item is read, and the
			// items are put back in their original order before the copy is pushed. Example: a b c
			// 1 index leaves a b c b, and 0 index duplicates the top.
			Stack<IFontObject> saved = new Stack<IFontObject>();
			int i = 0;
			for (; i < depth.IntValue; i++)
			{
				saved.Push(operandStack.Pop());
			}

			IFontObject result = operandStack.Peek();

			i = 0;
			for (; i < depth.IntValue; i++)
			{
				operandStack.Push(saved.Pop());
			}

			operandStack.Push(result);
		}

		/// <summary>
		/// IF.
		///
		/// bool proc IF -
		///
		/// Red book - page 518
		/// </summary>
		private void OpIf()
		{
			IFontObject procedure = operandStack.Pop();
			IFontObject condition = operandStack.Pop();

			if (condition.Type != PdfObjectType.Boolean && condition.Type != PdfObjectType.Array)
				throw new Exception("Incorrect using of operator IF");

            // The procedure runs through ExecuteArray only when the condition is true.
            if (((PsBoolean)condition).Value)
            {
                ExecuteArray((PsArray)procedure);
            }
        }

		/// <summary>
		/// IFELSE.
		///
		/// bool proc1 proc2 IFELSE -
		///
		/// Red book - page 518
		/// </summary>
		private void OpIfElse()
		{
			IFontObject elseProcedure = operandStack.Pop();
			IFontObject thenProcedure = operandStack.Pop();
			IFontObject condition = operandStack.Pop();
 
			// The condition and both procedures are checked before either branch runs, and only
			// the chosen branch is executed.
			if (condition.Type != PdfObjectType.Boolean || thenProcedure.Type != PdfObjectType.Array || elseProcedure.Type != PdfObjectType.Array)
				throw new Exception("Incorrect using of operator IFELSE");
			
			if (((PsBoolean)condition).Value)
			{
				ExecuteArray((PsArray)thenProcedure);
			}
			else
			{
				ExecuteArray((PsArray)elseProcedure);
            }
        }

		/// <summary>
		/// CURRENTDICT.
		///
		/// - CURRENTDICT dict
		/// </summary>
		private void OpCurrentDict()
		{
			// The top of the dictionary stack is the last element of the list.
			operandStack.Push(dictionaryStack[dictionaryStack.Count - 1]);
		}

		/// <summary>
		/// CURRENTFILE.
		/// 
		/// - CURRENTFILE file
		/// 
		/// Red - page 483.
		/// </summary>
		private void OpCurrentFile()
		{
			// Wraps the stream of the lexer in use now, which is the decrypted stream while
			// eexec's nested Parse runs.
			operandStack.Push(new PsStream(lexer.Stream));
		}

		/// <summary>
		/// def.
		///
		/// key value def -
		///
		/// Red book - page 468
		/// </summary>
		private void OpDef()
		{
			// value is on top, and the key must be a name or the call throws. The definition
			// always goes into the topmost dictionary: userdict, unless begin has pushed another
			// dictionary.
			IFontObject value = operandStack.Pop();
            PsName key = operandStack.Pop() as PsName;

			if (key != null)
			{
				dictionaryStack[dictionaryStack.Count - 1][key] = value;
			}
			else
				throw new Exception("Invalid object type");
		}

		/// <summary>
		/// dup.
		///
		/// any dup any any
		///
		/// Red book - page 470
		/// </summary>
		private void OpDup()
		{
			// The same object reference is pushed twice, so a change made to an array through one
			// copy is seen through the other.
			operandStack.Push(operandStack.Peek());
		}

		/// <summary>
		/// exch.
		///
		/// any1 any2 exch any2 any1
		/// 
		/// Red book - page 471
		/// </summary>
		private void OpExch()
		{
			// Both items are popped and pushed back in swapped order.
			IFontObject second = operandStack.Pop();
			IFontObject first = operandStack.Pop();

			operandStack.Push(second);
			operandStack.Push(first);
		}

		/// <summary>
		/// roll.
		///
		/// anyn-1 ... any0 n j roll any(j-1) mod n ... any0 anyn-1 ... anyjmodn
		///
		/// Red book - page 505
		/// </summary>
		private void OpRoll()
		{
			// The shift j is on top and the count n is below it.
			object shiftObject = operandStack.Pop();
			object countObject = operandStack.Pop();
			if (!(shiftObject is PdfInteger) || !(countObject is PdfInteger))
				throw new Exception("Invalid 'roll' operand");

			int shift = ((PdfInteger)shiftObject).IntValue;
			int count = ((PdfInteger)countObject).IntValue;

			// A count of zero leaves the stack untouched.
			if (count == 0)
				return;

			// A negative shift is raised by a multiple of count to a non-negative value with the
			// same remainder. With count 3 and shift -1, -1/3 is 0, so 3 is added and shift
			// becomes 2.
			if (shift < 0)
				shift += (-(shift / count) + 1) * count;

			shift = shift % count;

			// items[0] is the old top. Pushing items[(shift - i + count) % count] for i = 1 to
			// count rebuilds the slice rotated: a b c 3 1 roll pops c, b, a and then pushes c, a,
			// b, giving c a b.
			List<IFontObject> items = new List<IFontObject>(count);
			for (int i = 0; i < count; i++)
			{
				items.Add(operandStack.Pop());
			}
			for (int i = 1; i <= count; i++)
			{
				operandStack.Push(items[(shift - i + count) % count]);
			}
		}

		/// <summary>
		/// pushmark op.
		///
		/// - { mark -
        /// </summary>
        private void OpBeginProcedure()
        {
            // The "{" name marks where the procedure starts. Raising procedureDepth makes
            // ExecuteName store names instead of running them until the matching close.
            operandStack.Push(new PsName("{"));
            procedureDepth++;
        }

		/// <summary>
		/// createarray op.
		///
		/// mark ... { createarray array
		/// </summary>
		private void OpEndProcedure()
		{
			// Pops back to the nearest "{" marker, inserting each item at index 0 so the array
			// keeps source order. A nested procedure has already been collapsed into one array, so
			// { 1 { 2 } } gives [1 [2]]. The array is created with the true flag, unlike the false
			// flag used for [ ] arrays.
			PsArray procedure = new PsArray(true);
			bool collecting = true;
			do
			{
				IFontObject item = operandStack.Pop();
				if (item.Type == PdfObjectType.Name && item.ToString() == "{")
				{
					collecting = false;
				}

				if (collecting)
					procedure.Insert(0, item);
			} while (collecting);

			operandStack.Push(procedure);
			// procedureDepth is lowered only after the array has been pushed; once it reaches
			// zero, names are resolved immediately again.
			procedureDepth--;
		}

		/// <summary>
		/// begin op.
		///
		/// dict begin -
		/// </summary>
		private void OpBegin()
		{
			// An operand that is not a dictionary throws after it has already been popped.
			IFontObject dictionary = operandStack.Pop();
			if (dictionary.Type == PdfObjectType.Dictionary)
			{
				dictionaryStack.Add((PsDictionary)dictionary);
				return;
			}

			throw new Exception("Invalid 'begin' operand");
		}

		/// <summary>
		/// end op.
		///
		/// - end -
		/// </summary>
		private void OpEnd()
		{
			// Removes the topmost dictionary, undoing the latest begin.
			dictionaryStack.RemoveAt(dictionaryStack.Count - 1);
		}

		/// <summary>
		/// dictionary op.
		///
		/// - { mark - | int } dictionary dict
		/// </summary>
		private void OpDict()
		{
			// The capacity operand is discarded, and an empty dictionary is pushed whatever its
			// value.
			operandStack.Pop();
			operandStack.Push(new PsDictionary());
		}

		/// <summary>
		/// mark op.
		///
		/// - [ mark mark
		/// </summary>
		private void OpBeginArray()
		{
			// The "[" name marks the start of an array literal and is matched by OpEndArray.
			operandStack.Push(new PsName("["));
		}

		/// <summary>
		/// array op.
		///
		/// mark ... ] array
		/// </summary>
		private void OpEndArray()
		{
			// Collects items down to the "[" marker in the same way as OpEndProcedure, but builds
			// a plain array and leaves procedureDepth alone, so [ 1 2 3 ] yields a three-element
			// array in source order.
			PsArray array = new PsArray(false);
			bool collecting = true;
			do
			{
				IFontObject item = operandStack.Pop();
				if (item.Type == PdfObjectType.Name && item.ToString() == "[")
				{
					collecting = false;
				}
				if (collecting)
					array.Insert(0, item);
			} while (collecting);

			operandStack.Push(array);
		}

		/// <summary>
		/// moveto op.
		///
		/// x y moveto -
		/// </summary>
		private void OpMoveTo()
		{
			// y is on top. Coordinates reach the glyph as integers through IntValue, and a glyph
			// must have been set with SetGlyph before any path operator runs.
			INumericObject y = (INumericObject)operandStack.Pop();
			INumericObject x = (INumericObject)operandStack.Pop();

			glyph.MoveTo(x.IntValue, y.IntValue);
		}

		/// <summary>
		/// lineto op.
		///
		/// x y lineto -
		/// </summary>
		private void OpLineTo()
		{
			// The absolute target becomes a delta from the glyph's current point, because the
			// glyph offers only relative lines; from (10,20), 30 50 lineto calls LineRelative(20,
			// 30). y is popped first, so dy is computed before dx.
			int dy = ((INumericObject)operandStack.Pop()).IntValue - glyph.CurrentPoint.Y;
			int dx = ((INumericObject)operandStack.Pop()).IntValue - glyph.CurrentPoint.X;

			glyph.LineRelative(dx, dy);
		}

		/// <summary>
		/// stroke op.
		///
		/// - stroke -
		/// </summary>
		private void OpStroke()
		{
        }

        /// <summary>
        /// stroke op.
        ///
        /// - eostroke -
        /// </summary>
        private void OpEoStroke()
		{
		}

		/// <summary>
		/// show op.
		///
		/// - show -
		/// </summary>
		private void OpShow()
		{
		}

		/// <summary>
		/// newpath op.
		///
		/// - newpath -
		/// </summary>
		private void OpNewPath()
		{
			// A new path only resets the glyph's pending state through ResetPending.
			glyph.ResetPending();
		}

		/// <summary>
		/// setbbox op.
		///
		/// llx lly urx ury setbbox -
		/// </summary>
		private void OpSetBBox()
		{
			// Operands are popped in reverse stack order, ury first. The rectangle stores width
			// and height, so 10 -5 500 700 gives Rectangle(10, -5, 490, 705).
			int upperY = ((INumericObject)operandStack.Pop()).IntValue;
			int upperX = ((INumericObject)operandStack.Pop()).IntValue;
			int lowerY = ((INumericObject)operandStack.Pop()).IntValue;
			int lowerX = ((INumericObject)operandStack.Pop()).IntValue;

			// Without a glyph the operands are still consumed, so the stack stays balanced.
			if (glyph != null)
			{
				glyph.SetBounds(new Rectangle(lowerX, lowerY, upperX - lowerX, upperY - lowerY));
			}
		}

		
		/// <summary>
		/// setcachedevice op.
		///
		/// wx wy llx lly urx ury setcachedevice -
		/// </summary>
		private void OpSetCacheDevice()
		{
			// The bounding box sits above the widths, so it must be consumed first; OpSetCharWidth
			// then takes wy and wx.
			OpSetBBox();
			OpSetCharWidth();
		}

		/// <summary>
		/// setcachedevice2 op.
		///
		/// w0x w0y llx lly urx ury w1x w1y vx vy setcachedevice2 -
		/// </summary>
		private void OpSetCacheDevice2()
		{
			// The four topmost operands of the longer form, w1x w1y vx vy, are discarded, leaving
			// the layout that setcachedevice expects.
			_ = ((INumericObject)operandStack.Pop()).IntValue;
			_ = ((INumericObject)operandStack.Pop()).IntValue;
			_ = ((INumericObject)operandStack.Pop()).IntValue;
			_ = ((INumericObject)operandStack.Pop()).IntValue;

			OpSetCacheDevice();
		}

		/// <summary>
		/// setcharwidth op.
		///
		/// wx wy setcharwidth -
		/// </summary>
		private void OpSetCharWidth()
		{
			// wy is discarded. Only the horizontal advance becomes the glyph width, and only when
			// a glyph is set.
			_ = ((INumericObject)operandStack.Pop()).IntValue;
			int width = ((INumericObject)operandStack.Pop()).IntValue;

			if (glyph != null)
			{
				glyph.SetWidth(width);
			}
		}

		/// <summary>
		/// copy op.
		///
		/// any1 ... anyn n copy any1 ... anyn any1 ... anyn
		/// array1 array2 copy subarray2
		/// </summary>
		private void OpCopy()
		{
			// An integer operand selects the stack form, and an array selects the array-to-array
			// form.
			IFontObject operand = operandStack.Pop();
			PsArray items = new PsArray(false);
			int i, count;
			switch (operand.Type)
			{
				case PdfObjectType.Integer:
					// Items are inserted at index 0 while popping, so they end up in stack order
					// and are then pushed twice; a b 2 copy gives a b a b. A count of zero pushes
					// nothing.
					count = ((PdfInteger)operand).IntValue;
					for (i = 0; i < count; i++)
					{
						items.Insert(0, operandStack.Pop());
					}

					for (i = 0; i < count; i++)
					{
						operandStack.Push(items[i]);
					}
					for (i = 0; i < count; i++)
					{
						operandStack.Push(items[i]);
					}
					break;
				case PdfObjectType.Array:
					// array2 was on top, so operand is the destination and source is array1. The
					// destination is emptied, refilled with the source's element references and
					// pushed back.
					IFontObject source = operandStack.Pop();
					((PsArray)operand).Clear();
					count = ((PsArray)source).Count;
					for (i = 0; i < count; i++)
					{
						((PsArray)operand).Add(((PsArray)source)[i]);
					}

					operandStack.Push(operand);
					break;
				default:
					throw new Exception("Incorrect using of operator COPY");
			}
		}

		/// <summary>
		/// rmoveto op.
		///
		/// dx dy rmoveto -
		/// </summary>
		private void OpRMoveTo()
		{
			// The current point counts as undefined when Point.IsEmpty is true, which
			// System.Drawing reports for (0,0), so a relative move from the origin also throws.
			if (glyph.CurrentPoint.IsEmpty)
				throw new Exception("Incorrect using of operator RMOVETO " + "'Current point is undefined'");

			INumericObject dy = (INumericObject)operandStack.Pop();
			INumericObject dx = (INumericObject)operandStack.Pop();

			glyph.MoveRelative(dx.IntValue, dy.IntValue);
		}

		/// <summary>
		/// rlineto op.
		///
		/// dx dy rlineto -
		/// </summary>
		private void OpRLineTo()
		{
			// Applies the same origin check, then passes the offsets straight to LineRelative.
			if (glyph.CurrentPoint.IsEmpty)
				throw new Exception("Incorrect using of operator RLINETO " + "'Current point is undefined'");

			INumericObject dy = (INumericObject)operandStack.Pop();
			INumericObject dx = (INumericObject)operandStack.Pop();

			glyph.LineRelative(dx.IntValue, dy.IntValue);
		}

		/// <summary>
		/// currentpoint op.
		///
		/// - currentpoint x y
        /// </summary>
        private void OpCurrentPoint()
		{
            // Applies the same origin rule. x is pushed before y, so the caller pops y first.
            Point point = glyph.CurrentPoint;
            if (point.IsEmpty)
				throw new Exception("Incorrect using of operator CURRENTPOINT " + "'Current point is undefined'");

			operandStack.Push(new PdfInteger(glyph.CurrentPoint.X));
			operandStack.Push(new PdfInteger(glyph.CurrentPoint.Y));
		}

		/// <summary>
		/// curveto op.
		///
		/// x1 y1 x2 y2 x3 y3 curveto -
		/// </summary>
		private void OpCurveTo()
		{
			INumericObject y3 = (INumericObject)operandStack.Pop();
			INumericObject x3 = (INumericObject)operandStack.Pop();
			INumericObject y2 = (INumericObject)operandStack.Pop();
			INumericObject x2 = (INumericObject)operandStack.Pop();
			INumericObject y1 = (INumericObject)operandStack.Pop();
			INumericObject x1 = (INumericObject)operandStack.Pop();

			// AddCurve takes chained deltas: the first control point relative to the current
			// point, the second relative to the first, and the end point relative to the second.
			// From (0,0), 10 0 20 10 20 20 curveto gives (10,0), (10,10), (0,10).
			glyph.AddCurve(	x1.IntValue - glyph.CurrentPoint.X,	y1.IntValue - glyph.CurrentPoint.Y,
							x2.IntValue - x1.IntValue,			y2.IntValue - y1.IntValue,
							x3.IntValue - x2.IntValue,			y3.IntValue - y2.IntValue);
		}

		/// <summary>
		/// rcurveto op.
		///
		/// x1 y1 x2 y2 x3 y3 rcurveto -
		/// </summary>
		private void OpRCurveTo()
		{
			INumericObject y3 = (INumericObject)operandStack.Pop();
			INumericObject x3 = (INumericObject)operandStack.Pop();
			INumericObject y2 = (INumericObject)operandStack.Pop();
			INumericObject x2 = (INumericObject)operandStack.Pop();
			INumericObject y1 = (INumericObject)operandStack.Pop();
			INumericObject x1 = (INumericObject)operandStack.Pop();

			// rcurveto operands are already offsets from the current point, so x1 and y1 pass
			// through unchanged and the later points become differences; 10 0 20 10 20 20 rcurveto
			// also gives (10,0), (10,10), (0,10).
			glyph.AddCurve(
				x1.IntValue,				y1.IntValue,
				x2.IntValue - x1.IntValue,	y2.IntValue - y1.IntValue,
				x3.IntValue - x2.IntValue,	y3.IntValue - y2.IntValue);
		}

		/// <summary>
		/// closepath op.
		///
		/// - closepath -
		/// </summary>
		private void OpClosePath()
		{
			// Closing the subpath is left entirely to the glyph.
			glyph.ClosePath();
		}

		/// <summary>
		/// arc op.
		///
		/// x y r angle1 angle2 arc -
		/// </summary>
		private void OpArc()
		{
			// Operands are popped from angle2 down to x. The centre and radius are passed as
			// integers and the angles as reals.
			INumericObject angle2 = (INumericObject)operandStack.Pop();
			INumericObject angle1 = (INumericObject)operandStack.Pop();
			INumericObject radius = (INumericObject)operandStack.Pop();
			INumericObject y = (INumericObject)operandStack.Pop();
			INumericObject x = (INumericObject)operandStack.Pop();

			// The last argument is false here and true in arcn; that is the only difference
			// between the two handlers.
			glyph.AddArc(x.IntValue, y.IntValue, radius.IntValue,
						angle1.RealValue, angle2.RealValue, false);
		}

		/// <summary>
		/// arcn op.
		///
		/// x y r angle1 angle2 arcn -
		/// </summary>
		private void OpArcN()
		{
			INumericObject angle2 = (INumericObject)operandStack.Pop();
			INumericObject angle1 = (INumericObject)operandStack.Pop();
			INumericObject radius = (INumericObject)operandStack.Pop();
			INumericObject y = (INumericObject)operandStack.Pop();
			INumericObject x = (INumericObject)operandStack.Pop();

			glyph.AddArc(x.IntValue, y.IntValue, radius.IntValue,
						angle1.RealValue, angle2.RealValue, true);
		}

		/// <summary>
		/// arct op.
		///
		/// x1 y1 x2 y2 radius arct -
		/// </summary>
		private void OpArcT()
		{
			// arct and arcto call AddArcTo with the same arguments; arct drops the four tangent
			// coordinates that come back.
			int radius = ((INumericObject)operandStack.Pop()).IntValue;
			int y2 = ((INumericObject)operandStack.Pop()).IntValue;
			int x2 = ((INumericObject)operandStack.Pop()).IntValue;
			int y1 = ((INumericObject)operandStack.Pop()).IntValue;
			int x1 = ((INumericObject)operandStack.Pop()).IntValue;

			int unused;
			glyph.AddArcTo(x1, y1, x2, y2, radius,
						out unused, out unused, out unused, out unused);
		}

		/// <summary>
		/// arcto op.
		///
		/// x1 y1 x2 y2 radius arcto xt1 yt1 xt2 yt2
		/// </summary>
		private void OpArcTo()
		{
			int radius = ((INumericObject)operandStack.Pop()).IntValue;
			int y2 = ((INumericObject)operandStack.Pop()).IntValue;
			int x2 = ((INumericObject)operandStack.Pop()).IntValue;
			int y1 = ((INumericObject)operandStack.Pop()).IntValue;
			int x1 = ((INumericObject)operandStack.Pop()).IntValue;

			int tangentX1, tangentY1, tangentX2, tangentY2;
			glyph.AddArcTo(x1, y1, x2, y2, radius,
						out tangentX1, out tangentY1, out tangentX2, out tangentY2);

			// arcto pushes the tangent points in the order xt1 yt1 xt2 yt2.
			operandStack.Push(new PdfInteger(tangentX1));
			operandStack.Push(new PdfInteger(tangentY1));
			operandStack.Push(new PdfInteger(tangentX2));
			operandStack.Push(new PdfInteger(tangentY2));
		}

		/// <summary>
		/// initcolorspace op.
		///
		/// space initcolorspace -
		/// </summary>
		private void OpInitColorSpace()
		{
		}

		/// <summary>
		/// flattenpath op.
		///
		/// - flattenpath -
		/// </summary>
		private void OpFlattenPath()
		{
		}

		/// <summary>
		/// translate op.
		///
		/// tx ty translate -
		/// tx ty matrix translate matrix
		/// </summary>
		private void OpTranslate()
		{
			// A number on top means the form without a matrix. Since no transformation state is
			// kept, tx is popped and dropped after ty, so only the operands are consumed.
			IFontObject operand = operandStack.Pop();
			switch (operand.Type)
			{
				case PdfObjectType.Integer:
				case PdfObjectType.Real:
					_ = ((INumericObject)operandStack.Pop()).IntValue;
					break;
				case PdfObjectType.Array:
					int ty = ((INumericObject)operandStack.Pop()).IntValue;
					int tx = ((INumericObject)operandStack.Pop()).IntValue;

					// The matrix form converts the array to a System.Drawing Matrix, applies the
					// translation and pushes a new array built from the result rather than
					// updating the operand.
					Matrix matrix = ((PsArray)operand).ToMatrix();
					matrix.Translate(tx, ty);
					PsArray result = PsArray.FromMatrix(matrix);
					operandStack.Push(result);
					break;
				default:
					throw new Exception("Incorrect using of operator TRANSLATE");
			}
		}

		/// <summary>
		/// rotate op.
		///
		/// angle rotate -
		/// angle matrix rotate matrix
		/// </summary>
		private void OpRotate()
		{
			// rotate without a matrix needs only the angle, which has already been popped, so
			// nothing else is consumed.
			IFontObject operand = operandStack.Pop();

			switch (operand.Type)
			{
				case PdfObjectType.Integer:
				case PdfObjectType.Real:
					break;
				case PdfObjectType.Array:
					double angle = ((INumericObject)operandStack.Pop()).RealValue;

					Matrix matrix = ((PsArray)operand).ToMatrix();
					// Matrix.Rotate takes degrees, the same unit as the PostScript angle, and the
					// result is pushed as a new array.
					matrix.Rotate((float)angle);
					PsArray result = PsArray.FromMatrix(matrix);
					operandStack.Push(result);
					break;
				default:
					throw new Exception("Incorrect using of operator ROTATE");
			}
		}

		/// <summary>
		/// scale op.
		///
		/// scalex scaley scale -
		/// scalex scaley matrix scale matrix
		/// </summary>
		private void OpScale()
		{
			// This follows the same pattern as translate: the form without a matrix only consumes
			// scalex and scaley.
			IFontObject operand = operandStack.Pop();
			switch (operand.Type)
			{
				case PdfObjectType.Integer:
				case PdfObjectType.Real:
					_ = ((INumericObject)operandStack.Pop()).IntValue;
					break;
				case PdfObjectType.Array:
					// scaley is above scalex, so it is popped first; both are narrowed to float
					// for Matrix.Scale.
					float scaleY = (float)((INumericObject)operandStack.Pop()).RealValue;
					float scaleX = (float)((INumericObject)operandStack.Pop()).RealValue;

					Matrix matrix = ((PsArray)operand).ToMatrix();
					matrix.Scale(scaleX, scaleY);
					PsArray result = PsArray.FromMatrix(matrix);
					operandStack.Push(result);
					break;
				default:
					throw new Exception("Incorrect using of operator SCALE()");
			}
		}

		/// <summary>
		/// setlinewidth op.
		///
		/// width setlinewidth -
		/// </summary>
		private void OpSetLineWidth()
		{
			// The width is only validated: a negative value throws, and any other value is
			// accepted but not kept.
			double width = ((INumericObject)operandStack.Pop()).RealValue;

			if (width < 0)
				throw new Exception("Incorrect using of operator SETLINEWIDTH " + "'Incorrect int argument. It must be 0 or greater'");
		}

        /// <summary>
        /// currentlinewidth op.
        ///
        /// - currentlinewidth width
        /// </summary>
        private void OpCurrentLineWidth()
        {
            // Always reports 1, since no width is stored.
            operandStack.Push(new PdfReal(1));
        }
        
        /// <summary>
        /// setmiterlimit op.
        /// 
        /// ratio setmiterlimit -
        /// </summary>
        private void OpSetMiterLimit()
		{
			// Only negative ratios are rejected, and the value is not kept.
			double ratio = ((INumericObject)operandStack.Pop()).RealValue;

			if (ratio < 0)
				throw new Exception("Incorrect using of operator SETMITERLIMIT " + "'Incorrect int argument. It must be 1.0 or greater'");
		}

        /// <summary>
        /// currentmiterlimit op.
        ///
        /// - currentmiterlimit ratio
        /// </summary>
        private void OpCurrentMiterLimit()
        {
            // Always reports 10, since no limit is stored.
            operandStack.Push(new PdfReal(10));
        }

        /// <summary>
        /// setlinecap op.
        /// 
        /// int setlinecap -
        /// </summary>
        private void OpSetLineCap()
		{
			// The operand must be an integer object; only 0, 1 and 2 pass, and the value is not
			// stored.
			PdfInteger lineCap = (PdfInteger)operandStack.Pop();

            int value = lineCap.IntValue;
			switch (value)
			{
				case 0:
				case 1:
				case 2:
					break;
				default:
					throw new Exception("Incorrect using of operator SETLINECAP " + "'Incorrect int argument. It must be 0, 1 or 2'");
            }
        }

        /// <summary>
        /// currentlinecap op.
        ///
        /// - currentlinecap int
        /// </summary>
        private void OpCurrentLineCap()
        {
            // Always reports 0, because setlinecap stores nothing.
            int lineCap = 0;
            operandStack.Push(new PdfInteger(lineCap));
        }

        /// <summary>
        /// setlinejoin op.
        /// 
        /// int setlinejoin -
        /// </summary>
        private void OpSetLineJoin()
		{
			// The operand is only consumed; anything other than an integer throws
			// InvalidCastException.
			PdfInteger lineJoin = (PdfInteger)operandStack.Pop();
		}

        /// <summary>
        /// currentlinejoin op.
        ///
        /// - currentlinejoin int
        /// </summary>
        private void OpCurrentLineJoin()
        {
            // Always reports 0, because setlinejoin stores nothing.
            int lineJoin = 0;
            operandStack.Push(new PdfInteger(lineJoin));
        }

        /// <summary>
        /// sin op.
        ///
        /// angle sin real
        /// </summary>
        private void OpSin()
		{
			// Angles are in degrees and converted to radians, so 90 sin gives 1.0; the result is
			// always real.
			INumericObject angle = (INumericObject)operandStack.Pop();
			IFontObject result = new PdfReal(Math.Sin(angle.RealValue * Math.PI / 180));

			operandStack.Push(result);
		}

		/// <summary>
		/// cos op.
		///
		/// angle cos real
		/// </summary>
		private void OpCos()
		{
			// Uses the same degree conversion as sin, so 180 cos gives -1.0.
			INumericObject angle = (INumericObject)operandStack.Pop();
			IFontObject result = new PdfReal(Math.Cos(angle.RealValue * Math.PI / 180));

			operandStack.Push(result);
		}

		/// <summary>
		/// negmatrix op.
		///
		/// matrix negmatrix -
		/// </summary>
		private void OpNegMatrix()
		{
			// The conversion result is discarded, so negmatrix only consumes its operand.
			IFontObject operand = operandStack.Pop();
			((PsArray)operand).ToMatrix();
		}


        /// <summary>
        /// eq op.
        ///
        /// any1 any2 eq bool
        /// </summary>
        private void OpEq()
		{
			// any2 is on top; the type of the first operand selects the comparison rule.
			IFontObject second = operandStack.Pop();
			IFontObject first = operandStack.Pop();
			switch (first.Type)
			{
				case PdfObjectType.Dictionary:
				case PdfObjectType.Array:
					// Arrays and dictionaries are equal only when both operands are the same
					// object, not when their contents match.
					operandStack.Push(new PsBoolean((object)first == (object)second ? true : false));
					break;
				case PdfObjectType.Boolean:
					if (second.Type == PdfObjectType.Boolean && ((PsBoolean)first).Value == ((PsBoolean)second).Value)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;
				case PdfObjectType.Real:
					// Integers and reals are compared by RealValue across types, so 2 2.0 eq is
					// true.
					if ((second.Type == PdfObjectType.Real || second.Type == PdfObjectType.Integer) && ((INumericObject)first).RealValue == ((INumericObject)second).RealValue)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;
				case PdfObjectType.Integer:
					if ((second.Type == PdfObjectType.Integer || second.Type == PdfObjectType.Real) && ((INumericObject)first).RealValue == ((INumericObject)second).RealValue)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;
				case PdfObjectType.Null:
					if (second.Type == PdfObjectType.Null)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;
				case PdfObjectType.Name:
					// Names and strings are compared by text in either combination, so /abc (abc)
					// eq is true.
					if (second.Type == PdfObjectType.Name && ((PsName)first).Value == ((PsName)second).Value ||
						second.Type == PdfObjectType.String && ((PsName)first).Value == ((PsString)second).Value)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;
				case PdfObjectType.String:
					if (second.Type == PdfObjectType.Name && ((PsString)first).Value == ((PsName)second).Value ||
						second.Type == PdfObjectType.String && ((PsString)first).Value == ((PsString)second).Value)
						operandStack.Push(new PsBoolean(true));
					else
						operandStack.Push(new PsBoolean(false));
					break;

				default:
					// Other types of first operand, such as streams, throw instead of returning
					// false.
					throw new Exception("Incorrect using of operator EQ 'Can't compare these objects'");
			}
		}

		/// <summary>
		/// ne op.
		///
		/// any1 any2 ne bool
		/// </summary>
		private void OpNe()
		{
			// ne relies on OpEq always leaving a boolean, which OpNot then inverts; there is no
			// separate comparison.
			OpEq();
			OpNot();
		}

		/// <summary>
		/// abs op.
		///
		/// num1 abs num2
		/// </summary>
		private void OpAbs()
		{
			// The result is always real, so -3 abs gives 3.0 as a PdfReal.
			INumericObject number = (INumericObject)operandStack.Pop();
			IFontObject result = new PdfReal(Math.Abs(number.RealValue));

			operandStack.Push(result);
		}

		/// <summary>
		/// load op.
		///
		/// key load value
		/// </summary>
		private void OpLoad()
		{
			// Uses the same bottom-to-top scan as Lookup, so the topmost definition wins. Unlike
			// ExecuteName, an undefined key throws here instead of pushing the name.
			PsName key = (PsName)operandStack.Pop();

			int count = dictionaryStack.Count;
			IFontObject found;

			IFontObject result = null;

			for (int i = 0; i < count; i++)
			{
				found = dictionaryStack[i][key.Value];
				if (found != null)
					result = found;
			}

			if (result == null)
				throw new Exception("Incorrect using of operator LOAD 'PS error: undefined'");

			operandStack.Push(result);
		}

		/// <summary>
		/// aload op.
		///
		/// array aload array e0 … en-1
		/// </summary>
		private void OpALoad()
		{
			// Elements are pushed in index order, with the array itself last, on top.
			PsArray array = (PsArray)operandStack.Pop();
			for (int i = 0; i < array.Count; i++)
			{
				operandStack.Push(array.GetItem(i));
			}

			operandStack.Push(array);
		}

		/// <summary>
		/// astore op.
		///
		/// any1 ... anyn array astore array
		/// </summary>
		private void OpAStore()
		{
			_ = (PsArray)operandStack.Pop();
		}

		/// <summary>
		/// matrix op.
		///
		/// - matrix matrix
		/// </summary>
		private void OpMatrix()
		{
			// A new System.Drawing Matrix is the identity, so FromMatrix pushes [1 0 0 1 0 0].
			Matrix identity = new Matrix();

			operandStack.Push(PsArray.FromMatrix(identity));
		}

		/// <summary>
		/// neg op.
		///
		/// num1 neg num2
		/// </summary>
		private void OpNeg()
		{
			// The type is kept: integers stay integers and reals stay reals.
			IFontObject operand = operandStack.Pop();
			switch (operand.Type)
			{
				case PdfObjectType.Real:
					operandStack.Push(new PdfReal(-((PdfReal)operand).RealValue));
					break;
				case PdfObjectType.Integer:
					operandStack.Push(new PdfInteger(-((PdfInteger)operand).IntValue));
					break;
				default:
					throw new Exception("Incorrect using of operator NEG " + "'Invalid argument type'");
			}
		}

		/// <summary>
		/// div op.
		///
		/// num1 num2 div quotient
		/// </summary>
		private void OpDiv()
		{
			// The result is always real, even for two integers, so 7 2 div gives 3.5. A zero
			// divisor gives infinity or NaN from double division instead of an exception.
			INumericObject divisor = (INumericObject)operandStack.Pop();
			INumericObject dividend = (INumericObject)operandStack.Pop();

			operandStack.Push(new PdfReal(dividend.RealValue / divisor.RealValue));
		}

        /// <summary>
        /// idiv op.
        ///
        /// int1 int2 idiv quotient
        /// </summary>
        private void OpIDiv()
		{
			// Integer division truncates toward zero, so -7 2 idiv gives -3, and a zero divisor
			// throws DivideByZeroException.
			PdfInteger divisor = (PdfInteger)operandStack.Pop();
            PdfInteger dividend = (PdfInteger)operandStack.Pop();

            operandStack.Push(new PdfInteger(dividend.IntValue / divisor.IntValue));
        }

        /// <summary>
        /// newdict op.
        ///
        /// - << -
        /// </summary>
        private void OpBeginDictionary()
		{
            // The "<<" name marks the start of a dictionary literal and is matched by
            // OpEndDictionary.
            operandStack.Push(new PsName("<<"));
		}

		/// <summary>
		/// createdict op.
		///
		/// key1 value1 ... keyn valuen >> newdict
		/// </summary>
		private void OpEndDictionary()
		{
			// Pops a value and then its key until the "<<" marker is reached; << /a 1 /b 2 >> pops
			// 2 with /b, then 1 with /a. The marker is looked for only in value position, and each
			// key must be a PsName or the cast throws.
			PsDictionary dictionary = new PsDictionary();
			bool collecting = true;
			do
			{
				IFontObject value = operandStack.Pop();
				if (value.Type == PdfObjectType.Name && value.ToString() == "<<")
				{
					collecting = false;
				}

				if (collecting)
				{
					PsName key = (PsName)operandStack.Pop();
					dictionary.Add(key, value);
				}
			} while (collecting);

			operandStack.Push(dictionary);
		}

		/// <summary>
		/// bind op.
		///
		/// proc bind proc
		/// </summary>
		private void OpBind()
		{
		}

		/// <summary>
		/// editmode op.
		///
		/// - editmode -
		/// </summary>
		private void OpEditMode()
		{
		}

		/// <summary>
		/// windowsescape op.
		///
		/// bool windowsescape -
		/// </summary>
		private void OpWindowsEscape()
		{
			// The operand is only consumed; anything other than a boolean throws
			// InvalidCastException.
			_ = (PsBoolean)operandStack.Pop();
		}

		/// <summary>
		/// handleerror op.
		///
		/// - handleerror false
		/// </summary>
		private void OpHandleError()
		{
			// Always pushes false.
			operandStack.Push(new PsBoolean(false));
		}

        /// <summary>
        /// setdash op.
        ///
        /// array offset setdash -
        /// </summary>
        private void OpSetDash()
        {
            // The offset on top must be an integer and the pattern below it an array; both are
            // discarded.
            _ = (PdfInteger)operandStack.Pop();
            _ = (PsArray)operandStack.Pop();
        }

        /// <summary>
        /// currentdash op.
        ///
        /// - currentdash array offset
        /// </summary>
        private void OpCurrentDash()
        {
            // Always reports an empty pattern and an offset of 1.
            PsArray pattern = new PsArray(false);
            PdfInteger offset = new PdfInteger(1);

            operandStack.Push(pattern);
            operandStack.Push(offset);
        }

        /// <summary>
        /// setcolorspace op.
        ///
        /// array setcolorspace -
        /// name setcolorspace -
        /// </summary>
        private void OpSetColorSpace()
        {
            // Only validates: for an array form the first element must be a name, and the colour
            // space is not stored.
            IFontObject operand = operandStack.Pop();
            PsArray array;
            switch (operand.Type)
            {
                case PdfObjectType.Array:
                    array = (PsArray)operand;
                    _ = ((PsName)array.GetItem(0)).Value;
                    return;
                case PdfObjectType.Name:
                    _ = ((PsName)operand).Value;
                    return;
                default:
                    throw new Exception("Incorrect using of operator SETCOLORSPACE 'Incorrect parameters'");
            }
        }

        /// <summary>
        /// currentcolorspace op.
        ///
        /// - currentcolorspace array
        /// </summary>
        private void OpCurrentColorSpace()
        {
            // Always reports DeviceGray, pushing its name and then its component count as a real,
            // both taken from ColorSpaceTable.
            PsArray colorSpace = new PsArray(false);

            colorSpace.Add(new PsName(ColorSpaceTable.Name(FontSubtype.DeviceGray)));
            colorSpace.Add(new PdfReal(ColorSpaceTable.ComponentCount(FontSubtype.DeviceGray)));

            operandStack.Push(colorSpace);
        }
        
        /// <summary>
        /// setcolor op.
        /// 
        /// comp1 ... compn setcolor -
        /// gray setcolor -
        /// r g b setcolor -
        /// c m y k setcolor -
        /// index setcolor -
        /// 
        /// Sets the color in the current graphics state.
        /// 
        /// Red - page 546
        /// </summary>
        private void OpSetColor()
        {
            // One component is popped, and it must be a number.
            IFontObject component = operandStack.Pop();
            switch (component.Type)
            {
                case PdfObjectType.Real:
                case PdfObjectType.Integer:
                    // The switch tests the constant DeviceGray, so only that branch runs: the
                    // component is pushed back and consumed by OpSetGray.
                    switch (FontSubtype.DeviceGray)
                    {
                        case FontSubtype.CIEBasedA:
                            break;
                        case FontSubtype.CIEBasedABC:
                            break;
                        case FontSubtype.CIEBasedDEF:
                            break;
                        case FontSubtype.CIEBasedDEFG:
                            break;
                        case FontSubtype.Pattern:
                            break;
                        case FontSubtype.Indexed:
                            break;
                        case FontSubtype.Separation:
                            break;
                        case FontSubtype.DeviceN:
                            break;
                        case FontSubtype.DeviceCMYK:
                            operandStack.Push(component);
                            OpSetCmykColor();
                            break;
                        case FontSubtype.DeviceGray:
                            operandStack.Push(component);
                            OpSetGray();
                            break;
                        case FontSubtype.DeviceRGB:
                            operandStack.Push(component);
                            OpSetRgbColor();
                            break;
                        default:
                            throw new Exception("Incorrect using of operator SETCOLOR");
                    }
                    break;
                default:
                    throw new Exception("Incorrect using of operator SETCOLOR " + "'Incorrect parameters'");
            }
        }

        /// <summary>
        /// currentcolor op.
        /// 
        /// currentcolor comp1 ... compn
        /// 
        /// Returns the color in the current graphics state.
        /// </summary>
        private void OpCurrentColor()
        {
            // Pushes one zero for each DeviceGray component reported by ColorSpaceTable.
            for (int i = 0; i < ColorSpaceTable.ComponentCount(FontSubtype.DeviceGray); i++)
            {
                operandStack.Push(new PdfReal(0));
            }
        }
        
        /// <summary>
        /// setrgbcolor op.
        /// 
        /// r g b setrgbcolor -
        /// </summary>
        private void OpSetRgbColor()
        {
            // b is on top. Each component is clamped with ColorMath.Clamp01 and then discarded.
            double blue = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double green = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double red = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
        }

        /// <summary>
        /// currentrgbcolor op.
        /// 
        /// - currentrgbcolor r g b
        /// </summary>
        private void OpCurrentRgbColor()
        {
            // Reports the same value, ColorMath.FromByte(0), for r, g and b.
            operandStack.Push(new PdfReal(ColorMath.FromByte(0)));
            operandStack.Push(new PdfReal(ColorMath.FromByte(0)));
            operandStack.Push(new PdfReal(ColorMath.FromByte(0)));
        }

        /// <summary>
        /// setcmykcolor op.
        /// 
        /// c m y k setcmykcolor -
        /// </summary>
        private void OpSetCmykColor()
        {
            // k is on top. Each component is clamped and then discarded.
            double black = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double yellow = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double magenta = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double cyan = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
        }

        /// <summary>
        /// currentcmykcolor op.
        /// 
        /// - currentcmykcolor c m y k
        /// </summary>
        private void OpCurrentCmykColor()
        {
            // Always reports zero for all four components.
            double cyan = 0;
            double magenta = 0;
            double yellow = 0;
            double black = 0;
            operandStack.Push(new PdfReal(cyan));
            operandStack.Push(new PdfReal(magenta));
            operandStack.Push(new PdfReal(yellow));
            operandStack.Push(new PdfReal(black));
        }

        /// <summary>
        /// setgray op.
        /// 
        /// gray setgray -
        /// </summary>
        private void OpSetGray()
        {
            // The gray level is clamped and then discarded.
            double gray = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
        }

        /// <summary>
        /// currentgray op.
        /// 
        /// - currentgray gray
        /// </summary>
        private void OpCurrentGray()
        {
            // Always reports zero gray.
            double gray = 0;
            operandStack.Push(new PdfReal(gray));
        }

        /// <summary>
        /// sethsbcolor op.
        /// 
        /// h[0,1] s[0,1] b[0,1] sethsbcolor -
        /// </summary>
        private void OpSetHsbColor()
        {
            // Hue is split into six sectors of width 1/6. In each sector one channel is 1, one is
            // 0 and the third ramps with hue; saturation then blends the channels that are not
            // full toward 1, so saturation 0 makes every channel 1.
            double brightness = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double saturation = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double hue = ColorMath.Clamp01(((INumericObject)operandStack.Pop()).RealValue);
            double red, green, blue;

            if (hue < 1.0 / 6)
            {
                red = 1;
                green = 6 * hue;
                blue = 0;
                green = green * saturation + 1 - saturation;
                blue = blue * saturation + 1 - saturation;
            }
            else if (hue < 2.0 / 6)
            {
                red = 1 - 6 * (hue - 1.0 / 6);
                green = 1;
                blue = 0;
                red = red * saturation + 1 - saturation;
                blue = blue * saturation + 1 - saturation;
            }
            else if (hue < 0.5)
            {
                red = 0;
                green = 1;
                blue = 6 * (hue - 2.0 / 6);
                red = red * saturation + 1 - saturation;
                blue = blue * saturation + 1 - saturation;
            }
            else if (hue < 4.0 / 6)
            {
                red = 0;
                green = 1 - 6 * (hue - 0.5);
                blue = 1;
                red = red * saturation + 1 - saturation;
                green = green * saturation + 1 - saturation;
            }
            else if (hue < 5.0 / 6)
            {
                red = 6 * (hue - 4.0 / 6);
                green = 0;
                blue = 1;
                red = red * saturation + 1 - saturation;
                green = green * saturation + 1 - saturation;
            }
            else
            {
                red = 1;
                green = 0;
                blue = 1 - 6 * (hue - 5.0 / 6);
                green = green * saturation + 1 - saturation;
                blue = blue * saturation + 1 - saturation;
            }

            // Weighted luminance of the saturated colour. When brightness is at or below it, all
            // channels scale by brightness / luminance: pure red has luminance 0.3, so brightness
            // 0.15 gives red 0.5.
            double luminance = 0.3 * red + 0.59 * green + 0.11 * blue;
            double factor = brightness / luminance;
            if (factor <= 1)
            {
                red *= factor;
                green *= factor;
                blue *= factor;
            }
            else if (brightness == 1)
            {
                red = 255;
                green = 255;
                blue = 255;
            }
            else
            {
                // Above the luminance, each channel is pulled toward 1 by the factor (1 -
                // brightness) / (1 - luminance).
                factor = (1 - brightness) / (1 - luminance);
                red = 1 - factor * (1 - red);
                green = 1 - factor * (1 - green);
                blue = 1 - factor * (1 - blue);
            }
        }

        /// <summary>
        /// currenthsbcolor op.
        /// 
        /// - currenthsbcolor h[0,1] s[0,1] b[0,1]
        /// </summary>
        private void OpCurrentHsbColor()
        {
            // Always reports zero for hue, saturation and brightness.
            double hue = 0;
            double saturation = 0;
            double brightness = 0;
            operandStack.Push(new PdfReal(hue));
            operandStack.Push(new PdfReal(saturation));
            operandStack.Push(new PdfReal(brightness));
        }


        /// <summary>
        /// showpage op.
        /// 
        /// any showpage -
        /// </summary>
        private void OpShowPage()
        {
            // Consumes one operand and does nothing else.
            operandStack.Pop();
        }

	    #endregion

	    #region Public methods

		/// <summary>
		/// Parses a PS object.
		/// </summary>
		/// <param name="token">PS object to parse.</param>
		public void Execute(IFontObject token)
		{
			// Dispatches on the object's type; types without a case, such as comments, are
			// dropped.
			switch (token.Type)
			{
				case PdfObjectType.Boolean:
				case PdfObjectType.Integer:
				case PdfObjectType.Real:
				case PdfObjectType.String:
					// Simple values are pushed as clones of the token.
					operandStack.Push(token.Clone());
					break;

				case PdfObjectType.Dictionary:
				case PdfObjectType.Stream:
                    // Dictionaries and streams are pushed as the same object, so later puts and
                    // defs through it are seen by every holder.
                    operandStack.Push(token);
					break;

				case PdfObjectType.Null:
					operandStack.Push(PsNull.Instance);
					break;

				case PdfObjectType.Array:
					PsArray array = (PsArray)token;
                    // An executable array that reaches Execute outside any running procedure is
                    // run at once. One met while a procedure runs (executionDepth above zero) is
                    // pushed, so nested bodies for if, loop or for arrive as operands.
                    if (array.IsExecutable && executionDepth == 0)
                    {
                        ExecuteArray(array);
                    }
                    else
                    {
                        operandStack.Push(array);
                    }
					break;

				case PdfObjectType.Name:
					PsName name = (PsName)token;
					// A name with IsExecutable set is pushed as a new name carrying the true flag.
					// Every other name goes to ExecuteName for operator dispatch or lookup.
					if (name.IsExecutable)
						operandStack.Push(new PsName(name.Value, true));
					else
						ExecuteName(name);
					break;
			}
		}

		/// <summary>
		/// Sets the glyph that receives the path operations.
		/// </summary>
		/// <param name="glyph">Glyph to set.</param>
		public void SetGlyph(GlyphData glyph)
		{
			// Path, bounding-box and width operators write into this glyph. Path operators use it
			// without a null check, while OpSetBBox and OpSetCharWidth skip it when it is null.
			this.glyph = glyph;
        }

        #endregion

	    #region Public properties

		/// <summary>
		/// Gets the encoding vector taken from Comments of PS-program.
		/// </summary>
		/// <returns>Translation table.</returns>
		public Type1FontHeader Comments
		{
			get
			{
				// Built once, on first access, from the collected header comments; parsing
				// finishes in the constructor, so the list is complete by then.
				if (fontHeader == null)
				{
					fontHeader = new Type1FontHeader(headerComments);
				}

				return fontHeader;
			}
		}

		/// <summary>
		/// Gets the dictionary of current font family.
		/// </summary>
		/// <returns>Dictionary with font info.</returns>
		public PsDictionary CurrentFont()
		{
			// The Font category of the resource store is filled by definefont and by
			// defineresource with category Font.
			PsDictionary fonts = resources["Font"] as PsDictionary;

			if (fonts != null)
			{
				// Takes only the first key enumerated from the Font category and returns its
				// dictionary. If that category exists but is empty, the category dictionary itself
				// is returned.
				foreach (PsName key in fonts.Keys)
				{
					fonts = (PsDictionary)fonts[key];
					break;
				}

				return fonts;
			}

			// With no Font category, the top operand is returned without popping. It must be a
			// dictionary or the cast throws, and an empty stack throws InvalidOperationException.
			return (PsDictionary)operandStack.Peek();
		}

	    #endregion
    }
}
