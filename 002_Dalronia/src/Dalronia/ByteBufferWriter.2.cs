/*
 * Writes numbers, text, hex codes, matrices and raw bytes as single bytes into a growable array,
 * tracking the used length in count. Every append first calls EnsureCapacity with an upper bound
 * on what it will write, then stores through count++ with no further size checks. A subscribed
 * BufferFull handler is called in place of growing the array. AppendFormat copies literal format
 * text up to each placeholder and hands the placeholder's index back to the caller.
 */
namespace Dalronia
{
	using ParseContext = Dalronia.Xml.ParseContext;

	public class ByteBufferWriter
	{
		[CodeMarkers.Tracked]
		byte[] buffer;
		
		/// <summary>
		/// Number of bytes written so far; the next append stores at buffer[count].
		/// </summary>
		int count;
		
		public delegate void BufferFullHandler(ByteBufferWriter sender);
		
		BufferFullHandler bufferFull; 
		/// <summary>
		/// Fractional digits used by Append(double), and through it by Append(double[]) and
		/// Append(Matrix2).
		/// </summary>
		int precision = 2;
		
		public ByteBufferWriter(int precision, int capacity)
		{
			this.precision = precision;
			buffer = new byte[capacity];
		}
	
		public event BufferFullHandler BufferFull
		{
			
			// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
			// calls cannot lose handlers from the chain.
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {bufferFull += value;}
			
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {bufferFull -= value;}
		}
		
		public int Precision
		{
			get{return precision;}
			set{precision = value;}
		}

		public byte[] Buffer
		{
			// This is the live array, which EnsureCapacity may replace; only the first Length
			// bytes are meaningful.
			get {return buffer;}
		}
		
		static byte[] HexDigits = new byte[] {48,49,50,51,52,53,54,55,56,57,65,66,67,68,69,70};
		
		/// <summary>
		/// With a BufferFull handler attached, the handler is called instead of resizing. Without
		/// one, the array grows to twice the required total: count 10 plus size 14 against length
		/// 16 gives a new length of 48.
		/// </summary>
		public void EnsureCapacity(int size)
		{
			if (count + size > buffer.Length)
			{
				if (bufferFull != null)
				{
					bufferFull(this);
				}
				else
				{
					System.Array.Resize(ref buffer, 2 * (count + size));
				}
			}
		}
		
		public void Append(double value)
		{
			Append(value, precision);
		}
		
		public int Length
		{
			get{return count;}
			// Setting this rewinds or resets the write position without clearing bytes.
			set{count = value;}
		}
		
		/// <summary>
		/// Writes the whole part digit by digit, then the fraction followed by one extra rounded
		/// digit, then trims trailing zeros. For example, 3.25 with 2 digits writes "3.250" and is
		/// trimmed to "3.25", while 2.0 becomes "2.000" and is trimmed back to "2".
		/// </summary>
		public void Append(double value, int digits)
		{
			if (double.IsNaN(value)) throw new System.ArgumentException();
			EnsureCapacity(14 + digits);
			value = System.Math.Round(value, digits + 1);
			
			if (value < 0)
			{
				buffer[count++] = 45;
				value = -value;
			}
			
			int digitCount = 0;
			int whole = (int)value;
			// The small nudge keeps a fraction stored just below its decimal value from losing a
			// digit when truncated.
			value = value - whole + 0.000001;
			
			while (whole > 0)
			{
				buffer[count++] = (byte)(48 + whole % 10);
				digitCount++;
				whole /= 10;
			}
			
			if (digitCount > 0)
			{
				// Digits were emitted least significant first, so they are reversed in place.
				for (int left = count - digitCount, right = count - 1; left < right; left++, right--)
				{
					byte swap = buffer[left];
					buffer[left] = buffer[right];
					buffer[right] = swap;
				}
			}
			else buffer[count++] = 48;
			
			if (value > 0 && digits > 0)
			{
				buffer[count++] = 46;
				
				for (int i = 0; i < digits; i++)
				{
					// The value is never reduced, so whole % 10 picks only the newest digit.
					value *= 10;
					whole = (int)value;
					buffer[count++] = (byte)(48 + whole % 10);
				}
				
				value *= 10;
				whole = (int)System.Math.Round(value);
				buffer[count++] = (byte)(48 + whole % 10);
				
				// Scans back over zero digits; stopping at the separator drops it too, so no bare
				// point is left.
				for (int position = count - 1; position >= 0; )
					switch (buffer[position])
				{
					case 48: position--; break;
					case 46: count = position; position = -1; break;
					default: count = position + 1; position = -1; break;
				}
			}
		}
		
