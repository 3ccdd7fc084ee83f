/*
 * Holds a shift of a style element along a metric kind, together with its attribute. Apply adjusts
 * the shift by a box size, and the nested builder gathers the fields one at a time before Create
 * copies the direction, shift, element and attribute into a LineShift.
 */
using System;
using Dalronia.Fonts;
using Dalronia.Publisher;
using Dalronia.Xml;

namespace Dalronia.Formatting
{
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using NodeAttribute = Dalronia.Xml.IAttribute;
	class LineShift
	{
		Double shift;
		readonly StyleMetrics element;
		readonly MetricKind direction;
		readonly NodeAttribute attribute;

		public LineShift(MetricKind direction, Double shift, StyleMetrics element, NodeAttribute attribute)
		{
			this.direction = direction;
			this.shift = shift;
			this.element = element;
			this.attribute = attribute;
		}

		/// <summary>
		/// Height subtracts height and Width2 adds width, while any other kind leaves the shift
		/// unchanged. For example, shift 6 with Height and height 4 becomes 2.
		/// </summary>
		public void Apply(Double width, Double height)
		{
			switch (this.direction)
			{
				default: return;
				case MetricKind.Height: shift -= height; return;
				case MetricKind.Width2: shift += width; return;
			}
		}

		public StyleMetrics Element
		{
			get { return this.element; }
		}

		public MetricKind Direction
		{
			get { return this.direction; }
		}

		public NodeAttribute Attribute
		{
			get { return this.attribute; }
		}

		public Double Shift
		{
			get { return this.shift; }
			set { this.shift = value; }
		}
		
		public class LineShiftBuilder
		{
			public NodeAttribute leadingAttribute;
			public NodeAttribute directionAttribute;
			public NodeAttribute trailingAttribute;
			public NodeAttribute attribute;
			public NodeAttribute extraAttribute;
			public Double shift;
			public CellRange cellRange;
			public Double distance;
			public StyleMetrics element;
			public Fonts.Font font;
			public MetricKind builderDirection;
			
			/// <summary>
			/// Clears every reference and the direction, but keeps shift, distance and cellRange
			/// for the next build.
			/// </summary>
			public void Reset()
			{
				this.leadingAttribute = null;
				this.directionAttribute = null;
				this.trailingAttribute = null;
				this.attribute = null;
				this.extraAttribute = null;
				this.element = null;
				this.font = null;
				this.builderDirection = (MetricKind)(-1);
			}
			
			public LineShift Create()
			{
				return new LineShift(this.builderDirection, this.shift, this.element, this.attribute);
			}
		}
	}
}
