using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Interface defining methods required for any "Tabstrip" or "Tabbed TreeView" setups
	/// </summary>
	internal interface IControlStyle
	{
		/// <summary>
		/// Tests to see if the control passed in is the last one
		/// </summary>
		/// <param name="control">Control to test</param>
		/// <returns>True if the control is the last one</returns>
		bool IsLast(SplitterControl control);
		/// <summary>
		/// Gets the display rectangle of a control
		/// </summary>
		/// <param name="control">Control to test</param>
		/// <param name="bounds">Display Rectangle for the control</param>
		/// <returns>True if the rectangle was found</returns>
		bool GetBounds(SplitterControl control, ref Rectangle bounds);
		/// <summary>
		/// Used to signal that the Moused Over item has changed, to force a redraw
		/// </summary>
		/// <param name="control">Control the mouse is hovering over</param>
		/// <param name="index">Index of the item the mouse is hovering over</param>
		void SetHotItem(SplitterControl control, int index);
		/// <summary>
		/// Gets the border colour used on this strip
		/// </summary>
		Color BorderColor { get; }
		/// <summary>
		/// Gets the BackColour used on this strip
		/// </summary>
		Color BackColor { get; }
		/// <summary>
		/// Gets the border width used on this strip
		/// </summary>
		int BorderWidth { get; }
		/// <summary>
		/// Gets the Style of tab to draw
		/// </summary>
		Crownwood.DotNetMagic.Painting.VisualStyle Style { get; }
	}

	/// <summary>
	/// Raised when a tab popup is requested.
	/// </summary>
	internal delegate void TabPopupEventHandler(TabStripPanel sender, TabPopupEventArgs e);

	/// <summary>
	/// Defines the layout of the nodes within a node tree
	/// </summary>
	internal interface IControlLayout
	{
		/// <summary>
		/// Sets up the layout for the tree.
		/// </summary>
		void Initialize(NodeTree tree);

		/// <summary>
		/// Releases the layout from the tree.
		/// </summary>
		void Release(NodeTree tree);

		/// <summary>
		/// Returns the padding the nodes need when drawn.
		/// </summary>
		Crownwood.DotNetMagic.Painting.Padding2 GetPadding(NodeTree tree, NodeCollection nodes, System.Drawing.Graphics graphics);

		/// <summary>
		/// Lays the nodes out within the bounds.
		/// </summary>
		void SetBounds(NodeTree tree, NodeCollection nodes, System.Drawing.Rectangle bounds);

		/// <summary>
		/// True when the nodes intersect the bounds.
		/// </summary>
		bool IntersectsWith(NodeTree tree, NodeCollection nodes, System.Drawing.Rectangle bounds);

		/// <summary>
		/// Draws the lines connecting the nodes within the clip.
		/// </summary>
		void DrawConnectors(NodeTree tree, NodeCollection nodes, System.Drawing.Graphics graphics, System.Drawing.Rectangle clip, bool selected);

		/// <summary>
		/// Handles a mouse press; true when the layout used the event.
		/// </summary>
		bool MouseDown(NodeTree tree, NodeCollection nodes, TreeNode2 node, System.Windows.Forms.MouseButtons button, System.Drawing.Point location);

		/// <summary>
		/// Handles mouse movement; true when the layout used the event.
		/// </summary>
		bool MouseMove(NodeTree tree, NodeCollection nodes, TreeNode2 node, System.Drawing.Point location);

		/// <summary>
		/// Applies the layout settings to the nodes.
		/// </summary>
		void ApplyToNodes(NodeTree tree, NodeCollection nodes);

		/// <summary>
		/// Returns the layout to its start state.
		/// </summary>
		void Reset(NodeTree tree);

		/// <summary>
		/// Draws the items over the tree.
		/// </summary>
		void DrawOverlay(NodeTree tree, System.Drawing.Graphics graphics, System.Collections.ArrayList items);

		/// <summary>
		/// Loads the items into the tree.
		/// </summary>
		void LoadItems(NodeTree tree, System.Collections.ArrayList items);
	}

}
