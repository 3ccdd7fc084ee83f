/*
 * A ChartPart subclass whose constructor only forwards the styled element and area to the base,
 * the same as ConnectionAdapter.
 */
namespace Dalronia.Charting.Radial
{
	using StyledElement = Dalronia.Numbering.StyledElement;
	internal class ConnectionWrapper : ChartPart
	{

		#region constructor
		public ConnectionWrapper(StyledElement node, ChartArea area):base(node, area)
		{
		}
		#endregion

	}

}
