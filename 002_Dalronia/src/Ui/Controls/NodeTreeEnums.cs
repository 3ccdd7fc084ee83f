using System;

namespace Ui.Controls
{
	/// <summary>
	/// The border NodeTreeControl draws around its client area.
	/// </summary>
	public enum TreeBorderStyle
	{
		None,
		Solid,
		Dotted,
		Dashed,
		Flat,
		Fixed3D,
		Themed,
		Raised,
		RaisedInner,
		RaisedOuter,
		Sunken,
		SunkenInner,
		SunkenOuter,
		Etched,
		Bump,
		Adjust
	}

	/// <summary>
	/// When the tree shows its scroll bars.
	/// </summary>
	public enum ScrollBarVisibility
	{
		Never,
		Always,
		Auto
	}

	/// <summary>
	/// How many nodes the user may select.
	/// </summary>
	public enum SelectionMode
	{
		None,
		Single,
		Multiple,
		// The default (ResetRenderMode): a click selects one node. ApplySelectionWithModifiers (.6) knows
		// only None, Single and Multiple, so the default is single selection under another name.
		Standard = Single,
		HotTrack = 4,
		Browse
	}

	/// <summary>
	/// What a click or double click on a node or group does to its expansion.
	/// </summary>
	public enum NodeExpandAction
	{
		None,
		Expand,
		Toggle,
		ExpandOrCollapse
	}

	/// <summary>
	/// The step the tree scrolls by.
	/// </summary>
	public enum ScrollUnit
	{
		Pixel,
		Node,
		Item
	}

	/// <summary>
	/// How the expand boxes and check boxes are drawn.
	/// </summary>
	public enum ScrollKind
	{
		Themed,
		Flat,
		Gradient,
		XP,
		Metro
	}

	/// <summary>
	/// The check box the tree gives its nodes.
	/// </summary>
	public enum CheckBoxStyle
	{
		None,
		CheckBox,
		ThreeState,
		RadioButton,
		XPSquare,
		XPCircle,
		XPRhombus
	}

	/// <summary>
	/// The check box of one node; Inherit takes the tree's CheckBoxStyle.
	/// </summary>
	public enum CheckBoxStyle2
	{
		Inherit,
		DefaultCheckBox,
		CheckBox,
		ThreeState,
		RadioButton,
		XPSquare,
		XPCircle,
		XPRhombus
	}

	/// <summary>
	/// Which view controller lays out the nodes.
	/// </summary>
	public enum ViewControllerStyle
	{
		Default,
		Groups,
		// The presets (ApplyStyle) choose Groups; the controller switches (LayoutStyle, RenderBehavior,
		// ViewControllerMode) know Default and Outlook: the group look under its other name.
		Outlook = Groups
	}

	/// <summary>
	/// The border drawn around a group.
	/// </summary>
	public enum GroupBorderStyle
	{
		None,
		Line,
		Frame,
		Dark,
		DarkNoTop
	}

	/// <summary>
	/// Where the expand boxes and connecting lines are shown.
	/// </summary>
	public enum ButtonKind
	{
		None,
		Never,
		Always,
		RootOnly,
		ChildrenOnly
	}

	/// <summary>
	/// How strongly a gradient fill is shaded.
	/// </summary>
	public enum BevelStyle
	{
		Standard,
		Soft,
		Normal,
		Deep,
		Bright,
		Strong
	}

	/// <summary>
	/// The direction of a gradient fill.
	/// </summary>
	public enum Rotation
	{
		Vertical
	}

	/// <summary>
	/// On which levels the expand indicators are drawn.
	/// </summary>
	public enum ControlFlags
	{
		None,
		AllLevels,
		ExpandedChildren
	}

	/// <summary>
	/// The indicator image shown beside a node.
	/// </summary>
	public enum MessageIcon
	{
		None
	}

	/// <summary>
	/// The predefined looks ApplyStyle sets up.
	/// </summary>
	public enum NodeKind
	{
		Default,
		Plain,
		Hyperlink,
		OutlookGroups,
		Vista,
		List,
		XPExplorer,
		XPExplorerBar,
		MenuItem,
		MenuItemPressed,
		Office2007Blue,
		Office2007Silver,
		Office2007Black,
		Office2007BlueBar,
		Office2007SilverBar,
		Office2007BlackBar,
		Office2007BluePressed,
		Office2007SilverPressed,
		Office2007BlackPressed
	}

	/// <summary>
	/// The colouring of the groups and their title bars.
	/// </summary>
	public enum ContextMenuKind
	{
		Plain,
		Standard,
		MenuItem,
		MenuItemFlat,
		MenuItemLight,
		Office2003,
		Office2003Group,
		XPExplorer,
		XPExplorerBar,
		Office2007Blue,
		Office2007Silver,
		Office2007Black,
		Office2007BlueSide,
		Office2007SilverSide,
		Office2007BlackSide,
		Office2007BlueBar,
		Office2007SilverBar,
		Office2007BlackBar,
		Office2007BlueFlat,
		Office2007SilverFlat,
		Office2007BlackFlat,
		Office2007BlueGroup,
		Office2007SilverGroup,
		Office2007BlackGroup
	}
}
