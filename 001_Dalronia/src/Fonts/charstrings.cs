/*
 * Encodes, decodes and converts byte-coded glyph outline programs. CharStringWriter receives path
 * calls, tracks the current point, and emits compact number and operator bytes, optionally scaled;
 * it also holds the byte encryption helpers. CharStringBase keeps the raw program bytes and walks
 * them, splitting operators from numbers and feeding both to a CharStringInterpreter that drives a
 * CharStringSink; a two-byte flags array carries the state bits in its first byte and the hint
 * count in its second. The two subclasses differ in how they decode the 255 and 28 number forms
 * and in how they rewrite their operators into a new stream, with Type2Writer re-encoding numbers
 * and spreading rounding error across them.
 */
namespace Dalronia.Fonts
{
	using System;
	using System.Collections;
	using System.IO;
    using Dalronia.Core;
    using PsObject = Dalronia.Fonts.CffValue;

	#region CharString writer class

	/// <summary>
	/// Path sink that turns move, line and curve calls into bytes on the output stream, but only
	/// while Emitting is set; the current point is kept in scaled units whether or not bytes are
	/// written.
	/// </summary>
	internal class CharStringWriter : CharStringSink
	{
		/// <summary>
		/// When HasWidth is true, Width replaces the width passed to every Begin overload.
		/// </summary>
		public bool HasWidth;
		public uint Width;
		/// <summary>
		/// Incoming coordinates are multiplied by scale and truncated to int; values written to the
		/// stream are then divided by unitsScale. With scale 2 and unitsScale 4, a delta of 10
		/// becomes 20 internally and 5 on output.
		/// </summary>
		private double unitsScale;
		private double scale;
		private int startX;
		private int startY;
		/// <summary>
		/// True until the first MoveTo after construction or after EndChar; that MoveTo records
		/// startX and startY.
		/// </summary>
		private bool newPath;
		private Stream output;
		/// <summary>
		/// Holds a CharPoint for each HStem and VStem call, whose third argument is true for
		/// horizontal stems.
		/// </summary>
		private ArrayList stems = new ArrayList();

		/// <summary>
		/// Starts at the origin with no scaling; unitsScale sets the output divisor.
		/// </summary>
		public CharStringWriter(Stream stream, double unitsScale)
		{
			Emit = false;
			CurrentX = 0;
			CurrentY = 0;
			newPath = true;
			scale = 1.0;
			this.unitsScale = unitsScale;
			HasWidth = false;
			output = stream;
		}

		public CharStringWriter(Stream stream)
		{
			Emit = false;
			CurrentX = 0;
			CurrentY = 0;
			newPath = true;
			scale = 1.0;
			unitsScale = 1.0;
			HasWidth = false;
			output = stream;
		}

		/// <summary>
		/// Relative move: the point advances even when not emitting, so Save/Restore sequences keep
		/// the position correct.
		/// </summary>
		public override void RMoveTo(int dx, int dy)
		{
			dx = (int)(dx*scale);
			dy = (int)(dy*scale);
			CurrentX += dx;
			CurrentY += dy;

			if( !Emitting )
				return;

			// Uses the shortest form. Example: (0, 50) writes 189 then 4, (30, 0) writes 169 then
			// 22, and (30, 50) writes both numbers then 21. A (0, 0) move takes the first branch.
			if( dx == 0 )
			{
				WriteNumber((int)(dy/unitsScale));
				output.WriteByte(4);
			}
			else if( dy == 0 )
			{
				WriteNumber((int)(dx/unitsScale));
				output.WriteByte(22);
			}
			else
			{
				WriteNumber((int)(dx/unitsScale));
				WriteNumber((int)(dy/unitsScale));
				output.WriteByte(21);
			}
		}

		/// <summary>
		/// Absolute move written as a relative delta from the current point. When not emitting it
		/// returns before updating CurrentX and CurrentY.
		/// </summary>
		public override void MoveTo(int x, int y)
		{
			x = (int)(x*scale);
			y = (int)(y*scale);

			if( !Emitting )
				return;

			// Delta is taken before the current point is replaced. Example: current (100, 0),
			// target (130, 40) gives 30 and 40, then byte 21.
			WriteNumber((int)((x - CurrentX)/unitsScale));
			WriteNumber((int)((y - CurrentY)/unitsScale));
			output.WriteByte(21);
			CurrentX = x;
			CurrentY = y;

			if( newPath )
			{
				startX = x;
				startY = y;
				newPath = false;
			}
		}

		/// <summary>
		/// Same shortest-form choice as RMoveTo, using 7 for a vertical, 6 for a horizontal and 5
		/// for a general line.
		/// </summary>
		public override void RLineTo(int dx, int dy)
		{
			dx = (int)(dx*scale);
			dy = (int)(dy*scale);
			CurrentX += dx;
			CurrentY += dy;

			if( !Emitting )
				return;

			if( dx == 0 )
			{
				WriteNumber((int)(dy/unitsScale));
				output.WriteByte(7);
			}
			else if( dy == 0 )
			{
				WriteNumber((int)(dx/unitsScale));
				output.WriteByte(6);
			}
			else
			{
				WriteNumber((int)(dx/unitsScale));
				WriteNumber((int)(dy/unitsScale));
				output.WriteByte(5);
			}
		}

