/*
 * Carries the result of a hit test on a tree row: the row's bounds, the glyph's bounds, the node
 * that was hit and which part of the row the point fell in. All four values are set once in the
 * constructor and are exposed only through getters.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	public class NodeHitInfo
	{
		private Rectangle nodeBounds;
		private Rectangle glyphBounds;
		private TabLeaf node;
		private HitArea area;
		
		public NodeHitInfo(Rectangle nodeRect, Rectangle glyphRect, TabLeaf hitNode, HitArea hitArea)
		{
			nodeBounds = nodeRect;
			glyphBounds = glyphRect;
			node = hitNode;
			area = hitArea;
		}
		
		public Rectangle NodeBounds
		{
			get
			{
				return nodeBounds;
			}
		}
		
		public Rectangle GlyphBounds
		{
			get
			{
				return glyphBounds;
			}
		}
		
		public TabLeaf Node
		{
			get
			{
				return node;
			}
		}
		
		public HitArea Area
		{
			get
			{
				return area;
			}
		}
		
		public enum HitArea
		{
			None = 0,
			Indent = 1,
			Expander = 2,
			CheckBox = 3,
			Icon = 4,
			Label = 5,
			Row = 6,
			Padding = 7,
			Spacer = 8,
		}
	}
}
