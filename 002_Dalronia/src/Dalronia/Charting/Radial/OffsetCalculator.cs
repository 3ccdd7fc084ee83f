/*
 * Resolves a box's position and size from a layout child of an element. It starts from a base box
 * and overrides each of x, y, width and height with a number read from that value's own child
 * node. Separate mode children decide how each number is combined. X and y are either offsets
 * added to the base origin or taken as they stand. Width and height are either taken as they stand
 * or treated as a far edge, from which the resolved origin is subtracted.
 */
using System.Globalization;
using Dalronia.Xml;

namespace Dalronia.Charting.Radial {
    using StyledElement = Dalronia.Numbering.StyledElement;
	internal class OffsetCalculator {
		/// <summary>
		/// Only the exact, case-sensitive text "edge" selects Edge; a null node, a missing
		/// attribute or any other text gives Standard.
		/// </summary>
		private static EdgeMode ReadEdgeMode(IXmlNode node) {
			EdgeMode mode = EdgeMode.Standard;
			if (node != null && node.Attributes[5856] != null && (node.Attributes[5856]).ToString() == "edge") {
				mode = EdgeMode.Edge;
			}
			return mode;
		}

		public static void ComputeOffsets(StyledElement layoutNode, out double x, out double y, out double width, out double height, double baseX, double baseY, double baseWidth, double baseHeight) {
			x = baseX;
			y = baseY;
			width = baseWidth;
			height = baseHeight;
			// Without the layout child the outputs stay equal to the base box.
			if (layoutNode != null) {
				layoutNode = layoutNode.FindChild(318770336);
			}
			if (layoutNode == null) {
				return;
			}
			EdgeMode xMode = ReadEdgeMode(layoutNode.FindChild(318773185));
			EdgeMode yMode = ReadEdgeMode(layoutNode.FindChild(318773206));
			EdgeMode widthMode = ReadEdgeMode(layoutNode.FindChild(318773109));
			EdgeMode heightMode = ReadEdgeMode(layoutNode.FindChild(318769638));
			StyledElement xNode = layoutNode.FindChild(318773161);
			StyledElement valueNode = xNode;
			if (xNode != null && valueNode.Attributes[5856] != null) {
				double.TryParse((valueNode.Attributes[5856]).ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out x);
			}
			if (xMode == EdgeMode.Standard) {
				x += baseX;
			}
			StyledElement yNode = layoutNode.FindChild(318773195);
			valueNode = yNode;
			if (yNode != null && valueNode.Attributes[5856] != null) {
				double.TryParse((valueNode.Attributes[5856]).ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out y);
			}
			if (yMode == EdgeMode.Standard) {
				y += baseY;
			}
			StyledElement widthNode = layoutNode.FindChild(318773074);
			valueNode = widthNode;
			if (widthNode != null && valueNode.Attributes[5856] != null) {
				double.TryParse((valueNode.Attributes[5856]).ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out width);
			}
			// Relies on x already being resolved above, so these steps must keep their order.
			// Example: baseX 10 with an x value of 5 in Standard mode gives 15, and a width of 40
			// in Edge mode then becomes 25.
			if (widthMode == EdgeMode.Edge) {
				width -= x;
			}
			StyledElement heightNode = layoutNode.FindChild(318769527);
			valueNode = heightNode;
			if (heightNode != null && valueNode.Attributes[5856] != null) {
				double.TryParse((valueNode.Attributes[5856]).ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out height);
			}
			if (heightMode == EdgeMode.Edge) {
				height -= y;
			}
		}

		private enum EdgeMode {
			Standard,
			Edge
		}
	}
}
