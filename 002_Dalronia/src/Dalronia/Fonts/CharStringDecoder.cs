/*
 * Runs a glyph charstring as a small stack machine: Execute scans the bytes, lets the subclass's
 * ReadNumber decode each operand onto operandStack, and sends each operator byte to a handler
 * registered in InitializeOperators. Handlers mostly take operands from the bottom of the stack,
 * draw into the shared GlyphData path, count hints, or run subroutines and component glyphs as
 * child decoders obtained through IGlyphMetrics. Child decoders share the caller's path, stacks
 * and call depth. The first stack-clearing operator may take one extra bottom operand as the side
 * bearing, tracked by widthPending. DecodeOperators lists the program as text, and its tree
 * overload re-runs it on a scratch path to map tree nodes to path segment ranges.
 */
using CharStringType = Dalronia.Fonts.CharStringType;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Dalronia.Collections;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Interprets glyph charstrings and draws their outlines.
	/// </summary>
	internal abstract class CharStringDecoder
	{
		/// <summary>
		/// Passed on to IGlyphMetrics.GetLocalSubr so local subroutines are looked up in the set
		/// chosen at construction.
		/// </summary>
		private int subroutineIndex; //Number subroutine
		/// <summary>
		/// Read cursor into data; it is never reset by Execute, so a second Execute on the same
		/// decoder resumes where the first stopped and does nothing once the end is reached.
		/// </summary>
		protected int position = 0;//Current char pos in data
		/// <summary>
		/// Running stem count; HintMask sizes its mask from it, and Return copies it back to the
		/// calling decoder.
		/// </summary>
		private int hintCount; //Hints number
		protected byte[] data = null;//Charstring buffer
		
		/// <summary>
		/// True until the first operator that may carry a leading width operand runs; that operator
		/// clears it whether or not a width was present.
		/// </summary>
		private bool widthPending = true; //Can delete first value of stack
		/// <summary>
		/// When true, width-handling operators return before drawing and Execute stops once
		/// widthPending is false.
		/// </summary>
		private bool hasFlex = false; //Charstring has flex feature

		/// <summary>
		/// Decoder that called this one as a subroutine; null for a top-level glyph.
		/// </summary>
		private CharStringDecoder parent = null; //Previous charstring
		/// <summary>
		/// Top-level decoders start at 0 and each subroutine child adds 1; CallSubroutine and
		/// CallGlobalSubroutine refuse to call once this reaches MaxCallDepth.
		/// </summary>
		private int callDepth = 0; //Subroutine nesting level
		private const int MaxCallDepth = 10; //Subroutine nesting limit of the charstring format

		/// <summary>
		/// One text line per executed operator while analyzing; shared with child decoders so
		/// subroutine operators land in the same list.
		/// </summary>
		private List<string> operatorLines = null;
		private bool analyzing = false; //Charstring analysing
		/// <summary>
		/// Index of the first path segment not yet attributed to an operator during analysis.
		/// </summary>
		private int pathOffset = 0; //Offset in draw list
		/// <summary>
		/// Collection that receives a node per executed operator; a child decoder uses the Nodes of
		/// its caller's last node, so subroutine operators nest under the call.
		/// </summary>
		private TreeNodeCollection treeNodes; //Charstring tree
		/// <summary>
		/// X is the first and Y the last path segment index produced by the operator behind each
		/// node.
		/// </summary>
		private Dictionary<TreeNode, Point> nodeOffsets = new Dictionary<TreeNode, Point>(); //CharString treenode / start and end offset in path list

		internal IGlyphMetrics charStrings = null;//Source of subroutines and glyph charstrings
		protected GlyphData path = null;//Drawing graphics path
		/// <summary>
		/// The value (-1, 0) marks it as not yet set; SideBearingPoint runs the program when it
		/// still holds that value.
		/// </summary>
		protected Point sideBearing = new Point(-1, 0);//Side bearing of the glyph

		protected Point currentPoint = new Point(0, 0);//Side bearing point set by hsbw/sbw

		#region !! Operators !!

		protected delegate void OperatorHandler();
		/// <summary>
		/// One handler per operator, bound to this instance; ExecuteOperator looks handlers up by
		/// the decoded operator code.
		/// </summary>
		protected Dictionary<CffTables.CharStringOperator, CharStringDecoder.OperatorHandler> operatorHandlers = new Dictionary<CffTables.CharStringOperator, CharStringDecoder.OperatorHandler>();
		
		/// <summary>
		/// Initial capacity of the operand stack.
		/// </summary>
		protected static readonly int StackCapacity = 48;
		protected Dalronia.Collections.OperandStack<double> operandStack = new OperandStack<double>(StackCapacity);
		/// <summary>
		/// Holds values passed between CALLOTHERSUBR and the Pop operator, and the points gathered
		/// for flex.
		/// </summary>
		protected OperandStack<double> transientStack = new OperandStack<double>();
		/// <summary>
		/// Backing store for Put and Get, keyed by the numeric index popped from the stack.
		/// </summary>
		protected Dictionary<double, double> storage = new Dictionary<double, double>();
        
		#region Arithmetic
		
		protected void Abs()
		{
			operandStack.Push(Math.Abs(operandStack.Pop()));
		}

		/// <summary>
		/// Pops the top two operands and pushes their sum.
		/// </summary>
		protected void Add()
		{
			operandStack.Push(operandStack.Pop() + operandStack.Pop());
		}

		/// <summary>
		/// Takes the top as the right operand: stack a b leaves a - b, e.g. 10 3 leaves 7.
		/// </summary>
		protected void Subtract()
		{
			double operand = operandStack.Pop();
			operandStack.Push(operandStack.Pop() - operand);
		}

		/// <summary>
		/// Stack a b leaves a / b, e.g. 12 4 leaves 3; doubles are used, so 1 2 leaves 0.5.
		/// </summary>
		protected void Divide()
		{
			double operand = operandStack.Pop();
			operandStack.Push(operandStack.Pop() / operand);
		}

		protected void NoOperation()
		{
		}

		protected void Negate()
		{
			operandStack.Push(- operandStack.Pop());
		}

		/// <summary>
		/// Pops two operands and pushes 1 if they are equal, otherwise 0.
		/// </summary>
		protected void Equal()
		{
			if (operandStack.Pop() == operandStack.Pop())
				operandStack.Push(1);
			else
				operandStack.Push(0);
		}

		/// <summary>
		/// The top operand is the routine number and the one below it the count of arguments still
		/// on the stack; a negative number or a count larger than the remaining stack throws before
		/// anything is run.
		/// </summary>
		protected void InvokeOtherSubroutine()
		{
			int subroutine = (int)operandStack.Pop();
			int argumentCount = (int)operandStack.Pop();

			if (subroutine < 0 || argumentCount > operandStack.Count)
				throw new Exception("Incorrect using of operator CALLOTHERSUBR");

			CallOtherSubroutine((OtherSubroutineId)subroutine, argumentCount);
		}

		/// <summary>
		/// Routine numbers handled by CallOtherSubroutine; 0-3 have behavior, 14-28 are accepted
		/// and ignored, and any other number goes to the default branch.
		/// </summary>
		private enum OtherSubroutineId
		{
			FlexEnd = 0,
			FlexStart = 1,
			FlexPoint = 2,
			HintReplacement = 3,
			Reserved14 = 14,
			Reserved15 = 15,
			Reserved16 = 16,
			Reserved17 = 17,
			Reserved18 = 18,
			Reserved19 = 19,
			Reserved20 = 20,
			Reserved21 = 21,
			Reserved22 = 22,
			Reserved23 = 23,
			Reserved24 = 24,
			Reserved25 = 25,
			Reserved26 = 26,
			Reserved27 = 27,
			Reserved28 = 28,
		}

		/// <summary>
		/// Moves the top of transientStack onto the operand stack, e.g. to retrieve values left
		/// there by CallOtherSubroutine.
		/// </summary>
		protected void PopTransient()
		{
			operandStack.Push(transientStack.Pop());
		}

		protected void Pop()
		{
			operandStack.Pop();
		}

		/// <summary>
		/// Stack value key stores value under key; the key is the top operand.
		/// </summary>
		protected void Store()
		{
			double key = operandStack.Pop();
			double value = operandStack.Pop();
			storage[key] = value;
		}

		/// <summary>
		/// Replaces the top operand (a key) with the value stored by Store; a key never stored
		/// makes the dictionary lookup throw.
		/// </summary>
		protected void Load()
		{
			operandStack.Push(storage[operandStack.Pop()]);
		}

		/// <summary>
		/// Stack s1 s2 v1 v2 leaves s1 when v1 &lt;= v2, otherwise s2; e.g. 5 9 3 4 leaves 5.
		/// </summary>
		protected void IfElse()
		{
			double v2 = operandStack.Pop();
			double v1 = operandStack.Pop();
			double s2 = operandStack.Pop();
			double s1 = operandStack.Pop();
			if (v1 <= v2)
				operandStack.Push(s1);
			else
				operandStack.Push(s2);
		}

		/// <summary>
		/// NextDouble is in [0, 1), so the pushed value lies in (0, 1]; a new Random is created on
		/// every call.
		/// </summary>
		protected void RandomNumber()
		{
			Random random = new Random();
			operandStack.Push(1 - random.NextDouble());
		}

		protected void Multiply()
		{
			operandStack.Push(operandStack.Pop() * operandStack.Pop());
		}

		protected void SquareRoot()
		{
			operandStack.Push(Math.Sqrt(operandStack.Pop()));
		}

		/// <summary>
		/// Pushes a copy of the top operand.
		/// </summary>
		protected void PushStackTop()
		{
			operandStack.Push(operandStack.Top);
		}

		protected void Exchange()
		{
			double first = operandStack.Pop();
			double second = operandStack.Pop();
			operandStack.Push(first);
			operandStack.Push(second);
		}

		/// <summary>
		/// Index 0 copies the top, 1 the one below it, and so on, counted after the index itself
		/// has been popped: stack 5 7 9 with index 2 leaves 5 7 9 5. A negative index duplicates
		/// the top; an index at or beyond the stack size throws.
		/// </summary>
		protected void CopyIndexed()
		{
			int index = (int)operandStack.Pop();
			if (index < 0)
			{
				operandStack.Push(operandStack.Top); //Repeat last value
				return;
			}
			if (index >= operandStack.Count)
				throw new Exception("Incorrect using of INDEX operation");
			operandStack.Push(operandStack[operandStack.Count - 1 - index]);
		}
		
		/// <summary>
		/// Stack ... v1..vN N J rotates the N values J places: a b c 3 1 becomes c a b, a b c 3 -1
		/// becomes b c a, and J = 0 or a multiple of N leaves them as they were; N = 0 does nothing
		/// and a negative N throws.
		/// </summary>
		protected void Roll()
		{
			int shift = (int)operandStack.Pop();
			int count = (int)operandStack.Pop();
			
			if (count < 0) throw new Exception("Incorrect using of ROLL operator");
			if (count == 0) return;
			
			// Reduces the shift into [0, count) so the index formula below never goes negative; -1
			// with count 3 becomes 2.
			shift %= count;
			
			if (shift < 0)
				shift += count;
			
			// After this loop buffer[0] holds the old top and buffer[count-1] the deepest of the
			// rolled values.
			OperandStack<double> buffer = new OperandStack<double>(count);
			
			for (int i = 0; i < count;i++)
				buffer.Push(operandStack.Pop());

			// Tracing count 3, shift 1 with buffer c b a: i = 1 takes index 0 (c), i = 2 index 2
			// (a), i = 3 index 1 (b), giving c a b from bottom to top.
			for (int i = 1; i <= count;i++)
				operandStack.Push(buffer[(shift - i + count) % count]);
		}
		#endregion

		#region Drawing

		/// <summary>
		/// Arguments are evaluated left to right, so the top operand becomes x and the one below it
		/// y; the whole stack is then cleared.
		/// </summary>
		protected void MoveToAbsolute()
		{
			path.MoveTo((int)operandStack.Pop(), (int)operandStack.Pop());
			operandStack.Clear();
		}
		
		/// <summary>
		/// Reads 7 operands from the bottom: dx1 dx2 dy2 dx3 dx4 dx5 dx6. The missing dy values are
		/// 0 except dy5, which is -dy2 so the end is at the starting height, and the flex depth is
		/// fixed at 50.
		/// </summary>
		protected void FlexSimple()
		{
			int dx1 = (int)operandStack.PopBottom();
			int dy1 = 0;
			int dx2 = (int)operandStack.PopBottom();
			int dy2 = (int)operandStack.PopBottom();
			int dx3 = (int)operandStack.PopBottom();
			int dy3 = 0;
			int dx4 = (int)operandStack.PopBottom();
			int dy4 = 0;
			int dx5 = (int)operandStack.PopBottom();
			int dy5 = -dy2;
			int dx6 = (int)operandStack.PopBottom();
			int dy6 = 0;
			int fd = 50;
			path.Flex(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, dx6, dy6, fd);
			operandStack.Clear();
		}

		/// <summary>
		/// Reads all 13 operands from the bottom: six dx/dy pairs followed by the flex depth.
		/// </summary>
		protected void FlexComplete()
		{
			int dx1 = (int)operandStack.PopBottom();
			int dy1 = (int)operandStack.PopBottom();
			int dx2 = (int)operandStack.PopBottom();
			int dy2 = (int)operandStack.PopBottom();
			int dx3 = (int)operandStack.PopBottom();
			int dy3 = (int)operandStack.PopBottom();
			int dx4 = (int)operandStack.PopBottom();
			int dy4 = (int)operandStack.PopBottom();
			int dx5 = (int)operandStack.PopBottom();
			int dy5 = (int)operandStack.PopBottom();
			int dx6 = (int)operandStack.PopBottom();
			int dy6 = (int)operandStack.PopBottom();
			int fd = (int)operandStack.PopBottom();
			path.Flex(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, dx6, dy6, fd);
			operandStack.Clear();
		}

		/// <summary>
		/// Reads 9 operands from the bottom; dy3 and dy4 are 0, and dy6 is chosen so the six dy
		/// values sum to zero, e.g. dy1 = 10, dy2 = 5, dy5 = -3 gives dy6 = -12.
		/// </summary>
		protected void FlexHorizontalCurve()
		{
			int dx1 = (int)operandStack.PopBottom();
			int dy1 = (int)operandStack.PopBottom();
			int dx2 = (int)operandStack.PopBottom();
			int dy2 = (int)operandStack.PopBottom();
			int dx3 = (int)operandStack.PopBottom();
			int dy3 = 0;
			int dx4 = (int)operandStack.PopBottom();
			int dy4 = 0;
			int dx5 = (int)operandStack.PopBottom();
			int dy5 = (int)operandStack.PopBottom();
			int dx6 = (int)operandStack.PopBottom();
			int dy6 = -dy1 - dy2 - dy5;
			int fd = 50;
			path.Flex(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, dx6, dy6, fd);
			operandStack.Clear();
		}
		
		/// <summary>
		/// Reads five dx/dy pairs plus one final operand, whose axis depends on which total
		/// movement is larger.
		/// </summary>
		protected void FlexSelectOrientation()
		{
			int dx1 = (int)operandStack.PopBottom();
			int dy1 = (int)operandStack.PopBottom();
			int dx2 = (int)operandStack.PopBottom();
			int dy2 = (int)operandStack.PopBottom();
			int dx3 = (int)operandStack.PopBottom();
			int dy3 = (int)operandStack.PopBottom();
			int dx4 = (int)operandStack.PopBottom();
			int dy4 = (int)operandStack.PopBottom();
			int dx5 = (int)operandStack.PopBottom();
			int dy5 = (int)operandStack.PopBottom();
			
			int dx = dx1 + dx2 + dx3 + dx4 + dx5;
			int dy = dy1 + dy2 + dy3 + dy4 + dy5;
			
			// With sums dx = 100 and dy = 10 the last operand is dx6 and dy6 = -10, returning to
			// the start height; when |dy| >= |dx| the last operand is dy6 and dx6 = -dx instead.
			if (Math.Abs(dx) > Math.Abs(dy))
				path.Flex(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, (int)operandStack.PopBottom(), -dy, 50);
			else
				path.Flex(dx1, dy1, dx2, dy2, dx3, dy3, dx4, dy4, dx5, dy5, -dx, (int)operandStack.PopBottom(), 50);
			operandStack.Clear();
		}

		#region Stem

		/// <summary>
		/// Delegates to AddStems with StemKind.Vertical, whose coordinates start from
		/// currentPoint.Y.
		/// </summary>
		protected void HorizontalStem()
		{
			AddStems(StemKind.Vertical);
		}
		
		/// <summary>
		/// Delegates to AddStems with StemKind.Horizontal2, whose coordinates start from
		/// currentPoint.X.
		/// </summary>
		protected void VerticalStem()
		{
			AddStems(StemKind.Horizontal2);
		}
		
		#endregion

		#region Move
		
		/// <summary>
		/// With a width still possible, more than one operand means the bottom one is the side
		/// bearing; the remaining bottom operand is the vertical offset of the new subpath.
		/// </summary>
		protected void VerticalMoveTo()
		{
			if (widthPending)
			{
				widthPending = false;
				if (operandStack.Count > 1)
					SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
				
				if (hasFlex)
					return;
			}

			// Closes the current contour before starting a new one.
			path.ClosePath();
			path.RelativeMoveTo(0, (int)operandStack.PopBottom());
			operandStack.Clear();
		}

		/// <summary>
		/// Consumes dx/dy pairs from the bottom; an odd leftover operand is dropped by the final
		/// Clear.
		/// </summary>
		protected void RelativeLineTo()
		{
			int count = operandStack.Count / 2, dy, dx;
			for (int i = 0; i < count; i++)
			{
				dx = (int)operandStack.PopBottom();
				dy = (int)operandStack.PopBottom();
				path.RelativeLineTo(dx, dy);
			}
			operandStack.Clear();
		}

		/// <summary>
		/// Alternates horizontal and vertical lines starting horizontally until the stack is empty,
		/// so 30 40 50 draws right 30, up 40, right 50.
		/// </summary>
		protected void HorizontalVerticalLines()
		{
			while (!operandStack.Empty)
			{
				path.RelativeLineTo((int)operandStack.PopBottom(), 0);
				if (!operandStack.Empty)
					path.RelativeLineTo(0, (int)operandStack.PopBottom());
			}
		}

		/// <summary>
		/// Same as HorizontalVerticalLines but the first line is vertical.
		/// </summary>
		protected void VerticalHorizontalLines()
		{
			while (!operandStack.Empty)
			{
				path.RelativeLineTo(0, (int)operandStack.PopBottom());
				if (!operandStack.Empty)
					path.RelativeLineTo((int)operandStack.PopBottom(), 0);
			}
		}

		/// <summary>
		/// Draws one curve per six operands; a remainder of fewer than six is dropped by Clear.
		/// </summary>
		protected void CurveToSequence()
		{
			int count = operandStack.Count / 6, dxa, dya, dxb, dyb, dxc, dyc;
			for (int i = 0; i < count; i++)
			{
				dxa = (int)operandStack.PopBottom();
				dya = (int)operandStack.PopBottom();
				dxb = (int)operandStack.PopBottom();
				dyb = (int)operandStack.PopBottom();
				dxc = (int)operandStack.PopBottom();
				dyc = (int)operandStack.PopBottom();
				path.RelativeCurveTo(dxa, dya, dxb, dyb, dxc, dyc);
			}
			operandStack.Clear();
		}

		protected void ClosePath()
		{
			path.ClosePath();
		}
		#endregion
		
		#region Subroutines
		/// <summary>
		/// The local subroutine runs as a child decoder with its own data but the caller's path and
		/// stacks, so results it pushes are visible here when it finishes.
		/// </summary>
		protected void CallSubroutine()
		{
			int index = (int)operandStack.Pop();
			if (callDepth >= MaxCallDepth)
				throw new Exception("Incorrect using of operator CALLSUBR");
			// Passing null to Execute keeps the path the child took over from this decoder.
			charStrings.GetLocalSubr(index, subroutineIndex, this).Execute(null);
		}
			
		#endregion
			
		#region Hints
		/// <summary>
		/// Bound to Return; copies the subroutine's hint count up so stems declared inside a
		/// subroutine are counted by the caller. It relies on parent being set, which only the
		/// subroutine constructor does.
		/// </summary>
		protected void PropagateHintCount()
		{
			parent.hintCount = hintCount;
		}
		#endregion

		#region Other
		/// <summary>
		/// Bottom operand becomes currentPoint.X and the next becomes the side bearing; the path
		/// then moves by currentPoint.
		/// </summary>
		protected void HorizontalSideBearingMove()
		{
			currentPoint.X = (int)operandStack.PopBottom();
			currentPoint.Y = 0;
			SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
			widthPending = false;
			if (hasFlex)
				return;
			path.RelativeMoveTo(currentPoint.X, currentPoint.Y);
			operandStack.Clear();
		}
		#endregion
		#endregion
		/// <summary>
		/// Bound to EndChar. With a width still possible, an odd count or a count of 1-3 means the
		/// bottom operand is the side bearing: 5 operands lose one and leave 4, 4 operands are
		/// kept.
		/// </summary>
		protected void CompositeGlyph()
		{
			if (widthPending)
			{
				widthPending = false;
				if ((operandStack.Count > 0 && operandStack.Count < 4) || operandStack.Count % 2 == 1)
					SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
				if (hasFlex)
					return;
			}
			// Four remaining operands describe a component glyph: offsets adx, ady, then the base
			// and accent codes resolved through IGlyphMetrics.
			if (operandStack.Count >= 4)
			{
				int adx = (int)operandStack.PopBottom();
				int ady = (int)operandStack.PopBottom();
				int baseCode = (int)operandStack.PopBottom();
				int accentCode = (int)operandStack.PopBottom();
				CharStringDecoder baseGlyph = charStrings.GetCharStringByCode(baseCode);
				// Undoes the move made for this glyph's own currentPoint so the base glyph's
				// program starts from its own origin.
				path.RelativeMoveTo(-currentPoint.X, -currentPoint.Y);
				baseGlyph.Execute(path);
				CharStringDecoder accentGlyph = charStrings.GetCharStringByCode(accentCode);
				// Places the accent with an absolute move at its offset plus currentPoint, e.g.
				// adx 200 with currentPoint.X 30 gives x 230.
				path.MoveTo(adx + currentPoint.X, ady + currentPoint.Y);
				accentGlyph.Execute(path);
			}
			path.ClosePath();
			operandStack.Clear();
		}
		protected void DotSection()
		{
			//Deprecated
		}
		/// <summary>
		/// Delegates to AddStems with StemKind.HorizontalPairs, which starts coordinates at 0.
		/// </summary>
		protected void HorizontalStemPair()
		{
			AddStems(StemKind.HorizontalPairs);
		}
		/// <summary>
		/// Operands still on the stack before a mask are counted as extra stems through AddStems.
		/// </summary>
		protected void HintMask()
		{
			if (operandStack.Count != 0)
				AddStems(StemKind.Horizontal2);
			// One mask byte covers eight stems, rounded up: 10 stems need 2 bytes, 8 need 1, and 0
			// stems read no bytes.
			byte maskBytes = (byte)Math.Ceiling(hintCount / 8.0);
			int i;
			for (i = 0; i < maskBytes; i++)
			{
				if (position >= data.Length)
					throw new Exception("Incorrect Charstring");
				// Mask bytes are raw data, not encoded numbers, so they are pushed directly and
				// position advanced by one each; running past the data throws.
				PushNumber(data[position]);
				position++;
			}
			// Draining every operand into the mask array leaves the operand stack empty for the
			// next operator.
			int count = operandStack.Count;
			byte[] mask = new byte[count];
			for (int j = 0; j < count; j++)
				mask[j] = (byte)operandStack.PopBottom();
		}
		/// <summary>
		/// Bound to CntrMask and handled the same way as HintMask.
		/// </summary>
		protected void HintMaskDefault()
		{
			HintMask();
		}
		/// <summary>
		/// With a width still possible, more than two operands means the bottom one is the side
		/// bearing; the next two are dx and dy of the new subpath start.
		/// </summary>
		protected void RelativeMoveTo()
		{
			if (widthPending)
			{
				widthPending = false;
				if (operandStack.Count > 2)
					SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
				if (hasFlex)
					return;
			}
			path.ClosePath();
			path.RelativeMoveTo((int)operandStack.PopBottom(), (int)operandStack.PopBottom());
			operandStack.Clear();
		}
		/// <summary>
		/// With a width still possible, more than one operand means the bottom one is the side
		/// bearing; the next is the horizontal offset of the new subpath.
		/// </summary>
		protected void HorizontalMoveTo()
		{
			if (widthPending)
			{
				widthPending = false;
				if (operandStack.Count > 1)
					SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
				if (hasFlex)
					return;
			}
			path.ClosePath();
			path.RelativeMoveTo((int)operandStack.PopBottom(), 0);
			operandStack.Clear();
		}
		/// <summary>
		/// Delegates to AddStems with StemKind.VerticalPairs, which starts coordinates at 0.
		/// </summary>
		protected void VerticalStemPair()
		{
			AddStems(StemKind.VerticalPairs);
		}
		/// <summary>
		/// All but the last two operands form six-value curves and the final pair is a line: 8
		/// operands give one curve and one line, 14 give two curves and one line.
		/// </summary>
		protected void CurveAndMove()
		{
			int count = (operandStack.Count - 2) / 6, i;
			
			int dxa = 0, dya = 0, dxb = 0, dyb = 0, dxc = 0, dyc = 0;
			
			for (i = 0; i < count; i++)
			{
				dxa = (int)operandStack.PopBottom();
				dya = (int)operandStack.PopBottom();
				dxb = (int)operandStack.PopBottom();
				dyb = (int)operandStack.PopBottom();
				dxc = (int)operandStack.PopBottom();
				dyc = (int)operandStack.PopBottom();
				path.RelativeCurveTo(dxa, dya, dxb, dyb, dxc, dyc);
			}
			path.RelativeLineTo((int)operandStack.PopBottom(), (int)operandStack.PopBottom());
			operandStack.Clear();
		}
		/// <summary>
		/// All but the last six operands form line pairs and the final six a curve: 10 operands
		/// give two lines and one curve.
		/// </summary>
		protected void LinesThenCurve()
		{
			int dxa, dya, dxb, dyb, dxc, dyc;
			for (int lineCount = (operandStack.Count - 6) / 2, i = 0; i < lineCount; i++)
				path.RelativeLineTo((int)operandStack.PopBottom(), (int)operandStack.PopBottom());
			dxa = (int)operandStack.PopBottom();
			dya = (int)operandStack.PopBottom();
			dxb = (int)operandStack.PopBottom();
			dyb = (int)operandStack.PopBottom();
			dxc = (int)operandStack.PopBottom();
			dyc = (int)operandStack.PopBottom();
			path.RelativeCurveTo(dxa, dya, dxb, dyb, dxc, dyc);
			operandStack.Clear();
		}
		/// <summary>
		/// An odd count means the first operand is an extra dxa for the first curve, whose dxc is
		/// 0; every group of four then draws a curve with dxa and dxc set to 0.
		/// </summary>
		protected void VerticalHorizontalCurve()
		{
			if (operandStack.Count % 2 == 1)
				path.RelativeCurveTo((int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), 0, (int)operandStack.PopBottom());
			for (; operandStack.Count >= 4; )
				path.RelativeCurveTo(0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), 0, (int)operandStack.PopBottom());
			operandStack.Clear();
		}
		/// <summary>
		/// An odd count means the first operand is an extra dy1 for the first curve; every curve
		/// ends with dyc 0, and groups of four use dya 0.
		/// </summary>
		protected void HorizontalVerticalCurve()
		{
			if (operandStack.Count % 2 == 1)
			{
				int dy1 = (int)operandStack.PopBottom();
				path.RelativeCurveTo((int)operandStack.PopBottom(), dy1, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), 0);
			}
			for (; operandStack.Count >= 4; )
				path.RelativeCurveTo((int)operandStack.PopBottom(), 0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), 0);
			operandStack.Clear();
		}
		/// <summary>
		/// Global subroutines run like local ones but are looked up without a subroutine set index.
		/// </summary>
		protected void CallGlobalSubroutine()
		{
			int index = (int)operandStack.Pop();
			if (callDepth >= MaxCallDepth)
				throw new Exception("Incorrect using of operator CALLGSUBR");
			charStrings.GetGlobalSubr(index, this).Execute(null);
		}
		/// <summary>
		/// Alternates a curve starting vertically (dxa 0) with one starting horizontally (dya 0)
		/// while four or more operands remain.
		/// </summary>
		protected void HorizontalVerticalCurves()
		{
			while (operandStack.Count >= 4)
			{
				int dyf;
				int dya4 = 0;
				// When exactly five operands remain, the top one is taken first as the extra last
				// coordinate; here it becomes dyc of the vertical-start curve.
				if (operandStack.Count == 5)
					dya4 = (int)operandStack.Pop();
				path.RelativeCurveTo(0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), dya4);
				if (operandStack.Count >= 4)
				{
					dyf = 0;
					// For the horizontal-start curve the extra top operand is passed as dxc, and
					// the last bottom operand as dyc.
					if (operandStack.Count == 5)
						dyf = (int)operandStack.Pop();
					path.RelativeCurveTo((int)operandStack.PopBottom(), 0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), dyf, (int)operandStack.PopBottom());
				}
			}
			operandStack.Clear();
		}
		/// <summary>
		/// Same alternation as HorizontalVerticalCurves but starting with the horizontal-start
		/// curve; 9 operands give two curves, the second using the top operand as its extra
		/// coordinate.
		/// </summary>
		protected void VerticalHorizontalCurves()
		{
			while (operandStack.Count >= 4)
			{
				int dyf = 0;
				if (operandStack.Count == 5)
					dyf = (int)operandStack.Pop();
				path.RelativeCurveTo((int)operandStack.PopBottom(), 0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), dyf, (int)operandStack.PopBottom());
				if (operandStack.Count >= 4)
				{
					int dya4 = 0;
					if (operandStack.Count == 5)
						dya4 = (int)operandStack.Pop();
					path.RelativeCurveTo(0, (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), (int)operandStack.PopBottom(), dya4);
				}
			}
			operandStack.Clear();
		}
		protected void ClearStack()
		{
			operandStack.Clear();
		}
		/// <summary>
		/// Consumes three edge/width pairs, six operands in all, counts them as three stems and
		/// clears whatever remains.
		/// </summary>
		protected void SkipStemsX()
		{
			for (int i = 0; i < 3; i++)
			{
				int origin = currentPoint.X;
				int edge = (int)operandStack.PopBottom();
				int width = (int)operandStack.PopBottom();
			}
			hintCount += 3;
			operandStack.Clear();
		}
		/// <summary>
		/// Same as SkipStemsX for the y axis: six operands, three stems, stack cleared.
		/// </summary>
		protected void SkipStemsY()
		{
			for (int i = 0; i < 3; i++)
			{
				int origin = currentPoint.Y;
				int edge = (int)operandStack.PopBottom();
				int width = (int)operandStack.PopBottom();
			}
			hintCount += 3;
			operandStack.Clear();
		}
        
		#region (Seldom used) suported operators
		/// <summary>
		/// Pushes 1 only when both tested operands are nonzero, otherwise 0.
		/// </summary>
		protected void LogicalAnd()
		{
			if (operandStack.Pop() == 0 || operandStack.Pop() == 0)
				operandStack.Push(0);
			else
				operandStack.Push(1);
		}
		/// <summary>
		/// Pushes 1 for a zero operand and 0 for any other value.
		/// </summary>
		protected void LogicalNot()
		{
			if (operandStack.Pop() == 0)
				operandStack.Push(1);
			else
				operandStack.Push(0);
		}
		/// <summary>
		/// Pushes 1 when a tested operand is nonzero, otherwise 0.
		/// </summary>
		protected void LogicalOr()
		{
			if (operandStack.Pop() != 0 || operandStack.Pop() != 0)
				operandStack.Push(1);
			else
				operandStack.Push(0);
		}
		/// <summary>
		/// Reads four operands from the bottom: the first two become currentPoint, the fourth
		/// becomes the side bearing X and the third its Y; the path then moves by currentPoint.
		/// </summary>
		protected void SetSideBearingAndPoint()
		{
			currentPoint.X = (int)operandStack.PopBottom();
			currentPoint.Y = (int)operandStack.PopBottom();
			int wx = (int)operandStack.PopBottom();
			SetSideBearing(new Point((int)operandStack.PopBottom(), wx));
			widthPending = false;
			if (hasFlex)
				return;
			path.RelativeMoveTo(currentPoint.X, currentPoint.Y);
			operandStack.Clear();
		}
		protected void ReservedOperator()
		{
			//Not realized. Deprecated
		}
		/// <summary>
		/// Reads five operands from the bottom: asb, adx, ady, base code, accent code. Unlike
		/// CompositeGlyph it neither closes the path nor clears the stack.
		/// </summary>
		protected void AccentedGlyph()
		{
			int asb = (int)operandStack.PopBottom();
			int adx = (int)operandStack.PopBottom();
			int ady = (int)operandStack.PopBottom();
			int baseCode = (int)operandStack.PopBottom();
			int accentCode = (int)operandStack.PopBottom();
			CharStringDecoder baseGlyph = charStrings.GetCharStringByCode(baseCode);
			path.RelativeMoveTo(-currentPoint.X, -currentPoint.Y);
			baseGlyph.Execute(path);
			CharStringDecoder accentGlyph = charStrings.GetCharStringByCode(accentCode);
			// The accent's x also subtracts asb, e.g. adx 200, currentPoint.X 30, asb 10 gives x
			// 220.
			path.MoveTo(adx + currentPoint.X - asb, ady + currentPoint.Y);
			accentGlyph.Execute(path);
		}
		#endregion
		#endregion
		private void AppendOperand(StringBuilder line, double value)
		{
			line.Append(value.ToString() + " ");
		}
		/// <summary>
		/// Turns an operator code back into its CharStringOperator enum name; a code without a
		/// named member prints as its number.
		/// </summary>
		private string GetOperatorName(int code)
		{
			return ((CffTables.CharStringOperator)code).ToString();
		}
		/// <summary>
		/// During analysis a text line of the operator name followed by the current operands is
		/// recorded before the handler consumes them.
		/// </summary>
		protected void ExecuteOperator(int code)
		{
			if (analyzing)
			{
				StringBuilder s = new StringBuilder();
				for (int i = 0; i < operandStack.Count; i++)
					AppendOperand(s, operandStack[i]);
				operatorLines.Add(GetOperatorName(code) + " " + s.ToString());
				if (treeNodes != null)
					treeNodes.Add(operatorLines[(operatorLines.Count - 1)]);
			}
			OperatorHandler handler = operatorHandlers[(CffTables.CharStringOperator)code];
			if (handler == null)
				throw new Exception("Incorrect Charstring");
			// Any child decoder created by the handler runs to its end inside this call, so its
			// segments count toward this operator's range.
			handler.Invoke();
			if (analyzing)
			{
				// Records which segments this operator added: with 3 segments before and 2 added
				// the node maps to (3, 4) and pathOffset becomes 5; an operator that draws nothing
				// maps to an end index below its start.
				nodeOffsets[treeNodes[treeNodes.Count - 1]] = new Point(pathOffset, path.Segments.Count - 1);
				pathOffset = path.Segments.Count;
			}
		}
		protected void PushNumber(double value)
		{
			operandStack.Push(value);
		}
		/// <summary>
		/// With a width still possible, an odd operand count means the bottom one is the side
		/// bearing, so 5 operands give one width and two stems.
		/// </summary>
		private void AddStems(StemKind kind)
		{
			if (widthPending)
			{
				widthPending = false;
				if (operandStack.Count % 2 == 1)
					SetSideBearing(new Point((int)operandStack.PopBottom(), 0));
				if (hasFlex)
					return;
			}
			// Only whole edge/width pairs count as stems; the stack is not cleared here, so an odd
			// leftover stays for the next operator.
			int stemCount = operandStack.Count / 2;
			hintCount += stemCount;

			int coordinate = 0;

			// Vertical starts from currentPoint.Y, Horizontal2 from currentPoint.X, and the pair
			// kinds start from 0.
			if (kind == StemKind.Vertical)
				coordinate = currentPoint.Y;
			if (kind == StemKind.Horizontal2)
				coordinate = currentPoint.X;

			for (int i = 0; i < stemCount; i++)
			{
				int edge = (int)operandStack.PopBottom();
				int width = (int)operandStack.PopBottom();
				coordinate += edge;
				coordinate += width;
			}
		}
		/// <summary>
		/// Keeps the value for SideBearingPoint and forwards the x part to the path when one is
		/// attached.
		/// </summary>
		private void SetSideBearing(Point point)
		{
			sideBearing = point;
			if (path != null)
				path.SetSideBearing(point.X);
		}

		private enum StemKind
		{
			Vertical = 0,
			Horizontal2,
			HorizontalPairs,
			VerticalPairs
		}
		
		/// <summary>
		/// Each case checks its expected argument count and throws on a mismatch before touching
		/// the stacks.
		/// </summary>
		private void CallOtherSubroutine(OtherSubroutineId id, int argumentCount)
		{
			switch(id)
			{
				case OtherSubroutineId.FlexEnd:
					if (argumentCount != 3)
						throw new Exception("Incorrect using SubRoutine number " + id);
					
					// The three arguments are taken from the top: end y first, then end x, then
					// the flex height.
					int endY = (int)operandStack.Pop();
					int endX = (int)operandStack.Pop();
					int flexHeight = (int)operandStack.Pop();
					
					// Uses the starting point at indices 0-1 and the points stored from index 4
					// on; the pair at indices 2-3 is not passed.
					path.FlexFromPoints
						(
						(int)transientStack[0], 
						(int)transientStack[1], 
						(int)transientStack[4], 
						(int)transientStack[5], 
						(int)transientStack[6], 
						(int)transientStack[7], 
						(int)transientStack[8], 
						(int)transientStack[9], 
						(int)transientStack[10], 
						(int)transientStack[11], 
						(int)transientStack[12], 
						(int)transientStack[13], 
						(int)transientStack[14], 
						(int)transientStack[15], 
						flexHeight);

					// Leaves only the end point, so two following Pop operators bring back endY
					// and then endX.
					transientStack.Clear();
					transientStack.Push(endX);
					transientStack.Push(endY);
					break;
				case OtherSubroutineId.FlexStart:
					if (argumentCount != 0)
						throw new Exception("Incorrect using SubRoutine number " + id);
					// Starts a new point list with the path's current point.
					transientStack.Clear();
					transientStack.Push(path.CurrentPoint.X);
					transientStack.Push(path.CurrentPoint.Y);
					
					break;
				case OtherSubroutineId.FlexPoint:
					if (argumentCount != 0)
						throw new Exception("Incorrect using SubRoutine number " + id);
					// Appends the current point; after FlexStart and seven of these the transient
					// stack holds indices 0-15 that FlexEnd reads.
					transientStack.Push(path.CurrentPoint.X);
					transientStack.Push(path.CurrentPoint.Y);
					
					break;
				case OtherSubroutineId.HintReplacement:
					if (argumentCount != 1)
						throw new Exception("Incorrect using SubRoutine number " + id);
					// Moves the single argument to the transient stack so a following Pop returns
					// it.
					transientStack.Clear();
					transientStack.Push(operandStack.Pop());
					
					break;
					
				// These routine numbers are accepted without effect; their arguments stay on the
				// operand stack.
				case OtherSubroutineId.Reserved14:
					break;
				case OtherSubroutineId.Reserved15:
					break;
				case OtherSubroutineId.Reserved16:
					break;
				case OtherSubroutineId.Reserved17:
					break;
				case OtherSubroutineId.Reserved18:
					break;
				case OtherSubroutineId.Reserved19:
					break;
				case OtherSubroutineId.Reserved20:
					break;
				case OtherSubroutineId.Reserved21:
					break;
				case OtherSubroutineId.Reserved22:
					break;
				case OtherSubroutineId.Reserved23:
					break;
				case OtherSubroutineId.Reserved24:
					break;
				case OtherSubroutineId.Reserved25:
					break;
				case OtherSubroutineId.Reserved26:
					break;
				case OtherSubroutineId.Reserved27:
					break;
				case OtherSubroutineId.Reserved28:
					break;
				default:
					// Moves the arguments top first, so successive Pop operators return them in
					// their original order: a b c becomes a b c again after three Pops.
					transientStack.Clear();
					for (int i = 0; i < argumentCount; i++)
						transientStack.Push(operandStack.Pop());
					break;
			}
		}
		
		/// <summary>
		/// Once text lines exist and no tree is wanted, the cached offsets are returned without
		/// running again.
		/// </summary>
		private Dictionary<TreeNode, Point> Analyze()
		{
			hintCount = 0;
			if (operatorLines != null && treeNodes == null)
				return nodeOffsets;
			GlyphData savedPath = path;
			pathOffset = 0;
			// Draws into a 1x1 scratch path so analysis does not add segments to the real glyph
			// path, which is restored afterwards.
			path = new GlyphData(new Rectangle(0, 0, 1, 1));
			operatorLines = new List<string>();
			analyzing = true;
			// Rewinds so the whole program runs again even if it was executed before.
			position = 0;
			Execute(path);
			analyzing = false;
			path = savedPath;
			return nodeOffsets;
		}
		public bool IsEmpty
		{
			get
			{
				return data == null || data.Length == 0;
			}
		}
		/// <summary>
		/// Top-level decoder: it has no parent, depth 0, and gets its path later through Execute.
		/// </summary>
		public CharStringDecoder(byte[] data, int subroutineIndex, IGlyphMetrics charStrings)
		{
			this.subroutineIndex = subroutineIndex;
			
			this.data = data;
			this.charStrings = charStrings;
			InitializeOperators();
		}
		/// <summary>
		/// Subroutine decoder: it takes over the caller's path, hint count, stacks, text lines and
		/// offsets, and its call depth is one more than the caller's.
		/// </summary>
		protected CharStringDecoder(byte[] data, int subroutineIndex, CharStringDecoder parent)
		{
			this.subroutineIndex = subroutineIndex;
			this.data = data;
			path = parent.path;
			hintCount = parent.hintCount;
			charStrings = parent.charStrings;
			operandStack = parent.operandStack;
			transientStack = parent.transientStack;
			this.parent = parent;
			callDepth = parent.callDepth + 1;
			operatorLines = parent.operatorLines;
			nodeOffsets = parent.nodeOffsets;
			analyzing = parent.analyzing;
			// Without a caller tree there is nowhere to attach nodes, so the child does not record
			// lines; otherwise its nodes go under the caller's last node, the one for the call
			// operator.
			if (parent.treeNodes == null)
			{
				analyzing = false;
			}
			else
			{
				treeNodes = parent.treeNodes[(parent.treeNodes.Count - 1)].Nodes;
			}
			pathOffset = parent.pathOffset;
			InitializeOperators();
		}

		/// <summary>
		/// Integer and Fixed kinds select the subclass whose ReadNumber decodes operands; any other
		/// kind yields null.
		/// </summary>
		public static CharStringDecoder Create(CharStringType kind, byte[] data, int subroutineIndex, CharStringDecoder parent)
		{
			switch (kind)
			{
				case CharStringType.Integer:
					return new IntegerOperandReader(data, subroutineIndex, parent);
				case CharStringType.Fixed:
					return new FixedOperandReader(data, subroutineIndex, parent);
				default:
					return null;
			}
		}
		public static CharStringDecoder Create(CharStringType kind, byte[] data, int subroutineIndex, IGlyphMetrics charStrings)
		{
			CharStringType selectedKind = kind;
			switch (selectedKind)
			{
				case CharStringType.Integer:
					return new IntegerOperandReader(data, subroutineIndex, charStrings);
				case CharStringType.Fixed:
					return new FixedOperandReader(data, subroutineIndex, charStrings);
				default:
					return null;
			}
		}

		/// <summary>
		/// Lists the program as text without running it: each line is the operands read since the
		/// previous operator followed by the operator name. The read position is left at the end.
		/// </summary>
		public List<string> DecodeOperators()
		{
			position = 0;
			List<string> result = new List<string>();
			StringBuilder line = new StringBuilder();
			
			while (position < data.Length)
			{
				// Bytes below 32, except 28, are operators; everything else starts an operand
				// decoded by ReadNumber.
				if (data[position] < 32 && data[position] != 28)
				{
					// A single-byte operator b gets code b * 256, e.g. 21 gives 5376; byte 12 is a
					// prefix whose following byte is added, so 12 then 6 gives 3078.
					int code = data[position] * 256;
					if (data[position] == 12)
					{
						position++;
						code += data[position];
					}
					position++;
					result.Add(line.ToString() + GetOperatorName(code));
					// Resets the builder so the next line holds only the following operator's
					// operands.
					line.Length = 0;
				}
				else
				{
					AppendOperand(line, ReadNumber());
				}
			}
			return result;
		}
		
		/// <summary>
		/// The tree is attached only for this run and detached afterwards, so later Execute calls
		/// do not add nodes.
		/// </summary>
		public Dictionary<TreeNode, Point> DecodeOperators(TreeNodeCollection treeNodes)
		{
			this.treeNodes = treeNodes;
			var rt = Analyze();
			this.treeNodes = null;
			return rt;
		}
			
		/// <summary>
		/// The charstring as text, one line an operator after its operands (DecodeOperators); the
		/// read position is kept, so a glyph still to be drawn is not cut short.
		/// </summary>
		public List<string> Operands
		{
			get
			{
				int saved = position;
				try
				{
					return DecodeOperators();
				}
				finally
				{
					position = saved;
				}
			}
		}

		/// <summary>
		/// Passing null keeps the current path, which subroutine children and the lazy point
		/// getters rely on.
		/// </summary>
		public void Execute(GlyphData path)
		{
			if (path != null)
				this.path = path;
			while (position < data.Length)
			{
				if (data[position] < 32 && data[position] != 28)
				{
					// Operator codes are formed as in DecodeOperators: byte * 256, plus the next
					// byte after the 12 prefix.
					int code = data[position] * 256;
					if (data[position] == 12)
					{
						position++;
						code += data[position];
					}
					position++;
					ExecuteOperator(code);
					// Stops as soon as the width has been handled when hasFlex is set.
					if (hasFlex && !widthPending)
						return;
				}
				else
				{
					PushNumber(ReadNumber());
				}
			}
		}
		public Point SideBearingPoint
		{
			get
			{
				// (-1, 0) means no side bearing has been set yet, so the program is run to find
				// it.
				if (sideBearing == new Point(-1, 0))
					Execute(null);
				return sideBearing;
			}
		}
		public Point CurrentPoint
		{
			get
			{
				// (0, 0) is treated as not yet set, so a glyph whose point really is (0, 0) runs
				// Execute again on each read; once position reaches the end those runs do nothing.
				if (currentPoint == new Point(0, 0))
					Execute(null);
				return currentPoint;
			}
		}
		/// <summary>
		/// Subclasses decode one operand starting at position and advance position past its bytes.
		/// </summary>
		protected abstract double ReadNumber();
		
		/// <summary>
		/// Several operators run handlers whose names differ from the operator's: Blend runs
		/// DotSection, DotSection runs ClearStack, Drop runs Pop, Pop runs PopTransient, Load runs
		/// NoOperation and Store runs ReservedOperator, so the handler decides the behavior.
		/// </summary>
		protected void InitializeOperators()
		{
			operatorHandlers[CffTables.CharStringOperator.Abs] = new OperatorHandler(Abs);
			operatorHandlers[CffTables.CharStringOperator.Add] = new OperatorHandler(Add);
			operatorHandlers[CffTables.CharStringOperator.And] = new OperatorHandler(LogicalAnd);
			operatorHandlers[CffTables.CharStringOperator.Blend] = new OperatorHandler(DotSection);
			operatorHandlers[CffTables.CharStringOperator.CallGsubr] = new OperatorHandler(CallGlobalSubroutine);
			operatorHandlers[CffTables.CharStringOperator.CallOtherSubr] = new OperatorHandler(InvokeOtherSubroutine);
			operatorHandlers[CffTables.CharStringOperator.CallSubr] = new OperatorHandler(CallSubroutine);
			operatorHandlers[CffTables.CharStringOperator.ClosePath] = new OperatorHandler(ClosePath);
			operatorHandlers[CffTables.CharStringOperator.CntrMask] = new OperatorHandler(HintMaskDefault);
			operatorHandlers[CffTables.CharStringOperator.Div] = new OperatorHandler(Divide);
			operatorHandlers[CffTables.CharStringOperator.DotSection] = new OperatorHandler(ClearStack);
			operatorHandlers[CffTables.CharStringOperator.Drop] = new OperatorHandler(Pop);
			operatorHandlers[CffTables.CharStringOperator.Dup] = new OperatorHandler(PushStackTop);
			operatorHandlers[CffTables.CharStringOperator.EndChar] = new OperatorHandler(CompositeGlyph);
			operatorHandlers[CffTables.CharStringOperator.Eq] = new OperatorHandler(Equal);
			operatorHandlers[CffTables.CharStringOperator.Exch] = new OperatorHandler(Exchange);
			operatorHandlers[CffTables.CharStringOperator.Flex] = new OperatorHandler(FlexComplete);
			operatorHandlers[CffTables.CharStringOperator.Flex1] = new OperatorHandler(FlexSelectOrientation);
			operatorHandlers[CffTables.CharStringOperator.Get] = new OperatorHandler(Load);
			operatorHandlers[CffTables.CharStringOperator.HFlex] = new OperatorHandler(FlexSimple);
			operatorHandlers[CffTables.CharStringOperator.HFlex1] = new OperatorHandler(FlexHorizontalCurve);
			operatorHandlers[CffTables.CharStringOperator.HhCurveTo] = new OperatorHandler(HorizontalVerticalCurve);
			operatorHandlers[CffTables.CharStringOperator.HintMask] = new OperatorHandler(HintMask);
			operatorHandlers[CffTables.CharStringOperator.HLineTo] = new OperatorHandler(HorizontalVerticalLines);
			operatorHandlers[CffTables.CharStringOperator.HMoveTo] = new OperatorHandler(HorizontalMoveTo);
			operatorHandlers[CffTables.CharStringOperator.Hsbw] = new OperatorHandler(HorizontalSideBearingMove);
			operatorHandlers[CffTables.CharStringOperator.HStem] = new OperatorHandler(HorizontalStem);
			operatorHandlers[CffTables.CharStringOperator.HStem3] = new OperatorHandler(SkipStemsY);
			operatorHandlers[CffTables.CharStringOperator.HStemHm] = new OperatorHandler(HorizontalStemPair);
			operatorHandlers[CffTables.CharStringOperator.HvCurveTo] = new OperatorHandler(VerticalHorizontalCurves);
			operatorHandlers[CffTables.CharStringOperator.IfElse] = new OperatorHandler(IfElse);
			operatorHandlers[CffTables.CharStringOperator.Index] = new OperatorHandler(CopyIndexed);
			operatorHandlers[CffTables.CharStringOperator.Load] = new OperatorHandler(NoOperation);
			operatorHandlers[CffTables.CharStringOperator.Mul] = new OperatorHandler(Multiply);
			operatorHandlers[CffTables.CharStringOperator.Neg] = new OperatorHandler(Negate);
			operatorHandlers[CffTables.CharStringOperator.Not] = new OperatorHandler(LogicalNot);
			operatorHandlers[CffTables.CharStringOperator.Or] = new OperatorHandler(LogicalOr);
			operatorHandlers[CffTables.CharStringOperator.Pop] = new OperatorHandler(PopTransient);
			operatorHandlers[CffTables.CharStringOperator.Put] = new OperatorHandler(Store);
			operatorHandlers[CffTables.CharStringOperator.Random] = new OperatorHandler(RandomNumber);
			operatorHandlers[CffTables.CharStringOperator.RCurveLine] = new OperatorHandler(CurveAndMove);
			operatorHandlers[CffTables.CharStringOperator.Return] = new OperatorHandler(PropagateHintCount);
			operatorHandlers[CffTables.CharStringOperator.RLineCurve] = new OperatorHandler(LinesThenCurve);
			operatorHandlers[CffTables.CharStringOperator.RLineTo] = new OperatorHandler(RelativeLineTo);
			operatorHandlers[CffTables.CharStringOperator.RMoveTo] = new OperatorHandler(RelativeMoveTo);
			operatorHandlers[CffTables.CharStringOperator.Roll] = new OperatorHandler(Roll);
			operatorHandlers[CffTables.CharStringOperator.RrCurveTo] = new OperatorHandler(CurveToSequence);
			operatorHandlers[CffTables.CharStringOperator.Sbw] = new OperatorHandler(SetSideBearingAndPoint);
			operatorHandlers[CffTables.CharStringOperator.Seac] = new OperatorHandler(AccentedGlyph);
			operatorHandlers[CffTables.CharStringOperator.SetCurrentPoint] = new OperatorHandler(MoveToAbsolute);
			operatorHandlers[CffTables.CharStringOperator.Sqrt] = new OperatorHandler(SquareRoot);
			operatorHandlers[CffTables.CharStringOperator.Store] = new OperatorHandler(ReservedOperator);
			operatorHandlers[CffTables.CharStringOperator.Sub] = new OperatorHandler(Subtract);
			operatorHandlers[CffTables.CharStringOperator.VhCurveTo] = new OperatorHandler(HorizontalVerticalCurves);
			operatorHandlers[CffTables.CharStringOperator.VLineTo] = new OperatorHandler(VerticalHorizontalLines);
			operatorHandlers[CffTables.CharStringOperator.VMoveTo] = new OperatorHandler(VerticalMoveTo);
			operatorHandlers[CffTables.CharStringOperator.VStem] = new OperatorHandler(VerticalStem);
			operatorHandlers[CffTables.CharStringOperator.VStem3] = new OperatorHandler(SkipStemsX);
			operatorHandlers[CffTables.CharStringOperator.VStemHm] = new OperatorHandler(VerticalStemPair);
			operatorHandlers[CffTables.CharStringOperator.VvCurveTo] = new OperatorHandler(VerticalHorizontalCurve);
		}
	}
}
