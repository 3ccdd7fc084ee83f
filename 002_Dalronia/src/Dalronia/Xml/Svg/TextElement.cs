/*
 * Holds one run of literal text inside an SVG text element and places its glyphs. AppendTo adds
 * the text to the shared TextLayout and records the cursors around it: SourceText before the text
 * and Terminator after it. Every later pass walks only that range. ComputeBounds steps through the
 * glyphs using the per-glyph transform table. It draws glyphs that have their own transform one at
 * a time and the rest as a single run, advancing the caller's x and y, and it saves its inputs so
 * a measure pass through Accept can replay it. MeasureSpacing and PropagateScale read and write
 * spacing over the same range, so AppendTo must run before them.
 */
using System;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Svg.Elements;
namespace Dalronia.Xml.Svg
{
	using SideNames = Dalronia.Formatting.Layout.Direction;
	using LayoutNode = Dalronia.Xml.Svg.Elements.ScalableElement;
	using ElementHandler = Dalronia.Xml.QualifiedName;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ParseSettings = Dalronia.Xml.XmlTree;
  /// <summary>
  /// For internal use only.
  /// </summary>
  internal class TextElement : LayoutNode
  {
    public readonly string Text;

    /// <summary>
    /// Inputs of the last ComputeBounds call, kept so a measure pass through Accept can repeat the
    /// same placement.
    /// </summary>
    double startX;
    double startY;
    PathCommandKind pathKind;
    Dalronia.Xml.Svg.Elements.TransformTable transforms;

    public TextElement(ElementHandler handler, ElementNode parent, ParseSettings settings, string text)
      : base(handler, parent, settings)
    {
      this.Text = text;
    }

    public override void WriteTo(System.Xml.XmlWriter writer, System.Collections.Generic.IDictionary<string, string> namespaces)
    {
      // Writes only the raw text, escaped by XmlWriter; this node has no element markup of its
      // own.
      writer.WriteString(Text);
    }

    public override void Accept(RenderContext context)
    {
      // A measure pass replays ComputeBounds from the saved start on local copies, so the saved
      // position is not moved. FinishRender runs in both modes.
      if (context.Mode == RenderContext.RenderMode2.Measure)
      {
        double x = startX, y = startY;
        ComputeBounds(context, pathKind, ref x, ref y, transforms);
      }
      else
      {
        base.Accept(context);
      }
      FinishRender(context);
    }

