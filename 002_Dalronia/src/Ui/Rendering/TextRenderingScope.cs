using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ui.Rendering
{
	/// <summary>
	/// Switches a graphics object to ClearType text rendering until disposed.
	/// </summary>
	public class TextRenderingScope : IDisposable
	{
		private Graphics graphics;
		private System.Drawing.Text.TextRenderingHint previousHint;

		public TextRenderingScope(Graphics g)
		{
			graphics = g;
			// The current hint is saved first, so Dispose puts back whatever the caller had rather
			// than a fixed default.
			previousHint = graphics.TextRenderingHint;
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
		}

		/// <summary>
		/// Restores the previous state.
		/// </summary>
		public void Dispose()
		{
			graphics.TextRenderingHint = previousHint;
		}	
	}
}
