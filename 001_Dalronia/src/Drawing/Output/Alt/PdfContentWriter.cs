/*
 * Accumulates output bytes in a growable buffer and can flush them to a stream. Text, integers,
 * fixed-point doubles, colors, matrices and rectangles are written in PDF-style syntax, mostly
 * with a space after each number. Every overload goes through Write(char) or direct buffer writes,
 * and these grow the buffer when it is full.
 */
namespace Dalronia.Drawing.Output.Alt
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.IO;
	using System.Collections.Generic;

	using Dalronia.Drawing;
	using Dalronia.Core;
	using Dalronia.Drawing.Colors;

	internal class PdfContentWriter
	{
		/// <summary>
		/// Null when built with the parameterless constructor; Flush then discards the buffered
		/// bytes.
		/// </summary>
		Stream stream; 
		byte[] temp;  //vremmni zberigach
		/// <summary>
		/// Number of bytes used in temp; positions beyond it hold no output.
		/// </summary>
		int clearCount;

		public PdfContentWriter(Stream stream)
		{   
			this.stream = stream;
			temp = new byte[10];
		}

		public PdfContentWriter()
		{  
			stream = null;
			temp = new byte[10];
		}

		/// <summary>
		/// Writes only the used part of the buffer, then resets it, so each byte reaches the stream
		/// once.
		/// </summary>
		public void Flush() 
		{ 
			if (stream != null) 
				stream.Write(temp, 0, clearCount);
			Clear();
		}

		public void Clear() 
		{ 
			temp = new byte[10]; 
			clearCount = 0;
		}

		public byte[] Bytes
		{
			get 
			{
				// Returns a copy of the used bytes, so later writes do not change the returned
				// array.
				byte[] result = new byte[clearCount];
				for (int i = 0; i < clearCount; i++) 
					result[i] = this.temp[i];
				return result;
			}
		}

		public int Length
		{
			get 
			{
				return clearCount; 
			}
		}

		//If we need more bits we should call this function
		private void Grow() 
		{   
			// Doubling works because the buffer always starts at 10 bytes and is never empty.
			byte[] newtemp = new byte[temp.Length * 2];
			temp.CopyTo(newtemp, 0);
			temp = newtemp;
		}

		//This function allow to know whether we have no free bits
		private bool NeedToGrow() 
		{ 
			if (clearCount == temp.Length) 
				return true; 
			else 
				return false; 
		}

		public void Write(string s) 
		{
			if (s == null)
			{
				return;
			}

			if (NeedToGrow()) 
				Grow();

			// escape parentheses and backslashes
			for (int i = 0; i < s.Length; i++) 
			{
				char c = s[i]; // char is faster to access per character than a string

				// Backslash and both parentheses get a preceding backslash, which keeps them
				// literal inside a parenthesised string.
				switch (c)
				{
					case '\\':
						Write('\\');
						Write('\\');
						break;
					case '(':
						Write('\\');
						Write('(');
						break;
					case ')':
						Write('\\');
						Write(')');
						break;
					default:
						Write(s[i]);
						break;
				}
			}
		}

		public void Write(char c) 
		{
			if (NeedToGrow())
				Grow(); 
			temp[clearCount] = (byte)c;
			clearCount++;
		}

		public void Write(int n) 
		{
			if (NeedToGrow()) 
				Grow();
			int n_temp = 0;

			if (n < 0)
			{
				n *= -1;
				Write('-');
			}

			// Digits come out least significant first. For example, 120 gives "021" with n_temp 3,
			// and the swap loop below reverses those three bytes to "120". A leading '-' is
			// written before the digits and is outside the swapped range.
			do
			{
				Write((char)('0' + (n % 10)));
				n = (n - (n % 10)) / 10 ;
				n_temp++;
			} while (n > 0);

			for (int i = 0; i < n_temp/2; i++)
			{
				byte b = temp[clearCount - n_temp + i];
				temp[clearCount - n_temp + i] = temp[clearCount - 1 - i];
				temp[clearCount - 1 - i] = b;
			}
		}

		public void Write(double d) 
		{  
			if (NeedToGrow()) 
				Grow();

			if (d < 0)
			{
				d *= -1;
				Write('-');
			}

			// Writes the integer part, then the fraction times 10000 padded to four digits. For
			// example, 2.5 is written as "2.5000", and a fraction under 0.1 gets leading zeros.
			this.Write((int)Math.Floor(d));
			d -= (int)Math.Floor(d);
			if (d > 0)
			{
				this.Write('.');
				d *= 10000;
				int f = (int)Math.Floor(d);
				if (f < 1000) this.Write('0');
				if (f < 100) this.Write('0');
				if (f < 10) this.Write('0');
				this.Write(f);
			}
		}

		public void Write(Rectangle2 rect) 
		{
			// Writes "[left bottom right top ]" and a trailing space, because each number in the
			// array is followed by a space.
			Write('[');
			this.Write(new double[] { 
				rect.Left,
				rect.Bottom,
				rect.Right,
				rect.Top });
			Write(']');
			this.WriteSpace();
		}

		public void Write(IColor cs) 
		{  
			switch (cs.ColorSpace.Name)
			{
				case "DeviceGray":   
					this.Write(((GrayColor)cs).Gray);
					this.WriteSpace();   
					break;
				case "DeviceRGB":  
					this.Write(((RgbColor)cs).Red);
					this.WriteSpace();  
					this.Write(((RgbColor)cs).Green);
					this.WriteSpace();
					this.Write(((RgbColor)cs).Blue);
					this.WriteSpace();   
					break;
				case "DeviceCMYK": 
					this.Write(((CmykColor)cs).Cyan);
					this.WriteSpace();
					this.Write(((CmykColor)cs).Magenta);
					this.WriteSpace();
					this.Write(((CmykColor)cs).Yellow);
					this.WriteSpace();  
					this.Write(((CmykColor)cs).Black);
					this.WriteSpace();  
					break;
				// Other color spaces are converted with ToRgb and written through this same
				// switch.
				default:  
					this.Write((IColor)cs.ToRgb());
					break;
			}
		}

		/// <summary>
		/// Writes the six values in the a b c d e f order with no trailing space, unlike the other
		/// number writers.
		/// </summary>
		public void Write(AffineMatrix m)
		{  
			this.Write(m.M11);
			this.WriteSpace();  
			this.Write(m.M12);
			this.WriteSpace();  
			this.Write(m.M21);
			this.WriteSpace();  
			this.Write(m.M22);
			this.WriteSpace(); 
			this.Write(m.OffsetX);
			this.WriteSpace(); 
			this.Write(m.OffsetY);
		}

		public void Write(byte[] bytes) 
		{ 
			for (int i = 0; i < bytes.Length; i++) 
			{
				if (NeedToGrow()) 
					Grow();
				this.temp[clearCount++] = bytes[i];
			}
		}

		public void Write(Stream stream) 
		{   
			// The buffer is sized to the stream's full Length and filled starting at the stream's
			// current position.
			byte[] b = new byte[stream.Length];
			stream.Read(b, 0, b.Length);
			Write(b);
		}

		public void Write(double[] d) 
		{
			for (int i = 0; i < d.Length; i++)
			{ 
				this.Write(d[i]);
				this.WriteSpace();
			}
		}

		public void Write(int[] d) 
		{
			for (int i = 0; i < d.Length; i++)
			{ 
				this.Write(d[i]);
				this.WriteSpace();
			}
		}

		public void WriteSpace() 
		{
			this.Write(' ');
		}

		public void WriteNewLine() 
		{ 
			this.Write('\n');
		}
	}
}
