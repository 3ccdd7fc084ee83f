/*
 * Configures a filled preset with round line joins, giving its outline path, vertex list and text
 * rectangle as coordinate strings in the constructor.
 */
using Office.Binary.Parts;

namespace App.Shapes.Presets
{
    /// <summary>
    /// Preset ellipse shape with type id 120.
    /// </summary>
    [ShapeType( 120)]
    internal class EllipseShape:ShapePreset
    {
        public EllipseShape()
		{
			Filled = true;
			Join = ShapePreset.LineJoin.Round;
			Path = "m10800,qx,10800,10800,21600,21600,10800,10800,xe";
			Vertices = "10800,0;3163,3163;0,10800;3163,18437;10800,21600;18437,18437;21600,10800;18437,3163";
			TextRectangle = "3163,3163,18437,18437";
		}
	}
}
