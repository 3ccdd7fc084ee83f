/*
 * Builds a closed rounded-rectangle outline clockwise: top edge, top-right corner, right edge,
 * bottom-right, bottom, bottom-left, left edge, top-left, then closes the figure.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Dalronia.Arabic.Controls
{
	/// <summary>
	/// Helper methods for constructing rounded rectangle.
	/// </summary>
	static class GraphicsPathHelper
	{
		/// <summary>
		/// Constructs rounded rectangle.
		/// </summary>
		/// <param name="r">Rectangle.</param>
		/// <param name="radius">Radius of corners.</param>
		/// <returns>Rounded rectangle.</returns>
		public static GraphicsPath CreateRoundedPath( Rectangle r, float radius )
		{
			GraphicsPath gp = new GraphicsPath();
			// With r at (0,0), sized 100×50, and radius 10, the top line runs x 10→80 and the
			// first arc fills the 20×20 box at (80,0), sweeping from 270° to 0°. GraphicsPath
			// joins each segment's end to the next one's start.
			gp.AddLine( r.Left + radius, r.Top, r.Left + r.Width - radius * 2, r.Top );
			gp.AddArc( r.Left + r.Width - radius * 2, r.Top, radius * 2, radius * 2, 270, 90 );
			gp.AddLine( r.Left + r.Width, r.Top + radius, r.Left + r.Width, r.Top + r.Height - radius * 2 );
			gp.AddArc( r.Left + r.Width - radius * 2, r.Top + r.Height - radius * 2, radius * 2, radius * 2, 0, 90 );
			gp.AddLine( r.Left + r.Width - radius * 2, r.Top + r.Height, r.Left + radius, r.Top + r.Height );
			gp.AddArc( r.Left, r.Top + r.Height - radius * 2, radius * 2, radius * 2, 90, 90 );
			gp.AddLine( r.Left, r.Top + r.Height - radius * 2, r.Left, r.Top + radius );
			gp.AddArc( r.Left, r.Top, radius * 2, radius * 2, 180, 90 );
			gp.CloseFigure();
			return gp;
		}
	}
}
