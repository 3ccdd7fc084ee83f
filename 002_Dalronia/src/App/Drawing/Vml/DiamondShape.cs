/*
 * Defines a filled shape with a solid fill. Its constructor sets the outline path, the vertices
 * setting and the text box as strings kept by ShapeBase.
 */
using System.Drawing;
using System.IO;

namespace App.Drawing.Vml
{
    #region DiamondShape
    [ShapeType(4)]
    public class DiamondShape : ShapeBase
    {
        public DiamondShape()
            : base()
        {
            Filled = true;
            FillType = DefaultSettings.Solid;
            this.Path = "m10800,l,10800,10800,21600,21600,10800xe";
            Vertices = "Rectangle";
            TextRect = "5400,5400,16200,16200";
        }
    }
    #endregion
}
