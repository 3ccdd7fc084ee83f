using System.Drawing;

namespace Ui.Controls
{
	/// <summary>
	/// The host of a SplitterBar (a tab group sequence or a docking zone): it decides whether a bar
	/// may be dragged and how far, takes the moved distance, and gives the bar its colours, style
	/// and thickness. (The older generation's interface of the same name, for SplitterControl,
	/// stands in ControlTypes.2.cs.)
	/// </summary>
	public interface IControlStyle
	{
		/// <summary>
		/// True when the bar may be dragged.
		/// </summary>
		bool HitTest(SplitterBar bar);

		/// <summary>
		/// Gives the screen rectangle the bar may be dragged in; false when there is none.
		/// </summary>
		bool TryGetBounds(SplitterBar bar, ref Rectangle bounds);

		/// <summary>
		/// The bar was dragged by offset pixels along its axis.
		/// </summary>
		void SetHover(SplitterBar bar, int offset);

		/// <summary>
		/// Colour of the bar itself.
		/// </summary>
		Color ForeColor { get; }

		/// <summary>
		/// Colour the bar's edges are shaded from.
		/// </summary>
		Color BackColor { get; }

		/// <summary>
		/// Thickness of the bar in pixels, or -1 for the style's default.
		/// </summary>
		int Opacity { get; }

		/// <summary>
		/// Look of the bar.
		/// </summary>
		Ui.Rendering.VisualStyle Style { get; }
	}
}
