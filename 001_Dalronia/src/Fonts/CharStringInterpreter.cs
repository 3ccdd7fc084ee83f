/*
 * Runs Type 1 and Type 2 style charstring operators for several font kinds, turning a numeric
 * operand stack into width, path and hint calls on a CharStringSink. The caller pushes operands
 * with PushNumber and dispatches each operator code with ExecuteOperator, which looks up a handler
 * in the table built by Initialize. Handlers read m_Stack, update the state bits in m_Flags[0] and
 * the stem count in m_Flags[1], and call the private wrappers at the end. Those wrappers either
 * forward to the sink or, when it is not Emitting, only move its current point. Subroutines and
 * accent components run through ExecuteNested on this same interpreter, so they share the stack,
 * flags, side-bearing point and othersubr argument stack, up to a fixed nesting depth.
 */
using System;
using System.Collections;
using System.IO;
namespace Dalronia.Fonts
{
    using OpcodeHandler = Dalronia.Fonts.NotifyHandler;
    #region CharStringInterpreter

    /// <summary>
    /// This class is designed to provide rendering interface equal for other charstring objects(such as type2, cid, etc) to each operator
    /// </summary>
    internal class CharStringInterpreter
    {
        #region Member Variables

        /// <summary>
        /// Maps operator codes to the methods that execute them.
        /// </summary>
        private System.Collections.Hashtable m_Operators;

        /// <summary>
        /// Font whose Kind and exact runtime type decide where subroutines, component glyphs and
        /// multiple-master data are looked up; several operators cast it and throw
        /// FontErrorException for other types.
        /// </summary>
        private Programs.Font m_Font;

        /// <summary>
        /// State flags of the charstring being executed.
        /// </summary>
        private byte[] m_Flags;

        /// <summary>
        /// Flags saved when a flex sequence starts.
        /// </summary>
        private byte m_FlexFlagsSaver;
        /// <summary>
        /// Receives all width, path and hint calls; its Emitting property decides whether the
        /// wrappers draw or only shift its current point.
        /// </summary>
        private CharStringSink m_Engine;
        /// <summary>
        /// Operand stack supplied by the caller; PushNumber fills it, every handler reads from it,
        /// and nested subroutine and component runs use the same stack because they execute on this
        /// interpreter.
        /// </summary>
        private Core.GlyphPathBuffer m_Stack;
        /// <summary>
        /// Side stack that carries NumericBase values (flex points, blended results, othersubr
        /// numbers) from CALLOTHERSUBR to later POP operators and to the flex end in othersubr 0.
        /// </summary>
        private Core.GlyphPathBuffer m_ArgumentsStack;

        /// <summary>
        /// x coordinate of the side bearing point.
        /// </summary>
        private int m_XLast;
        /// <summary>
        /// y coordinate of the side bearing point.
        /// </summary>
        private int m_YLast;
        /// <summary>
        /// Nesting level of accent composition.
        /// </summary>
        private int m_AccentLevel;

        /// <summary>
        /// Maximum nesting depth of subroutine and component charstring calls.
        /// </summary>
        private const int MaxCallDepth = 10;

        /// <summary>
        /// Current nesting depth of subroutine and component charstring calls.
        /// </summary>
        private int m_CallDepth;
        #endregion


        #region Constructor

        /// <summary>
        /// The flags array is held by reference, so flag and stem-count changes made by handlers
        /// are visible to whoever owns it; the operator table is built here, before any
        /// ExecuteOperator call.
        /// </summary>
        public CharStringInterpreter(CharStringSink iengine, Dalronia.Core.GlyphPathBuffer stack, Programs.Font ifont, byte[] flags)
        {
            m_Flags = flags;
            m_Font = ifont;
            m_Engine = iengine;
            m_Stack = stack;
            m_ArgumentsStack = new Core.GlyphPathBuffer();
            Initialize();
        }

        #endregion


        /// <summary>
        /// Add an element to the m_Stack.
        /// </summary>
        /// <param name="d">Operand value.</param>
        public void PushNumber(double d)
        {
            m_Stack.Push(d);
        }

        /// <summary>
        /// Get specific method from hashtable by, and invokes it.
        /// </summary>
        /// <param name="c">Integer value representing index in hashtable.</param>
        public void ExecuteOperator(int c)
        {
            // A one-byte operator is keyed as its byte times 256, and an escaped one as 12*256
            // plus its second byte, so 3107 is 12*256+35. An unknown code discards all pending
            // operands and raises warning 1283, naming the code as c>>8, or for the escape as "12
            // " plus the low byte, so 3110 is reported as "12 38".
            if (m_Operators.ContainsKey(c))
            {
                ((OpcodeHandler)m_Operators[c])();
            }
            else
            {
                m_Stack.Clear();
                string s = (c >> 8).ToString();
                if ((c >> 8) == 12)
                    s = "12 " + (c & 0xFF).ToString();
                WarningHandler.Instance().RaiseWarning(1283, "Wrong operator '" + s + "' found in type1 charstring.", false);
            }
        }

