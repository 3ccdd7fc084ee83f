/*
 * A pane type whose only change from its base is to install a RegionAccumulator as its renderer
 * during initialization; all three constructors pass their arguments to the base unchanged.
 */
using Ui.Rendering;
using System.Drawing;
using System.Windows.Forms;

namespace App.Docking
{
	public class AutoHidePane : PaneBase
	{
		public AutoHidePane(bool isActive, PaneLayout layout, Point location) : base(isActive, layout, location)
		{
		}

		public AutoHidePane(bool isActive, Control control, PaneHost host, Point location) : base(isActive, control, host, location)
		{
		}

		public AutoHidePane(bool isActive, Control control, Content content, PaneHost host, Point location) : base(isActive, control, content, host, location)
		{
		}

		protected override void InitializePane(bool isActive, Control control, DockContainer.DragSourceKind sourceKind, Content content, PaneHost host, PaneLayout layout, DockManager manager, Point location)
		{
			// Assigned before the base call, so the renderer is already in place while base
			// initialization runs.
			Renderer = new RegionAccumulator();
			base.InitializePane(isActive, control, sourceKind, content, host, layout, manager, location);
		}
	}
}
