/*
 * Measures one glyph of a font as a layout box in em units, dividing the font's bounds and advance
 * width by UnitsPerEm. Width picks the horizontal or vertical extent from the end side of a
 * direction, and the start and end values read the margins at that direction's before and after
 * sides.
 */
using Margins = Dalronia.Formatting.EdgeValues;
using BoxSide = Dalronia.Formatting.Layout.Direction;
using Side = Dalronia.Side;
using System;
using System.Drawing;
namespace Dalronia.Fonts
{
public class GlyphLayout
{
internal Font font;
internal int glyphIndex;
private Margins margins;
private double height;
private double width;
/// <summary>
/// -1 until a caller sets a selection.
/// </summary>
private int selection = (-1);
public GlyphLayout(Font font, int glyphIndex)
{
this.font = font;
double scale = font.UnitsPerEm;
this.glyphIndex = glyphIndex;
Rectangle rectangle = font.GetBounds(glyphIndex);
// Bounds are scaled to em units; with UnitsPerEm 1000, a left bound of -50 gives a margin of 0.05.
this.margins = new Margins((-rectangle.Left) / scale, (-rectangle.Top) / scale, rectangle.Right / scale, rectangle.Bottom / scale);
this.width = ((double) font.Width(glyphIndex)) / scale;
this.height = ((this.margins.GetValue(Side.Top)) + ((double) font.CollectionIndex) / scale);
}

public Font Font
{get
{return this.font;}
internal set
{this.font = value;}}
public Margins Margins
{get
{return this.margins;}
}

public double Width(BoxSide side)
{
	switch (side.End)
	{
		case Side.Left : 
		case Side.Right : 
		{
			return this.width;
		}
		case Side.Bottom : 
		case Side.Top : 
		{
			return this.height;
		}
		default : 
		{
			throw new System.ArgumentException();
		}
	}
}

public double GetStartValue(BoxSide side)
{
	return this.margins[side.Before];
}

public double GetEndValue(BoxSide side)
{
	return this.margins[side.After];
}

public int Selection
{get
{return this.selection;}
set
{this.selection = value;}}
public int GlyphIndex
{get
{return this.glyphIndex;}
}
}
}