    public override void ComputeBounds(RenderContext context, PathCommandKind kind, ref double x,
      ref double y, Dalronia.Xml.Svg.Elements.TransformTable table)
    {
      context.Begin(this);
      // Saved before the walk so a later Accept in measure mode starts from the same point.
      pathKind = kind;
      startX = x;
      startY = y;
      transforms = table;

      FilteredCursor cursor = new FilteredCursor(SourceText);

      IAttribute anchor = Attributes[context.names.TextAnchor];

      SideNames direction = SideNames.Default;

      PenStyle pen = PenStyle.Default2;
      context.ApplyStroke(ref pen);
      context.ApplyFill(ref pen);

      cursor.SetTo(SourceText);

      FilteredCursor start = new FilteredCursor(SourceText);

      double angle = 0d;

      while (cursor.MoveNext(Terminator, 65535))
      {

        if (!cursor.Element.IsHidden)
        {
          // A visible glyph with no transform and no word spacing ends per-glyph placement. The
          // angle is reset, and the code after the loop draws everything from here to Terminator
          // as one unrotated run.
          if (table[cursor.Index].IsNaN() && cursor.WordSpacing == 0)
          {
            angle = 0d;
            break;
          }
          if (cursor.Element.Style != null)
          {
            TransformTable.ElementTransform transform = table[cursor.Index];

            // The matrix built below turns the glyph by minus Rotate. OffsetX and OffsetY set
            // absolute positions, while ScaleX and ScaleY are added to the current position.
            angle = -transform.Rotate;

            if (!double.IsNaN(transform.OffsetX))
            {
              x = transform.OffsetX;
            }

            if (transform.IsDefined)
            {
              // The anchor shift uses the width up to the next glyph with its own x. For example,
              // x 100 with a measured width of 40 gives 80 for middle and 60 for end.
              switch (anchor.Type)
              {
                case Dalronia.Xml.Css.Attributes.TextAnchorAttribute.Middle:
                  x =
                    x - MeasureWidth(cursor, table, direction) / 2;
                  break;
                case Dalronia.Xml.Css.Attributes.TextAnchorAttribute.End:
                  x =
                    x - MeasureWidth(cursor, table, direction);
                  break;
              }

            }
            if (!double.IsNaN(transform.OffsetY))
            {
              y = transform.OffsetY;
            }
            if (!double.IsNaN(transform.ScaleX))
            {
              x += transform.ScaleX;
            }
            if (!double.IsNaN(transform.ScaleY))
            {
              y += transform.ScaleY;
            }

            // If the next renderable glyph has no transform and nothing forces per-glyph drawing,
            // the loop stops, and this glyph is drawn with the tail run after the loop.
            if (table[NextRenderableIndex(cursor)].IsNaN()
              && cursor.WordSpacing == 0 && angle == 0)
            {
              break;
            }
            // The range passed to DrawText runs from one step back up to the cursor, so it covers
            // only the current glyph.
            start.SetTo(cursor);
            start.MovePrevious(SourceText, 65535);
            context.DrawText(
              new TextRange(start.Clone(), cursor.Clone()),
              new Matrix2(
                Math.Cos(angle), Math.Sin(angle),
                -Math.Sin(angle), Math.Cos(angle),
                context.ToDevicePoint(x, y)),
              kind, pen);

            // A space adds word spacing and is not divided by VerticalScale; other glyphs add
            // kerning and are.
            if (cursor.Element.Character == ' ')
            {
              x +=
                (cursor.Element.Style.Width(direction) * cursor.FontSize
                  + cursor.WordSpacing + cursor.LetterSpacing);
            }
            else
            {
              // For example, width 0.5, Kerning -0.02, FontSize 12, VerticalScale 1 and
              // LetterSpacing 0.5 advance x by 0.48 × 12 + 0.5 = 6.26.
              x +=
                ((cursor.Element.Style.Width(direction) + cursor.Kerning)
                  * cursor.FontSize / VerticalScale + cursor.LetterSpacing);
            }
          }
          // Reaching Terminator here means every glyph was drawn one at a time and there is no
          // tail run.
          if (cursor.Index == Terminator.Index)
          {
            context.End(this);
            return;
          }
        }
      }


      // Steps back one so the tail run begins at the glyph that ended the loop.
      cursor.MovePrevious(SourceText, 65535);

      context.DrawText(
        new TextRange(cursor.Clone(), Terminator),
        new Matrix2(
          Math.Cos(angle), Math.Sin(angle),
          -Math.Sin(angle), Math.Cos(angle),
          context.ToDevicePoint(x, y)),
        kind, pen);

      // Walks the rest of the tail only to advance x, so that the caller's x ends after this text.
      while (cursor.MoveNext(Terminator, 65535))
      {

        if (!cursor.Element.IsHidden)
        {
          if (cursor.Element.Style != null)
          {
            if (cursor.Element.Character == ' ')
            {
              x +=
                (cursor.Element.Style.Width(direction) * cursor.FontSize
                  + cursor.WordSpacing + cursor.LetterSpacing);
            }
            else
            {
              x +=
                ((cursor.Element.Style.Width(direction) + cursor.Kerning)
                  * cursor.FontSize / VerticalScale + cursor.LetterSpacing);
            }
          }
        }
      }
      context.End(this);
    }

    /// <summary>
    /// Follows the element chain from the cursor to the next renderable element. It returns -1 when
    /// there is none.
    /// </summary>
    private static int NextRenderableIndex(FilteredCursor cursor)
    {
      int index = cursor.Index;

      while ((index = cursor.Buffer.Elements.NextIndex(index)) != -1)
      {
        if (cursor.Buffer.Elements[index].IsRenderable)
        {
          return index;
        }
      }
      return index;
    }

