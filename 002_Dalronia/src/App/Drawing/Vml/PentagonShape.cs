/*
 * Defines a filled shape with a solid fill. Its constructor sets the outline path, six vertices,
 * their connection angles and a text box.
 */
using System.IO;

namespace App.Drawing.Vml
{
    #region PentagonShape

    [ShapeType(56)]
    public class PentagonShape : ShapeBase
    {
        public PentagonShape()
        {
            Filled = true;
            FillType = DefaultSettings.Solid;
            this.Path = "m10800,l,8259,4200,21600r13200,l21600,8259xe";
            Vertices = "10800,0;0,8259;4200,21600;10800,21600;17400,21600;21600,8259";
            // There are six angles, one for each of the six points in Vertices, listed in the same
            // order.
            ConnectionAngles = "270,180,90,90,90,0";
            TextRect = "4200,5077,17400,21600";
        }
    }
    #endregion
}
