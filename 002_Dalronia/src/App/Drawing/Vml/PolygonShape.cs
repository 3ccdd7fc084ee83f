/*
 * Preset polygon shape whose constructor turns on solid fill and sets fixed path, vertex and
 * text-rectangle strings.
 */
namespace App.Drawing.Vml
{
    [ShapeType(119u)]
    public class PolygonShape : ShapeBase
    {
        public PolygonShape()
        {
            Filled = true;
            FillType = ShapeBase.DefaultSettings.Solid;
            Path = "m,l21600,,17240,21600r-12880,xe";
            Vertices = "10800,0;2180,10800;10800,21600;19420,10800";
            TextRect = "4321,0,17204,21600";
        }
    }
}
