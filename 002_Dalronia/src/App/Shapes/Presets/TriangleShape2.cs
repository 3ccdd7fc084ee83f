using Office.Binary.Parts;

namespace App.Shapes.Presets
{
    /// <summary>
    /// Preset shape with type id 128: a downward-pointing triangle.
    /// </summary>
    [ShapeType( 128)]
    internal class TriangleShape2:ShapePreset
    {
        public TriangleShape2()
		{
			Filled = true;
			Join = ShapePreset.LineJoin.Miter;
			// Path in a 21600-unit square: top-left, top-right, bottom centre, then closed.
			Path = "m,l21600,,10800,21600xe";
			Vertices = "10800,0;5400,10800;10800,21600;16200,10800";
			TextRectangle = "5400,0,16200,10800";
		}
	}
}
