/*
 * Runs byte-coded hinting programs for one glyph on a single operand stack, dispatching each byte
 * through a table that maps its value to a handler method. The constructor copies the glyph's
 * instruction bytes and, when the font supplies them, the bytes of its "fpgm" and "prep" tables,
 * and then builds that table. Run continues the glyph buffer from the current pointer, while
 * RunFontProgram and RunPrepProgram run their own buffer from index 0 and then put the glyph
 * buffer and pointer back. Every handler reads and moves one static instruction pointer, pops and
 * pushes the shared stack, and may write fields of a GraphicsState. Function bodies defined by any
 * program go into one shared table, which later calls from any program read.
 */
namespace Dalronia.Fonts
{
    using OpcodeHandler = Dalronia.Fonts.NotifyHandler;
    using System;

    /// <summary>
    /// Every field is static, so constructing a second instance replaces the stack, function table,
    /// buffers and graphics state that an earlier instance is still using; two instances cannot run
    /// side by side.
    /// </summary>
    internal class HintingInterpreter
    {
        /// <summary>
        /// Index of the byte being dispatched in instructions. Every handler has to move it before
        /// returning, and the dispatch loop stops once it reaches or passes the buffer length.
        /// </summary>
        private static int instructionPointer;
        /// <summary>
        /// Buffer currently being executed. It starts as the glyph's bytes and is replaced during
        /// RunFontProgram, RunPrepProgram and each function call, each of which puts the previous
        /// buffer back when it finishes normally.
        /// </summary>
        private static byte[] instructions;
        /// <summary>
        /// One stack serves all buffers, so values left by one program are still there for the next
        /// program and for called functions.
        /// </summary>
        private static OperandStack stack;
        private static GraphicsState graphicsState;
        /// <summary>
        /// Keys are boxed int byte values written by RegisterHandlers; RunInstructions casts the
        /// fetched byte to int before the lookup so the boxed key types match.
        /// </summary>
        private static System.Collections.Hashtable handlers;
        /// <summary>
        /// Null when the font or its "fpgm" table is missing, and RunFontProgram then returns at
        /// once; prepProgram follows the same rule for "prep".
        /// </summary>
        private static byte[] fontProgram;
        private static byte[] prepProgram;
        /// <summary>
        /// Maps the boxed uint index popped by DefineFunction to the body bytes it copied. Only the
        /// constructor creates a new table, so definitions survive across Run, RunFontProgram and
        /// RunPrepProgram on the same instance.
        /// </summary>
        private static System.Collections.Hashtable functions;
        /// <summary>
        /// These hold references to the GlyphReader's own list objects, because assigning an
        /// ArrayList copies the reference and not the contents.
        /// </summary>
        private static System.Collections.ArrayList xCoords;
        private static System.Collections.ArrayList yCoords;
        private static System.Collections.ArrayList onCurveFlags;
        private static int glyphId;

        /// <summary>
        /// Assigns every static field, so any state left by an earlier instance is gone after this
        /// returns. The instruction pointer starts at 0, which is where Run begins.
        /// </summary>
        public HintingInterpreter(GlyphReader glyph, int pointSize, int glyphIndex)
        {
            stack = new OperandStack();
            this.RegisterHandlers();
            instructionPointer = 0;
            // The stream length is cast to int, so the buffer size is limited to int.MaxValue
            // bytes.
            instructions = new byte[(int) glyph.GlyphStream.Length];
            // Rewinding first means the copy starts at byte 0 whatever position an earlier reader
            // left the stream at; the table streams below are rewound for the same reason.
            glyph.GlyphStream.Position = 0L;
            glyph.GlyphStream.Read(instructions, 0, (int) glyph.GlyphStream.Length);
            graphicsState = new GraphicsState();
            functions = new System.Collections.Hashtable();
            // GetTable is called once to test and again to read, and the stream from the second
            // call is rewound before its bytes are copied.
            if ((glyph.Font != null) && (glyph.Font.GetTable("fpgm") != null))
            {
                System.IO.Stream stream = glyph.Font.GetTable("fpgm");
                fontProgram = new byte[(int) stream.Length];
                stream.Position = 0L;
                stream.Read(fontProgram, 0, (int) stream.Length);
            }
            else
            {
                fontProgram = null;
            }
            if ((glyph.Font != null) && (glyph.Font.GetTable("prep") != null))
            {
                System.IO.Stream prepStream = glyph.Font.GetTable("prep");
                prepProgram = new byte[(int) prepStream.Length];
                prepStream.Position = 0L;
                prepStream.Read(prepProgram, 0, (int) prepStream.Length);
            }
            else
            {
                prepProgram = null;
            }
            xCoords = glyph.XCoords;
            yCoords = glyph.YCoords;
            onCurveFlags = glyph.OnCurveFlags;
            glyphId = glyphIndex;
        }

        /// <summary>
        /// Runs the glyph buffer from the current pointer until the pointer reaches the end. Once
        /// it has finished, the pointer sits at or past the length, so a second call on the same
        /// instance runs nothing. Any function the glyph calls must already be in the shared table,
        /// for example one defined earlier by RunFontProgram.
        /// </summary>
        public void Run()
        {
            new InstructionSet(0).RunInstructions();
        }

        /// <summary>
        /// Swaps the font program in as the current buffer, runs it from index 0, and then restores
        /// the glyph buffer and pointer so that a later Run starts where the glyph left off.
        /// Definitions made here stay in the function table after the swap back. A second call on
        /// one instance defines the same indexes again, and Hashtable.Add throws ArgumentException
        /// for a key that is already present. If a handler throws, the restore lines are skipped
        /// and the font program remains the current buffer.
        /// </summary>
        public void RunFontProgram()
        {
            if (fontProgram == null)
                return;
            InstructionSet set = new InstructionSet(0);
            int savedPointer = instructionPointer;
            byte[] buffer = instructions;
            instructions = fontProgram;
            instructionPointer = 0;
            set.RunInstructions();
            instructionPointer = savedPointer;
            instructions = buffer;
        }

        /// <summary>
        /// Uses the same swap, run and restore sequence as RunFontProgram, applied to the prep
        /// bytes. Because the function table and the stack are shared, a prep program that calls
        /// functions depends on RunFontProgram having defined them earlier on this instance.
        /// </summary>
        public void RunPrepProgram()
        {
            if (prepProgram == null)
                return;
            InstructionSet set = new InstructionSet(0);
            int savedPointer = instructionPointer;
            byte[] buffer = instructions;
            instructions = prepProgram;
            instructionPointer = 0;
            set.RunInstructions();
            instructionPointer = savedPointer;
            instructions = buffer;
        }

