/*
 * Preset shape with its own type id; its constructor gives Vertices as a semicolon-separated list
 * of point pairs rather than a named setting.
 */
using Office.Binary.Parts;

namespace App.Shapes.Presets
{
    [ShapeTypeAttribute(0x0000007F)]
    class TriangleShape : ShapePreset
    {
        public TriangleShape()
        {
            Filled = true;
            Join = ShapePreset.LineJoin.Miter;
            Path = "m10800,l21600,21600,,21600xe";
            Vertices = "10800,0;5400,10800;10800,21600;16200,10800";
            TextRectangle = "5400,10800,16200,21600";
        }
    }
}
