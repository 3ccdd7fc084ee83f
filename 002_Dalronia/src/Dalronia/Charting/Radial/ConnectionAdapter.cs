/*
 * Radial chart part built from a styled element and area; its constructor only hands both to
 * ChartPart and adds nothing more.
 */
namespace Dalronia.Charting.Radial
{
	using StyledElement = Dalronia.Numbering.StyledElement;
	internal class ConnectionAdapter : ChartPart
	{
		#region constructor
		public ConnectionAdapter(StyledElement node, ChartArea area):base(node, area)
		{
		}
		#endregion

	}
}
