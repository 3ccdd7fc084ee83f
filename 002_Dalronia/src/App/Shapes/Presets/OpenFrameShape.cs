/*
 * Preset shape tagged with a numeric type id through ShapeTypeAttribute; the constructor alone
 * sets its fill, mitered joins, outline path, vertices and text rectangle.
 */
using Office.Binary.Parts;

namespace App.Shapes.Presets
{
    [ShapeTypeAttribute(0x00000071)]
    class OpenFrameShape : ShapePreset
    {
        public OpenFrameShape()
        {
            Filled = true;
            Join = ShapePreset.LineJoin.Miter;
            Path = "m,l,21600r21600,l21600,xem4236,nfl4236,21600em,4236nfl21600,4236e";
            Vertices = "Rectangle";
            TextRectangle = "4236,4236,21600,21600";
        }
    }
}
