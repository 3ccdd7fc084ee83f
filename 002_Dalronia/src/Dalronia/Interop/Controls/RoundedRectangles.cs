/*
 * Builds a closed rounded-rectangle outline that GDI+ can draw or fill. The caller owns the
 * returned GraphicsPath and should dispose it.
 */
namespace Dalronia.Interop.Controls
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

	public static class RoundedRectangles
	{
		/// <summary>
		/// Walks clockwise on screen from the top-left corner: top edge, top-right arc, right edge,
		/// bottom-right arc, bottom edge, bottom-left arc, left edge, top-left arc. Each arc lies
		/// in a square of side 2*radius in its corner. With bounds (0,0,100,50) and radius 10, the
		/// top-right arc's box is (80,0,20,20), sweeping from 270 to 360 degrees. GraphicsPath
		/// links each new segment to the end of the previous one, and CloseFigure joins the last
		/// arc back to the first line.
		/// </summary>
		public static GraphicsPath GetRoundedPath(Rectangle bounds, float radius)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddLine((float) (bounds.Left + radius), (float) bounds.Top, (float) ((bounds.Left + bounds.Width) - (radius * 2f)), (float) bounds.Top);
			path.AddArc((float) ((bounds.Left + bounds.Width) - (radius * 2f)), (float) bounds.Top, (float) (radius * 2f), (float) (radius * 2f), 270f, 90f);
			path.AddLine((float) (bounds.Left + bounds.Width), (float) (bounds.Top + radius), (float) (bounds.Left + bounds.Width), (float) ((bounds.Top + bounds.Height) - (radius * 2f)));
			path.AddArc((float) ((bounds.Left + bounds.Width) - (radius * 2f)), (float) ((bounds.Top + bounds.Height) - (radius * 2f)), (float) (radius * 2f), (float) (radius * 2f), 0f, 90f);
			path.AddLine((float) ((bounds.Left + bounds.Width) - (radius * 2f)), (float) (bounds.Top + bounds.Height), (float) (bounds.Left + radius), (float) (bounds.Top + bounds.Height));
			path.AddArc((float) bounds.Left, (float) ((bounds.Top + bounds.Height) - (radius * 2f)), (float) (radius * 2f), (float) (radius * 2f), 90f, 90f);
			path.AddLine((float) bounds.Left, (float) ((bounds.Top + bounds.Height) - (radius * 2f)), (float) bounds.Left, (float) (bounds.Top + radius));
			path.AddArc((float) bounds.Left, (float) bounds.Top, (float) (radius * 2f), (float) (radius * 2f), 180f, 90f);
			path.CloseFigure();
			return path;
		}
	}
}
