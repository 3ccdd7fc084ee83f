/*
 * Parses a TrueType simple-glyph record into parallel lists of absolute point coordinates,
 * on-curve flags and contour end indices, and keeps the instruction bytes as GlyphStream. EmitTo
 * replays those lists as outline calls on a CharStringSink, turning quadratic point runs into
 * curves. BuildCurves hands the reader to a HintingInterpreter instead. Malformed end points or a
 * truncated flag block empty all four lists, so consumers then see a glyph with no contours.
 */
using System.IO;
using System.Collections;
using Dalronia.Core;

namespace Dalronia.Fonts
{
	internal class GlyphReader
	{
		private System.IO.Stream stream;
		public TrueTypeFont2 Font;
		public System.IO.Stream GlyphStream;
		public ArrayList XCoords;
		public ArrayList YCoords;
		public ArrayList OnCurveFlags;
		public ArrayList EndPoints;

		/// <summary>
		/// Both constructors parse identically; this one also keeps the font.
		/// </summary>
		public GlyphReader(Programs.SimpleGlyph glyph, TrueTypeFont2 font)
		{
			this.stream = glyph.Stream;
			this.Font = font;
			XCoords = new ArrayList();
			YCoords = new ArrayList();
			OnCurveFlags = new ArrayList();
			EndPoints = new ArrayList();

			if (stream.Length == 0)
			{
				return;
			}

			stream.Position = 0;
			int contourCount;
			// Negative counts mark composite glyphs in TrueType. Those, and empty glyphs, leave
			// the lists empty.
			contourCount = StreamReader.ReadInt16(stream);

			if (contourCount <= 0)
			{
				return;
			}
			// Skips the four 16-bit bounding-box values.
			stream.Seek(8, SeekOrigin.Current);
			int i;
			for (i = 0; i < contourCount; i++)
			{
				int endPoint = StreamReader.ReadInt16(stream);
				// End indices must be non-negative and strictly increasing, for example 3, 7, 12.
				// The last index plus one is the point count.
				if (endPoint < 0 || (i > 0 && endPoint <= (int)EndPoints[i - 1]))
				{
					ClearOutline();
					return;
				}
				EndPoints.Add(endPoint);
			}
			int instructionLength = (int)StreamReader.ReadUInt16(stream);
			// Keeping the instructions as a substream
			GlyphStream = new SubStream(stream, stream.Position, instructionLength);
			stream.Seek(instructionLength, SeekOrigin.Current);
			i = 0;

			// Flag bit 3 (value 8) means the next byte is a repeat count, so i advances by 1 +
			// count. For example, flag 9 followed by 2 yields three copies of 9.
			while (i < (int)EndPoints[contourCount - 1] + 1)
			{
				int flag = stream.ReadByte();
				if (flag < 0)
				{
					ClearOutline();
					return;
				}
				OnCurveFlags.Add(flag);
				i++;
				if (((int)OnCurveFlags[i - 1] & 8) != 0)
				{
					int j = stream.ReadByte();
					if (j < 0)
					{
						ClearOutline();
						return;
					}
					for (int k = 0; k < j; k++)
					{
						OnCurveFlags.Add(OnCurveFlags[i - 1]);
					}
					i = i + j;
				}
			}

			int tmpx = 0;
			int tmp;
			for (i = 0; i < (int)EndPoints[contourCount - 1] + 1; i++)
			{
				tmp = 0;
				// X form comes from bits 1 and 4: 0 reads a signed 16-bit delta, 2 subtracts a
				// byte, 18 adds a byte, and 16 repeats the previous x. The deltas are summed, so
				// the stored values are absolute.
				switch ((int)OnCurveFlags[i] & 18)
				{
					case 0:
						tmp = StreamReader.ReadInt16(stream) + tmpx;
						break;
					case 2:
						tmp = -stream.ReadByte() + tmpx;
						break;
					case 16:
						tmp = tmpx;
						break;
					case 18:
						tmp = stream.ReadByte() + tmpx;
						break;
				}
				XCoords.Add(tmp);
				tmpx = tmp;
			}

			int tmpy = 0;
			for (i = 0; i < (int)EndPoints[contourCount - 1] + 1; i++)
			{
				tmp = 0;
				// Y uses the same scheme with bits 2 and 5 (values 4, 32 and 36).
				switch ((int)OnCurveFlags[i] & 36)
				{
					case 0:
						tmp = StreamReader.ReadInt16(stream) + tmpy;
						break;
					case 4:
						tmp = -stream.ReadByte() + tmpy;
						break;
					case 32:
						tmp = tmpy;
						break;
					case 36:
						tmp = stream.ReadByte() + tmpy;
						break;
				}
				YCoords.Add(tmp);
				tmpy = tmp;
			}

			// Only bit 0 (on-curve) survives, stored as a bool in place of the raw flag int.
			for (i = 0; i < OnCurveFlags.Count; i++)
			{
				OnCurveFlags[i] = ((int)OnCurveFlags[i] & 1) == 0 ? false : true;
			}
		}

