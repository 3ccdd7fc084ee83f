/*
 * Reads and draws a TrueType-style simple glyph: a 10-byte header with the contour count and
 * bounding box, then contour end points, instructions, flags, and x and y coordinates. Draw
 * decodes the relative coordinates, uses TransformPoints to rewrite them in place into transformed
 * relative moves, and then sends lines and quadratic curves (as cubics when sink.Emit is set) to a
 * CharStringSink. BuildContours decodes the same data into absolute, transformed points for each
 * contour, with bounds. Draw stores its transform in fields that TransformPoints reads, so the two
 * must run in that order.
 */
namespace Dalronia.Fonts
{

	using System;
	using System.IO;

	namespace Programs {
	/// <summary>
	/// Simple (non-composite) glyph outline.
	/// </summary>
	internal class SimpleGlyph : Glyph
	{
		/// <summary>
		/// Set by Draw just before it calls TransformPoints, which reads them. Their values stay
		/// from the last Draw call.
		/// </summary>
		private double matrixA;
		private double matrixB;
		private double matrixC;
		private double matrixD;
		private int offsetX;
		private int offsetY;

		/// <summary>
		/// Creates an empty glyph.
		/// </summary>
		public SimpleGlyph()
		{
			// Fills data by replaying a PathCommandList that holds only a Begin command with
			// argument 1024 and an End command.
			data = new System.IO.MemoryStream();
			PathCommandList commands = new PathCommandList();
			object[] beginArgs = new object[] {1024};
			commands.Append(PathCommandList.PathOpcode.Begin, beginArgs);
			commands.Append(PathCommandList.PathOpcode.End, null);
			commands.ReplayFlattened(data);
		}

		public override bool IsDirty
		{
			get
			{
				// Always false, so edits to a simple glyph are never reported as dirty.
				return false;
			}
		}

		public override bool IsComposite
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Creates a glyph from the given stream.
		/// </summary>
		/// <param name="source">
		/// The stream for reading.
		/// </param>
		internal SimpleGlyph(Stream source)
		{
			this.data = source;
			// Like the composite constructor, this reads only the bounding box at offsets 2 to 9.
			// The rest of the stream is decoded on demand by each member.
			data.Position = (0L);

			if (data.Length == 0L)
			{
				boundingBox[0] = boundingBox[1] = boundingBox[2] = boundingBox[3] = 0;
				return;
			}

			data.Position = (2);

			byte[] buffer = new byte[8];
			data.Read(buffer, 0, 8);

			for (int i = 0; i < 4; i++)
			{
				boundingBox[i] = StreamReader.ReadInt16(buffer, i * 2);
			}
		}

		/// <summary>
		/// Gets the number of contours.
		/// </summary>
		/// <value> Int with the number of contours. </value>
		public override int ContourCount
		{
			get
			{
				data.Position = (0L);

				if (data.Length == 0L)
					return 0;

				return StreamReader.ReadInt16(data);
			}
		}

		/// <summary>
		/// Gets the number of points.
		/// </summary>
		/// <value> Int with the number of points. </value>
		public override int PointCount
		{
			get
			{
				if (data.Length == 0L)
				{
					return 0;
				}

				data.Position = (0L);
				int contourCount = StreamReader.ReadInt16(data);

				// The end-point table starts at offset 10, so the last entry is at 10 + (n - 1) *
				// 2. For example, with 3 contours it is read at 14, and a stored end point of 41
				// means 42 points.
				data.Position = (10 + (contourCount - 1) * 2);

				return (int) StreamReader.ReadUInt16(data) + 1;
			}
		}

