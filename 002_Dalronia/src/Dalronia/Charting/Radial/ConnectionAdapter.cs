namespace Dalronia.Charting.Radial
{
	using ConfigNode = Dalronia.Numbering.StyledElement;
	/// <summary>
	/// Adds nothing to ChartPart, so only its type distinguishes it from ConnectionWrapper.
	/// </summary>
	internal class ConnectionAdapter : ChartPart
	{
		#region constructor
		public ConnectionAdapter(ConfigNode node, ChartArea area):base(node, area)
		{
		}
		#endregion

	}
}
