using Imaging.Records;

namespace App.Drawing.Vml
{
	/// <summary>
	/// Implements shape with ID = 133.
	/// </summary>
	[ShapeType(133)]
	internal class CurvedConnectorShape : ShapeBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CurvedConnectorShape()
		{			
			Filled = true;
			FillType = DefaultSettings.n49A8;            
			Path = "m21600,10800qy18019,21600l3581,21600qx,10800,3581,l18019,qx21600,10800xem18019,21600nfqx14438,10800,18019,e";
            // Five connection points; ConnectionAngles below also has five entries.
            Vertices = "10800,0;0,10800;10800,21600;14438,10800;21600,10800";
            ConnectionAngles = "270,180,90,0,0";
            // The right edge 14438 is the x of the inner curve drawn by the path's second part.
            TextRect = "3581,0,14438,21600";
		}
	}
}