		/// <summary>
		/// Draw the glyph outline with transform.
		/// </summary>
		/// <param name="sink">
		/// Object with methods for drawing paths.
		/// </param>
		/// <param name="glyphs">
		/// Collection with glyph objects.
		/// </param>
		/// <param name="glyphIndex">
		/// Number of glyph for drawing.
		/// </param>
		/// <param name="transform">
		/// Transform to apply.
		/// </param>
		/// <param name="nested">
		/// Draw begin and end operators, when adding pathes in to one path,
		/// this parameter will be true every time, except first and last
		/// time.
		/// </param>
		internal override void Draw(CharStringSink sink, TableSet glyphs, int glyphIndex, double[] transform, bool nested)
		{
			// Empty data emits an empty character only at the outermost level. A nested empty
			// glyph adds nothing.
			if (data.Length == 0L)
			{
				if (!(nested))
				{
					if (hasWidth)
					{
						sink.Begin(width);
					}
					else
					{
						sink.Begin();
					}

					sink.EndChar();
				}

				return;
			}

			if (!(nested))
			{
				if (hasWidth)
				{
					sink.Begin(width);
				}
				else
				{
					sink.Begin();
				}
			}

			if (transform != null)
			{
				matrixA = transform[0];
				matrixB = transform[1];
				matrixC = transform[2];
				matrixD = transform[3];
				offsetX = (int) transform[4];
				offsetY = (int) transform[5];
			}
			else
			{
				matrixA = matrixD = 1.0;
				matrixB = matrixC = 0.0;
				offsetX = offsetY = 0;
			}

			// Reads the contour count and skips the four bounding box values.
			data.Position = (0L);
			int contourCount = StreamReader.ReadInt16(data);
			StreamReader.ReadInt16(data);
			StreamReader.ReadInt16(data);
			StreamReader.ReadInt16(data);
			StreamReader.ReadInt16(data);

			if (contourCount == 0)
			{
				if (!(nested))
				{
					sink.EndChar();
				}

				return;
			}

			System.Collections.ArrayList endPoints = new System.Collections.ArrayList();

			int i;

			// Checks that the end points and the instruction length fit in the stream. A failed
			// check, or end points that decrease as checked below, sets the contour count to 0,
			// which ends the character with no outline.
			if (data.Position + 2 * contourCount + 2 <= data.Length)
			{
				for (i = 0; i < contourCount; i++)
				{
					endPoints.Add(StreamReader.ReadInt16(data));
				}
			}
			else
			{
				contourCount = 0;
			}

			int j;

			for (j = 1; j < contourCount; j++)
			{
				if ((int) endPoints[j - 1] > (int) endPoints[j])
				{
					contourCount = 0;
					break;
				}
			}

			int instructionLength = (int) StreamReader.ReadUInt16(data);

			if (data.Position + instructionLength <= data.Length)
			{
				data.Seek(instructionLength, System.IO.SeekOrigin.Current);
			}
			else
			{
				contourCount = 0;
			}

			// Checks that the remaining stream is at least as long as the last end point.
			if (contourCount > 0 && data.Position + (int) endPoints[contourCount - 1] > data.Length)
			{
				contourCount = 0;
			}

			if (contourCount == 0)
			{
				if (!(nested))
				{
					sink.EndChar();
				}

				return;
			}

			System.Collections.ArrayList flags;

			flags = new System.Collections.ArrayList();

			{
				int count = 0;
				// Flag bit 8 means the next byte is a repeat count. For example, 0x09 followed by
				// 3 yields four 0x09 entries and moves count from 0 to 4. A truncated stream ends
				// the character early.
				while (count < (int) endPoints[contourCount - 1] + 1)
				{
					int flag = data.ReadByte();
					if (flag < 0)
					{
						if (!(nested))
						{
							sink.EndChar();
						}

						return;
					}
					flags.Add(flag);
					count++;

					if (((int) flags[count - 1] & 0x08) > 0)
					{
						int repeat = data.ReadByte();
						if (repeat < 0)
						{
							if (!(nested))
							{
								sink.EndChar();
							}

							return;
						}

						for (int k = 0; k < repeat; k++)
						{
							flags.Add(flags[count - 1]);
						}

						count += repeat;
					}
				}
			}

			int point;
			int yIndex;
			int contour;
			int startX;
			int startY;

			System.Collections.ArrayList xs = new System.Collections.ArrayList();
			System.Collections.ArrayList ys = new System.Collections.ArrayList();

			for (point = 0; point < (int) endPoints[contourCount - 1] + 1; point++)
			{
				// Mask 18 keeps the short-vector bit (2) and the same-or-positive bit (16). With 2
				// set, one byte is read and bit 16 gives its sign. With only 16 set, the delta is
				// 0. With neither set, an Int16 delta is read.
				switch ((int) flags[point] & 18)
				{
					case 0:
						xs.Add(StreamReader.ReadInt16(data));
						break;
					case 2:
						xs.Add(-data.ReadByte());
						break;
					case 16:
						xs.Add((int) 0);
						break;
					case 18:
						xs.Add(data.ReadByte());
						break;
					case 1:
					case 17:
						break;
				}
			}

			for (yIndex = 0; yIndex < (int) endPoints[contourCount - 1] + 1; yIndex++)
			{
				// The same scheme as for x, using bits 4 and 32.
				switch ((int) flags[yIndex] & 36)
				{
					case 0:
						ys.Add(StreamReader.ReadInt16(data));
						break;
					case 4:
						ys.Add(-data.ReadByte());
						break;
					case 32:
						ys.Add((int) 0);
						break;
					case 36:
						ys.Add(data.ReadByte());
						break;
				}
			}

			// Rewrites xs, ys and flags in place and, for some contours, also endPoints. All later
			// indexing, including the loop bound, relies on the updated lists.
			TransformPoints(xs, ys, endPoints, flags);

			contour = 0;

			// xs[0] and ys[0] hold the offset-shifted first delta from the origin, which is an
			// absolute position. sink.ClosePath is called after every move that starts a contour.
			// pathOpen records that ClosePathMarker is still owed.
			sink.MoveTo(startX = (int) xs[(int) 0], startY = (int) ys[(int) 0]);
			sink.ClosePath();
			bool pathOpen = true;

			point = 1;

			while (point < (int) endPoints[contourCount - 1] + 1)
			{
				// Handles points that belong to the current contour. All coordinates from here on
				// are deltas from the previous point.
				if ((int) endPoints[contour] >= point)
				{
					if (((int) flags[point] & 1) > 0)
					{
						// An on-curve point becomes a straight relative line.
						sink.RLineTo((int) xs[point], (int) ys[point]);
						point++;
						continue;
					}
					else if (point == (int) endPoints[contour])
					{
						int dx;
						int dy;

						// An off-curve last point curves back to the contour start. When the
						// previous point was also off-curve, the pen sits at their midpoint, so
						// only half the delta remains to reach the control point.
						if (((int) flags[point - 1] & 1) == 0)
						{
							dx = ((int) xs[point]) / 2;
							dy = ((int) ys[point]) / 2;
						}
						else
						{
							dx = ((int) xs[point]);
							dy = ((int) ys[point]);
						}

						// dx2 and dy2 are the remaining move from the control point back to the
						// contour's first point.
						int dx2 = startX - sink.GetCurrentX() - dx;
						int dy2 = startY - sink.GetCurrentY() - dy;

						if (sink.Emit)
						{
							// Quadratic to cubic: the three deltas are 2q/3, (q + r)/3 and 2r/3,
							// where q is the control offset and r is the end offset. The err terms
							// add back the remainders that integer division drops. For example,
							// with dx = 4 and dx2 = 5, the deltas 2 and 3 leave 4 instead of 3, so
							// their sum is exactly 9.
							int errX = dx + dx2 - 2 * dx / 3 -
								(dx + dx2) / 3 - 2 * dx2 / 3;
							int errY = dy + dy2 - 2 * dy / 3 -
								(dy + dy2) / 3 - 2 * dy2 / 3;

							sink.RCurveTo(
								(2 * dx) / 3, 
								(2 * dy) / 3,
								(dx + dx2) / 3,
								(dy + dy2) / 3,
								(2 * dx2) / 3 + errX,
								(2 * dy2) / 3 + errY);
						}
						else
						{
							sink.CurveTo(dx, dy, dx2, dy2);
						}

						sink.ClosePathMarker();
						pathOpen = false;

						// Moves the pen from the contour start back to the control point. The next
						// contour's first delta is relative to that point.
						sink.RMoveTo(-dx2, -dy2);
						point++;

						continue;
					}
					else
					{
						int x1;
						int x2;
						int y1;
						int y2;

						// x1 is the part of this point's delta not yet covered. After an off-curve
						// neighbour, the pen already moved half of it, so xs - xs/2 remains.
						if (((int) flags[point - 1] & 1) == 0)
						{
							x1 = ((int) xs[point]) - 
								((int) xs[point] / 2);
							y1 = ((int) ys[point]) - 
								((int) ys[point] / 2);
						}
						else
						{
							x1 = (int) xs[point];
							y1 = (int) ys[point];
						}

						// The curve ends at the next point when it is on-curve. Otherwise it ends
						// at the implied midpoint, half of the next delta. For example, a next
						// delta of 7 gives x2 = 3, and the next pass covers 7 - 3 = 4.
						if (((int) flags[point + 1] & 1) == 0)
						{
							x2 = ((int) xs[point + 1]) / 2;
							y2 = ((int) ys[point + 1]) / 2;
						}
						else
						{
							x2 = (int) xs[point + 1];
							y2 = (int) ys[point + 1];
						}

						if (sink.Emit)
						{
							int errX = x1 + x2 - 2 * x1 / 3 -
								(x1 + x2) / 3 - 2 * x2 / 3;
							int errY = y1 + y2 - 2 * y1 / 3 -
								(y1 + y2) / 3 - 2 * y2 / 3;

							sink.RCurveTo(
								(2 * x1) / 3, 
								(2 * y1) / 3,
								(x1 + x2) / 3,
								(y1 + y2) / 3,
								(2 * x2) / 3 + errX,
								(2 * y2) / 3 + errY);
						}
						else
						{
							sink.CurveTo(x1, y1, x2, y2);
						}

						// An on-curve next point was used as this curve's end, so it is skipped.
						if (((int) flags[point + 1] & 1) != 0)
						{
							point++;
						}

						point++;
						continue;
					}
				}

				if ((int) endPoints[contour] < point)
				{
					// The first point of the next contour is reached with a relative move. Any
					// open path is closed with a marker first, and a new start is recorded for the
					// closing curve.
					if (contour < contourCount - 1)
					{
						if (pathOpen)
						{
							pathOpen = false;
							sink.ClosePathMarker();
						}

						sink.RMoveTo((int) xs[point], (int) ys[point]);

						point++;
						contour++;

						sink.ClosePath();
						pathOpen = true;

						startX = sink.GetCurrentX();
						startY = sink.GetCurrentY();

					}
				}
			}

			// Closes the last contour when its closing curve did not already send the marker.
			if (pathOpen)
			{
				sink.ClosePathMarker();
			}

			if (!(nested))
			{
				sink.EndChar();
			}
		}

