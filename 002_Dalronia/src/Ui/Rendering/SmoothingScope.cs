using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ui.Rendering
{
	/// <summary>
	/// Switches a graphics object to anti-aliased smoothing until disposed.
	/// </summary>
	public class SmoothingScope : IDisposable
	{
		private Graphics graphics;
		private SmoothingMode previousMode;

		public SmoothingScope(Graphics g)
		{
			graphics = g;
			// The current mode is saved before switching, so Dispose restores the caller's setting
			// rather than a fixed one. Use this in a using block.
			previousMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
		}

		/// <summary>
		/// Restores the previous state.
		/// </summary>
		public void Dispose()
		{
			graphics.SmoothingMode = previousMode;
		}	
	}
}