		public GlyphReader(Programs.SimpleGlyph glyph)
		{
			this.stream = glyph.Stream;
			XCoords = new ArrayList();
			YCoords = new ArrayList();
			OnCurveFlags = new ArrayList();
			EndPoints = new ArrayList();

			if (stream.Length == 0)
			{
				return;
			}

			stream.Position = 0;
			int contourCount;
			contourCount = StreamReader.ReadInt16(stream);

			if (contourCount <= 0)
			{
				return;
			}
			stream.Seek(8, SeekOrigin.Current);
			int i;
			for (i = 0; i < contourCount; i++)
			{
				int endPoint = StreamReader.ReadInt16(stream);
				if (endPoint < 0 || (i > 0 && endPoint <= (int)EndPoints[i - 1]))
				{
					ClearOutline();
					return;
				}
				EndPoints.Add(endPoint);
			}
			int instructionLength = (int)StreamReader.ReadUInt16(stream);
			// Keeping the instructions as a substream
			GlyphStream = new SubStream(stream, stream.Position, instructionLength);
			stream.Seek(instructionLength, SeekOrigin.Current);
			i = 0;

			while (i < (int)EndPoints[contourCount - 1] + 1)
			{
				int flag = stream.ReadByte();
				if (flag < 0)
				{
					ClearOutline();
					return;
				}
				OnCurveFlags.Add(flag);
				i++;
				if (((int)OnCurveFlags[i - 1] & 8) != 0)
				{
					int j = stream.ReadByte();
					if (j < 0)
					{
						ClearOutline();
						return;
					}
					for (int k = 0; k < j; k++)
					{
						OnCurveFlags.Add(OnCurveFlags[i - 1]);
					}
					i = i + j;
				}
			}

			int tmpx = 0;
			int tmp;
			for (i = 0; i < (int)EndPoints[contourCount - 1] + 1; i++)
			{
				tmp = 0;
				switch ((int)OnCurveFlags[i] & 18)
				{
					case 0:
						tmp = StreamReader.ReadInt16(stream) + tmpx;
						break;
					case 2:
						tmp = -stream.ReadByte() + tmpx;
						break;
					case 16:
						tmp = tmpx;
						break;
					case 18:
						tmp = stream.ReadByte() + tmpx;
						break;
				}
				XCoords.Add(tmp);
				tmpx = tmp;
			}

			int tmpy = 0;
			for (i = 0; i < (int)EndPoints[contourCount - 1] + 1; i++)
			{
				tmp = 0;
				switch ((int)OnCurveFlags[i] & 36)
				{
					case 0:
						tmp = StreamReader.ReadInt16(stream) + tmpy;
						break;
					case 4:
						tmp = -stream.ReadByte() + tmpy;
						break;
					case 32:
						tmp = tmpy;
						break;
					case 36:
						tmp = stream.ReadByte() + tmpy;
						break;
				}
				YCoords.Add(tmp);
				tmpy = tmp;
			}

			for (i = 0; i < OnCurveFlags.Count; i++)
			{
				OnCurveFlags[i] = ((int)OnCurveFlags[i] & 1) == 0 ? false : true;
			}
		}

		private void ClearOutline()
		{
			XCoords.Clear();
			YCoords.Clear();
			OnCurveFlags.Clear();
			EndPoints.Clear();
		}

