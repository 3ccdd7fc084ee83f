/*
 * Parses a path string of one- and two-letter drawing commands into a list of subpaths, each kept
 * as a PathDataAttribute holding a ClipPath of coordinates and a PenStyle. Parse walks the
 * commands in order, tracking the current point, the subpath start and how many segments were
 * drawn. ReadArguments supplies each command's coordinates, and the arc and quadrant helpers turn
 * their arguments into path calls and hand back the new current point. A subpath ends at e or at
 * the end of the text, and any bad command discards the whole result.
 */
namespace Dalronia.Layout.Attributes
{
  using System;
  using Dalronia.Drawing;
  using Dalronia.Drawing.Graphics;
  using Dalronia.Xml;
  using Dalronia.Xml.Attributes;
  using NumericValue = Dalronia.Xml.Attributes.LengthAttribute;
  using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
  using ValueList = Dalronia.Xml.Attributes.ListAttribute;
  using CssFunctions = Dalronia.Xml.UnitMath;

  /// <summary>
  /// One parsed subpath with its pen style; it reports type 1 both to the base constructor and
  /// through Type.
  /// </summary>
  internal class PathDataAttribute : AttributeValue, IEquatable<AttributeValue>
  {
    readonly ClipPath<NumericValue> path;
    readonly PenStyle paintMode;

    internal PathDataAttribute(ClipPath<NumericValue> path, PenStyle paintMode) : base(1, null)
    {
      this.path = path;
      this.paintMode = paintMode;
    }

    public ClipPath<NumericValue> Path
    {
      get
      {
        return path;
      }
    }

    public PenStyle PaintMode
    {
      get
      {
        return paintMode;
      }
    }

