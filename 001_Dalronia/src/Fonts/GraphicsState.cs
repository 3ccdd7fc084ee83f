/*
 * Bundles rendering settings as public, mutable fields with defaults; nothing here reads or checks
 * them.
 */
namespace Dalronia.Fonts
{
	internal class GraphicsState
	{
		public bool UseCache = false;
		public bool UseKerning = false;
		public double Threshold = 0;
		public uint Width = 0;
		public uint Height = 0;
		public uint Count = 0;
		public double Weight = 0;
		public bool AutoHint = true;
		public double Sharpness = 17.0 / 16.0;
		/// <summary>
		/// MinDepth and MaxDepth are set independently; no code here keeps MinDepth at or below
		/// MaxDepth.
		/// </summary>
		public uint MaxDepth = 9; 
		public uint MinDepth = 3; 
		public double Scale = 1;
		public double Offset = 0;
		public uint Step = 1;
		public double ScaleX = 1;
		public double ScaleY = 1;
		public uint Radius = 3;
		public bool Antialias = true;
		public bool RoundCoords = true;
		public bool Ligatures = true;

		public GraphicsState()
		{
		}
	}
}
