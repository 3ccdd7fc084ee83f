/*
 * Turns path data text into a ClipPath by walking command letters and their number groups,
 * converting relative coordinates to absolute ones and calling SetOrigin, LineTo, CurveTo,
 * QuadraticCurveTo, ArcTo and ResetToOrigin. Parse keeps all running state in locals: the current
 * point, the subpath start that close commands return to, the last control point used for
 * smooth-curve mirroring, and the previous command letter. TryReadNumbers supplies each number
 * group and raises a shared error flag. Any error rewinds the caller's position and yields null.
 * The resulting value exposes only Path, and its string and equality members throw
 * NotSupportedException.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Drawing.Graphics;

namespace Dalronia.Xml.Svg.Attributes
{   
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using MeasureAttribute = Dalronia.Xml.Attributes.LengthAttribute;
    internal class PathDataAttribute : IAttributeValue, IEquatable<IAttributeValue>
    {
        private readonly ClipPath<MeasureAttribute> path;
        /// <summary>
        /// Private, so instances come only from Parse.
        /// </summary>
        private PathDataAttribute(ClipPath<MeasureAttribute> path) { this.path = path; }

        /// <summary>
        /// Returns the field directly, so every reader shares the ClipPath that Parse built.
        /// </summary>
        public ClipPath<MeasureAttribute> Path { get { return path; } }

        /// <summary>
        /// Reads one group of count numbers for the current command, each one optionally followed
        /// by a comma. The first group after a letter may begin after a comma, while later groups
        /// begin after whitespace. Only a short first group sets error, because the letter needs at
        /// least one full group. A short later group just returns false and ends the command's
        /// repeats, and the numbers it did read stay consumed. Clearing first makes only that
        /// opening group strict.
        /// </summary>
        private static bool TryReadNumbers(ParseInput input, ref int pos, int count, double[] values, ref bool first, ref bool error)
        {
            if (first) input.SkipSeparator(',', ref pos); else input.SkipWhitespace(ref pos);
            int read = 0;
            for (; read < count; read++)
            {
                if (!input.TryReadDouble(ref pos, out values[read])) break;
                input.SkipSeparator(',', ref pos);
            }
            if (first && read != count) error = true;
            first = false;
            if (read == count) return true;
            return false;
        }

        public static PathDataAttribute Parse(ParseInput input, ref int pos)
        {
            bool error = false;
            // Seven slots fit the largest group, the arc's seven numbers; smaller groups reuse the
            // front of the array.
            double[] values = new double[7];
            ClipPath<MeasureAttribute> path = new ClipPath<MeasureAttribute>();
            double startX = 0.0;
            double startY = 0.0;
            double controlX = 0, controlY = 0;
            // The entry position is saved so a failed parse can put the caller's pos back where it
            // started.
            int position = pos;
            double currentX = 0.0, currentY = 0.0;
            char lastCommand = ' ';
            char previousCommand = lastCommand;
            // The loop runs while SkipWhitespace reports more text. If it reports none at the
            // start, an empty path is returned rather than null.
            while (input.SkipWhitespace(ref pos))
            {
                previousCommand = lastCommand;
                // The character reached here must be a command letter; a stray number falls into
                // the default case and fails the parse.
                lastCommand = input[pos++];
                bool first = true;
                switch (lastCommand)
                {
                    case 'M':
                        // Pairs after the first one are implicit lines. For example, "M10 20 30
                        // 40" sets the origin to (10,20) and then draws a line to (30,40).
                        if (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                        {
                            currentX = values[0];
                            startX = currentX;
                            currentY = values[1];
                            startY = currentY;
                            path.SetOrigin(new NumberAttribute(values[0]), new NumberAttribute(values[1]));
                            while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                                path.LineTo(new NumberAttribute(currentX = values[0]), new NumberAttribute(currentY = values[1]));
                        }
                        break;
                    case 'm':
                        if (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                        {
                            // Offsets are added to the current point, which starts at (0,0), so a
                            // leading "m" behaves like "M". Later pairs become relative lines.
                            currentX += values[0];
                            startX = currentX;
                            currentY += values[1];
                            startY = currentY;
                            path.SetOrigin(new NumberAttribute(currentX), new NumberAttribute(currentY));
                            while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                                path.LineTo(new NumberAttribute(currentX += values[0]), new NumberAttribute(currentY += values[1]));
                        }
                        break;
                    case 'L':
                        while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX = values[0]), new NumberAttribute(currentY = values[1]));
                        break;
                    case 'l':
                        while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX += values[0]), new NumberAttribute(currentY += values[1]));
                        break;
                    case 'h':
                        // Horizontal segments keep currentY and take one number each; the relative
                        // form adds that number to currentX.
                        while (TryReadNumbers(input, ref pos, 1, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX += values[0]), new NumberAttribute(currentY));
                        break;
                    case 'H':
                        while (TryReadNumbers(input, ref pos, 1, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX = values[0]), new NumberAttribute(currentY));
                        break;
                    case 'v':
                        while (TryReadNumbers(input, ref pos, 1, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX), new NumberAttribute(currentY += values[0]));
                        break;
                    case 'V':
                        while (TryReadNumbers(input, ref pos, 1, values, ref first, ref error))
                            path.LineTo(new NumberAttribute(currentX), new NumberAttribute(currentY = values[0]));
                        break;
                    case 'c':
                        // Arguments are evaluated left to right, so both control points use the
                        // current point from before the += updates at the end. For example, from
                        // (10,10), "c 1 2 3 4 5 6" gives controls (11,12) and (13,14) and end
                        // point (15,16). Only the second control point is kept for a following s
                        // or S.
                        while (TryReadNumbers(input, ref pos, 6, values, ref first, ref error))
                            path.CurveTo(new NumberAttribute(currentX + values[0]), new NumberAttribute(currentY + values[1]), new NumberAttribute(controlX = currentX + values[2]), new NumberAttribute(controlY = currentY + values[3]), new NumberAttribute(currentX += values[4]), new NumberAttribute(currentY += values[5]));
                        break;
                    case 'C':
                        // Absolute form; the second control point is stored for mirroring by a
                        // following smooth cubic.
                        while (TryReadNumbers(input, ref pos, 6, values, ref first, ref error))
                            path.CurveTo(new NumberAttribute(values[0]), new NumberAttribute(values[1]), new NumberAttribute(controlX = values[2]), new NumberAttribute(controlY = values[3]), new NumberAttribute(currentX = values[4]), new NumberAttribute(currentY = values[5]));
                        break;
                    case 'q':
                        // The quadratic control point is stored so that a following t or T can
                        // mirror it.
                        while (TryReadNumbers(input, ref pos, 4, values, ref first, ref error))
                            path.QuadraticCurveTo(new NumberAttribute(controlX = currentX + values[0]), new NumberAttribute(controlY = currentY + values[1]), new NumberAttribute(currentX += values[2]), new NumberAttribute(currentY += values[3]));
                        break;
                    case 'Q':
                        while (TryReadNumbers(input, ref pos, 4, values, ref first, ref error))
                            path.QuadraticCurveTo(new NumberAttribute(controlX = values[0]), new NumberAttribute(controlY = values[1]), new NumberAttribute(currentX = values[2]), new NumberAttribute(currentY = values[3]));
                        break;
                    case 't':
                        while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                        {
                            double x2, y2;
                            // Mirroring applies only after a quadratic command: the new control
                            // point is the last one reflected through the current point. For
                            // example, current (10,10) with last control (8,6) gives (12,14).
                            // After any other command, the control point is the current point
                            // itself.
                            if (previousCommand == 'Q' || previousCommand == 'q' || previousCommand == 'T' || previousCommand == 't')
                            {
                                x2 = 2.0 * currentX - controlX; y2 = 2.0 * currentY - controlY;
                            }
                            else { x2 = currentX; y2 = currentY; }
                            path.QuadraticCurveTo(new NumberAttribute(controlX = x2), new NumberAttribute(controlY = y2), new NumberAttribute(currentX += values[0]), new NumberAttribute(currentY += values[1]));
                            // Setting previousCommand inside the loop lets implicit repeats of
                            // this letter mirror the control point of the segment just drawn.
                            previousCommand = lastCommand;
                        }
                        break;
                    case 'T':
                        while (TryReadNumbers(input, ref pos, 2, values, ref first, ref error))
                        {
                            double x2, y2;
                            if (previousCommand == 'Q' || previousCommand == 'q' || previousCommand == 'T' || previousCommand == 't')
                            {
                                x2 = 2.0 * currentX - controlX; y2 = 2.0 * currentY - controlY;
                            }
                            else { x2 = currentX; y2 = currentY; }
                            // Same as the relative case, except that the end point is absolute.
                            path.QuadraticCurveTo(new NumberAttribute(controlX = x2), new NumberAttribute(controlY = y2), new NumberAttribute(currentX = values[0]), new NumberAttribute(currentY = values[1]));
                            previousCommand = lastCommand;
                        }
                        break;
                    case 's':
                        while (TryReadNumbers(input, ref pos, 4, values, ref first, ref error))
                        {
                            double x2, y2;
                            // Uses the same mirroring, but only after a cubic command. The
                            // mirrored point becomes the first control, and the given pair becomes
                            // the new stored second control.
                            if (previousCommand == 'S' || previousCommand == 's' || previousCommand == 'C' || previousCommand == 'c')
                            {
                                x2 = 2.0 * currentX - controlX; y2 = 2.0 * currentY - controlY;
                            }
                            else { x2 = currentX; y2 = currentY; }
                            path.CurveTo(new NumberAttribute(x2), new NumberAttribute(y2),
                                new NumberAttribute(controlX = currentX + values[0]), new NumberAttribute(controlY = currentY + values[1]),
                                new NumberAttribute(currentX += values[2]), new NumberAttribute(currentY += values[3]));
                            previousCommand = lastCommand;
                        }
                        break;
                    case 'S':
                        while (TryReadNumbers(input, ref pos, 4, values, ref first, ref error))
                        {
                            double x2, y2;
                            if (previousCommand == 'S' || previousCommand == 's' || previousCommand == 'C' || previousCommand == 'c')
                            {
                                x2 = 2.0 * currentX - controlX; y2 = 2.0 * currentY - controlY;
                            }
                            else { x2 = currentX; y2 = currentY; }
                            path.CurveTo(new NumberAttribute(x2), new NumberAttribute(y2),
                                new NumberAttribute(controlX = values[0]), new NumberAttribute(controlY = values[1]),
                                new NumberAttribute(currentX = values[2]), new NumberAttribute(currentY = values[3]));
                            previousCommand = lastCommand;
                        }
                        break;
                    case 'a':
                        // The seven numbers are the two radii, the rotation in degrees, the
                        // large-arc flag, the sweep flag and the end point; any nonzero flag
                        // counts as true.
                        while (TryReadNumbers(input, ref pos, 7, values, ref first, ref error))
                        {
                            // The start point is read before the end-point += updates run, and the
                            // rotation is converted to radians, so 90 becomes π/2.
                            path.ArcTo(new NumberAttribute(currentX), new NumberAttribute(currentY), new NumberAttribute(currentX += values[5]), new NumberAttribute(currentY += values[6]),
                                new NumberAttribute(values[0]), new NumberAttribute(values[1]), new NumberAttribute(values[2] * Math.PI / 180.0, AttributeKind.Radian), values[3] != 0, values[4] != 0);
                        }
                        break;
                    case 'A':
                        while (TryReadNumbers(input, ref pos, 7, values, ref first, ref error))
                        {
                            // Absolute end point; the start point is still taken from the old
                            // current point.
                            path.ArcTo(new NumberAttribute(currentX), new NumberAttribute(currentY), new NumberAttribute(currentX = values[5]), new NumberAttribute(currentY = values[6]),
                                new NumberAttribute(values[0]), new NumberAttribute(values[1]), new NumberAttribute(values[2] * Math.PI / 180.0, AttributeKind.Radian), values[3] != 0, values[4] != 0);
                        }
                        break;
                    case 'z':
                    case 'Z':
                        // Closing returns the current point to the subpath start recorded by the
                        // last move, and reads no numbers.
                        currentX = startX;
                        currentY = startY;
                        path.ResetToOrigin();
                        break;
                    default:
                        // Any other character, including a digit where a letter is expected, fails
                        // the whole parse.
                        error = true;
                        break;
                }
                if (error)
                {
                    // Rewinding means a failed parse consumes no input from the caller's view.
                    pos = position;
                    return null;
                }
            }
            return new PathDataAttribute(path);
        }

        public int Type { get { return-5; } }

        public void ToString(TextBuilder builder)
        {
            throw new NotSupportedException();
        }

        public bool Equals(IAttributeValue other)
        {
            throw new NotSupportedException();
        }
    }
}