    /// <summary>
    /// Reads count coordinates into args, skipping optional commas. A missing argument becomes 0
    /// when a comma follows it, or when it is the last one and a letter comes next, so "m5e" gives
    /// origin (5,0). Returns true only when all count were read. On the first call of a command
    /// strict is set and falling short sets error; strict is cleared after every call, so later
    /// shortfalls only end a repeat loop.
    /// </summary>
    static bool ReadArguments(ParseContext context, ref int position, int count, NumericValue[] args, ref bool strict, ref bool error)
    {
      context.SkipWhitespace(ref position);
      int index;
      for (index = 0; index < count; ++index)
      {
        if ((args[index] = PathValueReader.ReadCoordinate(context, ref position)) == null)
        {
          if (!context.SkipSeparator(',', ref position) && (!char.IsLetter(context[position]) || index != count - 1))
          {
            break;
          }

          args[index] = new LengthValue(0.0);
        }
        else
        {
          context.SkipOptionalSeparator(',', ref position);
        }
      }

      if (strict && index != count)
      {
        error = true;
      }

      strict = false;
      if (index == count)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the subpaths, or null with position restored to its starting value when a command is
    /// unknown or its first argument set is short. Example: "m0,0 l10,0 10,10 x e" moves, draws two
    /// lines (count 2), closes with x and stores one subpath with fill and stroke kept.
    /// </summary>
    public static ValueList Parse(ParseContext context, ref int position)
    {
      bool error = false;
      int start = position;
      // One buffer shared by every command; eight slots are the most any command reads.
      NumericValue[] args = new NumericValue[9];
      var values = new ValueList();
      ClipPath<NumericValue> currentPath = new ClipPath<NumericValue>();

      NumericValue startX = new LengthValue(0.0);
      NumericValue startY = new LengthValue(0.0);
      NumericValue x = new LengthValue(0.0);
      NumericValue y = new LengthValue(0.0);
      PenStyle mode = PenStyle.FillStroke;

      // Segments since the last m; only m resets it. At e, a subpath with at most one segment that
      // was never closed keeps only its stroke. m also sets closed when more than one segment came
      // before it.
      int count = 0;
      bool closed = false;
      bool xFirst;
      // Set once any command follows the last end, so a trailing subpath is still stored.
      bool pending = false;

      while (context.SkipWhitespace(ref position))
      {
        // strict and first restart for every command letter, so only a command's first argument
        // set can raise an error, and only its first arc may start a new figure.
        bool strict = true;
        bool first = true;
        pending = true;
        switch (context[position++])
        {
          case 'm':
            if (ReadArguments(context, ref position, 2, args, ref strict, ref error))
            {
              currentPath.SetOrigin(x = startX = args[0], y = startY = args[1]);
            }

            if (count > 1)
            {
              closed = true;
            }

            count = 0;
            break;
          case 'l':
            // The ++count > 0 test only counts each segment and is true for any positive count, so
            // the loop runs while argument pairs keep coming, e.g. "l1,2 3,4" draws two lines.
            while (ReadArguments(context, ref position, 2, args, ref strict, ref error) && ++count > 0)
            {
              currentPath.LineTo(x = args[0], y = args[1]);
            }

            break;
          case 'c':
            while (ReadArguments(context, ref position, 6, args, ref strict, ref error) && ++count > 0)
            {
              currentPath.CurveTo(
                args[0],
                args[1],
                args[2],
                args[3],
                x = args[4],
                y = args[5]);
            }

            break;
          case 'x':
            x = startX;
            y = startY;
            currentPath.ResetToOrigin();
            closed = true;
            break;
          // Stores the subpath and starts a fresh one with full fill and stroke; count is not
          // reset here.
          case 'e':

            if (count > 1)
            {
              closed = true;
            }

            if (!closed)
            {
              mode &= PenStyle.Stroke;
            }

            closed = false;
            values.Items.Add(new PathDataAttribute(currentPath, mode));
            currentPath = new ClipPath<NumericValue>();
            mode = PenStyle.FillStroke;
            pending = false;
            break;
          case 'r':
            // Relative line: each pair is an offset from the current point, e.g. from (10,10)
            // "r5,0" reaches (15,10).
            while (ReadArguments(context, ref position, 2, args, ref strict, ref error) && ++count > 0)
            {
              currentPath.LineTo(
                x = x + args[0],
                y = y + args[1]);
            }

            break;
          case 't':
            if (!ReadArguments(context, ref position, 2, args, ref strict, ref error))
            {
              break;
            }

            // Relative move; unlike m, it leaves count and closed as they are.
            currentPath.SetOrigin(x = startX = x + args[0], y = startY = y + args[1]);
            break;
          case 'v':
            // All three points are offsets from where the segment starts, because x and y are
            // reassigned only in the last two arguments, which C# evaluates after the first four.
            while (ReadArguments(context, ref position, 6, args, ref strict, ref error) && ++count > 0)
            {
              currentPath.CurveTo(
                x + args[0],
                y + args[1],
                x + args[2],
                y + args[3],
                x = x + args[4],
                y = y + args[5]);
            }

            break;
          case 'n':
            // nf keeps only the stroke bits of the mode and ns only the fill bits; the choice
            // lasts until the next e.
            switch (context[position++])
            {
              case 'f':
                mode &= PenStyle.Stroke;
                break;
              case 's':
                mode &= PenStyle.Fill;
                break;
              default:
                error = true;
                break;
            }

            break;
          case 'a':
            // Arc commands do not add to count. ae and at draw a line from the current point to
            // the arc's start, while al and ar begin a new figure there for their first arc only.
            switch (context[position++])
            {
              case 'e':
                while (ReadArguments(context, ref position, 6, args, ref strict, ref error))
                {
                  AddAngleArc(args, currentPath, out x, out y, true, ref first);
                }

                break;
              case 'l':
                while (ReadArguments(context, ref position, 6, args, ref strict, ref error))
                {
                  AddAngleArc(args, currentPath, out x, out y, false, ref first);
                }

                break;
              case 'r':
                while (ReadArguments(context, ref position, 8, args, ref strict, ref error))
                {
                  AddEllipseArc(args, currentPath, out x, out y, false, false, ref first);
                }

                break;
              case 't':
                while (ReadArguments(context, ref position, 8, args, ref strict, ref error))
                {
                  AddEllipseArc(args, currentPath, out x, out y, true, false, ref first);
                }

                break;
              default:
                error = true;
                break;
            }

            break;
          case 'w':
            switch (context[position++])
            {
              case 'a':
                while (ReadArguments(context, ref position, 8, args, ref strict, ref error))
                {
                  AddEllipseArc(args, currentPath, out x, out y, true, true, ref first);
                }

                break;
              case 'r':
                while (ReadArguments(context, ref position, 8, args, ref strict, ref error))
                {
                  AddEllipseArc(args, currentPath, out x, out y, false, true, ref first);
                }

                break;
              default:
                error = true;
                break;
            }

            break;
          case 'q':
            // qx starts with a curve that leaves horizontally and qy with one that leaves
            // vertically; each further pair flips the direction.
            switch (context[position++])
            {
              case 'x':
                xFirst = true;
                while (ReadArguments(context, ref position, 2, args, ref strict, ref error) && ++count > 0)
                {
                  AddQuadrant(args, currentPath, ref x, ref y, ref xFirst);
                }

                break;
              case 'y':
                xFirst = false;
                while (ReadArguments(context, ref position, 2, args, ref strict, ref error) && ++count > 0)
                {
                  AddQuadrant(args, currentPath, ref x, ref y, ref xFirst);
                }

                break;
              case 'b':
                // The first piece reads a control point and an end point. Each further pair reuses
                // the control point reflected through the current point, e.g. control (10,0)
                // ending at (20,10) gives the next control (30,20).
                if (ReadArguments(context, ref position, 4, args, ref strict, ref error) && ++count > 0)
                {
                  NumericValue controlX, controlY;
                  currentPath.QuadTo(controlX = args[0], controlY = args[1], x = args[2], y = args[3]);

                  while (ReadArguments(context, ref position, 2, args, ref strict, ref error) && ++count > 0)
                  {
                    currentPath.QuadTo(controlX = 2.0 * x - controlX, controlY = 2.0 * y - controlY, x = args[0], y = args[1]);
                  }
                }

                break;
              default:
                error = true;
                break;
            }

            break;
          case 'h':
            // ha to hi are accepted, consume no arguments and add no geometry.
            switch (context[position++])
            {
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
                error = true;
                break;
            }

            break;
          // Any unknown letter sets error. Error is checked only after the whole command has run,
          // and then every subpath built so far is dropped.
          default:
            error = true;
            break;
        }

        if (error)
        {
          position = start;
          return null;
        }
      }

      // A final subpath without an explicit end is stored as if e followed it.
      if (pending)
      {
        if (count <= 1 && !closed)
        {
          mode &= PenStyle.Stroke;
        }

        values.Items.Add(new PathDataAttribute(currentPath, mode));
      }

      return values;
    }

    /// <summary>
    /// Draws an elliptical arc inside the box args[0..3], from the direction of point
    /// (args[4],args[5]) to that of (args[6],args[7]). Start and end points are projected onto the
    /// ellipse, so they need not lie on it. With connect, a line always joins from the current
    /// point; otherwise only the first arc of a command moves there. Drawn clockwise (wa, wr) or
    /// counter-clockwise (at, ar): EllipticArc takes the opposite, anticlockwise. Returns the end
    /// point in x and y.
    /// </summary>
    static void AddEllipseArc(
      NumericValue[] args,
      ClipPath<NumericValue> path,
      out NumericValue x,
      out NumericValue y,
      bool connect,
      bool clockwise,
      ref bool first)
    {
      NumericValue width = args[2] - args[0];
      NumericValue height = args[3] - args[1];
      NumericValue centerX = 0.5 * (args[0] + args[2]);
      NumericValue centerY = 0.5 * (args[1] + args[3]);
      NumericValue startX = args[4];
      NumericValue startY = args[5];
      NumericValue endX = args[6];
      NumericValue endY = args[7];
      // Start and end offsets from the centre are divided by the half-axes, so points on the
      // ellipse have length 1; e.g. box 0,0,20,10 with start (20,5) gives centre (10,5), startDx =
      // 2*10/20 = 1 and startDy = 0.
      NumericValue startDx = 2.0 * (startX - centerX) / width;
      NumericValue startDy = 2.0 * (startY - centerY) / height;
      NumericValue endDx = 2.0 * (endX - centerX) / width;
      NumericValue endDy = 2.0 * (endY - centerY) / height;
      NumericValue startLength = CssFunctions.Magnitude(startDx, startDy);
      NumericValue endLength = CssFunctions.Magnitude(endDx, endDy);
      if (connect)
      {
        // Dividing by the length moves the start point onto the ellipse along its direction; in
        // the example above it stays at (20,5).
        path.LineTo(0.5 * (startDx / startLength) * width + centerX, 0.5 * (startDy / startLength) * height + centerY);
      }
      else if (first)
      {
        path.SetOrigin(0.5 * (startDx / startLength) * width + centerX, 0.5 * (startDy / startLength) * height + centerY);
      }
      else
      {
        path.LineTo(0.5 * (startDx / startLength) * width + centerX, 0.5 * (startDy / startLength) * height + centerY);
      }

      path.EllipticArc(centerX, centerY, 0.5 * width, 0.5 * height, CssFunctions.Angle(startDx, startDy), CssFunctions.Angle(endDx, endDy), !clockwise);

      // The end point is projected the same way, so x and y hold the arc's actual end for the next
      // relative command.
      x = 0.5 * (endDx / endLength) * width + centerX;
      y = 0.5 * (endDy / endLength) * height + centerY;

      // Later arcs of the same command now join their start with a line.
      first = false;
    }

    /// <summary>
    /// Like AddEllipseArc, but args hold the centre, full width and height, and start and end
    /// angles directly. Always drawn clockwise (anticlockwise false).
    /// </summary>
    static void AddAngleArc(
      NumericValue[] args,
      ClipPath<NumericValue> path,
      out NumericValue x,
      out NumericValue y,
      bool connect,
      ref bool first)
    {
      NumericValue width = args[2];
      NumericValue height = args[3];
      NumericValue centerX = args[0];
      NumericValue centerY = args[1];
      // The angles are in 1/65536 degree (VML's fd), e.g. 5898240 is 90 degrees.
      NumericValue startAngle = 0.0000152587890625 * args[4];
      NumericValue endAngle = 0.0000152587890625 * args[5];

      if (connect)
      {
        // Start point at the angle on the ellipse, e.g. centre (0,0), width 20, height 10 and
        // angle 0 give (10,0).
        path.LineTo(centerX + 0.5 * CssFunctions.Cos(startAngle) * width, 0.5 * CssFunctions.Sin(startAngle) * height + centerY);
      }
      else if (first)
      {
        path.SetOrigin(centerX + 0.5 * CssFunctions.Cos(startAngle) * width, 0.5 * CssFunctions.Sin(startAngle) * height + centerY);
      }
      else
      {
        path.LineTo(centerX + 0.5 * CssFunctions.Cos(startAngle) * width, 0.5 * CssFunctions.Sin(startAngle) * height + centerY);
      }

      path.EllipticArc(centerX, centerY, 0.5 * width, 0.5 * height, startAngle, endAngle, false);
      // x and y become the point at endAngle, found the same way.
      x = 0.5 * CssFunctions.Cos(endAngle) * width + centerX;
      y = 0.5 * CssFunctions.Sin(endAngle) * height + centerY;

      first = false;
    }

    /// <summary>
    /// Draws one quarter-ellipse from the current point to args[0],args[1] as a cubic curve bent
    /// toward the corner where the two axis-aligned legs meet; 0.552 is close to the usual 0.5523
    /// used to approximate a quarter circle with a cubic Bézier.
    /// </summary>
    static void AddQuadrant(
      NumericValue[] args,
      ClipPath<NumericValue> path,
      ref NumericValue x,
      ref NumericValue y,
      ref bool xFirst)
    {
      NumericValue targetX = args[0];
      NumericValue targetY = args[1];
      NumericValue cornerX, cornerY, deltaX, deltaY;
      if (xFirst)
      {
        cornerX = targetX;
        cornerY = y;
        deltaX = cornerX - x;
        deltaY = cornerY - targetY;

        // Example: from (0,0) to (10,10) with xFirst the corner is (10,0), deltaX is 10 and deltaY
        // is -10, so the controls are (5.52,0) and (10,4.48); the curve leaves horizontally and
        // arrives vertically.
        path.CurveTo(x + 0.552 * deltaX, y, targetX, targetY + 0.552 * deltaY, x = targetX, y = targetY);
      }
      else
      {
        cornerX = x;
        cornerY = targetY;
        deltaX = cornerX - targetX;
        deltaY = cornerY - y;

        // Mirror case: the corner is (x, targetY), so the curve leaves vertically and arrives
        // horizontally.
        path.CurveTo(x, y + 0.552 * deltaY, targetX + 0.552 * deltaX, targetY, x = targetX, y = targetY);
      }

      // Flipping makes consecutive pairs alternate their leaving direction.
      xFirst = !xFirst;
    }

    /// <summary>
    /// Matches the type code passed to the base constructor.
    /// </summary>
    public int Type
    {
      get
      {
        return 1;
      }
    }
  }
}
