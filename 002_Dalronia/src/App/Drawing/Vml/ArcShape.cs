using Imaging.Records;

namespace App.Drawing.Vml
{
	/// <summary>
	/// Implements shape with ID = 131.
	/// </summary>
	[ShapeType(131)]
	internal class ArcShape : ShapeBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ArcShape()
		{
			Filled = true;
			FillType = DefaultSettings.n49A8;
			Path = "ar,,21600,21600,18685,18165,10677,21597l20990,21597r,-3432xe";
			Vertices = "Rectangle";
			// The text box is inset 3163 units on every side of the 21600 square.
			TextRect = "3163,3163,18437,18437";
		}
	}
}
