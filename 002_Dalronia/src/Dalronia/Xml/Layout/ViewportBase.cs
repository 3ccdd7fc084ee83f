namespace Dalronia.Drawing
{
	/// <summary>
	/// Base of the drawing contexts that evaluate lengths while they draw (Xml/Layout's
	/// DrawingContext, the chart ShapeRenderer). Written from its callers: the part the unit
	/// functions use stands here, the drawing part in ViewportBase.Drawing.cs.
	/// </summary>
	public abstract partial class ViewportBase
	{
		/// <summary>
		/// What a length is measured against when it is evaluated. UnitMath's angle and length
		/// functions evaluate their operands with Default: no axis of the viewport in particular.
		/// </summary>
		public enum UnitContext
		{
			Default
		}
	}
}
