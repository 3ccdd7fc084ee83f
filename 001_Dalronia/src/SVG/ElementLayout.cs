/*
 * Holds text layout values for an element, each exposed through a getter. Property names follow
 * the value types, not the field names: metrics backs TextDecoration, layout BaselineShift, bounds
 * TextAnchor, offset WordSpacing and anchor LetterSpacing.
 */
namespace Dalronia.SVG 
{
	using BaselineValue = Dalronia.SVG.DirectionAttribute;
	using MetricsValue = Dalronia.SVG.TextDecorationValue;
	using LayoutValue = Dalronia.SVG.BaselineShiftValue;
	using BoundsValue = Dalronia.SVG.TextAnchorAttribute;
	using OffsetValue = Dalronia.SVG.SpacingValue;
	using Dalronia.Xml;


	internal class ElementLayout
	{
		internal OffsetValue anchor;
		internal OffsetValue offset;
		internal BoundsValue bounds;
		internal LayoutValue layout;
		internal MetricsValue metrics;
		internal BaselineValue origin;
		internal BaselineValue baseline;
		internal UnicodeBidiValue spacing;		
		/// <summary>
		/// Origin is the only value here that can be replaced through a property after
		/// construction.
		/// </summary>
		public BaselineValue Origin 
		{
			get { return origin; }
			set { this.origin = value; }
		}
		public BaselineValue Baseline
		{
			get { return this.baseline; }
		}
		public UnicodeBidiValue Spacing
		{
			get { return this.spacing; }
		}
		public MetricsValue TextDecoration
		{
			get { return this.metrics; }
		}
		public LayoutValue BaselineShift
		{
			get { return this.layout; }
		}
		public BoundsValue TextAnchor
		{
			get { return this.bounds; }
		}
		public OffsetValue WordSpacing
		{
			get { return this.offset; }
		}
		public OffsetValue LetterSpacing
		{
			get { return this.anchor; }
		}
	}
}