		/// <summary>
		/// Writes all six deltas then byte 8, with no short forms.
		/// </summary>
		public override void RCurveTo(int dx1, int dy1, int dx2, int dy2, int dx3, int dy3)
		{
			dx1 = (int)(dx1*scale);
			dy1 = (int)(dy1*scale);
			dx2 = (int)(dx2*scale);
			dy2 = (int)(dy2*scale);
			dx3 = (int)(dx3*scale);
			dy3 = (int)(dy3*scale);
			// The point moves by the sum of the three deltas, which gives the curve's end point.
			CurrentX += dx1 + dx2 + dx3;
			CurrentY += dy1 + dy2 + dy3;

			if( !Emitting )
				return;

			WriteNumber((int)(dx1/unitsScale));
			WriteNumber((int)(dy1/unitsScale));
			WriteNumber((int)(dx2/unitsScale));
			WriteNumber((int)(dy2/unitsScale));
			WriteNumber((int)(dx3/unitsScale));
			WriteNumber((int)(dy3/unitsScale));
			output.WriteByte(8);
		}

		/// <summary>
		/// Raises a quadratic segment to a cubic: the cubic deltas are two thirds of the first leg,
		/// a third of the full span, and two thirds of the second leg. The correction puts the
		/// integer truncation losses into the last delta so the end point matches. Example dx1=10,
		/// dx2=5: 6, 5 and 3 sum to 14, correction 1 makes the last 4 and the total 15.
		/// </summary>
		public override void CurveTo(int dx1, int dy1, int dx2, int dy2)
		{
			int correctionX = dx1 + dx2 - 2*dx1/3 - (dx1 + dx2)/3 - 2*dx2/3;
			int correctionY = dy1 + dy2 - 2*dy1/3 - (dy1 + dy2)/3 - dy2*2/3;

			RCurveTo(2*dx1/3, 2*dy1/3, (dx1 + dx2)/3, (dy1 + dy2)/3, 2*dx2/3 + correctionX, 2*dy2/3 + correctionY);
		}

		/// <summary>
		/// Closing a path writes nothing here; ClosePathMarker writes the explicit byte.
		/// </summary>
		public override void ClosePath()
		{
		}

		/// <summary>
		/// Writes byte 9 unconditionally, whatever the emitting state.
		/// </summary>
		public override void ClosePathMarker()
		{
			output.WriteByte(9);
		}

		/// <summary>
		/// Writes 0 and the scaled width, then byte 13. The bounds are not used.
		/// </summary>
		public override void Begin(int width, int[] bounds)
		{
			if( !Emitting )
				return;

			WriteNumber(0);

			if( HasWidth )
				WriteNumber((int)(Width*scale));
			else
				WriteNumber((int)(width*scale));

			output.WriteByte(13);
		}

		/// <summary>
		/// Same as the bounds overload: HasWidth overrides the given width.
		/// </summary>
		public override void Begin(int width)
		{
			if( !Emitting )
				return;

			WriteNumber(0);

			if( HasWidth )
				WriteNumber((int)(Width*scale));
			else
				WriteNumber((int)(width*scale));

			output.WriteByte(13);
		}

		/// <summary>
		/// With no width supplied, 0 is written unless HasWidth is set.
		/// </summary>
		public override void Begin()
		{
			if( !Emitting )
				return;

			WriteNumber(0);

			if( HasWidth )
				WriteNumber((int)(Width*scale));
			else
				WriteNumber(0);

			output.WriteByte(13);
		}

		/// <summary>
		/// Writes byte 14 and re-arms newPath so the next MoveTo records a new start point.
		/// </summary>
		public override void EndChar()
		{
			if( !Emitting )
				return;

			output.WriteByte(14);
			newPath = true;
		}

		/// <summary>
		/// Stems are only collected here; nothing is written for them.
		/// </summary>
		public override void HStem(int y, int dy)
		{
			stems.Add(new CharPoint(y, dy, true));
		}

		public override void VStem(int x, int dx)
		{
			stems.Add(new CharPoint(x, dx, false));
		}

		/// <summary>
		/// Masks are accepted and dropped.
		/// </summary>
		public override void HintMask(byte[] mask, byte count)
		{
		}

		public override void CounterMask(byte[] mask, byte count)
		{
		}

		/// <summary>
		/// Lets one writer emit successive glyphs to different streams.
		/// </summary>
		public void SetOutput(Stream stream)
		{
			output = stream;
		}

		/// <summary>
		/// Sets the point without writing, in already-scaled units.
		/// </summary>
		public void SetPosition(int x, int y)
		{
			CurrentX = x;
			CurrentY = y;
		}

		public void SetScale(double value)
		{
			scale = value;
		}

		/// <summary>
		/// Records the point and stops output; moves until Restore update only the position.
		/// </summary>
		public override void Save()
		{
			SavedX = CurrentX;
			SavedY = CurrentY;
			Emitting = false;
		}

		/// <summary>
		/// Resets the point to the saved one and resumes output, so anything drawn in between
		/// leaves no net move.
		/// </summary>
		public override void Restore()
		{
			CurrentX = SavedX;
			CurrentY = SavedY;
			Emitting = true;
		}