        /// <summary>
        /// Initializes HashTable.
        /// </summary>
        private void Initialize()
        {
            // One table per interpreter, kept for its lifetime and used by nested runs too.
            m_Operators = new System.Collections.Hashtable();

            // Keys follow the encoding read by ExecuteOperator: 5376 is 21*256, and keys from 3072
            // to 3327 are escaped operators.
            m_Operators[5376] = new OpcodeHandler(OperatorRMOVETO);
            m_Operators[5632] = new OpcodeHandler(OperatorHMOVETO);
            m_Operators[1024] = new OpcodeHandler(OperatorVMOVETO);
            m_Operators[1280] = new OpcodeHandler(OperatorRLINETO);
            m_Operators[1536] = new OpcodeHandler(OperatorHLINETO);
            m_Operators[1792] = new OpcodeHandler(OperatorVLINETO);
            m_Operators[2048] = new OpcodeHandler(OperatorRRCURVETO);
            m_Operators[6912] = new OpcodeHandler(OperatorHHCURVETO);
            m_Operators[7936] = new OpcodeHandler(OperatorHVCURVETO);
            m_Operators[6144] = new OpcodeHandler(OperatorRCURVELINE);
            m_Operators[6400] = new OpcodeHandler(OperatorRLINECURVE);
            m_Operators[7680] = new OpcodeHandler(OperatorVHCURVETO);
            m_Operators[6656] = new OpcodeHandler(OperatorVVCURVETO);
            m_Operators[3107] = new OpcodeHandler(OperatorFLEX);
            m_Operators[3106] = new OpcodeHandler(OperatorHFLEX);
            m_Operators[3108] = new OpcodeHandler(OperatorHFLEX1);
            m_Operators[3109] = new OpcodeHandler(OperatorFLEX1);
            m_Operators[3584] = new OpcodeHandler(OperatorENDCHAR);
            m_Operators[256] = new OpcodeHandler(OperatorHSTEM);
            m_Operators[768] = new OpcodeHandler(OperatorVSTEM);
            m_Operators[4608] = new OpcodeHandler(OperatorHSTEMHM);
            m_Operators[5888] = new OpcodeHandler(OperatorVSTEMHM);
            m_Operators[4864] = new OpcodeHandler(OperatorHINTMASK);
            m_Operators[5120] = new OpcodeHandler(OperatorCNTRMASK);
            m_Operators[3081] = new OpcodeHandler(OperatorABS);
            m_Operators[3082] = new OpcodeHandler(OperatorADD);
            m_Operators[3083] = new OpcodeHandler(OperatorSUB);
            m_Operators[3084] = new OpcodeHandler(OperatorDIV);
            m_Operators[3086] = new OpcodeHandler(OperatorNEG);
            m_Operators[3095] = new OpcodeHandler(OperatorRANDOM);
            m_Operators[3096] = new OpcodeHandler(OperatorMUL);
            m_Operators[3098] = new OpcodeHandler(OperatorSQRT);
            m_Operators[4096] = new OpcodeHandler(OperatorBLEND);
            m_Operators[3090] = new OpcodeHandler(OperatorDROP);
            m_Operators[3100] = new OpcodeHandler(OperatorEXCH);
            m_Operators[3101] = new OpcodeHandler(OperatorINDEX);
            m_Operators[3102] = new OpcodeHandler(OperatorROLL);
            m_Operators[3099] = new OpcodeHandler(OperatorDUP);
            m_Operators[3092] = new OpcodeHandler(OperatorPUT);
            m_Operators[3093] = new OpcodeHandler(OperatorGET);
            m_Operators[3080] = new OpcodeHandler(OperatorSTORE);
            m_Operators[3085] = new OpcodeHandler(OperatorLOAD);
            m_Operators[3075] = new OpcodeHandler(OperatorAND);
            m_Operators[3076] = new OpcodeHandler(OperatorOR);
            m_Operators[3077] = new OpcodeHandler(OperatorNOT);
            m_Operators[3087] = new OpcodeHandler(OperatorEQ);
            m_Operators[3094] = new OpcodeHandler(OperatorIFELSE);
            m_Operators[2560] = new OpcodeHandler(OperatorCALLSUBR);
            m_Operators[7424] = new OpcodeHandler(OperatorCALLGSUBR);
            m_Operators[2816] = new OpcodeHandler(OperatorRETURN);
            m_Operators[3328] = new OpcodeHandler(OperatorHSBW);
            m_Operators[3072] = new OpcodeHandler(OperatorDOTSECTION);
            m_Operators[3073] = new OpcodeHandler(OperatorVSTEM3);
            m_Operators[3074] = new OpcodeHandler(OperatorHSTEM3);
            m_Operators[3078] = new OpcodeHandler(OperatorSEAC);
            m_Operators[3079] = new OpcodeHandler(OperatorSBW);
            m_Operators[2304] = new OpcodeHandler(OperatorCLOSEPATH);
            m_Operators[3088] = new OpcodeHandler(OperatorCALLOTHERSUBR);
            m_Operators[3089] = new OpcodeHandler(OperatorPOP);
            m_Operators[3105] = new OpcodeHandler(OperatorSETCURRENTPOINT);
        }
        /// <summary>
        /// Getter for the m_Flags property.
        /// </summary>
        public byte[] Flags
        {
            get
            {
                return m_Flags;
            }
            set
            {
                // Replacing the array sends all later flag and stem-count updates to the new
                // array.
                m_Flags = value;
            }
        }


        /// <summary>
        /// Getter for the Engine.
        /// </summary>
        public CharStringSink PathBuilder
        {
            get
            {
                return m_Engine;
            }
        }


        #region Methods

        /// <summary>
        /// Getter for the operand stack.
        /// </summary>
        public Dalronia.Core.GlyphPathBuffer Stack
        {
            get
            {
                return m_Stack;
            }
        }


        #region Path construction commands

