/*
 * Presets shape type 127 as a filled triangle from top centre to both bottom corners on a 21600
 * grid, with text placed in its lower middle.
 */
namespace App.Drawing.Vml
{
    [ShapeType(127u)]
    class TriangleShape : ShapeBase
    {
        public TriangleShape()
        {
            base.Filled = true;
            base.FillType = ShapeBase.DefaultSettings.Standard;
            base.Path = "m10800,l21600,21600,,21600xe";
            base.Vertices = "10800,0;5400,10800;10800,21600;16200,10800";
            base.TextRect = "5400,10800,16200,21600";
        }
    }
}