		/// <summary>
		/// Encrypts the whole input stream from its start, first emitting lenIV random prefix
		/// bytes. Each plain byte is XORed with the high byte of the running key r, and r is then
		/// advanced from the cipher byte.
		/// </summary>
		public static void EncryptStream(Stream input, Stream output, int lenIV)
		{
			ushort r  = 4330;
			ushort c1 = 52845;
			ushort c2 = 22719;
			byte plain, cipher;
			Random random = new Random();

			for( int i=0;  i<lenIV;  i++ )
			{
				// Random.Next excludes its upper bound, so the prefix bytes lie in 65 to 89.
				plain  = (byte)random.Next(65, 90);
				cipher = (byte)(plain ^ r>>8);
				// The ushort cast wraps the key update modulo 65536.
				r = (ushort)((cipher + r)*c1 + c2);
				output.WriteByte(cipher);
			}

			// The input is rewound, so its current position is ignored.
			input.Position = 0;

			for( int i=0;  i<input.Length;  i++ )
			{
				plain  = (byte)input.ReadByte();
				cipher = (byte)(plain ^ r>>8);
				r = (ushort)((cipher + r)*c1 + c2);
				output.WriteByte(cipher);
			}
		}

		/// <summary>
		/// Array form of EncryptStream: the result is lenIV bytes longer than data, and the prefix
		/// bytes lie in 0 to 254.
		/// </summary>
		public static byte[] Encrypt(byte[] data, int lenIV)
		{
			ushort r  = 4330;
			ushort c1 = 52845;
			ushort c2 = 22719;
			byte plain, cipher;
			int length = data.Length;
			byte[] result = new byte[lenIV + length];
			Random random = new Random();

			for( int i=0;  i<lenIV;  i++ )
			{
				plain  = (byte)random.Next(255);
				cipher = (byte)(plain ^ r>>8);
				r = (ushort)((cipher + r)*c1 + c2);
				result[i] = cipher;
			}

			for( int i=0;  i<length;  i++ )
			{
				plain  = data[i];
				cipher = (byte)(plain ^ r>>8);
				r = (ushort)((cipher + r)*c1 + c2);
				result[i + lenIV] = cipher;
			}

			return result;
		}

		/// <summary>
		/// Inverse of Encrypt with the same starting key. Decrypt(Encrypt(x, n), n) returns x
		/// because both advance r from the cipher byte. A negative lenIV returns an unchanged copy.
		/// </summary>
		public static byte[] Decrypt(byte[] data, int lenIV)
		{
			if( lenIV < 0 )
				return (byte[])data.Clone();

			ushort r  = 4330;
			ushort c1 = 52845;
			ushort c2 = 22719;
			int length = data.Length;
			byte[] result = new byte[length - lenIV];

			for( int i=0;  i<length;  i++ )
			{
				// Every byte advances the key, but the first lenIV deciphered bytes are dropped.
				if( i >= lenIV )
					result[i - lenIV] = (byte)(data[i] ^ r>>8);

				r = (ushort)((data[i] + r)*c1 + c2);
			}

			return result;
		}

		/// <summary>
		/// Same as Decrypt, reading each char of text as one cipher byte.
		/// </summary>
		public static string DecryptString(string text, int lenIV)
		{
			if( lenIV < 0 )
				return (string)text.Clone();

			ushort r  = 4330;
			ushort c1 = 52845;
			ushort c2 = 22719;
			int length = text.Length;
			byte[] result = new byte[length - lenIV];

			for( int i=0;  i<length;  i++ )
			{
				if( i >= lenIV )
					result[i - lenIV] = (byte)(text[i] ^ r>>8);

				r = (ushort)((text[i] + r)*c1 + c2);
			}

			return Dalronia.Core.CodecUtils.BytesToString(result);
		}

		/// <summary>
		/// Compact integer encoding. -107..107 takes one byte, e.g. 0 gives 139. 108..1131 takes
		/// two, e.g. 500 gives 248 and 136. -1131..-108 mirrors that, e.g. -500 gives 252 and 136.
		/// Anything else is 255 followed by a 32-bit value.
		/// </summary>
		private void WriteNumber(int value)
		{
			if( value >= -107  &&  value <= 107 )
			{
				output.WriteByte((byte)(value + 139));
			}
			else if( value >= 108  &&  value <= 1131 )
			{
				output.WriteByte((byte)((value-108)/256 + 247));
				output.WriteByte((byte)((value-108)%256));
			}
			else if( value >= -1131  &&  value <= -108 )
			{
				output.WriteByte((byte)(-(value+108)/256 + 251));
				output.WriteByte((byte)(-(value+108)%256));
			}
			else
			{
				output.WriteByte(255);
				StreamWriter.WriteUInt32(output, (uint)value);
			}
		}

		/// <summary>
		/// Returns the point in the caller's unscaled units; with scale 2 a CurrentX of 100 reads
		/// as 50.
		/// </summary>
		public override int GetCurrentX()
		{
			return (int)(CurrentX/scale);
		}

