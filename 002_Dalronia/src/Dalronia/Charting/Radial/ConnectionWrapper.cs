namespace Dalronia.Charting.Radial
{
	using ConfigNode = Dalronia.Numbering.StyledElement;
	/// <summary>
	/// Adds no members, so only its type sets it apart from ConnectionAdapter.
	/// </summary>
	internal class ConnectionWrapper : ChartPart
	{

		#region constructor
		public ConnectionWrapper(ConfigNode node, ChartArea area):base(node, area)
		{
		}
		#endregion

	}

}
