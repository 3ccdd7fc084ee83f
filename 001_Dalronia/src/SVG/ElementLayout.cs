namespace Dalronia.SVG 
{
	using Dalronia.Xml;


	/// <summary>
	/// Groups the offset, bounds, layout, metrics, baseline and spacing values of an element. Only
	/// Origin has a setter; the other values are set through the internal fields.
	/// </summary>
	internal class ElementLayout
	{
		internal OffsetValue anchor;
		internal OffsetValue offset;
		internal BoundsValue bounds;
		internal LayoutValue layout;
		internal MetricsValue metrics;
		internal BaselineValue origin;
		internal BaselineValue baseline;
		internal SpacingValue spacing;		
		public BaselineValue Origin 
		{
			get { return origin; }
			set { this.origin = value; }
		}
		public BaselineValue Baseline
		{
			get { return this.baseline; }
		}
		public SpacingValue Spacing
		{
			get { return this.spacing; }
		}
		public MetricsValue Metrics
		{
			get { return this.metrics; }
		}
		public LayoutValue Layout
		{
			get { return this.layout; }
		}
		public BoundsValue Bounds
		{
			get { return this.bounds; }
		}
		public OffsetValue Offset
		{
			get { return this.offset; }
		}
		public OffsetValue Anchor
		{
			get { return this.anchor; }
		}
	}
}
