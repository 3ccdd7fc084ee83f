/*
 * Turns a VML path string into a list of paths, each with a paint mode, and prints them back.
 * Parse reads one- and two-letter commands and tracks the current point and subpath start as
 * LengthAttribute expressions. It builds a ClipPath directly and through arc, angle-ellipse and
 * quadrant helpers, which share the args buffer that ReadArguments fills. Each 'e' command stores
 * one VmlPathAttribute; any parse error restores the index and returns null.
 */
namespace Dalronia.Charting.Attributes {
	using System.CodeDom.Compiler;
	using PaintMode = Dalronia.Drawing.PaintMode;
	using  System;
	using  Dalronia.Drawing.Graphics;
	using  Dalronia.Drawing;
	using  Dalronia.Xml;
	using  Dalronia.Xml.Attributes;
	using  System.Text;
	
	internal class VmlPathAttribute : Dalronia.Xml.IAttribute {
		private readonly Dalronia.Drawing.Graphics.ClipPath<Dalronia.Xml.Attributes.LengthAttribute> path;
		private readonly Dalronia.Drawing.PaintMode fillMode;

		public VmlPathAttribute() {
		}

		internal VmlPathAttribute(ClipPath<LengthAttribute> path, PaintMode fillMode) {
			this.path = path;
			this.fillMode = fillMode;
		}

		public ClipPath<LengthAttribute> Path {
			get {
				return this.path;
			}
		}

		public PaintMode FillMode {
			get {
				return this.fillMode;
			}
		}

		/// <summary>
		/// Fills args[0..expected-1] with numbers or '@' references. A missing value becomes 0 when
		/// n3451 returns true for ',', or when a letter follows in the last slot; otherwise reading
		/// stops. Returns true only when all expected values were read.
		/// </summary>
		private static bool ReadArguments(CompositeFormat value, ref int index, int expected, LengthAttribute[] args, ref bool isFirstRead, ref bool parsingError) {
			value.n3448(ref index);
			int read = 0;
			while (read < expected) {
				if ((args[read] = ShapeValueAttribute.ParseSimpleValue(value, ref index)) == null) {
					if (!value.n3451(',', ref index) && !(char.IsLetter(value[index]) && read == expected - 1)) {
						break;
					}
					args[read] = new NumberAttribute(0d);
				} else {
					value.n3C5D(',', ref index);
				}

				read++;
			}

			// Only a command's first read counts as an error when it comes up short; later reads
			// simply end a repeated command.
			if (isFirstRead && read != expected) {
				parsingError = true;
			}

			isFirstRead = false;
			return read == expected;
		}

