/*
 * Defines preset shapes, each tagged with a numeric shape-type attribute. Each constructor sets
 * the fill state, fill type, a path string, vertex and text-rectangle strings, and, for the arrow
 * only, connection angles.
 */
using System.IO;

namespace App.Drawing.Vml
{
    [ShapeTypeAttribute(101u)]
    internal class ArrowPreset : ShapeBase
    {
        public ArrowPreset()
        {
            // Of the presets here, only the arrow is created unfilled.
            this.Filled = false;
            this.FillType = DefaultSettings.Solid;
            this.Path = "m15662,14285l21600,8310r-2970,qy9250,,,8485l,21600r6110,l6110,8310qy8907,5842l9725,5842qx12520,8310l9725,8310xe";
            this.Vertices = "9250,0;3055,21600;9725,8310;15662,14285;21600,8310";
            // Five angles, matching the five semicolon-separated vertex entries on the line above.
            this.ConnectionAngles = "270,90,90,90,0";
            this.TextRect = "0,8310,6110,21600";
        }
    }

    [ShapeTypeAttribute(128u)]
    internal class TrianglePreset : ShapeBase
    {
        public TrianglePreset()
        {
            this.Filled = true;
            this.FillType = DefaultSettings.Solid;
            this.Path = "m,l21600,,10800,21600xe";
            this.Vertices = "10800,0;5400,10800;10800,21600;16200,10800";
            this.TextRect = "5400,0,16200,10800";
        }
    }

    [ShapeTypeAttribute(110u)]
    public class RectanglePreset : ShapeBase
    {
        public RectanglePreset()
        {
            this.Filled = true;
            this.FillType = DefaultSettings.Solid;

            this.Path = "m10800,l,10800,10800,21600,21600,10800xe";
            this.Vertices = "Rectangle";
            this.TextRect = "5400,5400,16200,16200";
        }
    }
}
