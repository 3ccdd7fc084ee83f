namespace Dalronia.Formatting
{
	/// <summary>
	/// Read-only per-side coordinates of a box (ContentMargins.BaseValues/EmptyValues/GetValues,
	/// SpacingBox's padded and bordered values, OffsetCoordinates and its base): one value per side,
	/// and the box those values make around an origin in a given layout direction.
	/// </summary>
	public interface IColorSource : ISideValues<double>
	{
		double GetValue(Side side);

		BoundingBox GetBoundingBox(PointD origin, Dalronia.Formatting.Layout.Direction direction);
	}
}
