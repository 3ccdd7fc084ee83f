/*
 * Parses a TrueType simple glyph body on first use and draws it as lines and quadratic curves
 * through PathBuilder. Load reads the contour end indices, the instruction bytes, the run-length
 * coded flags and then the x and y deltas. It then rewrites any contour that starts on an
 * off-curve point so that it starts on an on-curve one. Draw walks those deltas with relative path
 * calls, applying only the linear part of the matrix to deltas and the translation to the first
 * point only. The public getters call Load and return the rewritten flags and deltas.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Класс, описывающий простой глиф (symbolic glyph description).
	/// </summary>
	class SimpleGlyph : Glyph
	{
		/// <summary>
		/// Количество контуров, из которых состоит глиф.
		/// </summary>
		private int contourCount;

		/// <summary>
		/// Массив контуров, из которых состоит глиф.
		/// </summary>
		private int[] endPoints;

		/// <summary>
		/// Each entry is a delta from the previous point, not an absolute position; index 0 is
		/// relative to the glyph origin.
		/// </summary>
		private readonly List<int> xCoordinates;

		private readonly List<int> yCoordinates;

		/// <summary>
		/// One entry per point after repeats are expanded; bit 1 marks an on-curve point.
		/// </summary>
		private readonly List<Byte> flags;

		private Int32 instructionLength;

		private RawData instructions;

		/// <summary>
		/// Set by Draw and read by TransformX and TransformY; it is current only within a Draw
		/// call.
		/// </summary>
		private Matrix transform;

		/// <summary>
		/// Пустой консутруктор, применяется для пустого глифа
		/// </summary>
		public SimpleGlyph()
		{
			contourCount = 0;
			bounds.X = 0;
			bounds.Y = 0;
			bounds.Width = 0;
			bounds.Height = 0;
			stream = null;
			// Marked as loaded, so Load never touches the null stream; endPoints stays null.
			loaded = true;
			xCoordinates = new List<Int32>();
			yCoordinates = new List<Int32>();
			flags = new List<Byte>();
		}

		public SimpleGlyph(Stream stream, int contourCount)
			: base(stream)
		{
			this.contourCount = contourCount;
			xCoordinates = new List<Int32>();
			yCoordinates = new List<Int32>();
			flags = new List<Byte>();
		}

		public override void Save(Stream stream)
		{
			// Copies every byte of the attached stream from its start, so the output is the
			// original bytes, not the rewritten lists. An empty glyph writes nothing.
			if (this.stream != null)
			{
				//make a buffer to hold everything from the old stream
				this.stream.Seek(0, SeekOrigin.Begin);
				byte[] a = new byte[this.stream.Length];
				//put everything in our local buffer
				this.stream.Read(a, 0, a.Length);
				//...and then write it to the new stream
				stream.Write(a, 0, a.Length);
			}
		}

		public override void Load()
		{
			if (loaded)
				return;
			// Seeking is needed because the stream may have moved since the constructor recorded
			// dataOffset.
			stream.Seek(dataOffset, SeekOrigin.Begin);
			endPoints = new int[contourCount];
			for (int i = 0; i < contourCount; i++)
				endPoints[i] = FontReader.ReadUInt16(stream);
			instructionLength = FontReader.ReadUInt16(stream);
			byte[] data = new byte[instructionLength];
			stream.Read(data, 0, instructionLength);
			// The instruction bytes are only stored, for the Instructions getter.
			instructions = new RawData(data);
			// With no contours, parsing stops before the flags and coordinates.
			if (contourCount == 0)
				return;
			int x = 0;
			// Flag bit 8 means the next byte is a repeat count. For example, the bytes 0x09, 0x02
			// give three entries of 0x09.
			while (x < endPoints[contourCount - 1] + 1)
			{ // creating flags array
				flags.Add((byte)stream.ReadByte());
				x++;
				if ((flags[x - 1] & 8) != 0)
				{ // repeats
					int repeatCount = stream.ReadByte();
					for (int i = 0; i < repeatCount; i++)
						flags.Add(flags[x - 1]);
					x += repeatCount;
				}
			}
			for (int i = 0; i < endPoints[contourCount - 1] + 1; i++)
			{ // creating x-coordinates array
				// Flag bits 2 and 16 choose how x is stored. 0 means a signed 16-bit delta, 2 a
				// byte that is subtracted, 16 a zero delta that repeats the previous x, and both
				// together a byte that is added. For example, flag 0x12 with byte 5 gives +5.
				switch (flags[i] & 18)
				{
				case 0:
					xCoordinates.Add((short)FontReader.ReadInt16(stream));
					break;
				case 2:
					xCoordinates.Add(-stream.ReadByte());
					break;
				case 16:
					xCoordinates.Add(0);
					break;
				default:
					xCoordinates.Add(stream.ReadByte());
					break;
				}
			}
			for (int i = 0; i < endPoints[contourCount - 1] + 1; i++)
			{ // creating y-coordinates array
				// The y deltas follow all the x deltas and use bits 4 and 32 in the same way.
				switch (flags[i] & 36)
				{
				case 0:
					yCoordinates.Add((short)FontReader.ReadInt16(stream));
					break;
				case 4:
					yCoordinates.Add(-stream.ReadByte());
					break;
				case 32:
					yCoordinates.Add(0);
					break;
				default:
					yCoordinates.Add(stream.ReadByte());
					break;
				}
			}
			// w is the index of the current contour's first point; it shifts as points are
			// inserted.
			int w = 0;
			for (int i = 0; i < contourCount; i++)
			{
				// Draw begins each contour with MoveTo or MoveRelative, so a contour whose first
				// point is off-curve is rewritten here to begin on an on-curve point.
				if ((flags[w] & 1) == 0)
				{ // если это кривая
					// When the last point is on-curve, it is moved to the front. The sum of the
					// contour's deltas is the last point's offset from the point before the
					// contour. For example, deltas 5, 10, -3 sum to 12, so 12 is inserted and the
					// old first delta becomes 5 - 12 = -7, which still lands at 5.
					if ((flags[endPoints[i]] & 1) != 0)
					{ //если это прямая
						int sum = 0;
						for (int j = w; j <= endPoints[i]; j++)
							sum += xCoordinates[j];
						xCoordinates.Insert(w, sum);
						xCoordinates[w + 1] = xCoordinates[w + 1] - sum;
						sum = 0;
						for (int j = w; j <= (endPoints[i]); j++)
							sum += yCoordinates[j];
						yCoordinates.Insert(w, sum);
						yCoordinates[w + 1] = yCoordinates[w + 1] - sum;
						flags.Insert(w, 1);
						// One flag is inserted and one removed, so endPoints stays the same. The
						// removed flag belongs to the old last point, which the insert shifted up
						// by one.
						flags.RemoveAt(endPoints[i] + 1);
						// The next contour's first delta takes in the removed last delta, so the
						// positions of later points do not change.
						if (i != contourCount - 1)
						{
							xCoordinates[endPoints[i] + 2] = xCoordinates[endPoints[i] + 2] + xCoordinates[endPoints[i] + 1];
							yCoordinates[endPoints[i] + 2] = yCoordinates[endPoints[i] + 2] + yCoordinates[endPoints[i] + 1];
						}
						xCoordinates.RemoveAt(endPoints[i] + 1);
						yCoordinates.RemoveAt(endPoints[i] + 1);
					}
					else
					{
						// When both ends are off-curve, the implied midpoint between the last and
						// first points becomes the new start. For example, with a first delta of
						// 10 and a sum of 30, (10 + 30) / 2 = 20 is inserted and the old first
						// delta becomes (10 - 30) / 2 = -10. Integer division truncates toward
						// zero.
						int sum = 0;
						for (int j = w; j <= endPoints[i]; j++)
							sum += xCoordinates[j];
						xCoordinates.Insert(w, (xCoordinates[w] + sum) / 2);
						xCoordinates[w + 1] = (xCoordinates[w + 1] - sum) / 2;
						sum = 0;
						for (int j = w; j <= endPoints[i]; j++)
							sum += yCoordinates[j];
						yCoordinates.Insert(w, (yCoordinates[w] + sum) / 2);
						yCoordinates[w + 1] = (yCoordinates[w + 1] - sum) / 2;
						flags.Insert(w, 1);
						// One point was added, so this end index and every later one grow by one.
						for (int j = i; j < contourCount; j++)
							endPoints[j] = endPoints[j] + 1;
					}
				}
				w = endPoints[i] + 1;
			}
			loaded = true;
		}
    
		/// <summary>
		/// Рисует глиф с помощью <see cref="PathBuilder"/>.
		/// </summary>
		/// <param name="path">Объект <see cref="PathBuilder"/>, который нужно использовать для рисования глифа.</param>
		public override void Draw(PathBuilder path)
		{
			Draw(path, new Matrix(1, 0, 0, 1, 0, 0));
		}

		/// <summary>
		/// Функция для применения матрицы аффинных преобразований к координатам
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		private int TransformX(int x, int y)
		{
			// Applies only the linear part, in GDI+ row-vector order (x' = m11·x + m21·y). Deltas
			// must not get the translation, which Draw adds once to the first point. For example,
			// a scale-2 matrix turns (3, 4) into (6, 8).
			return (int)(transform.Elements[0] * x + transform.Elements[2] * y);
		}

		/// <summary>
		/// Функция для применения матрицы аффинных преобразований к координатам
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		private int TransformY(int x, int y)
		{
			return (int)(transform.Elements[1] * x + transform.Elements[3] * y);
		}

		/// <summary>
		/// Рисует глиф с помощью <see cref="PathBuilder"/>.
		/// </summary>
		/// <param name="path">Объект <see cref="PathBuilder"/>, который нужно использовать для рисования глифа.</param>
		/// <param name="matrix">Матрица аффинного преобразования,
		/// которую нужно применить к описанию глифа, прежде чем рисовать его.</param>
		internal override void Draw(PathBuilder path, Matrix matrix)
		{
			// An empty glyph draws nothing.
			if (stream == null) { return; }
			Load();
			
			this.transform = matrix;
			int a = 0;
			Int32 ntestx, ntesty;
			// ntestx and ntesty hold the absolute start of the current contour, which a trailing
			// curve uses to close back to it.
			ntestx = TransformX(xCoordinates[0], yCoordinates[0]) + (int)this.transform.Elements[4];		
			ntesty = TransformY(xCoordinates[0], yCoordinates[0]) + (int)this.transform.Elements[5];
			path.MoveTo(ntestx, ntesty);
			// преобразование координат каждой точки глифа
			bool ntf = true;
			// i walks all the points and a is the current contour. ntf stays true while the
			// current contour is open, so ClosePath is never called twice for one contour.
			for (int i = 1; i < endPoints[contourCount - 1] + 1; )
			{
				if (endPoints[a] >= i)
				{
					if ((flags[i] & 1) != 0)
					{ // прямая, т.е. "3"
						path.LineRelative(TransformX(xCoordinates[i], yCoordinates[i]), TransformY(xCoordinates[i], yCoordinates[i]));
						i++;
					}
					else
					{ //кривая
						int cx, cy, a2x, a2y, a3x, a3y;
						// An off-curve last point closes the contour with a curve back to its
						// start. If the previous point was also off-curve, the pen is at an
						// implied midpoint and half the delta is used. The end delta is the
						// contour start minus the pen position minus the control delta.
						if (i == endPoints[a])
						{ 
							if ((flags[i - 1] & 1) == 0)
							{ // если первая точка кривой мнимая
								cx = xCoordinates[i] / 2;
								cy = yCoordinates[i] / 2;
							}
							else
							{
								cx = xCoordinates[i];
								cy = yCoordinates[i];
							}
							int x_ = ntestx - path.CurrentPoint.X - TransformX(cx, cy);
							int y_ = ntesty - path.CurrentPoint.Y - TransformY(cx, cy);
							path.AddQuadCurve(TransformX(cx, cy), TransformY(cx, cy), (Int32)x_, (Int32)y_);
							path.ClosePath();
							ntf = false;
							// Moves the pen back to the control point, because the next contour's
							// first delta is measured from there.
							path.MoveRelative(- x_, - y_);
							i++;
						}
						else
						{
							// Control point: after an off-curve predecessor the pen sits at a
							// midpoint, so only the rest of the delta is used. x - x/2 keeps odd
							// values whole; for example, 7 is split into 3 and then 4.
							if ((flags[i - 1] & 1) == 0)
							{ // если первая точка кривой мнимая
								a2x = xCoordinates[i] - xCoordinates[i] / 2;
								a2y = yCoordinates[i] - yCoordinates[i] / 2;
							}
							else
							{
								a2x = xCoordinates[i];
								a2y = yCoordinates[i];
							}
							// End point: an off-curve successor gives the implied midpoint at half
							// its delta. An on-curve successor is the real end point and is
							// consumed as well.
							if ((flags[i + 1] & 1) == 0)
							{ // если вторая точка кривой мнимая
								a3x = xCoordinates[i + 1] / 2;
								a3y = yCoordinates[i + 1] / 2;
							}
							else
							{
								a3x = xCoordinates[i + 1];
								a3y = yCoordinates[i + 1];
							}
							path.AddQuadCurve(TransformX(a2x, a2y), TransformY(a2x, a2y), TransformX(a3x, a3y), TransformY(a3x, a3y));
							//в зависимости от того, добавляем ли в массив точек мнимую точку
							if ((flags[i + 1] & 1) != 0)
								i++;
							i++;
						}
					}
				}
				// Once the current contour's end has been passed and contours remain, close it
				// unless a curve already did, then move by the next contour's first delta and
				// record that point as the new contour start.
				if (endPoints[a] < i && a < contourCount - 1)
				{ // переходим на следующий контур
					if (ntf)
					{
						path.ClosePath();
						ntf = false;
					}
					path.MoveRelative(TransformX(xCoordinates[i], yCoordinates[i]), TransformY(xCoordinates[i], yCoordinates[i]));
					i++;
					a++;
					ntf = true;
					ntestx = path.CurrentPoint.X;
					ntesty = path.CurrentPoint.Y;
				}
			}
			if (ntf)
			{ // замыкаем последний контур
				path.ClosePath();
			}
		}

		/// <summary>
		/// Количество контуров, из которых состоит глиф.
		/// </summary>
		public int ContourCount
		{
			// Available without calling Load, unlike the getters below.
			get { return contourCount; }
		}

		/// <summary>
		/// Массив контуров, из которых состоит глиф.
		/// </summary>
		public int[] EndPtsOfContours
		{
			// Each of these getters parses first. The end indices they return may be larger than
			// the stored ones because of the inserted points.
			get { Load(); return endPoints; }
		}

		public Int32 InstructionLength
		{
			get { Load(); return instructionLength; }
		}

		public RawData Instructions
		{
			get { Load(); return instructions; }
		}

		public List<Byte> Flags
		{
			get { Load(); return flags; }
		}

		public List<int> XCoordinates
		{
			get { Load(); return xCoordinates; }
		}

		public List<int> YCoordinates
		{
			get { Load(); return yCoordinates; }
		}

		public override bool IsEmpty
		{
			// Only the parameterless constructor leaves stream null.
			get { return (stream == null); }
		}
	} // class SimpleGlyph
} // namespace Dalronia.Fonts
