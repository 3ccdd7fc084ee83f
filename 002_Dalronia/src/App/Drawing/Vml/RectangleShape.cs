/*
 * Preset rectangle shape whose constructor turns on solid fill and sets fixed path and
 * text-rectangle strings.
 */
namespace App.Drawing.Vml
{
    [ShapeType(113u)]
    public class RectangleShape : ShapeBase
    {
        public RectangleShape()
        {
            Filled = true;
            FillType = ShapeBase.DefaultSettings.Solid;
            Path = "m,l,21600r21600,l21600,xem4236,nfl4236,21600em,4236nfl21600,4236e";
            // Here the value is a shape name, not a coordinate list.
            Vertices = "Rectangle";
            TextRect = "4236,4236,21600,21600";
        }
    }
}
