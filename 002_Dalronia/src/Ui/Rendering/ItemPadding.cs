using System;

namespace Ui.Rendering
{
	/// <summary>
	/// The space left free on each side of an item (a node collection's indent).
	/// </summary>
	public struct ItemPadding
	{
		/// <summary>
		/// No space on any side.
		/// </summary>
		public static readonly ItemPadding Empty = new ItemPadding(0, 0, 0, 0);

		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public ItemPadding(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}
}