        /// <summary>
        /// Builds a new table on each construction, with a separate InstructionSet for every entry.
        /// The constructor argument becomes that object's variant, which only PushByteSequence,
        /// PushWordSequence, SetVectorAxis, SetDualAxis and SetDualAxisPair read; for the other
        /// methods the argument has no effect. A byte value with no entry, such as 0x06, returns
        /// null from the Hashtable, and dispatching it throws NullReferenceException.
        /// </summary>
        private void RegisterHandlers()
        {
            handlers = new System.Collections.Hashtable();
            handlers[0x7f] = new OpcodeHandler(new InstructionSet(0).DropTop);
            handlers[100] = new OpcodeHandler(new InstructionSet(0).AbsoluteValue);
            handlers[0x60] = new OpcodeHandler(new InstructionSet(0).AddValues);
            handlers[0x27] = new OpcodeHandler(new InstructionSet(0).DropTwo);
            handlers[60] = new OpcodeHandler(new InstructionSet(0).NoOperation);
            handlers[0x5a] = new OpcodeHandler(new InstructionSet(0).LogicalAnd);
            handlers[0x2b] = new OpcodeHandler(new InstructionSet(0).CallFunction);
            handlers[0x67] = new OpcodeHandler(new InstructionSet(0).RoundUp);
            handlers[0x25] = new OpcodeHandler(new InstructionSet(0).ReverseStack);
            handlers[0x22] = new OpcodeHandler(new InstructionSet(0).ClearStack);
            handlers[0x73] = new OpcodeHandler(new InstructionSet(0).DoNothingA);
            handlers[0x74] = new OpcodeHandler(new InstructionSet(0).DoNothingB);
            handlers[0x75] = new OpcodeHandler(new InstructionSet(0).DoNothingC);
            handlers[0x24] = new OpcodeHandler(new InstructionSet(0).PushStackCount);
            handlers[0x62] = new OpcodeHandler(new InstructionSet(0).MultiplyThenDivide);
            handlers[0x20] = new OpcodeHandler(new InstructionSet(0).DuplicateTop);
            handlers[0x59] = new OpcodeHandler(new InstructionSet(0).SkipByte);
            handlers[0x1b] = new OpcodeHandler(new InstructionSet(0).SkipUntilMarker);
            handlers[0x2d] = new OpcodeHandler(new InstructionSet(0).SkipOne);
            handlers[0x54] = new OpcodeHandler(new InstructionSet(0).IsEqual);
            handlers[0x2c] = new OpcodeHandler(new InstructionSet(0).DefineFunction);
            handlers[0x4e] = new OpcodeHandler(new InstructionSet(0).SetFlagOff);
            handlers[0x4d] = new OpcodeHandler(new InstructionSet(0).SetFlagOn);
            handlers[0x66] = new OpcodeHandler(new InstructionSet(0).RoundDown);
            handlers[70] = new OpcodeHandler(new InstructionSet(0).DoNothingD);
            // 0x46 and 0x47 share DoNothingD; the differing variant changes nothing because that
            // method never reads it.
            handlers[0x47] = new OpcodeHandler(new InstructionSet(1).DoNothingD);
            handlers[0x88] = new OpcodeHandler(new InstructionSet(0).DoNothingE);
            handlers[13] = new OpcodeHandler(new InstructionSet(0).PushVectors);
            handlers[12] = new OpcodeHandler(new InstructionSet(0).PushReferencePoints);
            handlers[0x52] = new OpcodeHandler(new InstructionSet(0).IsGreater);
            handlers[0x53] = new OpcodeHandler(new InstructionSet(0).IsGreaterOrEqual);
            handlers[0x58] = new OpcodeHandler(new InstructionSet(0).SkipIfZero);
            handlers[0x39] = new OpcodeHandler(new InstructionSet(0).DoNothingF);
            handlers[0x8e] = new OpcodeHandler(new InstructionSet(0).DoNothingG);
            handlers[0x30] = new OpcodeHandler(new InstructionSet(0).DoNothingH);
            handlers[0x31] = new OpcodeHandler(new InstructionSet(1).DoNothingH);
            handlers[0x1c] = new OpcodeHandler(new InstructionSet(0).JumpRelative);
            handlers[0x79] = new OpcodeHandler(new InstructionSet(0).JumpIfFalse);
            handlers[120] = new OpcodeHandler(new InstructionSet(0).JumpIfTrue);
            handlers[80] = new OpcodeHandler(new InstructionSet(0).IsLess);
            handlers[0x51] = new OpcodeHandler(new InstructionSet(0).IsLessOrEqual);
            handlers[0x8b] = new OpcodeHandler(new InstructionSet(0).TakeMaximum);
            handlers[0x3e] = new OpcodeHandler(new InstructionSet(0).DoNothingI);
            handlers[0x3f] = new OpcodeHandler(new InstructionSet(1).DoNothingI);
            handlers[0x8c] = new OpcodeHandler(new InstructionSet(0).TakeMinimum);
            handlers[0x26] = new OpcodeHandler(new InstructionSet(0).ReverseTopValues);
            // The 32 entries from 0xe0 to 0xff each advance the pointer by one byte; their
            // variants 0 through 31 go unread.
            handlers[0xe0] = new OpcodeHandler(new InstructionSet(0).DoNothingJ);
            handlers[0xe1] = new OpcodeHandler(new InstructionSet(1).DoNothingJ);
            handlers[0xe2] = new OpcodeHandler(new InstructionSet(2).DoNothingJ);
            handlers[0xe3] = new OpcodeHandler(new InstructionSet(3).DoNothingJ);
            handlers[0xe4] = new OpcodeHandler(new InstructionSet(4).DoNothingJ);
            handlers[0xe5] = new OpcodeHandler(new InstructionSet(5).DoNothingJ);
            handlers[230] = new OpcodeHandler(new InstructionSet(6).DoNothingJ);
            handlers[0xe7] = new OpcodeHandler(new InstructionSet(7).DoNothingJ);
            handlers[0xe8] = new OpcodeHandler(new InstructionSet(8).DoNothingJ);
            handlers[0xe9] = new OpcodeHandler(new InstructionSet(9).DoNothingJ);
            handlers[0xea] = new OpcodeHandler(new InstructionSet(10).DoNothingJ);
            handlers[0xeb] = new OpcodeHandler(new InstructionSet(11).DoNothingJ);
            handlers[0xec] = new OpcodeHandler(new InstructionSet(12).DoNothingJ);
            handlers[0xed] = new OpcodeHandler(new InstructionSet(13).DoNothingJ);
            handlers[0xee] = new OpcodeHandler(new InstructionSet(14).DoNothingJ);
            handlers[0xef] = new OpcodeHandler(new InstructionSet(15).DoNothingJ);
            handlers[240] = new OpcodeHandler(new InstructionSet(0x10).DoNothingJ);
            handlers[0xf1] = new OpcodeHandler(new InstructionSet(0x11).DoNothingJ);
            handlers[0xf2] = new OpcodeHandler(new InstructionSet(0x12).DoNothingJ);
            handlers[0xf3] = new OpcodeHandler(new InstructionSet(0x13).DoNothingJ);
            handlers[0xf4] = new OpcodeHandler(new InstructionSet(0x14).DoNothingJ);
            handlers[0xf5] = new OpcodeHandler(new InstructionSet(0x15).DoNothingJ);
            handlers[0xf6] = new OpcodeHandler(new InstructionSet(0x16).DoNothingJ);
            handlers[0xf7] = new OpcodeHandler(new InstructionSet(0x17).DoNothingJ);
            handlers[0xf8] = new OpcodeHandler(new InstructionSet(0x18).DoNothingJ);
            handlers[0xf9] = new OpcodeHandler(new InstructionSet(0x19).DoNothingJ);
            handlers[250] = new OpcodeHandler(new InstructionSet(0x1a).DoNothingJ);
            handlers[0xfb] = new OpcodeHandler(new InstructionSet(0x1b).DoNothingJ);
            handlers[0xfc] = new OpcodeHandler(new InstructionSet(0x1c).DoNothingJ);
            handlers[0xfd] = new OpcodeHandler(new InstructionSet(0x1d).DoNothingJ);
            handlers[0xfe] = new OpcodeHandler(new InstructionSet(30).DoNothingJ);
            handlers[0xff] = new OpcodeHandler(new InstructionSet(0x1f).DoNothingJ);
            handlers[0x4c] = new OpcodeHandler(new InstructionSet(0).PushGlyphId);
            handlers[0x63] = new OpcodeHandler(new InstructionSet(0).ScaleValue);
            handlers[0x65] = new OpcodeHandler(new InstructionSet(0).NegateValue);
            handlers[0x55] = new OpcodeHandler(new InstructionSet(0).IsNotEqual);
            handlers[0x5c] = new OpcodeHandler(new InstructionSet(0).LogicalNot);
            handlers[0x40] = new OpcodeHandler(new InstructionSet(0).PushBytes);
            handlers[0x41] = new OpcodeHandler(new InstructionSet(0).PushWords);
            handlers[0x5b] = new OpcodeHandler(new InstructionSet(0).LogicalOr);
            handlers[0x21] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
            // For 0xb0 to 0xb7 the variant is the byte's distance from 0xb0, and PushByteSequence
            // pushes variant + 1 inline bytes, so 0xb0 pushes one byte and 0xb7 pushes eight.
            handlers[0xb0] = new OpcodeHandler(new InstructionSet(0).PushByteSequence);
            handlers[0xb1] = new OpcodeHandler(new InstructionSet(1).PushByteSequence);
            handlers[0xb2] = new OpcodeHandler(new InstructionSet(2).PushByteSequence);
            handlers[0xb3] = new OpcodeHandler(new InstructionSet(3).PushByteSequence);
            handlers[180] = new OpcodeHandler(new InstructionSet(4).PushByteSequence);
            handlers[0xb5] = new OpcodeHandler(new InstructionSet(5).PushByteSequence);
            handlers[0xb6] = new OpcodeHandler(new InstructionSet(6).PushByteSequence);
            handlers[0xb7] = new OpcodeHandler(new InstructionSet(7).PushByteSequence);
            // Words follow the same pattern: 0xb8 pushes one two-byte value and 0xbf pushes eight,
            // which consumes between 2 and 16 inline bytes.
            handlers[0xb8] = new OpcodeHandler(new InstructionSet(0).PushWordSequence);
            handlers[0xb9] = new OpcodeHandler(new InstructionSet(1).PushWordSequence);
            handlers[0xba] = new OpcodeHandler(new InstructionSet(2).PushWordSequence);
            handlers[0xbb] = new OpcodeHandler(new InstructionSet(3).PushWordSequence);
            handlers[0xbc] = new OpcodeHandler(new InstructionSet(4).PushWordSequence);
            handlers[0xbd] = new OpcodeHandler(new InstructionSet(5).PushWordSequence);
            handlers[190] = new OpcodeHandler(new InstructionSet(6).PushWordSequence);
            handlers[0xbf] = new OpcodeHandler(new InstructionSet(7).PushWordSequence);
            handlers[0x7d] = new OpcodeHandler(new InstructionSet(0).SetZoneZero);
            handlers[0x7a] = new OpcodeHandler(new InstructionSet(0).SetZoneOne);
            handlers[0x8a] = new OpcodeHandler(new InstructionSet(0).RollTopThree);
            handlers[0x43] = new OpcodeHandler(new InstructionSet(0).DoNothingK);
            handlers[0x3d] = new OpcodeHandler(new InstructionSet(0).SetZoneTwo);
            handlers[0x18] = new OpcodeHandler(new InstructionSet(0).SetZoneThree);
            handlers[0x19] = new OpcodeHandler(new InstructionSet(0).SetZoneFour);
            handlers[0x7c] = new OpcodeHandler(new InstructionSet(0).SetZoneFive);
            handlers[0x7e] = new OpcodeHandler(new InstructionSet(0).DropOne);
            handlers[0x85] = new OpcodeHandler(new InstructionSet(0).DoNothingL);
            handlers[0x8d] = new OpcodeHandler(new InstructionSet(0).DoNothingM);
            handlers[0x48] = new OpcodeHandler(new InstructionSet(0).DoNothingN);
            handlers[0x1d] = new OpcodeHandler(new InstructionSet(0).SetRatio);
            handlers[0x5e] = new OpcodeHandler(new InstructionSet(0).SetLoopCount);
            handlers[0x5f] = new OpcodeHandler(new InstructionSet(0).SetMinimumDistance);
            handlers[11] = new OpcodeHandler(new InstructionSet(0).SetVectorPair);
            // Variants 0 and 1 choose which of two fixed Scale/Threshold settings SetVectorAxis
            // writes; SetDualAxis at 0x02/0x03 and SetDualAxisPair at 0x00/0x01 use the same
            // scheme.
            handlers[4] = new OpcodeHandler(new InstructionSet(0).SetVectorAxis);
            handlers[5] = new OpcodeHandler(new InstructionSet(1).SetVectorAxis);
            handlers[14] = new OpcodeHandler(new InstructionSet(0).CopyVectors);
            handlers[0x17] = new OpcodeHandler(new InstructionSet(0).SetControlPoint);
            handlers[0x1a] = new OpcodeHandler(new InstructionSet(0).SetDistance);
            handlers[10] = new OpcodeHandler(new InstructionSet(0).SetDualVectors);
            handlers[2] = new OpcodeHandler(new InstructionSet(0).SetDualAxis);
            handlers[3] = new OpcodeHandler(new InstructionSet(1).SetDualAxis);
            handlers[0x10] = new OpcodeHandler(new InstructionSet(0).SetSourceIndex);
            handlers[0x11] = new OpcodeHandler(new InstructionSet(0).SetTargetIndex);
            handlers[0x12] = new OpcodeHandler(new InstructionSet(0).SetAuxIndex);
            handlers[0x1f] = new OpcodeHandler(new InstructionSet(0).DoNothingO);
            handlers[30] = new OpcodeHandler(new InstructionSet(0).SetInstanceRatio);
            handlers[0x61] = new OpcodeHandler(new InstructionSet(0).SubtractValues);
            handlers[0] = new OpcodeHandler(new InstructionSet(0).SetDualAxisPair);
            handlers[1] = new OpcodeHandler(new InstructionSet(1).SetDualAxisPair);
            handlers[0x23] = new OpcodeHandler(new InstructionSet(0).SwapTopTwo);
            handlers[0x13] = new OpcodeHandler(new InstructionSet(0).SetRoundFlag);
            handlers[20] = new OpcodeHandler(new InstructionSet(0).SetKeepFlag);
            handlers[0x15] = new OpcodeHandler(new InstructionSet(0).SetOverrideFlag);
            handlers[0x16] = new OpcodeHandler(new InstructionSet(0).SetAllFlags);
            handlers[0x70] = new OpcodeHandler(new InstructionSet(0).DoNothingP);
            handlers[0x44] = new OpcodeHandler(new InstructionSet(0).DoNothingQ);
            handlers[0x42] = new OpcodeHandler(new InstructionSet(0).DoNothingR);
            // 0x2e and 0x2f, like 0x21, 0x76 and 0x77, each pop one value and move on one byte.
            handlers[0x2e] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
            handlers[0x2f] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
            // Registers each byte from 0x68 to 0x6f as a one-byte step with no stack effect, each
            // with its own delegate.
            for (int opcode = 0x68; opcode <= 0x6f; opcode++)
                handlers[opcode] = new OpcodeHandler(new InstructionSet(0).NoOperation);
            handlers[0x76] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
            handlers[0x77] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
            // 0x4b and 0x4c both push the glyph index.
            handlers[0x4b] = new OpcodeHandler(new InstructionSet(0).PushGlyphId);
            // Every byte from 0xc0 to 0xdf pops one value and moves on.
            for (int opcode = 0xc0; opcode <= 0xdf; opcode++)
                handlers[opcode] = new OpcodeHandler(new InstructionSet(0).DiscardTop);
        }