		/// <summary>
		/// Draw the glyph outline through a glyph reader.
		/// </summary>
		/// <param name="sink">
		/// Object with methods for drawing paths.
		/// </param>
		/// <param name="font">
		/// Font the glyph belongs to.
		/// </param>
		/// <param name="width">
		/// Width of image.
		/// </param>
		/// <param name="height">
		/// Height of image.
		/// </param>
		internal override void DrawTransformed(CharStringSink sink, TrueTypeFont2 font, int width, int height)
		{
			// Leaves all work to GlyphReader: BuildCurves with the given size, then EmitTo the
			// sink.
			GlyphReader reader = new GlyphReader(this, font);
			reader.BuildCurves(width, height);
			reader.EmitTo(sink);
		}

		/// <summary>
		/// Turns decoded deltas into transformed deltas. The first pass ensures each contour begins
		/// with an on-curve point. The second pass applies the matrix fields that Draw set.
		/// </summary>
		private void TransformPoints(System.Collections.ArrayList xs, 
			System.Collections.ArrayList ys, 
			System.Collections.ArrayList endPoints, 
			System.Collections.ArrayList flags)
		{
			int sum;
			int contourCount = endPoints.Count;
			int start = 0;

			{
				for (int c = 0; c < contourCount; c++)
				{
					sum = 0;
					// Only contours whose first point is off-curve are changed.
					if (((int) flags[start] & 1) == 0)
					{
						{
							if (((int) flags[(int) endPoints[c]] & 1) != 0)
							{
								{
									for (int p = start; 
										p <= (int) endPoints[c]; 
										p++)
									{
										sum += (int) xs[p];
									}

									// When the last point is on-curve, it is moved to the front.
									// The inserted delta is the contour's total displacement, and
									// the old first delta is reduced by the same amount, so
									// absolute positions stay the same. The point count does not
									// change.
									xs.Insert(start, sum);

									xs[start + 1] = 
										(int) xs[start + 1] - sum;

									sum = 0;
									for (int p = start; 
										p <= (int) endPoints[c]; 
										p++)
									{
										sum += (int) ys[p];
									}

									ys.Insert(start, sum);
									ys[start + 1] = 
										(int) ys[start + 1] - sum;

									flags.Insert(start, 1);
									flags.RemoveAt((int) endPoints[c] + 1);

									// The removed point's delta is added to the next contour's
									// first delta so that later positions do not shift.
									if (c != contourCount - 1)
									{
										xs[(int) endPoints[c] + 2] = 
											(int) xs[(int) endPoints[c] + 2] +
											(int) xs[(int) endPoints[c] + 1];
										ys[(int) endPoints[c] + 2] = 
											(int) ys[(int) endPoints[c] + 2] +
											(int) ys[(int) endPoints[c] + 1];
									}

									xs.RemoveAt((int) endPoints[c] + 1);
									ys.RemoveAt((int) endPoints[c] + 1);
								}
							}
							else
							{
								{
									for (int p = start; 
										p <= (int) endPoints[c]; 
										p++)
									{
										sum += (int) xs[p];
									}
									// When the last point is also off-curve, an on-curve midpoint
									// is inserted between the first and last points. For example,
									// with a first delta of 10 and a total of 30, the inserted
									// delta is 20 and the next delta is (10 - 30) / 2 = -10.
									xs.Insert(start, 
											((int) xs[start] + sum) / 2);

									xs[start + 1] = 
										((int) xs[start + 1] - sum) / 2;

									sum = 0;
									for (int p = start; 
										p <= (int) endPoints[c]; 
										p++)
									{
										sum += (int) ys[p];
									}

									ys.Insert(start, 
											((int) ys[start] + sum) / 2);

									ys[start + 1] = 
										((int) ys[start + 1] - sum) / 2;

									flags.Insert(start, 1);

									// One point was added, so this contour and all later end
									// points move up by one.
									for (int k = c; k < 
										contourCount; k++)
									{
										endPoints[k] = (int) endPoints[k] + 1;
									}
								}
							}
						}
					}

					start = (int) endPoints[c] + 1;
				}
			}

			int pointCount = (int) endPoints[contourCount - 1] + 1;
			int absX = 0, absY = 0;

			int prevX = 0, prevY = 0;

			{
				// Rebuilds each absolute point, applies the matrix, and stores the difference from
				// the previous transformed point. For example, a scale of 2 turns deltas 10 and 5
				// (absolute 10 and 15) into 20 and 30, stored as 20 and 10.
				for (int p = 0; p < pointCount; p++)
				{
					absX = absX + (int) xs[p];
					absY = absY + (int) ys[p];

					xs[p] =
						(int) (matrixA * absX + matrixC * absY - prevX);
					ys[p] = 
						(int) (matrixB * absX + matrixD * absY - prevY);

					prevX += (int) xs[p];
					prevY += (int) ys[p];
				}

				// Because every later point is relative, adding the offset to the first delta
				// alone shifts the whole outline.
				xs[0] = (int) xs[0] + offsetX;
				ys[0] = (int) ys[0] + offsetY;
			}

		}