		public override int GetCurrentY()
		{
			return (int)(CurrentY/scale);
		}
	}
	#endregion


	#region CharString class

	/// <summary>
	/// Holds the raw program bytes and runs them. Subclasses supply only number decoding.
	/// </summary>
	internal abstract class CharStringBase
	{
		protected byte[] data;

		protected abstract double ReadNumber(ref int position);

		/// <summary>
		/// Reads the whole stream from position 0 into a buffer sized to its length.
		/// </summary>
		public CharStringBase(Stream stream)
		{
			data = new byte[stream.Length];
			stream.Position = 0;
			stream.Read(data, 0, (int)stream.Length);
		}

		/// <summary>
		/// Each char keeps only its low byte, so ToString gives back the same text for chars up to
		/// 255.
		/// </summary>
		public CharStringBase(string text)
		{
			char[] chars = text.ToCharArray();
			int length = chars.Length;
			data = new byte[length];

			for( int i=0;  i<length;  i++ )
				data[i] = (byte)chars[i];
		}

		/// <summary>
		/// With copy false the caller's array is shared, and later changes to it show through.
		/// </summary>
		public CharStringBase(byte[] bytes, bool copy)
		{
			if( copy )
			{
				data = new byte[bytes.Length];
				bytes.CopyTo(data, 0);
			}
			else
				data = bytes;
		}

		/// <summary>
		/// Runs the program against sink with fresh flags (open and active). Bytes below 32, except
		/// 28, are operators; all others start numbers. The loop stops at the end of data or once
		/// the interpreter sets FlagEnded.
		/// </summary>
		internal void Execute(CharStringSink sink, GlyphPathBuffer stack, Programs.Font font)
		{
			byte[] flags = new byte[2];
			flags[1] = 0;
			flags[0] = (byte)(CharStringFlags.FlagOpen | CharStringFlags.FlagActive);

			CharStringInterpreter interpreter = new CharStringInterpreter(sink, stack, font, flags);
			int m  =  0;
			int max = data.Length;

			while( m<max  &&  (flags[0] & CharStringFlags.FlagEnded) == 0 )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					// Operator code is the first byte times 256. For escape byte 12 the next byte
					// is added, so 12 followed by 34 gives 0xC22.
					int op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					// For the two mask operators, leftover stack values are first run as operator
					// 768, then the mask bytes that follow are pushed as numbers ahead of the
					// operator.
					if( op == 4864  ||  op == 5120 )
					{
						if( stack.Count != 0 )
							interpreter.ExecuteOperator(768);

						// flags[1] holds the hint count, one bit per hint rounded up to whole
						// bytes; 11 hints take 2 mask bytes.
						byte maskBytes = (byte)(flags[1]/8);

						if( flags[1]%8 != 0 )
							maskBytes++;

						for( int i=0;  i<maskBytes;  i++ )
						{
							interpreter.PushNumber(data[m]);
							m++;
						}
					}

					interpreter.ExecuteOperator(op);
				}
				else
				{
					interpreter.PushNumber(ReadNumber(ref m));
				}
			}