        private void OperatorRMOVETO()
        {
            double height, width;
            // A move while FlagActive is clear first emits a close-path marker and sets
            // FlagActive. The drawing operators do the opposite: they call ClosePath and clear bit
            // 0x40 when FlagActive is set.
            if ((m_Flags[0] & CharStringFlags.FlagActive) == 0)
            {
                ClosePathMarker();
                m_Flags[0] |= CharStringFlags.FlagActive;
            }
            else if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                // While FlagOpen is set, the first width-taking operator settles the advance
                // width. rmoveto needs two operands, so a third one is passed to Begin through
                // n09D2; with two or fewer, Begin gets no width.
                if (m_Stack.Count > 2)
                {
                    width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                    Begin();

                // Clears bit 0x80 of the state byte right after Begin, as every width-taking
                // operator does.
                m_Flags[0] &= 0x7F;

                // With FlagHinted set, the run is cut short here: FlagEnded is raised and the
                // operands are discarded without any move.
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            // The first value popped becomes the y delta and the second the x delta.
            height = (double)m_Stack.Pop();
            width = (double)m_Stack.Pop();
            RMoveTo((int)width, (int)height);

            // Operands beyond those used are dropped; every path operator ends this way.
            m_Stack.Clear();
        }
        private void OperatorHMOVETO()
        {
            double value, width;
            if ((m_Flags[0] & CharStringFlags.FlagActive) == 0)
            {
                ClosePathMarker();
                m_Flags[0] |= CharStringFlags.FlagActive;
            }
            else if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                // hmoveto takes one operand, so two or more mean that a width is present.
                if (m_Stack.Count > 1)
                {
                    width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                    Begin();

                m_Flags[0] &= 127;

                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            value = (double)m_Stack.Pop();
            // Horizontal move only: dy is fixed at 0.
            RMoveTo((int)value, 0);
            m_Stack.Clear();
        }
        private void OperatorVMOVETO()
        {
            double value, width;
            if ((m_Flags[0] & CharStringFlags.FlagActive) == 0)
            {
                ClosePathMarker();
                m_Flags[0] |= CharStringFlags.FlagActive;
            }
            else if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                // vmoveto takes one operand, so two or more mean that a width is present.
                if (m_Stack.Count > 1)
                {
                    width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                    Begin();

                m_Flags[0] &= 127;

                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            value = (double)m_Stack.Pop();
            // Vertical move only: dx is fixed at 0.
            RMoveTo(0, (int)value);
            m_Stack.Clear();
        }
        private void OperatorRLINETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            // One line per pair; an odd leftover is removed by the final Clear, so five operands
            // draw two lines.
            int num = m_Stack.Count / 2;
            double height;
            double width;
            for (int i = 0; i < num; i++)
            {
                width = (double)m_Stack.n09D2();
                height = (double)m_Stack.n09D2();
                RLineTo((int)width, (int)height);
            }
            m_Stack.Clear();
        }
        private void OperatorHLINETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int count = m_Stack.Count;
            double value;
            for (int i = 0; i < count; i++)
            {
                value = (double)m_Stack.n09D2();
                // Operands alternate axes starting horizontally: 10 20 30 gives (10,0), (0,20),
                // (30,0).
                if (i % 2 != 0)
                {
                    RLineTo(0, (int)value);
                    continue;
                }
                RLineTo((int)value, 0);
            }
            m_Stack.Clear();
        }
        private void OperatorVLINETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int count = m_Stack.Count;
            double value;
            for (int i = 0; i < count; i++)
            {
                value = (double)m_Stack.n09D2();
                // The alternation starts vertically here, so 10 20 gives (0,10) and then (20,0).
                if (i % 2 != 0)
                {
                    RLineTo((int)value, 0);
                    continue;
                }
                RLineTo(0, (int)value);
            }
            m_Stack.Clear();
        }
        private void OperatorRRCURVETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int n = m_Stack.Count;
            double dx1, dy1, dx2, dy2;
            double dx3, dy3;
            // Six operands per curve; thirteen operands draw two curves and the last one is
            // dropped.
            for (int i = 0; i < n / 6; i++)
            {
                dx1 = (double)m_Stack.n09D2();
                dy1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dx3 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, (int)dy3);
            }
            m_Stack.Clear();
        }
        private void OperatorHHCURVETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int count = m_Stack.Count;
            double dyf = 0, dx1, dx2, dy2, dx3;
            // A count not divisible by four means one extra value, read first and used as dy1 of
            // the first curve only. Nine operands give dyf plus two groups of four, and each curve
            // otherwise starts and ends with a zero y delta.
            if ((count % 4) != 0)
            {
                dyf = (double)m_Stack.n09D2();
            }
            for (int i = 0; i < (count / 4); i++)
            {
                dx1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dx3 = (double)m_Stack.n09D2();
                if ((i == 0) && dyf != 0)
                    RCurveTo((int)dx1, (int)dyf, (int)dx2, (int)dy2, (int)dx3, 0);
                else
                    RCurveTo((int)dx1, 0, (int)dx2, (int)dy2, (int)dx3, 0);
            }
            m_Stack.Clear();
        }
        private void OperatorHVCURVETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int n = m_Stack.Count;
            double dxf = 0, dxl, dx2, dy2, dy3;
            for (int i = 0; i < n / 4; i++)
            {
                dxl = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                // The remainder value is read only on the final group and becomes the
                // otherwise-zero end component; dxf stays 0 for every earlier curve.
                if (((n % 4) != 0) && (i == ((n / 4) - 1)))
                    dxf = (double)m_Stack.n09D2();
                // Even iterations start horizontally and end with (dxf, dy3); odd ones start
                // vertically and end with (dy3, dxf). Five operands a b c d e give one curve
                // (a,0,b,c,e,d).
                if (i % 2 == 0)
                {
                    RCurveTo((int)dxl, 0, (int)dx2, (int)dy2, (int)dxf, (int)dy3);
                    continue;
                }
                RCurveTo(0, (int)dxl, (int)dx2, (int)dy2, (int)dy3, (int)dxf);
            }
            m_Stack.Clear();
        }
        private void OperatorRCURVELINE()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int n;
            double dx1, dy1, dx2, dy2, dx3, dy3;
            n = m_Stack.Count;
            // Curves come first in groups of six, then one trailing line from the next two values.
            // Eight operands give one curve and a line; fourteen give two curves and a line.
            for (int i = 0; i < n / 6; i++)
            {
                dx1 = (double)m_Stack.n09D2();
                dy1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dx3 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, (int)dy3);
            }
            dx1 = (double)m_Stack.n09D2();
            dy1 = (double)m_Stack.n09D2();
            RLineTo((int)dx1, (int)dy1);
            m_Stack.Clear();
        }
        private void OperatorRLINECURVE()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            double dx1, dy1;
            double dx2, dy2, dx3, dy3;
            // Everything except the last six operands is lines: ten operands give 10/2-3 = 2
            // lines, then one curve.
            int lines = m_Stack.Count / 2 - 3;
            for (int i = 0; i < lines; i++)
            {
                dx1 = (double)m_Stack.n09D2();
                dy1 = (double)m_Stack.n09D2();
                RLineTo((int)dx1, (int)dy1);
            }
            dx1 = (double)m_Stack.n09D2();
            dy1 = (double)m_Stack.n09D2();
            dx2 = (double)m_Stack.n09D2();
            dy2 = (double)m_Stack.n09D2();
            dx3 = (double)m_Stack.n09D2();
            dy3 = (double)m_Stack.n09D2();
            RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, (int)dy3);
            m_Stack.Clear();
        }
        private void OperatorVHCURVETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int count = m_Stack.Count;
            double dy1, dxf = 0, dx2, dy2, dy3;
            for (int i = 0; i < (count / 4); i++)
            {
                dy1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                // Mirror of hvcurveto: even iterations start vertically (0, dy1) and odd ones
                // horizontally, and the remainder read on the last group fills the zero end
                // component.
                if ((count % 4 != 0) && (i == (count / 4) - 1))
                {
                    dxf = (double)m_Stack.n09D2();
                }
                if (i % 2 != 0)
                {
                    RCurveTo((int)dy1, 0, (int)dx2, (int)dy2, (int)dxf, (int)dy3);
                }
                else
                    RCurveTo(0, (int)dy1, (int)dx2, (int)dy2, (int)dy3, (int)dxf);
            }
            m_Stack.Clear();
        }
        private void OperatorVVCURVETO()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            int count = m_Stack.Count;
            double dxf = 0, dy1, dx2, dy2, dy3;
            // A leading extra value becomes dx1 of the first curve only; every curve otherwise
            // runs vertically with dx3 fixed at 0.
            if ((count % 4) != 0)
            {
                dxf = (double)m_Stack.n09D2();
            }
            for (int i = 0; i < (count / 4); i++)
            {
                dy1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                if ((i == 0) && dxf != 0)
                    RCurveTo((int)dxf, (int)dy1, (int)dx2, (int)dy2, 0, (int)dy3);
                else
                    RCurveTo(0, (int)dy1, (int)dx2, (int)dy2, 0, (int)dy3);
            }
            m_Stack.Clear();
        }
        private void OperatorFLEX()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            double dx1, dy1, dx2, dy2, dx3, dy3;
            // Two curves are drawn from the first twelve operands; anything after them is removed
            // by Clear and has no effect on the drawing.
            for (int i = 0; i < 2; i++)
            {
                dx1 = (double)m_Stack.n09D2();
                dy1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dy2 = (double)m_Stack.n09D2();
                dx3 = (double)m_Stack.n09D2();
                dy3 = (double)m_Stack.n09D2();
                RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, (int)dy3);
            }
            m_Stack.Clear();
        }
        private void OperatorHFLEX()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            double dx1 = (double)m_Stack.n09D2();
            double dx2 = (double)m_Stack.n09D2();
            double dy2 = (double)m_Stack.n09D2();
            double dx3 = (double)m_Stack.n09D2();
            double dx4 = (double)m_Stack.n09D2();
            double dx5 = (double)m_Stack.n09D2();
            double dx6 = (double)m_Stack.n09D2();
            // Both curves end with dy 0, and the second negates dy2, so the net y change is dy2 -
            // dy2 = 0. With dy2 at 15, the path rises 15 and then falls 15.
            RCurveTo((int)dx1, 0, (int)dx2, (int)dy2, (int)dx3, 0);
            RCurveTo((int)dx4, 0, (int)dx5, -(int)dy2, (int)dx6, 0);
            m_Stack.Clear();
        }
        private void OperatorHFLEX1()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            double dx1 = (double)m_Stack.n09D2();
            double dy1 = (double)m_Stack.n09D2();
            double dx2 = (double)m_Stack.n09D2();
            double dy2 = (double)m_Stack.n09D2();
            double dx3 = (double)m_Stack.n09D2();
            // Nine operands are read, five for this curve and four for the next, and both curves
            // end with a zero y delta.
            RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, 0);
            dx1 = (double)m_Stack.n09D2();
            dy1 = (double)m_Stack.n09D2();
            dx2 = (double)m_Stack.n09D2();
            dy2 = (double)m_Stack.n09D2();
            RCurveTo((int)dx1, 0, (int)dy1, (int)dx2, (int)dy2, 0);
            m_Stack.Clear();
        }

        private void OperatorFLEX1()
        {
            if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
            {
                ClosePath();
                m_Flags[0] &= 191;
            }
            double dx1 = (double)m_Stack.n09D2();
            double dy1 = (double)m_Stack.n09D2();
            double dx2 = (double)m_Stack.n09D2();
            double dy2 = (double)m_Stack.n09D2();
            double dx3 = (double)m_Stack.n09D2();
            double dy3 = (double)m_Stack.n09D2();
            double dx4 = (double)m_Stack.n09D2();
            double dy4 = (double)m_Stack.n09D2();
            double dx5 = (double)m_Stack.n09D2();
            double dy5 = (double)m_Stack.n09D2();
            double d6 = (double)m_Stack.n09D2();
            RCurveTo((int)dx1, (int)dy1, (int)dx2, (int)dy2, (int)dx3, (int)dy3);
            // The axis of the last operand is picked from the summed deltas of the first five
            // points. Sums of 100 in x and 10 in y make it dx6 with dy6 0; otherwise it becomes
            // dy6 with dx6 0.
            int sumX = (int)(dx1 + dx2 + dx3 + dx4 + dx5);
            int sumY = (int)(dy1 + dy2 + dy3 + dy4 + dy5);
            if (System.Math.Abs(sumX) > System.Math.Abs(sumY))
            {
                RCurveTo((int)dx4, (int)dy4, (int)dx5, (int)dy5, (int)d6, 0);
            }
            else
            {
                RCurveTo((int)dx4, (int)dy4, (int)dx5, (int)dy5, 0, (int)d6);
            }
            m_Stack.Clear();
        }

        #endregion


        #region Hint and end commands

        private void OperatorENDCHAR()
        {
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                // Width detection for endchar: one to three operands mean a leading width, and
                // otherwise an odd count does. Five operands give a width and leave four for the
                // accent composition below.
                if (m_Stack.Count > 0 && m_Stack.Count < 4)
                {
                    double width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else if (m_Stack.Count % 2 != 0)
                {
                    Begin((int)(double)m_Stack.n09D2());
                }
                else
                {
                    Begin();
                }

                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }

            // Four or more remaining operands are treated as accent-composition arguments and
            // handed to OperatorSEAC, which runs the base and accent glyphs before this glyph
            // ends.
            if (m_Stack.Count >= 4)
            {
                OperatorSEAC();
            }

            // A close-path marker is emitted unless a move or CLOSEPATH already set FlagActive.
            if ((m_Flags[0] & CharStringFlags.FlagActive) == 0)
            {
                this.ClosePathMarker();
                m_Flags[0] |= CharStringFlags.FlagActive;
            }

            // EndChar runs only while FlagClosed is clear. Subroutine and component calls set it,
            // so an endchar inside them does not end the outer glyph.
            if ((m_Flags[0] & CharStringFlags.FlagClosed) == 0)
            {
                EndChar();
                m_Flags[0] |= CharStringFlags.FlagEnded;
            }

            m_Stack.Clear();
        }

        private void OperatorHSTEM()
        {
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                // Stems come in pairs, so an odd count means a leading width; when no width is
                // expected, the odd value is discarded instead.
                if ((m_Stack.Count % 2) != 0)
                {
                    double width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                {
                    Begin();
                }

                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            else if ((m_Stack.Count % 2) != 0)
            {
                m_Stack.n09D2();
            }

            // The number of pairs is added to the stem count in m_Flags[1], a byte that wraps past
            // 255.
            byte n = (byte)(m_Stack.Count / 2);
            m_Flags[1] += n;
            int y_cord = m_YLast;
            // Each stem is relative to the end of the previous one, starting from m_YLast. With
            // m_YLast 0 and operands 10 20 5 30, the stems lie at 10 (height 20) and 35 (height
            // 30).
            for (int i = 0; i < n; i++)
            {
                double dy = (double)m_Stack.n09D2();
                double dh = (double)m_Stack.n09D2();
                y_cord += (int)dy;
                int height = (int)dh;
                HStem(y_cord, height);
                y_cord += height;
            }
        }

        private void OperatorVSTEM()
        {
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                if ((m_Stack.Count % 2) != 0)
                {
                    double width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                {
                    Begin();
                }

                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            else if ((m_Stack.Count % 2) != 0)
            {
                m_Stack.n09D2();
            }

            byte n = (byte)(m_Stack.Count / 2);
            m_Flags[1] += n;
            // Same chaining along x, starting from the side bearing kept in m_XLast.
            int x_cord = m_XLast;
            for (int i = 0; i < n; i++)
            {
                double dx = (double)m_Stack.n09D2();
                double dy = (double)m_Stack.n09D2();
                x_cord += (int)dx;
                int y_cord = (int)dy;
                VStem(x_cord, y_cord);
                x_cord += y_cord;
            }
        }

        private void OperatorHSTEMHM()
        {
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                if ((m_Stack.Count % 2) != 0)
                {
                    double width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                {
                    Begin();
                }

                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }

            }
            else if ((m_Stack.Count % 2) != 0)
            {
                m_Stack.n09D2();
            }

            byte n = (byte)(m_Stack.Count / 2);
            m_Flags[1] += n;
            // Unlike hstem, the chain starts at 0 rather than at m_YLast.
            int x_cord = 0;
            for (int i = 0; i < n; i++)
            {
                double dx = (double)m_Stack.n09D2();
                double dy = (double)m_Stack.n09D2();
                x_cord += (int)dx;
                int y_cord = (int)dy;
                HStem(x_cord, y_cord);
                x_cord += y_cord;
            }
        }

        private void OperatorVSTEMHM()
        {
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                if ((m_Stack.Count % 2) != 0)
                {
                    double width = (double)m_Stack.n09D2();
                    Begin((int)width);
                }
                else
                {
                    Begin();
                }

                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            else if ((m_Stack.Count % 2) != 0)
            {
                m_Stack.n09D2();
            }

            byte n = (byte)(m_Stack.Count / 2);
            m_Flags[1] += n;
            // Unlike vstem, the chain starts at 0 rather than at m_XLast.
            int x_cord = 0;
            for (int i = 0; i < n; i++)
            {
                double dx = (double)m_Stack.n09D2();
                double dy = (double)m_Stack.n09D2();
                x_cord += (int)dx;
                int y_cord = (int)dy;
                VStem(x_cord, y_cord);
                x_cord += y_cord;
            }
        }


        private void OperatorHINTMASK()
        {
            // Each pending operand read through n09D2 becomes one mask byte, truncated by the byte
            // cast; the length is also cast to byte and wraps past 255.
            byte len = (byte)(m_Stack.Count);
            byte[] arrFlags = new byte[len];

            double value;

            for (int i = 0; i < len; i++)
            {
                value = (double)m_Stack.n09D2();
                arrFlags[i] = (byte)value;
            }

            HintMask(arrFlags, len);
        }

        private void OperatorCNTRMASK()
        {
            // Counter masks are handled exactly like hint masks and reach the sink through its
            // HintMask call.
            OperatorHINTMASK();
        }

        #endregion


        #region Arithmetic and storage commands

        private void OperatorABS()
        {
            // An empty stack throws FontErrorException instead of being popped.
            if (m_Stack.Count == 0)
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorABS()");
            double arg = (double)m_Stack.Pop();
            if (arg < 0)
                m_Stack.Push(-arg);
            else
                m_Stack.Push(arg);
        }

        private void OperatorADD()
        {
            double arg2 = (double)m_Stack.Pop();
            double arg1 = (double)m_Stack.Pop();
            m_Stack.Push(arg2 + arg1);
        }

        private void OperatorSUB()
        {
            // The first value popped is subtracted from the second: pushing 7 then 3 gives 4.
            double arg2 = (double)m_Stack.Pop();
            double arg1 = (double)m_Stack.Pop();
            m_Stack.Push(arg1 - arg2);
        }

        private void OperatorDIV()
        {
            // Same order as sub: 7 then 2 gives 3.5. A zero divisor gives an infinity or NaN under
            // double arithmetic, not an exception.
            double arg2 = (double)m_Stack.Pop();
            double arg1 = (double)m_Stack.Pop();
            m_Stack.Push(arg1 / arg2);
        }

        private void OperatorNEG()
        {
            double arg = (double)m_Stack.Pop();
            m_Stack.Push(-arg);
        }

        private void OperatorRANDOM()
        {
            // A new Random is made on each call, and NextDouble yields a value in [0, 1).
            Random r = new Random();
            m_Stack.Push(r.NextDouble());
        }

        private void OperatorMUL()
        {
            double arg2 = (double)m_Stack.Pop();
            double arg1 = (double)m_Stack.Pop();
            m_Stack.Push(arg1 * arg2);
        }

        private void OperatorSQRT()
        {
            double arg1 = (double)m_Stack.Pop();
            // Only strictly positive values are accepted; 0 and negatives throw
            // FontErrorException.
            if (arg1 > 0)
                m_Stack.Push(System.Math.Sqrt(arg1));
            else
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorSQRT()");
        }

        private void OperatorBLEND()
        {
            // The exact type check means only MultipleMasterFont itself passes, not a type derived
            // from it.
            if (!(m_Font.GetType().Equals(typeof(MultipleMasterFont))))
                throw new FontErrorException("Error : Operator BLEND() defined only for CFF Multiple Master Font!");

            int numberOfMasters;
            MultipleMasterFont mmT2fo = (MultipleMasterFont)m_Font;
            // The top operand is the result count n, and the master count comes from the first
            // entry of the font's MultipleMaster array.
            int numberOfPassedValues = (int)((double)m_Stack.Pop());
            NumericBase cffT2fit = (NumericBase)((ArrayValue)mmT2fo[PostScriptKeywords.MultipleMaster])[0];
            numberOfMasters = cffT2fit.AsInt;

            double[] arr = new double[numberOfPassedValues];

            int counter;
            for (counter = 0; counter < numberOfPassedValues; counter++)
                arr[counter] = 0d;

            int counter1;
            double[] arrBlue = new double[16];

            // The weights are the first 16 entries of BlendMatrix row 0.
            for (counter1 = 0; counter1 < 16; counter1++)
                arrBlue[counter1] = mmT2fo.BlendMatrix[0, counter1];

            // For each result, from last to first, masters-1 deltas are popped and weighted by
            // arrBlue[masters-1] down to arrBlue[1]; then n base values are added in the same
            // last-to-first order. With n 2 and 3 masters, this pops 4 deltas and then 2 bases.
            for (int i = 0; i < numberOfPassedValues; i++)
            {
                for (int j = 1; j < numberOfMasters; j++)
                {
                    arr[numberOfPassedValues - i - 1] += (double)m_Stack.Pop() * arrBlue[numberOfMasters - j];
                }
            }
            for (int i = 0; i < numberOfPassedValues; i++)
            {
                arr[numberOfPassedValues - i - 1] += (double)m_Stack.Pop();
            }

            // Results go back in index order, so arr[0] ends up below arr[n-1].
            for (int i = 0; i < numberOfPassedValues; i++)
            {
                m_Stack.Push(arr[i]);
            }
        }

        private void OperatorDROP()
        {
            m_Stack.Pop();
        }

        private void OperatorEXCH()
        {
            // Swaps the top two entries as objects, without converting them.
            object arg1 = m_Stack.Pop();
            object arg2 = m_Stack.Pop();
            m_Stack.Push(arg1);
            m_Stack.Push(arg2);
        }

        private void OperatorINDEX()
        {
            // Copies the entry that lies depth places below the top; depth 0 duplicates the top,
            // since Count - 0 - 1 is the last position.
            int depth = (int)((double)m_Stack.Pop());
            m_Stack.Push(m_Stack[(m_Stack.Count - depth - 1)]);
        }

        private void OperatorROLL()
        {
            double value = (double)(m_Stack.Pop());
            double count = (double)(m_Stack.Pop());
            int j = (int)count;
            int shifts = (int)value;
            // Count and shift are already popped at this point, so a count of 0, a negative count
            // or one larger than the remaining stack leaves the rest unchanged but removes those
            // two operands.
            if (j <= 0 | j > m_Stack.Count) return;
            Dalronia.Core.GlyphPathBuffer tempStack = new Dalronia.Core.GlyphPathBuffer();
            for (int i = 0; i < j; i++)
            {
                tempStack.n09D1(m_Stack.Pop());
            }
            // Shifts are brought into the range 0..j. With j 3, a shift of -1 becomes (-1 % 3) + 3
            // = 2, because C# % keeps the sign of the dividend, and -3 becomes 3, a full cycle.
            if (shifts >= 0)
            {
                shifts = shifts % j;
            }
            else
            {
                shifts = (shifts % j) + j;
            }
            for (int i = 0; i < shifts; i++)
            {
                tempStack.Push(tempStack.n09D2());
            }
            // The j values moved into tempStack go back onto m_Stack after the rotation.
            for (int i = j - 1; i >= 0; i--)
            {
                m_Stack.Push(tempStack.Pop());
            }
        }

        private void OperatorDUP()
        {
            // An empty stack is left as it is instead of throwing.
            if (m_Stack.Count == 0) return;
            m_Stack.Push(m_Stack.Peek());
        }

        private void OperatorPUT()
        {
            if (!m_Font.GetType().Equals(typeof(MultipleMasterFont)))
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorPUT()");

            // The top operand is the design-coordinate index, and the one below it is the value
            // stored there.
            double arg1 = (double)m_Stack.Pop();
            double arg2 = (double)m_Stack.Pop();
            ((MultipleMasterFont)(m_Font)).DesignCoordinates[(int)arg1] = arg2;
        }

        private void OperatorGET()
        {
            if (!m_Font.GetType().Equals(typeof(MultipleMasterFont)))
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorPUT()");

            // Pushes the stored design coordinate at the popped index.
            int arg = (int)(double)m_Stack.Pop();
            m_Stack.Push(((MultipleMasterFont)(m_Font)).DesignCoordinates[arg]);

        }

        private void OperatorSTORE()
        {
            if (!m_Font.GetType().Equals(typeof(MultipleMasterFont)))
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorPUT()");

            int n, coordinateStart, matrixStart, index;

            // Pops, top first: count, coordinate start, matrix start, row. Operands 2 0 1 3 copy
            // DesignCoordinates[1..3] into BlendMatrix[2, 0..2].
            index = (int)(double)m_Stack.Pop();
            coordinateStart = (int)(double)m_Stack.Pop();
            matrixStart = (int)(double)m_Stack.Pop();
            n = (int)(double)m_Stack.Pop();

            for (int i = 0; i < index; i++)
            {
                ((MultipleMasterFont)(m_Font)).BlendMatrix[n, matrixStart + i] = ((MultipleMasterFont)(m_Font)).DesignCoordinates[coordinateStart + i];
            }

        }

        private void OperatorLOAD()
        {

            if (!m_Font.GetType().Equals(typeof(MultipleMasterFont)))
                throw new FontErrorException("Error : FCharstringObjectFactory::OperatorPUT()");


            int n, index, start;


            // Pops count, start and row, and the same start indexes both arrays, so operands 1 4 2
            // copy BlendMatrix[1, 4..5] into DesignCoordinates[4..5].
            index = (int)((double)m_Stack.Pop());
            start = (int)((double)m_Stack.Pop());
            n = (int)((double)m_Stack.Pop());

            for (int i = 0; i < index; i++)
            {
                ((MultipleMasterFont)(m_Font)).DesignCoordinates[start + i] = ((MultipleMasterFont)(m_Font)).BlendMatrix[n, start + i];
            }
        }

        private void OperatorAND()
        {
            double arg;
            double v2 = (double)m_Stack.Pop();
            double v1 = (double)m_Stack.Pop();

            // Operands are truncated to int before the zero test, so 0.5 counts as false here,
            // while OR tests the raw doubles and treats 0.5 as true.
            if ((int)v2 == 0 || (int)v1 == 0)
                arg = 0;
            else
                arg = 1;
            m_Stack.Push(arg);
        }

        private void OperatorOR()
        {
            double arg = 0;
            double arg2 = (double)m_Stack.Pop();
            double arg1 = (double)m_Stack.Pop();
            if (arg2 != 0 || arg1 != 0)
                arg = 1;
            m_Stack.Push(arg);
        }

        private void OperatorNOT()
        {
            double arg = (double)m_Stack.Pop();
            // Any nonzero value, fractions included, gives 0.0; only an exact 0 gives 1.0.
            if (arg != 0)
                m_Stack.Push(0.0);
            else
                m_Stack.Push(1.0);
        }

        private void OperatorEQ()
        {
            double arg = (double)m_Stack.Pop();
            double arg2 = (double)m_Stack.Pop();
            // Exact double comparison, giving 1.0 or 0.0.
            if (arg == arg2)
                m_Stack.Push(1.0);
            else
                m_Stack.Push(0.0);
        }

        private void OperatorIFELSE()
        {
            // From bottom to top the operands are s1 s2 v1 v2, and s1 is kept when v1 <= v2. So 5
            // 6 1 2 leaves 5, and 5 6 3 2 leaves 6.
            double v2 = (double)m_Stack.Pop();
            double v1 = (double)m_Stack.Pop();

            double s1;
            double s2 = (double)m_Stack.Pop();
            s1 = (double)m_Stack.Pop();
            if (v1 <= v2)
                m_Stack.Push(s1);
            else
                m_Stack.Push(s2);
        }

        #endregion


        #region Subroutine commands

        private void OperatorCALLSUBR()
        {
            // The subroutine number is popped before the font is inspected. The lookup depends on
            // Kind, and the last two branches are chosen by exact runtime type.
            double index = (double)m_Stack.Pop();
            CharStringBase charstring = null;
            if (m_Font.Kind == 0)
            {
                charstring = ((Programs.Type1Font)m_Font).GetSubr((int)index);
            }
            else if (m_Font.Kind == FontKind.Cff)
            {
                charstring = ((CffFontFile)m_Font).GetSubroutine((int)index);
            }
            else if (m_Font.Kind == FontKind.Cff2)
            {
                charstring = ((CffFont2)m_Font).GetLocalSubr((int)index, 0, true);
            }
            else if (m_Font.GetType().Equals(typeof(MultipleMasterFont)))
            {
                charstring = ((MultipleMasterFont)m_Font).GetLocalSubroutine((int)index);
            }
            else if (m_Font.GetType().Equals(typeof(MultipleMasterFont2)))
            {
                charstring = ((MultipleMasterFont2)m_Font).GetSubroutine((int)index);
            }


            // The caller's FlagClosed bits are saved, and FlagClosed is set for the nested run so
            // that its endchar skips EndChar.
            byte flags = (byte)(m_Flags[0] & CharStringFlags.FlagClosed);
            m_Flags[0] = (byte)(m_Flags[0] | CharStringFlags.FlagClosed);
            // When no subroutine is found nothing runs, but the flag handling around the call
            // still happens.
            if (charstring != null)
            {
                ExecuteNested(charstring);
            }

            // When no FlagClosed bit was set on entry, mask 0xDF clears bit 0x20 after the nested
            // run; otherwise the byte stays as the run left it.
            if (flags == 0)
                m_Flags[0] &= 0xDF;
        }

        private void OperatorCALLGSUBR()
        {
            // An empty stack and a null entry both throw a plain Exception.
            if (m_Stack.Count == 0)
            {
                throw new Exception("Invalid charstring: callgsubr is used without operands");
            }
            object arg = m_Stack.Pop();
            if (arg == null)
            {
                throw new Exception("Invalid charstring: callgsubr is used without operands");
            }
            int index = (int)((double)arg);

            byte flags = (byte)(m_Flags[0] & CharStringFlags.FlagClosed);
            m_Flags[0] |= CharStringFlags.FlagClosed;

            // GetType().Equals matches only the exact class, so for any other font type the index
            // is consumed and nothing runs.
            if (m_Font.GetType().Equals(typeof(CffFontFile)))
            {
                CharStringBase cs = ((CffFontFile)m_Font).GetGlobalSubroutine(index);
                ExecuteNested(cs);
            }
            if (m_Font.GetType().Equals(typeof(CffFont2)))
            {
                CharStringBase cs = ((CffFont2)m_Font).GetGlobalSubr(index);
                ExecuteNested(cs);
            }

            // Same restore step as in OperatorCALLSUBR: bit 0x20 is cleared only if no FlagClosed
            // bit was set before the call.
            if (flags == 0)
                m_Flags[0] &= 0xDF;
        }

        /// <summary>
        /// Nothing is unwound here; the nesting depth is restored by the finally block in
        /// ExecuteNested.
        /// </summary>
        private void OperatorRETURN()
        {
        }

        private void ExecuteNested(CharStringBase charstring)
        {
            // Limits recursion through subroutines and components to MaxCallDepth: depths 0 to 9
            // are entered, and an eleventh nested call throws.
            if (m_CallDepth >= MaxCallDepth)
                throw new FontErrorException("Error : charstring subroutine nesting is too deep");
            m_CallDepth++;
            try
            {
                // The nested charstring runs on this same interpreter, so it shares m_Stack, the
                // flags, m_XLast/m_YLast and m_ArgumentsStack with the caller.
                charstring.Execute(this, false);
            }
            finally
            {
                // Decrementing in finally keeps the depth correct when a nested run throws.
                m_CallDepth--;
            }
        }

        #endregion


        #region Type1 commands

        private void OperatorHSBW()
        {
            // The top operand is the advance width. It is always popped, but passed to Begin only
            // while FlagOpen is set.
            double arg = (double)m_Stack.Pop();
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                Begin((int)arg);
                m_Flags[0] &= 0x7F;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            // At top level the x side bearing becomes m_XLast and the pen moves to (sbx, 0).
            // Inside an accent it is not applied, so the accent keeps the origin that SEAC set.
            if (m_AccentLevel == 0)
            {
                m_XLast = (int)((double)m_Stack.Pop());
                MoveTo(m_XLast, 0);
            }

            m_Stack.Clear();
        }

        private void OperatorDOTSECTION()
        {
            // Has no hinting effect; its operands are simply discarded.
            m_Stack.Clear();
        }

        private void OperatorVSTEM3()
        {
            int dx, dy;
            double dx1, dx2;
            // Unlike vstem, each of the three stems is offset from m_XLast on its own rather than
            // chained. With m_XLast 20 and pairs 10 5, 40 5, 70 5, the stems lie at 30, 60 and 90.
            for (int i = 0; i < 3; i++)
            {
                dx = m_XLast;
                dx1 = (double)m_Stack.n09D2();
                dx2 = (double)m_Stack.n09D2();
                dx += (int)dx1;
                dy = (int)dx2;
                VStem(dx, dy);
            }
            m_Stack.Clear();
            // Adds exactly three to the stem count, whatever the operands.
            m_Flags[1] += 3;
        }

        private void OperatorHSTEM3()
        {
            int dy, dh;
            double dy1, dh1;
            // Each of the three stems is offset from m_YLast on its own, as in vstem3.
            for (int i = 0; i < 3; i++)
            {
                dy = m_YLast;
                dy1 = (double)m_Stack.n09D2();
                dh1 = (double)m_Stack.n09D2();
                dy += (int)dy1;
                dh = (int)dh1;
                HStem(dy, dh);
            }
            m_Flags[1] += 3;
            m_Stack.Clear();
        }

        /// <summary>
        /// Composes an accented character from a base and an accent glyph.
        /// </summary>
        private void OperatorSEAC()
        {
            // Six or more operands mean a leading width before the four composition arguments.
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                if (m_Stack.Count > 5)
                {
                    Begin((int)(double)m_Stack.n09D2());
                }
                else
                {
                    Begin();
                }
                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            // Pops the accent code, then the base code, then the accent's y and x offsets.
            double accentChar = (double)m_Stack.Pop();
            double baseChar = (double)m_Stack.Pop();
            double y = (double)m_Stack.Pop();
            double x = (double)m_Stack.Pop();
            // The composition restarts at the origin, with m_XLast and m_YLast reset to 0.
            MoveTo(0, 0);
            m_XLast = m_YLast = 0;
            CharStringBase baseCharString = null;
            CharStringBase accentCharString = null;
            ArrayValue charStrings;
            // Component glyphs are found per font kind. Most branches map the code through
            // StandardEncodingNames to a glyph name, look up its index, and wrap that CharStrings
            // entry as a Type1CharString.
            switch (m_Font.Kind)
            {
                case FontKind.CompactFontFormat:
                    baseCharString = ((Programs.Type1Font)m_Font).GetCharString((int)baseChar);
                    accentCharString = ((Programs.Type1Font)m_Font).GetCharString((int)accentChar);
                    break;
                case FontKind.Cff:
                    charStrings = (ArrayValue)((CffFontFile)m_Font)[PostScriptKeywords.CharStrings];
                    baseCharString = new Type1CharString((Stream)charStrings[((CffFontFile)m_Font).Charset.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)baseChar])]);
                    accentCharString = new Type1CharString((Stream)charStrings[((CffFontFile)m_Font).Charset.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)accentChar])]);
                    break;
                case FontKind.TYPE1:
                    charStrings = ((MultipleMasterFont)m_Font)[PostScriptKeywords.CharStrings] as ArrayValue;
                    baseCharString = new Type1CharString((Stream)charStrings[((MultipleMasterFont)m_Font).GlyphMap.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)baseChar])]);
                    accentCharString = new Type1CharString((Stream)charStrings[((MultipleMasterFont)m_Font).GlyphMap.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)accentChar])]);
                    break;
                case FontKind.Cff2:
                    charStrings = ((CffFont2)m_Font)[PostScriptKeywords.CharStrings] as ArrayValue;
                    baseCharString = new Type1CharString((Stream)charStrings[((CffFont2)m_Font).Encoding.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)baseChar])]);
                    accentCharString = new Type1CharString((Stream)charStrings[((CffFont2)m_Font).Encoding.FindGlyphByName(StandardStrings.StandardEncodingNames[(int)accentChar])]);
                    break;
                case FontKind.MultipleMaster:
                    baseCharString = ((MultipleMasterFont2)m_Font).GetCharString((int)baseChar);
                    accentCharString = ((MultipleMasterFont2)m_Font).GetCharString((int)accentChar);
                    break;

            }

            // FlagClosed is set so the components' endchar does not end the composite, and the
            // stem count in m_Flags[1] is zeroed for each component and restored afterward.
            byte bits = (byte)(m_Flags[0] & CharStringFlags.FlagClosed);
            m_Flags[0] = (byte)(m_Flags[0] | CharStringFlags.FlagClosed);
            byte savedHstems = m_Flags[1];
            m_Flags[1] = 0;

            if (baseCharString != null)
                ExecuteNested(baseCharString);

            // At top level, the base's side bearing (stored in m_XLast/m_YLast by its hsbw or sbw)
            // plus the offsets gives the accent origin: a base sbx of 20 and an x of 100 put the
            // accent at x 120.
            if (m_AccentLevel == 0)
            {
                m_XLast += (int)x;
                m_YLast += (int)y;
            }
            MoveTo(m_XLast, m_YLast);
            m_Flags[1] = 0;

            // Raising m_AccentLevel stops the accent's own hsbw or sbw from moving the pen or
            // overwriting m_XLast/m_YLast.
            ++m_AccentLevel;
            if (accentCharString != null)
                ExecuteNested(accentCharString);
            --m_AccentLevel;

            // Undoes the FlagClosed marking as in OperatorCALLSUBR, clearing bit 0x20 only if no
            // FlagClosed bit was set on entry.
            if (bits == 0)
                m_Flags[0] &= 0xDF;

            m_Flags[1] = savedHstems;

            m_Stack.Clear();

        }

        /// <summary>
        /// Operands are sbx sby wx wy from bottom to top.
        /// </summary>
        private void OperatorSBW()
        {
            // With FlagOpen set, the top wy is dropped and wx becomes the width.
            if ((m_Flags[0] & CharStringFlags.FlagOpen) != 0)
            {
                m_Stack.Pop();
                double width = (double)m_Stack.Pop();
                Begin((int)width);
                m_Flags[0] &= 127;
                if ((m_Flags[0] & CharStringFlags.FlagHinted) != 0)
                {
                    m_Flags[0] |= CharStringFlags.FlagEnded;
                    m_Stack.Clear();
                    return;
                }
            }
            // Then sby and sbx are popped; at top level both become the stem origin and the pen
            // moves there.
            double heighty = (double)m_Stack.Pop();
            double widthx = (double)m_Stack.Pop();
            if (m_AccentLevel == 0)
            {
                m_XLast = (int)widthx;
                m_YLast = (int)heighty;
                MoveTo(m_XLast, m_YLast);
            }
            m_Stack.Clear();
        }

        private void OperatorCLOSEPATH()
        {
            // Setting FlagActive makes the next drawing operator emit ClosePath and clear bit
            // 0x40, and a following move emits no second marker.
            ClosePathMarker();
            m_Flags[0] = (byte)(m_Flags[0] | CharStringFlags.FlagActive);
        }

        private void OperatorCALLOTHERSUBR()
        {
            // The othersubr number is on top, with its argument count below it.
            int othersubr = (int)(double)m_Stack.Pop();
            int argCount = (int)(double)m_Stack.Pop();
            int x, y;
            switch (othersubr)
            {
                // Case 0 ends a flex. It drops three operands and takes the twelve newest
                // m_ArgumentsStack entries as two sets of three points, the newest six for the
                // second curve. It then restores the sink and the flag byte saved by case 1, and
                // draws two curves.
                case 0:
                    int[] first = new int[6];
                    int[] second = new int[6];
                    m_Stack.Pop();
                    m_Stack.Pop();
                    m_Stack.Pop();
                    for (int i = 5; i >= 0; i--)
                    {
                        second[i] = ((NumericBase)m_ArgumentsStack.Pop()).AsInt;
                    }
                    for (int i = 5; i >= 0; i--)
                    {
                        first[i] = ((NumericBase)m_ArgumentsStack.Pop()).AsInt;
                    }
                    m_Engine.Restore();
                    x = m_Engine.GetCurrentX();
                    y = m_Engine.GetCurrentY();
                    m_Flags[0] = m_FlexFlagsSaver;
                    if ((m_Flags[0] & CharStringFlags.FlagActive) != 0)
                    {
                        ClosePath();
                        m_Flags[0] &= 191;
                    }
                    // The points are absolute, so each curve's deltas are differences: from the
                    // current point to first[0..1], then between successive points. The second
                    // curve starts where the first ended.
                    RCurveTo(first[0] - x, first[1] - y, first[2] - first[0], first[3] - first[1], first[4] - first[2], first[5] - first[3]);
                    x = m_Engine.GetCurrentX();
                    y = m_Engine.GetCurrentY();
                    RCurveTo(second[0] - x, second[1] - y, second[2] - second[0], second[3] - second[1], second[4] - second[2], second[5] - second[3]);
                    // The end point is left on m_ArgumentsStack for the POP operators that follow.
                    m_ArgumentsStack.Push(new IntegerValue(m_Engine.GetCurrentX()));
                    m_ArgumentsStack.Push(new IntegerValue(m_Engine.GetCurrentY()));
                    return;
                case 1:
                    // Case 1 starts a flex by saving the sink state and the flag byte that case 0
                    // restores.
                    m_Engine.Save();
                    m_FlexFlagsSaver = m_Flags[0];
                    return;
                case 2:
                    // Case 2 records the current point as two IntegerValue entries; case 0 later
                    // consumes six such records.
                    m_ArgumentsStack.Push(new IntegerValue(m_Engine.GetCurrentX()));
                    m_ArgumentsStack.Push(new IntegerValue(m_Engine.GetCurrentY()));
                    return;
                case 3:
                    // Case 3 drops as many operands as the low 16 bits of the count and leaves 3
                    // for the next POP.
                    for (int i = 0; i < (argCount & 65535); i++)
                    {
                        m_Stack.Pop();
                    }
                    m_ArgumentsStack.Push(new IntegerValue(othersubr));
                    return;
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    // Cases 14 to 18 blend 1, 2, 3, 4 or 6 values, that is othersubr - 13 with 5
                    // raised to 6; 16 gives 3 results.
                    int resultCount = othersubr - 13;
                    if (resultCount == 5)
                    {
                        resultCount++;
                    }
                    double[] results = new double[6];
                    double[] weights = ((MultipleMasterFont2)m_Font).WeightVector;
                    int masters = ((MultipleMasterFont2)m_Font).WeightVector.Length;
                    for (int i = 0; i < resultCount; i++)
                    {
                        results[i] = 0d;
                        // For each result, masters-1 deltas are popped and weighted from the last
                        // weight down to weights[1], then the base values are added, as in BLEND.
                        for (int j = 1; j < masters; j++)
                        {
                            results[i] += (double)m_Stack.Pop() * weights[masters - j];
                        }
                    }
                    for (int i = 0; i < resultCount; i++)
                    {
                        results[i] += (double)m_Stack.Pop();
                    }
                    // Results are pushed in index order, so the first POP returns the last result.
                    for (int i = 0; i < resultCount; i++)
                    {
                        m_ArgumentsStack.Push(new RealValue(results[i]));
                    }
                    return;
                default:
                    // Other numbers drop argCount - 1 operands and leave the othersubr number for
                    // POP.
                    for (int i = 0; i < (argCount & 65535) - 1; i++)
                    {
                        m_Stack.Pop();
                    }
                    m_ArgumentsStack.Push(new IntegerValue(othersubr));
                    return;
            }
        }

        private void OperatorPOP()
        {
            // For Cff fonts POP always yields 3 and leaves m_ArgumentsStack untouched; otherwise
            // it converts the newest argument entry to a double.
            if (m_Font.Kind == FontKind.Cff)
            {
                m_Stack.Push(3d);
                return;
            }
            m_Stack.Push(((NumericBase)m_ArgumentsStack.Pop()).AsDouble);
        }

        private void OperatorSETCURRENTPOINT()
        {
            // x is on top and y below it; the pen moves only if the point differs from the sink's
            // current point.
            int x = (int)(double)m_Stack.Pop();
            int y = (int)(double)m_Stack.Pop();
            if (x != m_Engine.GetCurrentX() || y != m_Engine.GetCurrentY())
            {
                MoveTo(x, y);
            }
            m_Stack.Clear();
        }

        #endregion


        #region Engine calls

        private void Begin()
        {
            // When the sink is not Emitting, Begin, EndChar, ClosePath and the hint calls are
            // skipped entirely, while the move and draw wrappers still track the pen through
            // Offset.
            if (m_Engine.Emitting)
            {
                m_Engine.Begin();
            }
        }

        private void Begin(int width)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.Begin(width);
            }
        }

        private void Begin(int width, int[] statem)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.Begin(width, statem);
            }
        }

        private void EndChar()
        {
            if (m_Engine.Emitting)
            {
                m_Engine.EndChar();
            }
        }

        private void ClosePath()
        {
            if (m_Engine.Emitting)
            {
                m_Engine.ClosePath();
            }
        }

        private void ClosePathMarker()
        {
            if (m_Engine.Emitting)
            {
                m_Engine.ClosePathMarker();
            }
        }

        /// <summary>
        /// Relative move.
        /// </summary>
        private void RMoveTo(int dx, int dy)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.RMoveTo(dx, dy);
            }
            else
            {
                // Without emitting, only the current point is shifted by the same delta.
                m_Engine.Offset(dx, dy);
            }
        }

        private void MoveTo(int x, int y)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.MoveTo(x, y);
            }
            else
            {
                // An absolute target becomes a delta from the current point: from (30, 40),
                // MoveTo(100, 0) offsets by (70, -40).
                m_Engine.Offset(x - m_Engine.GetCurrentX(), y - m_Engine.GetCurrentY());
            }
        }

        private void RLineTo(int dx, int dy)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.RLineTo(dx, dy);
            }
            else
            {
                // Without emitting, only the current point is shifted by the line's delta.
                m_Engine.Offset(dx, dy);
            }
        }

        private void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.RCurveTo(dx1, dy1, dx2, dy2, dx3, dy3);
            }
            else
            {
                // The net displacement of a curve is the sum of its three deltas, so
                // (10,0,20,5,30,-5) offsets by (60, 0).
                m_Engine.Offset(dx1 + dx2 + dx3, dy1 + dy2 + dy3);
            }
        }

        private void CurveTo(int dx1, int dy1, int dx2, int dy2)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.CurveTo(dx1, dy1, dx2, dy2);
            }
            else
            {
                // Same idea with two deltas: the pen is shifted by their sum.
                m_Engine.Offset(dx1 + dx2, dy1 + dy2);
            }
        }

        private void HStem(int y, int dy)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.HStem(y, dy);
            }
        }

        private void VStem(int x, int dx)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.VStem(x, dx);
            }
        }

        private void HintMask(byte[] flags, byte count)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.HintMask(flags, count);
            }
        }

        private void CounterMask(byte[] flags, byte count)
        {
            if (m_Engine.Emitting)
            {
                m_Engine.HintMask(flags, count);
            }
        }
        #endregion
        #endregion

    }
    #endregion

}
