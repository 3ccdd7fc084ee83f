namespace Dalronia.Drawing
{
	/// <summary>
	/// The mapper that leaves every value as it is (DrawingContext's default mapper, the chart
	/// ShapeRenderer's identity transform); IPathConverter's counterpart is IdentityMapping.
	/// </summary>
	internal sealed class Identity : IValueMapper<double, double>
	{
		public static readonly Identity Instance = new Identity();

		private Identity()
		{
		}

		public double MapMoveTo(double d) { return d; }
		public double MapLineTo(double d) { return d; }
		public double MapCurveTo(double d) { return d; }
		public double MapArcTo(double d) { return d; }
		public double MapQuadTo(double d) { return d; }
		public double MapClose(double d) { return d; }
		public bool MapFlag(bool b) { return b; }
	}
}
