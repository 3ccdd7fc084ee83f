using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// How the tabs of a TabControl are drawn.
	/// </summary>
	public enum TabLook
	{
		Standard,
		Soft,
		Flat2,
		Classic,
	}

	/// <summary>
	/// Layout of a TabControl: MultiForm shows tabs for many documents, Plain a classic tab strip,
	/// Single one page at a time.
	/// </summary>
	public enum TabAppearance
	{
		MultiForm,
		Plain,
		Single,
	}

	/// <summary>
	/// Colour set of a TabControl's tabs.
	/// </summary>
	public enum TabColorScheme
	{
		LightWhite,
		Light,
		Dark,
		Blue,
		Green,
		Olive,
		Rose,
		Silver,
		Green2,
		Silver2,
	}

	/// <summary>
	/// When the tab headers of a TabControl are shown.
	/// </summary>
	public enum TabHeaderVisibility
	{
		ShowAlways,
		HideAlways,
		HideWhenSingle,
		ShowOnHover,
	}

	public delegate void SelectedItemChangedHandler(TabControl sender, TabPage oldPage, TabPage newPage);

	public delegate void TabPageEventHandler(TabControl sender, ToolTipCancelEventArgs e);

	public delegate void PageMouseHandler(TabControl sender, TabPage page, MouseEventArgs e);

	public delegate void MouseDragHandler(TabControl sender, MouseEventArgs e);

	public delegate void TabMovedHandler(TabControl sender, TabPage page, int newIndex);

	public delegate void TabPageHandler(TabControl sender, TabPage page);
}
