/*
 * Sets up shape type 177 with fill allowed, a fixed VML path, and a text box placed inside the
 * 21600-unit coordinate space.
 */
namespace App.Drawing.Vml
{
	[ShapeType(177U)]
	internal class RectangleShapePreset : ShapeBase
	{
		public RectangleShapePreset()
		{
			base.AllowFill = true;
			base.Kind = ShapeBase.DefaultSettings.n49A8;
			base.Path = "m,l21600,r,17255l10800,21600,,17255xe";
			base.Name2 = "Rectangle";
			base.TextRectangle = "0,0,21600,17255";
		}
	}
}
