/*
 * Exposes one double per side, a bounding box placed at an origin within a layout context, and the
 * padding values.
 */
using System;

namespace Dalronia
{
	using EdgeValues = Dalronia.Formatting.EdgeValues;
	internal interface IBoxMetrics : ISideValues<double>
	{
		double GetValue(Side side);
		BoundingBox GetBox(Vector origin, [CodeMarkers.TrackedAttribute] LayoutContext context);
		EdgeValues GetPadding();
	}
}