			// Makes sure the sink always gets EndChar when the program neither closed nor ended
			// the path.
			if( (flags[0] & CharStringFlags.FlagClosed) == 0  &&  (flags[0] & CharStringFlags.FlagEnded) == 0  &&  sink != null )
				sink.EndChar();
		}

		/// <summary>
		/// Same loop with caller-owned flags, so state and hint count carry over between calls that
		/// share the array.
		/// </summary>
		internal void Execute(CharStringSink sink, GlyphPathBuffer stack, Programs.Font font, byte[] flags)
		{
			CharStringInterpreter interpreter = new CharStringInterpreter(sink, stack, font, flags);

			int m  =  0;
			int max = data.Length;

			while( m<max  &&  (flags[0] & CharStringFlags.FlagEnded) == 0 )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					int op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					if( op == 4864  ||  op == 5120 )
					{
						if( stack.Count != 0 )
							interpreter.ExecuteOperator(768);

						byte maskBytes = (byte)(flags[1]/8);

						if( flags[1]%8 != 0 )
							maskBytes++;

						for( int i=0;  i<maskBytes;  i++ )
						{
							interpreter.PushNumber(data[m]);
							m++;
						}
					}

					interpreter.ExecuteOperator(op);
				}
				else
				{
					interpreter.PushNumber(ReadNumber(ref m));
				}
			}

			if( (flags[0] & CharStringFlags.FlagClosed) == 0  &&  (flags[0] & CharStringFlags.FlagEnded) == 0  &&  sink != null )
				sink.EndChar();
		}

		/// <summary>
		/// Runs the program into a bounds calculator; bounds must have room for 4 values.
		/// </summary>
		internal void GetMetrics(int[] bounds, ref int width, Programs.Font font)
		{
			PathBoundsCalculator buffer = new PathBoundsCalculator();
			GlyphPathBuffer stack = new GlyphPathBuffer();
			Execute(buffer, stack, font);

			for( int i=0;  i<4;  i++ )
				bounds[i] = buffer.Bounds[i];

			width = buffer.Width;
		}

		/// <summary>
		/// Runs the full program just to read the width the sink collects.
		/// </summary>
		internal int GetWidth(Programs.Font font)
		{
			PathWidthMeter buffer = new PathWidthMeter();
			GlyphPathBuffer stack = new GlyphPathBuffer();
			Execute(buffer, stack, font);

			return buffer.Width;
		}

		/// <summary>
		/// Runs with an existing interpreter. reset installs fresh flags; otherwise the
		/// interpreter's flags and stack carry on from earlier runs. The final EndChar goes to the
		/// interpreter's PathBuilder.
		/// </summary>
		internal void Execute(CharStringInterpreter interpreter, bool reset)
		{
			byte[] flags;
			if( reset )
			{
				flags = new byte[2];
				flags[1] = 0;
				flags[0] = (byte)(CharStringFlags.FlagOpen | CharStringFlags.FlagActive);
				interpreter.Flags = flags;
			}
			else
				flags = interpreter.Flags;

			int m  =  0;
			int max = data.Length;

			while( m<max  &&  (flags[0] & CharStringFlags.FlagEnded) == 0 )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					int op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					if( op == 4864  ||  op == 5120 )
					{
						if( interpreter.Stack.Count != 0 )
							interpreter.ExecuteOperator(768);

						int maskBytes = flags[1]/8;

						if( flags[1]%8 != 0 )
							maskBytes++;

						for( int i=0;  i<maskBytes;  i++ )
						{
							interpreter.PushNumber(data[m]);
							m++;
						}
					}

					interpreter.ExecuteOperator(op);
				}
				else
				{
					interpreter.PushNumber(ReadNumber(ref m));
				}
			}

			if( (flags[0] & CharStringFlags.FlagClosed) == 0  &&  (flags[0] & CharStringFlags.FlagEnded) == 0  &&  interpreter.PathBuilder != null )
				interpreter.PathBuilder.EndChar();
		}

		/// <summary>
		/// Runs every operator with no sink and no flags and does not stop early, so only the stack
		/// effects remain.
		/// </summary>
		internal void ExecuteOperators(GlyphPathBuffer stack, Programs.Font font)
		{
			CharStringInterpreter interpreter = new CharStringInterpreter(null, stack, font, null);
			int m  =  0;
			int max = data.Length;

			while( m<max )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					int op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					// 0xE00, ENDCHAR in the names used below, is skipped.
					if( op != 0xE00 )
						interpreter.ExecuteOperator(op);
				}
				else
				{
					interpreter.PushNumber(ReadNumber(ref m));
				}
			}
		}

		/// <summary>
		/// Maps each byte to the char of the same code.
		/// </summary>
		public override string ToString()
		{
			int length = data.Length;
			char[] chars = new char[length];

			for( int i=0;  i<length;  i++ )
				chars[i] = (char)data[i];

			return new string(chars);
		}

		public string Value
		{
			get
			{
				return Dalronia.Core.CodecUtils.BytesToString(data);
			}
		}

		public bool BooleanValue
		{
			get
			{
				// A charstring cannot be used as a boolean.
				throw new FontErrorException("Charstring has no boolean value!");
			}
		}
	}
	#endregion


	#region Type 2 CharString class

	/// <summary>
	/// Reads 28 as a signed 16-bit number and 255 as a 16.16 fixed number, and can rewrite its
	/// program while counting hints for the mask operators.
	/// </summary>
	internal class Type1CharString : CharStringBase, PsObject
	{
		/// <summary>
		/// Clone gets its own copy of the bytes.
		/// </summary>
		public PsObject Clone()
		{
			return new Type1CharString(data, true);
		}

		public bool IsTrue
		{
			get { throw new FontErrorException("CharString has no boolean value!"); }
		}

		public Type1CharString(Stream stream) : base(stream)
		{
			return;
		}

		public Type1CharString(string text) : base(text)
		{
			return;
		}

		public Type1CharString(byte[] bytes, bool copy) : base(bytes, copy)
		{
			return;
		}

		public CffValueType Type
		{
			get
			{
				return CffValueType.Type2;
			}
		}

		/// <summary>
		/// Walks the program once. Stem and path operators are written out with their pending
		/// arguments; every other operator runs on the converter, which leaves its results on the
		/// stack for the next written operator.
		/// </summary>
		internal Stream ConvertToType2(MultipleMasterFont font)
		{
			Stream output = new MemoryStream();
			GlyphPathBuffer stack = new GlyphPathBuffer();
			CharStringInterpreter converter = new CharStringInterpreter(null, stack, font, null);

			int m   = 0;
			int max = data.Length;
			int op;
			int hintCount=0;

			while( m < max )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					// The hint count is updated before the stack is written out, since
					// WriteArguments empties it. Each stem is a pair of values, so 6 values add 3.
					switch( op )
					{
						case 0x100:		//HSTEM
						case 0x300:		//VSTEM
						case 0x1200:	//HSTEMHM
						case 0x1700:	//VSTEMHM
						{
							hintCount += stack.Count/2;
							break;
						}
						
						case 0x1300:	//HINTMASK
						case 0x1400:	//CNTRMASK
						{
							// Both masks take leftover stack values as implicit stems, which
							// add to the count.
							if( stack.Count != 0 )
								hintCount += stack.Count/2;

							break;
						}
					}

					switch( op )
					{
						case 0x100:		//HSTEM
						case 0x300:		//VSTEM
						case 0x1200:	//HSTEMHM
						case 0x1700:	//VSTEMHM
						{
							WriteArguments(output, stack);
							output.WriteByte(((byte)(op/256)));

							if( op/256 == 12 )
								output.WriteByte(((byte)(op%256)));

							break;
						}

						case 0x1300:	//HINTMASK
						case 0x1400:	//CNTRMASK
						case 0x400:		//VMOVETO
						case 0x500:		//RLINETO
						case 0x600:		//HLINETO
						case 0x700:		//VLINETO
						case 0x800:		//RRCURVETO
						case 0xE00:		//ENDCHAR
						case 0x1500:	//RMOVETO
						case 0x1600:	//HMOVETO
						case 0x1800:	//RCURVELINE
						case 0x1900:	//RLINECURVE
						case 0x1A00:	//VVCURVETO
						case 0x1B00:	//HHCURVETO
						case 0x1E00:	//VHCURVETO
						case 0x1F00:	//HVCURVETO
						case 0xC22:		//HFLEX
						case 0xC23:		//FLEX
						case 0xC24:		//HFLEX1
						case 0xC25:		//FLEX1
						{
							int maskBytes = 0;
							// Mask length is the hint count in bits rounded up to bytes; 10 hints
							// give 2 bytes.
							if( op == 0x1300  ||  op == 0x1400 )
							{
								maskBytes = hintCount/8;
								if( hintCount%8 != 0 )
									maskBytes++;
							}

							WriteArguments(output, stack);
							output.WriteByte(((byte)(op/256)));

							if( op/256 == 12 )
								output.WriteByte(((byte)(op %256)));

							// Mask bytes are copied unchanged from the source, advancing m past
							// them so they are not read as numbers.
							int i = 0;
							while( i < maskBytes )
							{
								output.Write(data, m, 1);
								i++;
								m++;
							}

							break;
						}

						default:
							converter.ExecuteOperator(op);
							break;
					}
				}
				else
				{
					converter.PushNumber(ReadNumber(ref m));
				}
			}

			// The MemoryStream is returned with its position at the end, so a reader has to rewind
			// it first.
			return output;
		}

		/// <summary>
		/// Empties the stack in order, encoding each value truncated to int. The one- and two-byte
		/// ranges match CharStringWriter.WriteNumber.
		/// </summary>
		private void WriteArguments(Stream output, GlyphPathBuffer stack)
		{
			int value;
			byte[] buffer = new byte[3];

			while( stack.Count != 0 )
			{
				value = (int)(double)stack.RemoveFirst();

				if( value >= -107  &&  value <= 107 )
				{
					buffer[0] = (byte)(value + 139);
					output.Write(buffer, 0, 1);
				}
				else if( value >= 108  &&  value <= 1131 )
				{
					buffer[0] = (byte)((value-108)/0x100 + 247);
					buffer[1] = (byte)((value-108)%256);
					output.Write(buffer, 0, 2);
				}
				else if( value <= -108  &&  value >= -1131 )
				{
					buffer[0] = (byte)((-value-108)/0x100 + 251);
					buffer[1] = (byte) ((-value-108)%256);
					output.Write(buffer, 0, 2);
				}
				else 
				{
					// Larger values use prefix 28 followed by the value's low 16 bits, high byte
					// first.
					buffer[0] = 28;
					buffer[1] = (byte) (value >> 8);
					buffer[2] = (byte) (value & 0xFF);
					output.Write(buffer, 0, 3);
				}
			}
		}

		/// <summary>
		/// Decodes one number starting at position and moves position past it. Example: 255
		/// followed by 00 01 80 00 gives 1 + 0x8000/65536 = 1.5.
		/// </summary>
		protected override double ReadNumber(ref int position)
		{
			double value;

			if( data[position] == 28 )
			{
				value = (short)(data[position+1]<<8 | data[position+2]);
				position += 3;
			}
			else if( data[position] >= 32  &&  data[position] <= 246 )
			{
				// Single-byte form: 139 gives 0, 32 gives -107.
				value = data[position] - 139;
				position++;
			}
			else if( data[position] >= 247  &&  data[position] <= 250 )
			{
				value = (data[position]-247)*0x100 + data[position+1] + 108;
				position += 2;
			}
			else if( data[position] >= 251  &&  data[position] <= 254 )
			{
				value = -(data[position]-251)*0x100 - data[position+1] - 108;
				position += 2;
			}
			else
			{
				int integer = (Int16)(data[position+1]*256 + data[position+2]);
				position += 3;
				value = integer + (ushort)(data[position]*0x100 + data[position+1])/65536.0;
				position += 2;
			}

			return value;
		}
	}
	#endregion


	#region Type 1 CharString class

	/// <summary>
	/// Reads 28 as an unsigned 16-bit number and 255 as a 32-bit integer, and rewrites its program
	/// through a Type2Writer, expanding operator 2560 subroutine calls inline.
	/// </summary>
	internal class Type2CharString : CharStringBase, PsObject
	{
		public PsObject Clone()
		{
			return new Type2CharString(data, true);
		}

		public bool IsTrue
		{
			get { throw new FontErrorException("CharString has no boolean value!"); }
		}

		public Type2CharString(Stream stream) : base(stream)
		{
			return;
		}

		public Type2CharString(string text) : base(text)
		{
			return;
		}

		public Type2CharString(byte[] bytes, bool copy) : base(bytes, copy)
		{
			return;
		}

		public CffValueType Type
		{
			get
			{
				return CffValueType.Type1Mode;
			}
		}

		/// <summary>
		/// Operators in the listed set are written by the writer with their stacked arguments;
		/// others run on the converter. The writer is shared with subroutine expansion, so rounding
		/// error carries across call boundaries.
		/// </summary>
		internal Stream ConvertToType1(MultipleMasterFont2 font)
		{
			Stream output = new MemoryStream();
			GlyphPathBuffer stack = new GlyphPathBuffer();
			CharStringInterpreter converter = new CharStringInterpreter(null, stack, font, null);

			int m   = 0;
			int max = data.Length;
			int op = 0;
			Type2Writer writer = new Type2Writer(output);

			while( m < max )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					if( op == 2560 )	//CallSubrTypeI
					{
						// The subroutine index is popped first, so it is not written as an
						// argument.
						Type2CharString subroutine = (Type2CharString)font.GetSubroutine((int)(double)stack.Pop());
						subroutine.ConvertSubroutine(font, writer, converter);
					}
					else if( op == 0xe00 || op == 0xd00 || op == 0xc06 || 
							op == 0xc07 || op == 0x900 || op == 0x600 ||
							op == 0x1600 || op == 0x1F00 || op == 0x500 ||
							op == 0x1500 || op == 0x800 || op == 0x1E00 ||
							op == 0x700 || op == 0x400 || op == 0xc00 ||
							op == 0x100 || op == 0xc02 || op == 0x300 || 
							op == 0xc01)
					{
						writer.Write(stack, op);
					}
					else
						converter.ExecuteOperator(op);
				}
				else
				{
					converter.PushNumber(ReadNumber(ref m));
				}
			}

			return output;
		}

		/// <summary>
		/// Same walk as ConvertToType1 but on the caller's interpreter and writer, so the stack and
		/// rounding state run on across nested calls.
		/// </summary>
		private void ConvertSubroutine(MultipleMasterFont2 font, Type2Writer writer, CharStringInterpreter interpreter)
		{
			int m   = 0;
			int max = data.Length;
			int op = 0;

			while( m < max )
			{
				if( data[m] < 32  &&  data[m] != 28 )
				{
					op = data[m]*256;

					if( data[m] == 12 )
					{
						m++;
						op += data[m];
					}

					m++;

					if( op == 2560 )	//CallSubrTypeI
					{
						Type2CharString subroutine = (Type2CharString)font.GetSubroutine((int)(double)interpreter.Stack.Pop());
						subroutine.ConvertSubroutine(font, writer, interpreter);
					}
					else if( op == 0xe00 || op == 0xd00 || op == 0xc06 || 
						op == 0xc07 || op == 0x900 || op == 0x600 ||
						op == 0x1600 || op == 0x1F00 || op == 0x500 ||
						op == 0x1500 || op == 0x800 || op == 0x1E00 ||
						op == 0x700 || op == 0x400 || op == 0xc00 ||
						op == 0x100 || op == 0xc02 || op == 0x300 || 
						op == 0xc01)
					{
						writer.Write(interpreter.Stack, op);
					}
					else
						interpreter.ExecuteOperator(op);
				}
				else
				{
					interpreter.PushNumber(ReadNumber(ref m));
				}
			}
		}

		protected override double ReadNumber(ref int position)
		{
			double value;

			if( data[position] == 28 )
			{
				// No sign extension: 0xFF 0xFF reads as 65535.
				value = (data[position+1]<<8 | data[position+2]);
				position += 3;
			}
			else if( data[position] >= 32  &&  data[position] <= 246 )
			{
				value = data[position] - 139;
				position++;
			}
			else if( data[position] >= 247  &&  data[position] <= 250 )
			{
				value = (data[position]-247)*0x100 + data[position+1] + 108;
				position += 2;
			}
			else if( data[position] >= 251  &&  data[position] <= 254 )
			{
				value = -(data[position]-251)*0x100 - data[position+1] - 108;
				position += 2;
			}
			else
			{
				// Four bytes after 255 form a big-endian 32-bit integer.
				value = (data[position+1]<<24 | data[position+2]<<16 | data[position+3]<<8 | data[position+4]);
				position += 5;
			}

			return value;
		}
	}

	/// <summary>
	/// Writes operators with their arguments, carrying the fractional parts dropped by int
	/// truncation forward in errorX and errorY so that rounding drift stays under half a unit.
	/// </summary>
	internal class Type2Writer
	{
		private double errorX, errorY;
		private Stream output;

		public Type2Writer(Stream stream)
		{
			output = stream;
		}

		/// <summary>
		/// Chooses an argument layout by operator, writes any values still on the stack without
		/// rounding, and then writes the operator bytes.
		/// </summary>
		public void Write(GlyphPathBuffer stack, int op)
		{
            switch (op)
            {
                case 1536:
                case 1280:
                case 2048:
                case 5632:
                    WriteXYPairs(stack);
                    break;
                case 1024:
                case 1792:
                case 7680:
                    WriteYXPairs(stack);
                    break;
                case 7936:
                    WriteCurveArguments(stack);
                    break;
                case 256:
                case 768:
                case 3074:
                case 3073:
                    // Stem arguments come in (edge, width) pairs and are written as two edges:
                    // 100, 20 becomes 100, 120.
                    while (stack.Count != 0)
                    {
                        int edge = (int)(double)stack.RemoveFirst();
                        WriteNumber(edge);

                        edge = edge + (int)(double)stack.RemoveFirst();
                        WriteNumber(edge);
                    }
                    break;
                default:
                    while (stack.Count != 0)
                    {
                        int value = (int)(double)stack.RemoveFirst();
                        WriteNumber(value);
                    }
                    break;
            }

			// Writes whatever the layout step left on the stack, such as curve values past the
			// first four.
			while( stack.Count != 0 )
			{
				int value = (int)(double)stack.RemoveFirst();
				WriteNumber(value);
			}

			// After operators 5632, 1280 and 1024 both error totals go back to zero, so drift is
			// not carried past them.
			if( op == 5632  ||  op == 1280  ||  op == 1024 )
			{
				errorX = errorY = 0;
			}

			// High byte is the operator; escaped operators add their low byte.
			output.WriteByte((byte)(op>>8));

			if( op>>8 == 12 )
				output.WriteByte((byte)(op%256));
		}

        /// <summary>
        /// Even positions are X and odd positions Y; each value is truncated and its dropped
        /// fraction added to that axis's error.
        /// </summary>
        private void WriteXYPairs(GlyphPathBuffer stack)
		{
			int value;
			int i = 0;

			while( stack.Count != 0 )
			{
				value = (int)(double)stack.PeekFirst();

				if( i%2 != 0 )
				{
					errorY += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorY);
				}
				else
				{
					errorX += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorX);
				}
				WriteNumber(value);

				i++;
			}
		}

		/// <summary>
		/// Same as WriteXYPairs with the axes swapped: Y first.
		/// </summary>
		private void WriteYXPairs(GlyphPathBuffer stack)
		{
			int value;
			int i = 0;

			while( stack.Count != 0 )
			{
				value = (int)(double)stack.PeekFirst();

				if( i%2 != 0 )
				{
					errorX += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorX);
				}
				else
				{
					errorY += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorY);
				}
				WriteNumber(value);

				i++;
			}
		}

		/// <summary>
		/// Only the first four values are rounded here, the first two on Y and the next two on X;
		/// the rest are left for Write's trailing loop.
		/// </summary>
		private void WriteCurveArguments(GlyphPathBuffer stack)
		{
			{
			int i = 0;
			int value;

			while( i < 4 )
			{
				value = (int)(double)stack.PeekFirst();

				if( i < 2 )
				{
					errorY += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorY);
				}
				else
				{
					errorX += (double)stack.RemoveFirst() - value;
					RoundError(ref value, ref errorX);
				}

				WriteNumber(value);

				i++;
			}
			}
		}

		/// <summary>
		/// Same ranges as CharStringWriter.WriteNumber; the 255 form writes the 32-bit value high
		/// byte first.
		/// </summary>
		private void WriteNumber(int value)
		{
			if( value >= -107  &&  value <= 107 )
			{
				output.WriteByte((byte)(value + 139));
				
			}
			else if( value >= 108  &&  value <= 1131 )
			{
				output.WriteByte((byte)((value-108)/0x100 + 247));
				output.WriteByte((byte)((value-108)%256));
			}
			else if( value <= -108  &&  value >= -1131 )
			{
				output.WriteByte((byte)((-value-108)/0x100 + 251));
				output.WriteByte((byte)((-value-108)%256));
			}
			else
			{
				output.WriteByte(255);
				output.WriteByte((byte)(value >> 24));
				output.WriteByte((byte)(value >> 16));
				output.WriteByte((byte)(value >> 8));
				output.WriteByte((byte)value);
			}
		}

		/// <summary>
		/// Once the accumulated error passes half a unit, its rounded whole part moves into value.
		/// Example: after 10.4 and 10.4 the error is 0.8, so 10 is written as 11 and -0.2 remains.
		/// </summary>
		private void RoundError(ref int value, ref double error)
		{
			if( error > 0.5 )
			{
				value += (int)(error+0.5);
				error -= (int)(error+0.5);
			}
			else if( error < -0.5 )
			{
				value += (int)(error-0.5);
				error -= (int)(error-0.5);
			}
		}
	}

	/// <summary>
	/// Bit values tested in flags[0] of the two-byte flags array; flags[1] holds the hint count.
	/// </summary>
	internal class CharStringFlags
	{
		public CharStringFlags()
		{
		}

		public static byte FlagOpen = 0x80;
		public static byte FlagActive = 0x40;
		public static byte FlagClosed = 0x20;
		public static byte FlagEnded = 0x10;
		public static byte FlagHinted = 0x08;
	}
	#endregion
}