		public static ListAttribute Parse(CompositeFormat value, ref int index) {
			bool parsingError = false;
			int initialIndex = index;
			LengthAttribute[] args = new LengthAttribute[] { null, null, null, null, null, null, null, null, null };
			ListAttribute result = new ListAttribute();
			ClipPath<LengthAttribute> pointList = new ClipPath<LengthAttribute>();
            // Counts line, curve and quadrant segments since the last m or e; arc commands do not
            // add to it. More than one such segment counts as closed for fill.
            int exact15AbsPointCount = 0;
			PaintMode command = PaintMode.StrokeAndFill;
			LengthAttribute x = new NumberAttribute(0);
			LengthAttribute y = new NumberAttribute(0);
			LengthAttribute prevX = new NumberAttribute(0);
			LengthAttribute prevY = new NumberAttribute(0);
			// Set by 'x', or by 'm' or 'e' after more than one segment; without it, 'e' drops
			// fill.
			bool hadClose = false;
			while (value.n3448(ref index)) {
				// Reset for each command: only the first ReadArguments call can flag an error,
				// arcs start with a fresh first segment, and quadrants default to x first.
				bool readAllArgumentsSuccesfully = true;
				bool firstSegment = true;
				bool transformBy10 = true;
				switch (value[index++]) {
					case 'm':
						if (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
							pointList.n1F80(x = prevX = args[0], y = prevY = args[1]);
						}
                        if (exact15AbsPointCount > 1)
                        {
                            hadClose = true;
                        }
                        exact15AbsPointCount = 0;
						break;
					case 'l': // lineto
						while (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
							exact15AbsPointCount += 1;
							pointList.n1F7E(x = args[0], y = args[1]);
						}

						break;
					case 'c': // curveto
						while (ReadArguments(value, ref index, 6, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
                            exact15AbsPointCount += 1;
							pointList.n21CB(args[0], args[1], args[2], args[3], x = args[4], y = args[5]);
						}

						break;
					case 'x':
						{
							x = prevX;
							y = prevY;
							pointList.n1F8B();
							hadClose = true;
						}
						break;
					case 'e':
                        if (exact15AbsPointCount > 1)
                        {
                            hadClose = true;
                        }
						// "m0,0l10,10e" has one segment and no 'x', so the mode is masked with
						// Stroke; "m0,0l10,10,20,0e" has two segments and keeps StrokeAndFill.
						if(!hadClose)
						{
							command &= PaintMode.Stroke;
						}
                        hadClose = false;   
						result.Items.Add(new VmlPathAttribute(pointList, command));
						pointList = new ClipPath<LengthAttribute>();
						exact15AbsPointCount = 0;
						command = PaintMode.StrokeAndFill;
						break;
					case 't': // rmoveto
						if (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError))
						{
							x = prevX = x + args[0];
							y = prevY = y + args[1];
							pointList.n1F80(x, y);
						}

						break;
					case 'r': // rlineto
						while (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
							exact15AbsPointCount += 1;
							pointList.n1F7E(x += args[0], y += args[1]);
						}

						break;
					case 'v': // rcurveto
						while (ReadArguments(value, ref index, 6, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
							exact15AbsPointCount += 1;
							// Arguments are evaluated left to right, so both control points are
							// offset from the segment's start point before x and y advance to its
							// end.
							pointList.n21CB(x + args[0], y + args[1], x + args[2], y + args[3], x += args[4], y += args[5]);
						}

						break;
					case 'n':
						switch (value[index++]) {
						case 'f':
							command &= PaintMode.Stroke;
							break;
						case 's':
							command &= PaintMode.Fill;
							break;
                        default: 
                            parsingError = true;
							break;
						}

						break;
					// ae and al take a centre, a size and two angles; ar, at, wa and wr take a
					// bounding box and two ray points. The second letter decides whether a line
					// joins the current point to the arc start, and 'w' draws clockwise.
					case 'a':
						switch (value[index++]) {
                        case 'e': // angleEllipseTo
							while (ReadArguments(value, ref index, 6, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								AppendAngleEllipse(args, pointList, out x, out y, true, ref firstSegment);
							}

							break;
						case 'l': // angleEllipse
							while (ReadArguments(value, ref index, 6, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								AppendAngleEllipse(args, pointList, out x, out y, false, ref firstSegment);
							}

							break;
						case 'r': // arc
							while (ReadArguments(value, ref index, 8, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								AppendArc(args, pointList, out x, out y, false, false, ref firstSegment);
							}

							break;
						case 't': // arcTo
							while (ReadArguments(value, ref index, 8, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								AppendArc(args, pointList, out x, out y, true, false, ref firstSegment);
							}

							break;
						default:
							parsingError = true;
							break;
						}
							
						break;
					case 'w':
						switch (value[index++]) {
							case 'a': // wa
								while (ReadArguments(value, ref index, 8, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
									AppendArc(args, pointList, out x, out y, true, true, ref firstSegment);
								}

								break;
							case 'r': // wr
								while (ReadArguments(value, ref index, 8, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
									AppendArc(args, pointList, out x, out y, false, true, ref firstSegment);
								}

								break;
							default:
								parsingError = true;
								break;
						}

						break;
					case 'q':
						switch (value[index++]) {
                            // qx begins with an x-first quadrant and qy with a y-first one;
                            // AppendQuadrant flips the flag after each point, so the turns
                            // alternate.
                            case 'x': // quadrant x
							transformBy10 = true;
							while (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								++exact15AbsPointCount;
								AppendQuadrant(args, pointList, ref x, ref y, ref transformBy10);
							}

							break;
							case 'y': // quadrant y
							transformBy10 = false;
							while (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
								++exact15AbsPointCount;
								AppendQuadrant(args, pointList, ref x, ref y, ref transformBy10);
							}

							break;
							case 'b': // quadratic bezier
							{
								if (!ReadArguments(value, ref index, 4, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
									break;
								}

								++exact15AbsPointCount;
								LengthAttribute controlX = args[0];
								LengthAttribute controlY = args[1];
								pointList.n220D(controlX, controlY, x = args[2], y = args[3]);
								while (ReadArguments(value, ref index, 2, args, ref readAllArgumentsSuccesfully, ref parsingError)) {
									++exact15AbsPointCount;
									// Each later end point reuses the previous control point
									// mirrored through the current point: control (1,0) with end
									// (2,2) gives next control (3,4).
									pointList.n220D(controlX = 2 * x - controlX, controlY = 2 * y - controlY, x = args[0], y = args[1]);
								}
							}

							break;
						default:
							parsingError = true;
							break;
						}

						break;
					case 'h':
						// 'h' followed by a letter from a to i is accepted and ignored, reading no
						// arguments.
						switch (value[index++]) {
							case 'a':
							case 'b':
							case 'c':
							case 'd':
							case 'e':
							case 'f':
							case 'g':
							case 'h':
							case 'i':
							break;
							default:
							parsingError = true;
							break;
						}

						break;
					default:
						parsingError = true;
						break;
				}

			    // Any error undoes the whole parse: index returns to where Parse began, and no
			    // paths are returned.
			    if (parsingError) {
					index = initialIndex;
					return null;
				}
			}

			return result;
		}

		/// <summary>
		/// args[0..3] give the bounding box, args[4..5] a point on the start ray and args[6..7] a
		/// point on the end ray, each projected onto the ellipse inside the box.
		/// </summary>
		private static void AppendArc(LengthAttribute[] args, ClipPath<LengthAttribute> path, out LengthAttribute endX, out LengthAttribute endY, bool lineToStart, bool clockwise, ref bool firstSegment) {
			LengthAttribute wr = args[2] - args[0];
			LengthAttribute hr = args[3] - args[1];
			LengthAttribute xc = 0.5 * (args[0] + args[2]);
			LengthAttribute yc = 0.5 * (args[1] + args[3]);
			LengthAttribute sta = args[4];
			LengthAttribute so = args[5];
			LengthAttribute start = args[6];
			LengthAttribute sweep = args[7];
            // Ray points are mapped into unit-circle space around the centre, and dividing by r or
            // r2 projects them onto the ellipse: box 0,0,10,10 with ray point (20,5) gives sta9 =
            // 3, r = 3 and start (10,5).
            LengthAttribute sta9 = 2 * (sta - xc) / wr;
            LengthAttribute so8 = 2 * (so - yc) / hr;
            LengthAttribute start2 = 2 * (start - xc) / wr;
            LengthAttribute sweep3 = 2 * (sweep - yc) / hr;
            LengthAttribute r = UnitMath.Magnitude(sta9, so8);
            LengthAttribute r2 = UnitMath.Magnitude(start2, sweep3);
			// With lineToStart, n1F7E (the call 'l' uses) joins the current point to the arc
			// start; otherwise the first arc of a command starts with n1F80, as 'm' does.
			if (lineToStart) {
				path.n1F7E(0.5 * (sta9 / r) * wr + xc, 0.5 * (so8 / r) * hr + yc);
			} else if(firstSegment) {
				path.n1F80(0.5 * (sta9 / r) * wr + xc, 0.5 * (so8 / r) * hr + yc);
			} else {
				path.n1F7E(0.5 * (sta9 / r) * wr + xc, 0.5 * (so8 / r) * hr + yc);
			}

			path.n346B(xc, yc, 0.5 * wr, 0.5 * hr, UnitMath.Angle(sta9, so8), UnitMath.Angle(start2, sweep3), clockwise);
			endX = 0.5 * (start2 / r2) * wr + xc;
			endY = 0.5 * (sweep3 / r2) * hr + yc;
			firstSegment = false;
		}

		/// <summary>
		/// args hold the centre, width, height and two angle values. Both angles are scaled by the
		/// same constant, and the end angle r is their sum, so args[5] acts as a sweep from
		/// args[4].
		/// </summary>
		private static void AppendAngleEllipse(LengthAttribute[] args, ClipPath<LengthAttribute> path, out LengthAttribute endX, out LengthAttribute endY, bool lineToStart, ref bool firstSegment) {
			LengthAttribute wr = args[2];
			LengthAttribute hr = args[3];
			LengthAttribute xc = args[0];
			LengthAttribute yc = args[1];
			LengthAttribute sta = -0.0000152587890625 * args[4];
			LengthAttribute so = -0.0000152587890625 * args[5];
			LengthAttribute r = so + sta;
			if (lineToStart) {
				path.n1F7E(xc + 0.5 * Dalronia.Xml.UnitMath.Cos(sta) * wr, 0.5 * Dalronia.Xml.UnitMath.Sin(sta) * hr + yc);
			} else if(firstSegment) {
				path.n1F80(xc + 0.5 * Dalronia.Xml.UnitMath.Cos(sta) * wr, 0.5 * Dalronia.Xml.UnitMath.Sin(sta) * hr + yc);
			} else {
				path.n1F7E(xc + 0.5 * Dalronia.Xml.UnitMath.Cos(sta) * wr, 0.5 * Dalronia.Xml.UnitMath.Sin(sta) * hr + yc);
			}

			path.n346B(xc, yc, 0.5 * wr, 0.5 * hr, sta, r, false);
			endX = 0.5 * Dalronia.Xml.UnitMath.Cos(r) * wr + xc;
			endY = 0.5 * Dalronia.Xml.UnitMath.Sin(r) * hr + yc;
			firstSegment = false;
		}

		/// <summary>
		/// Draws one cubic from the current point to (x, y), turning through corner (x, currentY)
		/// when xFirst is set, or through (currentX, y) otherwise; from (0,0) to (10,10) x-first,
		/// the controls are (5.52, 0) and (10, 4.48).
		/// </summary>
		private static void AppendQuadrant(LengthAttribute[] args, ClipPath<LengthAttribute> path, ref LengthAttribute currentX, ref LengthAttribute currentY, ref bool xFirst) {
			LengthAttribute x = args[0];
			LengthAttribute y = args[1];
			LengthAttribute xpc;
			LengthAttribute ypc;
			LengthAttribute xl;
			LengthAttribute yl;
			if (xFirst) {
				xpc = x;
				ypc = currentY;
				xl = xpc - currentX;
				yl = ypc - y;
				path.n21CB(currentX + 0.552 * xl, currentY, x, y + 0.552 * yl, currentX = x, currentY = y);
			} else {
				xpc = currentX;
				ypc = y;
				xl = xpc - x;
				yl = ypc - currentY;
				path.n21CB(currentX, currentY + 0.552 * yl, x + 0.552 * xl, y, currentX = x, currentY = y);
			}

			xFirst = !xFirst;
		}

		public int Type {
			get {
				return 1;
			}
		}

		public void ToString(TextBuilder builder) {
			// Writes the fill mode's enum name after "vml:v", then the text of each effect that
			// n3EE1 yields.
			builder.Append("vml:v" + fillMode);
			if (this.path != null) {
				foreach (Dalronia.Drawing.IPathEffect<global::Dalronia.Xml.Attributes.LengthAttribute> i in this.path.n3EE1) {
					builder.Append(i.ToString());
				}
			}
		}
	}
}
