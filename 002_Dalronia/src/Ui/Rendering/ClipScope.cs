using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ui.Rendering
{
	/// <summary>
	/// Narrows the clip region of a graphics object until disposed.
	/// </summary>
	public class ClipScope : IDisposable
	{
		private Graphics graphics;
		private Region previousClip;

		public ClipScope(Graphics g, GraphicsPath path)
		{
			graphics = g;
			// The clone is intersected with the path, so the new clip never extends past the old
			// one. For example, a full-control clip and a tab-shaped path limit drawing to the tab
			// shape.
			previousClip = g.Clip;
			Region clip = previousClip.Clone();
			clip.Intersect(path);
			graphics.Clip = clip;
		}

		public ClipScope(Graphics g, Region region)
		{
			graphics = g;
			previousClip = g.Clip;
			Region clip = previousClip.Clone();
			clip.Intersect(region);
			graphics.Clip = clip;
		}

		/// <summary>
		/// Restores the previous state.
		/// </summary>
		public void Dispose()
		{
			// Nested scopes must be disposed in reverse order, or an outer clip gets overwritten
			// by an inner saved one.
			graphics.Clip = previousClip;
		}	
	}
}
