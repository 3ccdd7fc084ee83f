namespace Ui.Controls
{
	/// <summary>
	/// Which hidden tab pages TabbedGroupsControl.RecoverAllVisible brings back (TabScope).
	/// </summary>
	public enum AnchorFlags
	{
		All,
	}

	/// <summary>
	/// When the tab headers of the groups in a TabbedGroupsControl are shown (DisplayMode):
	/// ShowAll and HideAll for every group, ShowMultiple only where a group holds more than one page,
	/// ShowSelected and ShowSelectedMultiple follow the selected group; ShowTabsOnHover and
	/// ShowSelectedTabsOnHover show the headers of (the other) groups when the mouse is over them.
	/// </summary>
	public enum TabDisplayMode
	{
		ShowAll,
		HideAll,
		ShowMultiple,
		ShowSelected,
		ShowSelectedMultiple,
		ShowTabsOnHover,
		ShowSelectedTabsOnHover,
	}
}

namespace Ui.Rendering
{
	/// <summary>
	/// The feedback drawn while a tab page is dragged between the groups of a TabbedGroupsControl (TabShape).
	/// </summary>
	public enum DragFeedbackStyle
	{
		Squares,
		Ghost,
		Solid,
		Indicator,
		NoIndicator,
	}
}
