/*
 * Base for drop-zone items: HitTest may replace the passed hitInfo, and Reset clears state.
 */
namespace Ui.Controls
{
	using System.Drawing;
	using System.Windows.Forms;

	using App.Docking;

	public abstract class TabItem
	{
		public abstract NodeHitInfo HitTest(System.Drawing.Point screenPoint, NodeHitInfo hitInfo);
		public abstract void Reset();
	}
}
