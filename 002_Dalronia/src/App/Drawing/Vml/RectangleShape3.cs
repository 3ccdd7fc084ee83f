/*
 * Presets shape type 126 as filled with the standard fill; its Vertices holds the word Rectangle
 * instead of a point list like its sibling shapes use.
 */
namespace App.Drawing.Vml
{
    [ShapeType(126u)]
    class RectangleShape3 : ShapeBase
    {
        public RectangleShape3()
        {
            base.Filled = true;
            base.FillType = ShapeBase.DefaultSettings.Standard;
            base.Path = "m10800,l,10800,10800,21600,21600,10800xem,10800nfl21600,10800e";
            base.Vertices = "Rectangle";
            base.TextRect = "5400,5400,16200,16200";
        }
    }
}