		public void EmitTo(CharStringSink sink)
		{
			sink.Begin();
			int contourCount = EndPoints.Count;
			if (contourCount == 0)
			{
				sink.EndChar();
				return;
			}
			int i = 0;
			int startx, starty;
			// ClosePath follows every MoveTo because on PathEncoder it counts a contour. startx
			// and starty keep the contour start for the closing curve.
			sink.MoveTo(startx = (int)XCoords[0], starty = (int)YCoords[0]);
			sink.ClosePath();
			bool path_is_opened = true;

			// j walks the points and i is the contour holding j. Each branch advances j, by two
			// when an off-curve point is followed by an on-curve point.
			for (int j = 1; j < (int)EndPoints[contourCount - 1] + 1; )
			{
				if ((int)EndPoints[i] >= j)
				{
					if ((bool)OnCurveFlags[j])
					{
						sink.RLineTo((int)(XCoords[j]) - sink.GetCurrentX(),
							(int)YCoords[j] - sink.GetCurrentY());
						j++;
					}
					else if (j == (int)EndPoints[i])
					{
						// An off-curve last point curves back to the contour start. Here a runs
						// from the current point to the control, and b from the control to the
						// start.
						int ax, ay;
						if ((bool)OnCurveFlags[j - 1])
						{
							ax = (int)XCoords[j] - sink.GetCurrentX();
							ay = (int)YCoords[j] - sink.GetCurrentY();
						}
						else
						{
							ax = (int)XCoords[j] - sink.GetCurrentX();
							ay = (int)YCoords[j] - sink.GetCurrentY();
						}
						int bx = startx - sink.GetCurrentX() - ax;
						int by = starty - sink.GetCurrentY() - ay;

						// With Emit set, the quadratic is raised to a cubic with controls two
						// thirds along each leg. ax2 and ay2 add back the integer-division
						// remainder so the three deltas still sum to a + b. For example, ax=4 and
						// bx=5 give deltas 2, 3 and 4, which sum to 9.
						if (sink.Emit)
						{
                            int ax2 = ax + bx - 2 * ax / 3 - (ax + bx) / 3 - 2 * bx / 3;      
                            int ay2 = ay + by - 2 * ay / 3 - (ay + by) / 3 - by * 2 / 3;
							sink.RCurveTo(2 * ax / 3, 2 * ay / 3, (ax + bx) / 3, (ay + by) / 3,
								2 * bx / 3 + ax2, 2 * by / 3 + ay2);
						}
						else
						{
							sink.CurveTo(ax, ay, bx, by);
						}
						sink.ClosePathMarker();
						path_is_opened = false;
						sink.RMoveTo(-bx, -by);
						j++;
					}
					else
					{
						int ax = (int)XCoords[j] - sink.GetCurrentX();
						int bx;
						int ay = (int)YCoords[j] - sink.GetCurrentY();
						int by;

						if ((bool)OnCurveFlags[j + 1])
						{
							bx = (int)XCoords[j + 1] - (int)XCoords[j];
							by = (int)YCoords[j + 1] - (int)YCoords[j];
						}
						else
						{
							// Two off-curve points in a row imply an on-curve point halfway
							// between them, so the curve ends at that midpoint.
							bx = ((int)XCoords[j + 1] - (int)XCoords[j]) / 2;
							by = ((int)YCoords[j + 1] - (int)YCoords[j]) / 2;
						}

						if (sink.Emit)
						{
                            int ax2 = ax + bx - 2 * ax / 3 - (ax + bx) / 3 - 2 * bx / 3;      
                            int ay2 = ay + by - 2 * ay / 3 - (ay + by) / 3 - by * 2 / 3;
							sink.RCurveTo(2 * ax / 3, 2 * ay / 3, (ax + bx) / 3, 
								(ay + by) / 3, 2 * bx / 3 + ax2, 2 * by / 3 + ay2);
						}
						else
						{
							sink.CurveTo(ax, ay, bx, by);
						}
						if ((bool)OnCurveFlags[j + 1])
							j++;
						j++;
					}
				}

				// Once past the contour's last point, the contour is closed unless the closing
				// branch already did so. The next contour then starts at point j.
				if ((int)EndPoints[i] < j && i < contourCount - 1)
				{
					if (path_is_opened)
					{
						path_is_opened = false;
						sink.ClosePathMarker();
					}
					sink.MoveTo((int)XCoords[j], (int)YCoords[j]);
					j++;
					i++;
					sink.ClosePath();
					path_is_opened = true;
					startx = sink.GetCurrentX();
					starty = sink.GetCurrentY();
				}
			}
			// The last contour gets its marker here unless it already closed with a curve.
			if (path_is_opened)
				sink.ClosePathMarker();
			sink.EndChar();
		}

		public void BuildCurves(int sizeX, int sizeY)
		{
			// Runs the interpreter's font, prep and glyph programs in that order.
			HintingInterpreter interpreter = new HintingInterpreter(this, sizeX, sizeY);
			interpreter.RunFontProgram();
			interpreter.RunPrepProgram();
			interpreter.Run();
		}
	}
}
