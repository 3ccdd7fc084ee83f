/*
 * Preset shape tagged with its own type id; the constructor fixes every drawing property, giving
 * the text rectangle as four comma-separated numbers.
 */
using Office.Binary.Parts;

namespace App.Shapes.Presets
{
    [ShapeTypeAttribute(0x00000075)]
    class RectangleShape : ShapePreset
    {
        public RectangleShape()
        {
            Filled = true;
            Join = ShapePreset.LineJoin.Miter;
            Path = "m4353,l17214,r4386,10800l17214,21600r-12861,l,10800xe";
            Vertices = "Rectangle";
            TextRectangle = "4353,0,17214,21600";
        }
    }
}