		/// <summary>
		/// Get the contours with their points transformed.
		/// </summary>
		/// <param name="glyphs">
		/// Collection with glyph objects.
		/// </param>
		/// <param name="transform">
		/// Transform, which should be applied on the points.
		/// </param>
		/// <returns> ArrayList with one entry per contour holding its
		/// points, on-curve flags and bounds. </returns>
		public override System.Collections.ArrayList BuildContours(TableSet glyphs, 
			double[] transform)
		{
			// Returns null for empty data or zero contours. The composite caller skips null.
			if (data.Length == 0L)
			{
				return null;
			}

			data.Position = (0L);

			int contourCount = StreamReader.ReadInt16(data);

			// Skips the four Int16 bounding box values.
			data.Seek(8, System.IO.SeekOrigin.Current);

			if (contourCount == 0)
			{
				return null;
			}

			double a, b, c, d, e, f;

			if (transform != null)
			{
				a = transform[0];
				b = transform[1];
				c = transform[2];
				d = transform[3];
				e = transform[4];
				f = transform[5];
			}
			else
			{
				d = a = 1.0;
				b = c = 0.0;
				e = f = 0.0;
			}

			System.Collections.ArrayList endPoints;

			endPoints = new System.Collections.ArrayList();

			int j;

			for (j = 0; j < contourCount; j++)
			{
				endPoints.Add(StreamReader.ReadInt16(data));
			}

			int instructionLength = (int) StreamReader.ReadUInt16(data);

			data.Seek(instructionLength, System.IO.SeekOrigin.Current);

			System.Collections.ArrayList flags;

			flags = new System.Collections.ArrayList();

			{
				int count = 0;

				while (count < (int) endPoints[contourCount - 1] + 1)
				{
					int flag = data.ReadByte();
					if (flag < 0)
					{
						return null;
					}
					flags.Add(flag);
					count++;

					if (((int) flags[count - 1] & 0x08) > 0)
					{
						int repeat = data.ReadByte();
						if (repeat < 0)
						{
							return null;
						}

						for (int k = 0; k < repeat; k++)
						{
							flags.Add(flags[count - 1]);
						}

						count += repeat;
					}
				}
			}

			System.Collections.ArrayList xs =
				new System.Collections.ArrayList();
			System.Collections.ArrayList ys =
				new System.Collections.ArrayList();

			int lastX = 0, lastY = 0;

			int i;
			int value;
			// Unlike Draw, this accumulates absolute positions. lastX carries across contours,
			// because deltas run through the whole glyph.
			for (i = 0; i < (int) endPoints[contourCount - 1] + 1; i++)
			{
				value = 0;
				switch ((int) flags[i] & 18)
				{
					case 0:
						value = StreamReader.ReadInt16(data) + lastX;
						break;
					case 2:
						value = -data.ReadByte() + lastX;
						break;
					case 16:
						value = lastX;
						break;
					case 18:
						value = data.ReadByte() + lastX;
						break;
					case 1:
					case 17:
						break;
				}

				xs.Add(value);

				lastX = value;
			}

			for (i = 0; i < (int) endPoints[contourCount - 1] + 1; i++)
			{
				value = 0;
				switch ((int) flags[i] & 36)
				{
					case 0:
						value = StreamReader.ReadInt16(data) + lastY;
						break;
					case 4:
						value = -data.ReadByte() + lastY;
						break;
					case 32:
						value = lastY;
						break;
					case 36:
						value = data.ReadByte() + lastY;
						break;
				}

				ys.Add(value);

				lastY = value;
			}

			System.Collections.ArrayList contours = 
				new System.Collections.ArrayList();
			int start = 0;

			for (i = 0; i < endPoints.Count; i++)
			{
				System.Collections.ArrayList contourXs =
					new System.Collections.ArrayList();

				System.Collections.ArrayList onCurve = 
					new System.Collections.ArrayList();

				System.Collections.ArrayList contourYs =
					new System.Collections.ArrayList();

				// The seeds come from the opposite edges of the stored box (indices 0 to 3 read as
				// xMin, yMin, xMax, yMax). Each range therefore tightens to this contour's own
				// transformed extent, capped by the box edges.
				int minY = boundingBox[3];

				int maxY = boundingBox[1];

				int minX = boundingBox[2];

				int maxX = boundingBox[0];

				int end = (int) endPoints[i];
				int p;
				int px;
				int py;

				for (p = start; p <= end; p++)
				{
					px = (int) xs[p];
					py = (int) ys[p];

					// The same mapping as TransformPoints: x = a*px + c*py + e and y = b*px + d*py
					// + f, truncated to int.
					int x = (int) (a * px +
						c * py + e);

					int y = (int) (b * px +
						d * py + f);

					if (x < minX)
					{
						minX = x;
					}

					if (x > maxX)
					{
						maxX = x;
					}

					if (y < minY)
					{
						minY = y;
					}

					if (y > maxY)
					{
						maxY = y;
					}

					if ((((int) flags[p]) & 1) > 0)
					{
						onCurve.Add(true);
					}
					else
					{
						// Two off-curve points in a row get their implied on-curve midpoint
						// between the previous stored point and this one. For example, x = 10
						// after a stored 4 inserts 7. onCurve keeps one entry per stored point.
						if (p == start || ((((int)
								flags[p - 1]) & 1) > 0))
						{
							onCurve.Add(false);
						}
						else
						{
							contourXs.Add((x + (int) contourXs[contourXs.Count - 1]) / 2);
							contourYs.Add((y + (int) contourYs[contourYs.Count - 1]) / 2);
							onCurve.Add(true);
							onCurve.Add(false);
						}
					}

					contourXs.Add(x);
					contourYs.Add(y);
				}

				CffStemRange contourData = new CffStemRange();
				contourData.XCoords = contourXs;
				contourData.YCoords = contourYs;
				contourData.OnCurveFlags = onCurve;
				contourData.MinY = minY;
				contourData.MaxY = maxY;
				contourData.MinX = minX;
				contourData.MaxX = maxX;
				contours.Add(contourData);

				start = end + 1;
			}

			return contours;
		}
	}
	}
}
