using System;

namespace Dalronia.Charting.Radial
{
	/// <summary>
	/// Default drawing mode for a radial chart.
	/// </summary>
	internal enum DefaultMode
	{
		Default,
		Clustered,
		PercentArea,
		StackedArea,
		Lines,
		// grouping "standard", drawn as clustered.
		Standard
	}

	/// <summary>
	/// Series type plotted on an axis; None2 is the first value.
	/// </summary>
	internal enum AxisKind
	{
		None2,
		Column,
		Bar,
		Area,
		BarOutlined,
		Line,
		LineMarked,
		Marker
	}

	/// <summary>
	/// Axis direction; Default leaves it to the chart.
	/// </summary>
	internal enum AxisOrientation
	{
		Default,
		Horizontal,
		Vertical,
		// A horizontal bar chart is the column chart turned by 90 degrees.
		Rotated = Horizontal
	}

	/// <summary>
	/// Alignment of a chart item.
	/// </summary>
	internal enum Alignment2
	{
		Default,
		Near,
		Center,
		Far,
		Doughnut,
		PieOfPie,
		BarOfPie,
		// A doughnut chart stretches over the whole area.
		Stretch = Doughnut,
		// The ofPieType values PresentationHelpers.ReadThirdEnum parses by name.
		Pie = PieOfPie,
		Bar = BarOfPie
	}

	/// <summary>
	/// Whether series are stacked.
	/// </summary>
	internal enum FillMode2
	{
		Default,
		Stacked,
		// Unstacked: lines without fill.
		None = Default
	}

	/// <summary>
	/// Border style for chart areas.
	/// </summary>
	internal enum BorderMode
	{
		Default,
		Single,
		Double,
		Shadow
	}

	/// <summary>
	/// Trendline shape kinds.
	/// </summary>
	internal enum ShapeKind
	{
		Exponential,
		Linear,
		Logarithmic,
		MovingAverage,
		Polynomial,
		Power
	}

	/// <summary>
	/// Edge of the chart where an item is placed.
	/// </summary>
	internal enum Edge
	{
		Right,
		Left,
		Bottom,
		Top,
		TopRight
	}
}