		public void Append(string value)
		{
			EnsureCapacity(value.Length);
			var length = value.Length;
			
			for (int i = 0; i < length; i = checked(i + 1))
			{
				// A checked cast throws OverflowException for characters above 255.
				buffer[count++] = checked((byte)value[i]);
			}
		}
		
		public void AppendHexByte(int value)
		{
			EnsureCapacity(2);
			// Each nibble indexes HexDigits, so the value must lie in 0..255.
			buffer[count++] = HexDigits[value >> 4];
			buffer[count++] = HexDigits[value & 15];
		}
		
		public void AppendHexWord(int value)
		{
			EnsureCapacity(4);
			buffer[count++] = HexDigits[value >> 12];
			buffer[count++] = HexDigits[(value >> 8) & 15];
			buffer[count++] = HexDigits[(value >> 4) & 15];
			buffer[count++] = HexDigits[(value >> 0) & 15];
		}
		
		/// <summary>A two-byte code as four hex digits (the glyph codes of a CID font's text).</summary>
		public void AppendHex(int value)
		{
			AppendHexWord(value);
		}
		
		public void Append(int value)
		{
			// A sign plus at most ten digits fits in 13 bytes; zero writes a single digit.
			EnsureCapacity(13);
			
			if (value < 0)
			{
				buffer[count++] = 45;
				value = -value;
			}
			
			int digitCount = 0;
			
			while (value > 0)
			{
				buffer[count++] = (byte)(48 + value % 10);
				digitCount++;
				value /= 10;
			}
			
			if (digitCount > 0)
			{
				for (int left = count - digitCount, right = count - 1; left < right; left++, right--)
				{
					char swap = (char)buffer[left];
					buffer[left] = buffer[right];
					buffer[right] = (byte)swap;
				}
			}
			else buffer[count++] = 48;
		}
		
		public void Append(char value)
		{
			EnsureCapacity(1);
			// The cast keeps only the low 8 bits of the character.
			buffer[count++] = (byte)value;
		}
		
		public void Append(byte value)
		{
			EnsureCapacity(1);
			buffer[count++] = value;
		}
		
		public void Append(Dalronia.Drawing.Matrix2 matrix)
		{
			Append(matrix.M11);
			Append(' ');
			Append(matrix.M12);
			Append(' ');
			Append(matrix.M21);
			Append(' ');
			Append(matrix.M22);
			Append(' ');
			Append(matrix.OffsetX);
			Append(' ');
			Append(matrix.OffsetY);
		}
		
		public void Append(double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0) Append(' ');
				Append(values[i]);
			}
		}

		public void Append(byte[] data)
		{
			EnsureCapacity(data.Length);
			System.Buffer.BlockCopy(data, 0, buffer, count, data.Length);
			count += data.Length;
		}
		
		public int AppendFormat(string format, ref int position)
		{
			// Returns -1 when there is no format or the position is out of range.
			if (format == null || position < 0 || position >= format.Length) return -1;
			EnsureCapacity(format.Length);
			var parser = new ParseContext.CssReader(format);
			
			while (position < format.Length)
			{
				var c = format[position];
				
				if (c == '{')
				{
					position++;
					int index;
					
					if (parser.TryReadInteger(ref position, out index))
					{
						// On success the position is left just past the closing brace, so the next
						// call continues with the literal text that follows.
						if (format[position++] == '}') return index;
					}

					throw new System.FormatException();
				}
				
				buffer[count++] = (byte)c;
				position++;
			}
				
			return -1;
		}
	}
}
