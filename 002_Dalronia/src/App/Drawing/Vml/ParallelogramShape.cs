namespace App.Drawing.Vml
{
	/// <summary>
	/// Parallelogram preset shape.
	/// </summary>
	[ShapeType(111)]  
	public class ParallelogramShape: ShapeBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="App.Drawing.Vml.ParallelogramShape"/> class.
		/// </summary>
		public ParallelogramShape()
            : base()
		{
			// The path, vertex and text-rectangle strings below share one coordinate box; the text
			// rectangle's x-range of 4321 to 17204 matches the path's inner corner x-values.
			Filled							= true;
			FillType						= ShapeBase.DefaultSettings.Solid;
			Path							= "m4321,l21600,,17204,21600,,21600xe";
			Vertices						= "2961,0;10800,0;2161,10800;8602,21600;10800,21600;19402,10800";
			TextRect						= "4321,0,17204,21600";
		}
    }
}
