using Imaging.Records;

namespace App.Drawing.Vml
{
	/// <summary>
	/// Implements shape with ID = 117.
	/// </summary>
	[ShapeType(117)]
	public class RectangleShape2 : ShapeBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public RectangleShape2()
		{
			Filled = true;
			FillType = DefaultSettings.n49A8;
			Path = "m4353,l17214,r4386,10800l17214,21600r-12861,l,10800xe";
			Vertices = "Rectangle";
			// The path uses a 21600-unit square, and the text box spans the flat edges from x 4353
			// to 17214.
			TextRect = "4353,0,17214,21600";
		}
	}
}