    /// <summary>
    /// Sums the scaled advances from start up to, but not including, the next glyph with its own
    /// OffsetX. The start glyph's OffsetX is ignored so it can carry the anchor x. Hidden and
    /// skipped glyphs add nothing.
    /// </summary>
    public static double MeasureWidth(FilteredCursor start,
      Dalronia.Xml.Svg.Elements.TransformTable transforms, SideNames direction)
    {
      double width = 0d;
      FilteredCursor cursor = new FilteredCursor(start.Clone());
      bool first = true;

      do
      {
        var transform = transforms[cursor.Index];

        if (!first && !double.IsNaN(transform.OffsetX))
        {
          break;
        }

        first = false;

        if (!cursor.Element.IsHidden && !cursor.Element.IsSkipped)
        {
          if (cursor.Element.Character == ' ')
          {
            width +=
              (cursor.Element.Style.Width(direction) * cursor.FontSize
                + cursor.WordSpacing + cursor.LetterSpacing) * cursor.HorizontalScale;
          }
          else
          {
            // This is multiplied by HorizontalScale, while the drawing loop divides by
            // VerticalScale instead.
            width +=
              ((cursor.Element.Style.Width(direction) + cursor.Kerning)
                * cursor.FontSize + cursor.LetterSpacing) * cursor.HorizontalScale;
          }
        }

      } while (cursor.MoveNext(null, 65535));

      return width;
    }

    public override void AppendTo(TextLayout layout)
    {
      // The cursors before and after appending mark this element's text range for every other
      // member.
      SourceText = layout.Cursor;
      layout.AppendText(Text, TextStyle);
      Terminator = layout.Cursor;
    }

    /// <summary>
    /// Adds the glyphs' natural widths to width and the adjustable amounts to spacing. Each space
    /// adds the leading space plus the trailing letter space, and each other glyph adds the letter
    /// space. Hidden and unstyled glyphs are skipped.
    /// </summary>
    protected override void MeasureSpacing(ref double width, ref double spacing, ref double extra,
      RenderContext context)
    {
      double spaceWidth = double.NaN;
      double letterSpace = GetTrailingSpace(context);

      SideNames direction = SideNames.Default;

      var cursor = new FilteredCursor(SourceText);

      while (cursor.MoveNext(Terminator, 65535))
      {

        if (!cursor.Element.IsHidden
          && cursor.Element.Style != null)
        {
          if (cursor.Element.Character == ' ')
          {
            if (double.IsNaN(spaceWidth))
            {
              // Read lazily, only once and only if the text contains a space.
              spaceWidth = GetLeadingSpace(context);
            }
            spacing +=
              (spaceWidth + letterSpace);
            width +=
              cursor.FontSize * cursor.Element.Style.Width(direction);
          }
          else
          {
            width +=
              cursor.FontSize
              * (cursor.Element.Style.Width(direction) + cursor.Kerning);

            spacing += letterSpace;
          }
        }
      }
    }

    protected override void PropagateScale(double verticalScale, double horizontalScale, RenderContext context)
    {
      VerticalScale = verticalScale;
      HorizontalScale = horizontalScale;

      // The spacing values are multiplied by VerticalScale / HorizontalScale. For example, a
      // trailing space of 2 with vertical scale 2 and horizontal scale 1 gives a character spacing
      // of 4 and a horizontal scale of 0.5.
      TextCursor.SetCharacterSpacing(GetTrailingSpace(context) * VerticalScale / HorizontalScale, SourceText, Terminator);
      TextCursor.SetHorizontalScale(1d / VerticalScale, SourceText, Terminator);
      TextCursor.SetWordSpacing(GetLeadingSpace(context) * VerticalScale / HorizontalScale, SourceText, Terminator);
    }
  }
}