        /// <summary>
        /// Holds the opcode handlers. Apart from variant it keeps no state: each handler works on
        /// HintingInterpreter's static fields, so any instance can run whichever buffer is current.
        /// </summary>
        private class InstructionSet
        {
            /// <summary>
            /// Fixed when the handler is registered; it tells the opcodes that have several forms
            /// which form this entry is.
            /// </summary>
            private int variant;

            public InstructionSet(int variant)
            {
                this.variant = variant;
            }

            /// <summary>
            /// Fetches the byte at the pointer, looks up its handler and calls it, repeating until
            /// the pointer is at or beyond the current buffer's length. The buffer is re-read from
            /// the static field on every pass, so a handler that swaps it has to restore it before
            /// returning, as CallFunction does. A handler that leaves the pointer unchanged makes
            /// the loop dispatch the same byte again.
            /// </summary>
            public void RunInstructions()
            {
                while (HintingInterpreter.instructionPointer < HintingInterpreter.instructions.Length)
                {
                    ((OpcodeHandler) HintingInterpreter.handlers[(int) HintingInterpreter.instructions[HintingInterpreter.instructionPointer]]).Invoke();
                }
            }

            public void DropTop()
            {
                HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Follows the pairing used by the other arithmetic handlers: the operand is read with
            /// PopF26Dot6 and the result is written with PushF2Dot14.
            /// </summary>
            public void AbsoluteValue()
            {
                double num = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(System.Math.Abs(num));
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// n1 is the top value and n2 the one beneath it; the sum replaces both, so the stack
            /// shrinks by one.
            /// </summary>
            public void AddValues()
            {
                double n1 = HintingInterpreter.stack.PopF26Dot6();
                double n2 = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(n2 + n1);
                HintingInterpreter.instructionPointer++;
            }

            public void DropTwo()
            {
                HintingInterpreter.stack.PopRaw();
                HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void NoOperation()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Any nonzero raw value counts as true and the result is always 1 or 0; for example, 7
            /// and 3 give 1, and 7 and 0 give 0.
            /// </summary>
            public void LogicalAnd()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if ((e2 != 0) && (e1 != 0))
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Runs a stored body as a nested buffer. The caller's buffer and pointer are kept in
            /// locals, the body runs from index 0 in its own dispatch loop, and the caller then
            /// resumes after this opcode. Because locals hold the saved values, calls inside a body
            /// nest as deeply as the call stack allows. The popped uint is boxed as uint, which
            /// matches the keys DefineFunction stores. An undefined index leaves buffer null, and
            /// the nested loop then throws NullReferenceException when it reads the length.
            /// </summary>
            public void CallFunction()
            {
                uint index = HintingInterpreter.stack.PopRaw();
                byte[] buffer = (byte[]) HintingInterpreter.functions[index];
                int savedPointer = HintingInterpreter.instructionPointer;
                byte[] savedInstructions = HintingInterpreter.instructions;
                HintingInterpreter.instructions = buffer;
                HintingInterpreter.instructionPointer = 0;
                // The body shares the stack and graphics state with its caller; only the buffer
                // and the pointer are switched.
                new InstructionSet(0).RunInstructions();
                // savedPointer still points at the 0x2b byte that started the call, hence the + 1.
                HintingInterpreter.instructionPointer = savedPointer + 1;
                HintingInterpreter.instructions = savedInstructions;
            }

            /// <summary>
            /// Math.Ceiling rounds toward positive infinity, so 1.2 becomes 2.0 and -1.5 becomes
            /// -1.0.
            /// </summary>
            public void RoundUp()
            {
                double num = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(System.Math.Ceiling(num));
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pops a count, then copies the value that many places from the top onto the top. With
            /// a, b, c on the stack (c on top) and count 3, numArray becomes [c, b, a], the loop
            /// pushes a, b and c back in their original order, and the final push adds a, giving a,
            /// b, c, a. The depth check runs after the count has been popped, and a count larger
            /// than the remaining depth throws before anything else is removed. A count of 0 makes
            /// count - 1 wrap to uint.MaxValue, and the final index throws.
            /// </summary>
            public void ReverseStack()
            {
                uint count = HintingInterpreter.stack.PopRaw();
                if (count > HintingInterpreter.stack.Count)
                {
                    throw new InvalidOperationException("Stack underflow.");
                }
                uint[] numArray = new uint[count];
                for (int i = 0; i < count; i++)
                {
                    numArray[i] = HintingInterpreter.stack.PopRaw();
                }
                for (int j = 0; j < count; j++)
                {
                    HintingInterpreter.stack.Push(numArray[(int) ((count - 1) - j)]);
                }
                HintingInterpreter.stack.Push(numArray[count - 1]);
                HintingInterpreter.instructionPointer++;
            }

            public void ClearStack()
            {
                HintingInterpreter.stack.Clear();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Opcodes 0x73 to 0x75 consume only their own byte and leave the stack and the
            /// graphics state untouched.
            /// </summary>
            public void DoNothingA()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingB()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingC()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// The count is taken before the push, so an empty stack pushes 0, and a stack of three
            /// pushes 3 and ends with four entries.
            /// </summary>
            public void PushStackCount()
            {
                HintingInterpreter.stack.Push((uint) HintingInterpreter.stack.Count);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Computes n2 * 64 / n1 in double arithmetic, where n1 is the top value; with 3 under
            /// 2 the pushed value is 96. An n1 of 0 gives infinity or NaN instead of an exception,
            /// and that value is what PushF2Dot14 receives.
            /// </summary>
            public void MultiplyThenDivide()
            {
                double n1 = HintingInterpreter.stack.PopF26Dot6();
                double n2 = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14((n2 * 64.0) / n1);
                HintingInterpreter.instructionPointer++;
            }

            public void DuplicateTop()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.stack.Push(num);
                HintingInterpreter.stack.Push(num);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// 0x59 is the byte SkipUntilMarker and SkipIfZero search for; reached in normal flow,
            /// it only steps past itself.
            /// </summary>
            public void SkipByte()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Registered at 0x1b and reached when the body after a nonzero SkipIfZero has run; it
            /// skips the alternative part. It scans from the 0x1b to the first 0x59 byte and steps
            /// past it. The scan works byte by byte and keeps no nesting count, so the first 0x59
            /// anywhere ahead ends it, even one that is push data. With no 0x59 ahead, the pointer
            /// ends one past the length and the loop stops.
            /// </summary>
            public void SkipUntilMarker()
            {
                while ((HintingInterpreter.instructionPointer < HintingInterpreter.instructions.Length) && (HintingInterpreter.instructions[HintingInterpreter.instructionPointer] != 0x59))
                {
                    HintingInterpreter.instructionPointer++;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Registered at 0x2d, the byte on which DefineFunction stops; stepping over it moves
            /// execution past the end of a definition.
            /// </summary>
            public void SkipOne()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Compares raw 32-bit patterns, so two values are equal only when every bit matches.
            /// </summary>
            public void IsEqual()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e2 == e1)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pops an index and copies the bytes from just after this opcode up to, but not
            /// including, the next 0x2d into a new array stored under that index. For example,
            /// bytes 0x2c 0x20 0x21 0x2d with 5 on the stack store {0x20, 0x21} under 5 and leave
            /// the pointer on the 0x2d, which the dispatch loop then passes to SkipOne. The body is
            /// not executed here. The end is the first byte equal to 0x2d; if no such byte exists,
            /// the body runs to the end of the buffer.
            /// </summary>
            public void DefineFunction()
            {
                uint index = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
                int start = HintingInterpreter.instructionPointer;
                while ((HintingInterpreter.instructionPointer < HintingInterpreter.instructions.Length) && (HintingInterpreter.instructions[HintingInterpreter.instructionPointer] != 0x2d))
                {
                    HintingInterpreter.instructionPointer++;
                }
                // In the example above, start is the index of 0x20 and the scan stops two bytes
                // later, so length is 2.
                int length = HintingInterpreter.instructionPointer - start;
                byte[] buffer = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    // Here pointer - length equals start, so the loop copies instructions[start]
                    // through instructions[pointer - 1].
                    buffer[i] = HintingInterpreter.instructions[(HintingInterpreter.instructionPointer - length) + i];
                }
                // Hashtable.Add throws ArgumentException when the index is already defined, so
                // each index can be defined only once per constructed interpreter.
                HintingInterpreter.functions.Add(index, buffer);
            }

            /// <summary>
            /// 0x4e clears AutoHint and 0x4d sets it; neither touches the stack.
            /// </summary>
            public void SetFlagOff()
            {
                HintingInterpreter.graphicsState.AutoHint = false;
                HintingInterpreter.instructionPointer++;
            }

            public void SetFlagOn()
            {
                HintingInterpreter.graphicsState.AutoHint = true;
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Math.Floor rounds toward negative infinity, so 1.8 becomes 1.0 and -1.5 becomes
            /// -2.0.
            /// </summary>
            public void RoundDown()
            {
                double num = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(System.Math.Floor(num));
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingD()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingE()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pushes Scale and then Threshold, leaving Threshold on top; SetVectorPair pops in the
            /// reverse order, Threshold first.
            /// </summary>
            public void PushVectors()
            {
                HintingInterpreter.stack.PushF26Dot6(HintingInterpreter.graphicsState.Scale);
                HintingInterpreter.stack.PushF26Dot6(HintingInterpreter.graphicsState.Threshold);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pushes ScaleY and then Offset, leaving Offset on top, which is the order
            /// SetDualVectors pops them in.
            /// </summary>
            public void PushReferencePoints()
            {
                HintingInterpreter.stack.PushF26Dot6(HintingInterpreter.graphicsState.ScaleY);
                HintingInterpreter.stack.PushF26Dot6(HintingInterpreter.graphicsState.Offset);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// e1 is the value beneath the top and e2 is the top, so the test is beneath &gt; top;
            /// 5 under 3 gives 1. The comparison is unsigned, so a raw 0xFFFFFFFF is greater than
            /// every other value.
            /// </summary>
            public void IsGreater()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 > e2)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Same operand order as IsGreater, with ties also giving 1: 4 under 4 pushes 1.
            /// </summary>
            public void IsGreaterOrEqual()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 >= e2)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pops a condition. A nonzero value falls through into the following bytes. A zero
            /// value scans forward to the first 0x1b or 0x59 byte and resumes just past it. With
            /// bytes 0x58 A 0x1b B 0x59 C, a 0 runs B and then C, while a 1 runs A, after which the
            /// 0x1b skips to C. Like SkipUntilMarker, the scan keeps no nesting count.
            /// </summary>
            public void SkipIfZero()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    // The scan starts on the 0x58 byte itself, which matches neither marker, so
                    // the pointer does not need to be advanced first.
                    while ((HintingInterpreter.instructionPointer < HintingInterpreter.instructions.Length) && (HintingInterpreter.instructions[HintingInterpreter.instructionPointer] != 0x1b) && (HintingInterpreter.instructions[HintingInterpreter.instructionPointer] != 0x59))
                    {
                        HintingInterpreter.instructionPointer++;
                    }
                    HintingInterpreter.instructionPointer++;
                }
                else
                {
                    HintingInterpreter.instructionPointer++;
                }
            }

            public void DoNothingF()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingG()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingH()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// The offset is relative to this opcode's own position: popping 5 with the pointer at
            /// 10 resumes at 15. A negative offset moves backwards, and 0 dispatches the same byte
            /// again, which pops another offset.
            /// </summary>
            public void JumpRelative()
            {
                int num = HintingInterpreter.stack.PopInt();
                HintingInterpreter.instructionPointer += num;
            }

            /// <summary>
            /// The condition is the top value and the offset lies beneath it; both are popped
            /// whichever way it goes. With 8 under 0, the pointer moves by 8; with a nonzero
            /// condition, it only steps past this byte.
            /// </summary>
            public void JumpIfFalse()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                int offset = HintingInterpreter.stack.PopInt();
                if (num == 0)
                {
                    HintingInterpreter.instructionPointer += offset;
                }
                else
                {
                    HintingInterpreter.instructionPointer++;
                }
            }

            /// <summary>
            /// Same operand order as JumpIfFalse, but the jump is taken on a nonzero condition: 8
            /// under 1 moves the pointer by 8.
            /// </summary>
            public void JumpIfTrue()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                int offset = HintingInterpreter.stack.PopInt();
                if (num != 0)
                {
                    HintingInterpreter.instructionPointer += offset;
                }
                else
                {
                    HintingInterpreter.instructionPointer++;
                }
            }

            /// <summary>
            /// Beneath &lt; top, unsigned: 3 under 5 gives 1, and a raw 0xFFFFFFFF beneath 5 gives
            /// 0.
            /// </summary>
            public void IsLess()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 < e2)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Same operand order as IsLess, with ties also giving 1.
            /// </summary>
            public void IsLessOrEqual()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 <= e2)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pushes the larger of the two raw values, compared unsigned; on a tie e2 is pushed,
            /// which has the same bits. Because the comparison is unsigned, a raw 0xFFFFFFFF beats
            /// 1.
            /// </summary>
            public void TakeMaximum()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 > e2)
                {
                    HintingInterpreter.stack.Push(e1);
                }
                else
                {
                    HintingInterpreter.stack.Push(e2);
                }
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingI()
            {
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pushes the smaller raw value, unsigned, so 1 beats a raw 0xFFFFFFFF.
            /// </summary>
            public void TakeMinimum()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e1 < e2)
                {
                    HintingInterpreter.stack.Push(e1);
                }
                else
                {
                    HintingInterpreter.stack.Push(e2);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pops a count and moves the value that many places from the top up to the top,
            /// keeping the others in order. With a, b, c (c on top) and count 3, numArray is [c, b,
            /// a], the loop pushes b and then c, and the final push adds a, giving b, c, a. A count
            /// of 1 leaves the stack as it was. A count of 0 makes the uint arithmetic wrap, so the
            /// index throws, and a count above the remaining depth throws InvalidOperationException
            /// first.
            /// </summary>
            public void ReverseTopValues()
            {
                uint count = HintingInterpreter.stack.PopRaw();
                if (count > HintingInterpreter.stack.Count)
                {
                    throw new InvalidOperationException("Stack underflow.");
                }
                uint[] numArray = new uint[count];
                for (int i = 0; i < count; i++)
                {
                    numArray[i] = HintingInterpreter.stack.PopRaw();
                }
                for (int j = 0; j < (count - 1); j++)
                {
                    HintingInterpreter.stack.Push(numArray[(int) ((count - 2) - j)]);
                }
                HintingInterpreter.stack.Push(numArray[count - 1]);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Shared by all 32 bytes from 0xe0 to 0xff; it consumes only its own byte.
            /// </summary>
            public void DoNothingJ()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void PushGlyphId()
            {
                // Convert.ToUInt16 throws OverflowException for a glyph index below 0 or above
                // 65535.
                HintingInterpreter.stack.Push(Convert.ToUInt16(HintingInterpreter.glyphId));
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Computes n2 * n1 / 64 in double arithmetic, where n1 is the top value; 128 under 32
            /// gives 64.
            /// </summary>
            public void ScaleValue()
            {
                double n1 = HintingInterpreter.stack.PopF26Dot6();
                double n2 = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14((n2 * n1) / 64.0);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Pops one value and pushes one, so the depth is unchanged.
            /// </summary>
            public void NegateValue()
            {
                double num = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(-num);
                HintingInterpreter.instructionPointer++;
            }

            public void IsNotEqual()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if (e2 != e1)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// 0 becomes 1, and every nonzero value becomes 0.
            /// </summary>
            public void LogicalNot()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// The byte after the opcode is a count n, and each of the next n bytes is pushed as a
            /// value from 0 to 255. For example, 0x40 0x02 0x07 0x09 pushes 7 and then 9 and leaves
            /// the pointer four bytes past the opcode; n = 0 consumes just two bytes. Because the
            /// increment comes before each read, the pointer ends on the last data byte, and the
            /// final increment steps past it.
            /// </summary>
            public void PushBytes()
            {
                HintingInterpreter.instructionPointer++;
                int count = HintingInterpreter.instructions[HintingInterpreter.instructionPointer];
                for (int i = 0; i < count; i++)
                {
                    HintingInterpreter.instructionPointer++;
                    HintingInterpreter.stack.Push((uint) HintingInterpreter.instructions[HintingInterpreter.instructionPointer]);
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Same layout as PushBytes, but each value takes two bytes, high byte first: 0x41 0x01
            /// 0x12 0x34 pushes 0x1234, which is 4660. Each pass moves the pointer two bytes and
            /// then reads the pair at pointer - 1 and pointer, so after the final increment the
            /// pointer is 2 + 2n bytes past the opcode.
            /// </summary>
            public void PushWords()
            {
                HintingInterpreter.instructionPointer++;
                int count = HintingInterpreter.instructions[HintingInterpreter.instructionPointer];
                for (int i = 0; i < count; i++)
                {
                    HintingInterpreter.instructionPointer += 2;
                    ushort word = Convert.ToUInt16((int) ((HintingInterpreter.instructions[HintingInterpreter.instructionPointer - 1] * 0x100) + HintingInterpreter.instructions[HintingInterpreter.instructionPointer]));
                    if ((word >> 15) == 0)
                    {
                        HintingInterpreter.stack.Push((uint) word);
                    }
                    else
                    {
                        HintingInterpreter.stack.Push(uint.MaxValue & word);
                    }
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// The result is 1 when either raw value is nonzero, and 0 only when both are 0.
            /// </summary>
            public void LogicalOr()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                if ((e2 != 0) || (e1 != 0))
                {
                    HintingInterpreter.stack.Push(1u);
                }
                else
                {
                    HintingInterpreter.stack.Push(0u);
                }
                HintingInterpreter.instructionPointer++;
            }

            public void DiscardTop()
            {
                HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Inline data starts right after the opcode, with no count byte, and variant + 1 bytes
            /// are pushed. For 0xb2 (variant 2), the bytes 0xb2 0x0a 0x0b 0x0c push 10, 11 and 12
            /// and leave the pointer four bytes past the opcode.
            /// </summary>
            public void PushByteSequence()
            {
                HintingInterpreter.instructionPointer++;
                for (int i = 0; i < (this.variant + 1); i++)
                {
                    HintingInterpreter.stack.Push((uint) HintingInterpreter.instructions[HintingInterpreter.instructionPointer]);
                    HintingInterpreter.instructionPointer++;
                }
            }

            /// <summary>
            /// Each pair is read high byte first before the pointer moves, and the pointer advances
            /// 2 per value; 0xb9 (variant 1) followed by 0x00 0x05 0x01 0x00 pushes 5 and 256 and
            /// ends five bytes past the opcode.
            /// </summary>
            public void PushWordSequence()
            {
                HintingInterpreter.instructionPointer++;
                for (int i = 0; i < (this.variant + 1); i++)
                {
                    ushort word = Convert.ToUInt16((int) ((HintingInterpreter.instructions[HintingInterpreter.instructionPointer] * 0x100) + HintingInterpreter.instructions[HintingInterpreter.instructionPointer + 1]));
                    if ((word >> 15) == 0)
                    {
                        HintingInterpreter.stack.Push((uint) word);
                    }
                    else
                    {
                        HintingInterpreter.stack.Push(uint.MaxValue & word);
                    }
                    HintingInterpreter.instructionPointer += 2;
                }
            }

            /// <summary>
            /// 0x7d, 0x7a, 0x3d, 0x18, 0x19 and 0x7c write the fixed Radius values 0 through 5 and
            /// take nothing from the stack.
            /// </summary>
            public void SetZoneZero()
            {
                HintingInterpreter.graphicsState.Radius = 0;
                HintingInterpreter.instructionPointer++;
            }

            public void SetZoneOne()
            {
                HintingInterpreter.graphicsState.Radius = 1;
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Moves the third value from the top to the top: c, b, a with a on top becomes b, a,
            /// c.
            /// </summary>
            public void RollTopThree()
            {
                uint a = HintingInterpreter.stack.PopRaw();
                uint b = HintingInterpreter.stack.PopRaw();
                uint c = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.stack.Push(b);
                HintingInterpreter.stack.Push(a);
                HintingInterpreter.stack.Push(c);
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingK()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void SetZoneTwo()
            {
                HintingInterpreter.graphicsState.Radius = 2;
                HintingInterpreter.instructionPointer++;
            }

            public void SetZoneThree()
            {
                HintingInterpreter.graphicsState.Radius = 3;
                HintingInterpreter.instructionPointer++;
            }

            public void SetZoneFour()
            {
                HintingInterpreter.graphicsState.Radius = 4;
                HintingInterpreter.instructionPointer++;
            }

            public void SetZoneFive()
            {
                HintingInterpreter.graphicsState.Radius = 5;
                HintingInterpreter.instructionPointer++;
            }

            public void DropOne()
            {
                HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingL()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingM()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingN()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void SetRatio()
            {
                HintingInterpreter.graphicsState.Sharpness = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// The raw 32-bit value is stored in MaxDepth as popped, with no range check;
            /// SetMinimumDistance does the same for MinDepth.
            /// </summary>
            public void SetLoopCount()
            {
                HintingInterpreter.graphicsState.MaxDepth = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void SetMinimumDistance()
            {
                HintingInterpreter.graphicsState.MinDepth = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Threshold is popped first because it is on top, so a pair pushed by PushVectors
            /// (Scale and then Threshold) returns to the same fields.
            /// </summary>
            public void SetVectorPair()
            {
                HintingInterpreter.graphicsState.Threshold = HintingInterpreter.stack.PopF2Dot14();
                HintingInterpreter.graphicsState.Scale = HintingInterpreter.stack.PopF2Dot14();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Variant 0 (0x04) sets Scale to 0 and Threshold to 1, and variant 1 (0x05) does the
            /// reverse; any other variant leaves both unchanged but still advances the pointer.
            /// </summary>
            public void SetVectorAxis()
            {
                if (this.variant == 0)
                {
                    HintingInterpreter.graphicsState.Scale = 0.0;
                    HintingInterpreter.graphicsState.Threshold = 1.0;
                }
                else if (this.variant == 1)
                {
                    HintingInterpreter.graphicsState.Scale = 1.0;
                    HintingInterpreter.graphicsState.Threshold = 0.0;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Copies the pair that SetDualVectors writes (ScaleY, Offset) into the pair that
            /// SetVectorPair writes (Scale, Threshold).
            /// </summary>
            public void CopyVectors()
            {
                HintingInterpreter.graphicsState.Threshold = HintingInterpreter.graphicsState.Offset;
                HintingInterpreter.graphicsState.Scale = HintingInterpreter.graphicsState.ScaleY;
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Step, ScaleX, Width, Height, Count and Weight are each filled by one pop in the
            /// handlers that follow, with no check on the value.
            /// </summary>
            public void SetControlPoint()
            {
                HintingInterpreter.graphicsState.Step = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void SetDistance()
            {
                HintingInterpreter.graphicsState.ScaleX = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Offset is on top and is popped first, mirroring SetVectorPair.
            /// </summary>
            public void SetDualVectors()
            {
                HintingInterpreter.graphicsState.Offset = HintingInterpreter.stack.PopF2Dot14();
                HintingInterpreter.graphicsState.ScaleY = HintingInterpreter.stack.PopF2Dot14();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// 0x02 sets ScaleY to 0 and Offset to 1; 0x03 sets ScaleY to 1 and Offset to 0.
            /// </summary>
            public void SetDualAxis()
            {
                if (this.variant == 0)
                {
                    HintingInterpreter.graphicsState.ScaleY = 0.0;
                    HintingInterpreter.graphicsState.Offset = 1.0;
                }
                else if (this.variant == 1)
                {
                    HintingInterpreter.graphicsState.ScaleY = 1.0;
                    HintingInterpreter.graphicsState.Offset = 0.0;
                }
                HintingInterpreter.instructionPointer++;
            }

            public void SetSourceIndex()
            {
                HintingInterpreter.graphicsState.Width = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void SetTargetIndex()
            {
                HintingInterpreter.graphicsState.Height = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void SetAuxIndex()
            {
                HintingInterpreter.graphicsState.Count = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingO()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void SetInstanceRatio()
            {
                HintingInterpreter.graphicsState.Weight = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Subtracts the top from the value beneath it: 5 under 3 gives 2.
            /// </summary>
            public void SubtractValues()
            {
                double n1 = HintingInterpreter.stack.PopF26Dot6();
                double n2 = HintingInterpreter.stack.PopF26Dot6();
                HintingInterpreter.stack.PushF2Dot14(n2 - n1);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Writes both pairs at once: variant 0 (0x00) gives the values of SetVectorAxis and
            /// SetDualAxis variant 0, and variant 1 (0x01) gives their variant 1 values.
            /// </summary>
            public void SetDualAxisPair()
            {
                if (this.variant == 0)
                {
                    HintingInterpreter.graphicsState.Scale = 0.0;
                    HintingInterpreter.graphicsState.Threshold = 1.0;
                    HintingInterpreter.graphicsState.ScaleY = 0.0;
                    HintingInterpreter.graphicsState.Offset = 1.0;
                }
                else if (this.variant == 1)
                {
                    HintingInterpreter.graphicsState.Scale = 1.0;
                    HintingInterpreter.graphicsState.Threshold = 0.0;
                    HintingInterpreter.graphicsState.ScaleY = 1.0;
                    HintingInterpreter.graphicsState.Offset = 0.0;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// e2 was on top and is pushed first, so e1 ends on top.
            /// </summary>
            public void SwapTopTwo()
            {
                uint e2 = HintingInterpreter.stack.PopRaw();
                uint e1 = HintingInterpreter.stack.PopRaw();
                HintingInterpreter.stack.Push(e2);
                HintingInterpreter.stack.Push(e1);
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Only 0 and 1 change Antialias; any other value is still popped, and the flag keeps
            /// its previous setting.
            /// </summary>
            public void SetRoundFlag()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    HintingInterpreter.graphicsState.Antialias = false;
                }
                else if (num == 1)
                {
                    HintingInterpreter.graphicsState.Antialias = true;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Same rule for RoundCoords: values other than 0 and 1 are consumed without effect.
            /// </summary>
            public void SetKeepFlag()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    HintingInterpreter.graphicsState.RoundCoords = false;
                }
                else if (num == 1)
                {
                    HintingInterpreter.graphicsState.RoundCoords = true;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Same rule for Ligatures.
            /// </summary>
            public void SetOverrideFlag()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    HintingInterpreter.graphicsState.Ligatures = false;
                }
                else if (num == 1)
                {
                    HintingInterpreter.graphicsState.Ligatures = true;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// Sets Antialias, RoundCoords and Ligatures together from one popped value; as with
            /// the single-flag handlers, values other than 0 and 1 change none of them.
            /// </summary>
            public void SetAllFlags()
            {
                uint num = HintingInterpreter.stack.PopRaw();
                if (num == 0)
                {
                    HintingInterpreter.graphicsState.Antialias = false;
                    HintingInterpreter.graphicsState.RoundCoords = false;
                    HintingInterpreter.graphicsState.Ligatures = false;
                }
                else if (num == 1)
                {
                    HintingInterpreter.graphicsState.Antialias = true;
                    HintingInterpreter.graphicsState.RoundCoords = true;
                    HintingInterpreter.graphicsState.Ligatures = true;
                }
                HintingInterpreter.instructionPointer++;
            }

            /// <summary>
            /// 0x70, 0x44 and 0x42 consume only their own byte.
            /// </summary>
            public void DoNothingP()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingQ()
            {
                HintingInterpreter.instructionPointer++;
            }

            public void DoNothingR()
            {
                HintingInterpreter.instructionPointer++;
            }
        }
    }
}
