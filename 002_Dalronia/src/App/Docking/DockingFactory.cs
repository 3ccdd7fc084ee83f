/*
 * Each method builds and returns a new docking UI component, passing its arguments straight to
 * that component's constructor. All of them are virtual, so a subclass can override any one to
 * supply a different construction while callers keep the same signatures. The class holds no
 * fields and shares no state between calls, so the methods can be called in any order.
 */
using System;

using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace App.Docking {
	/// <summary>
	/// Distill the logic of the factory methods into this class.
	/// </summary>
	public class DockingFactory	{
#region factory methods
		public virtual PaneLayout CreatePaneLayout(DockManager manager, DockAlignment alignment, DockOptions options)	{return new PaneLayout(manager, alignment, options);}
		public virtual FloatWindow CreateFloatWindow(DockManager manager, State state, Ui.Rendering.VisualStyle style, Ui.Rendering.Orientation2 orientation, bool flag) {return new FloatWindow(manager, state, style, orientation, flag);}
		public virtual PaneIndicator CreatePaneIndicator(DockManager manager, Ui.Rendering.VisualStyle indicatorStyle) {return new PaneIndicator(manager, indicatorStyle);}
		/// <summary>
		/// The three handlers go to the constructor in the order given. CreateCaptionBar,
		/// CreatePaneTabStrip, CreateAutoHideStrip and CreateVerticalStrip all share this parameter
		/// list, but each one builds a different caption type.
		/// </summary>
		public virtual PlainCaptionBar CreateCaptionBar(DockManager manager, PaneHost host, EventHandler firstHandler, EventHandler secondHandler, EventHandler thirdHandler, DockOptions options) {return new PlainCaptionBar(manager, host, firstHandler, secondHandler, thirdHandler, options);}
		public virtual StandardCaption CreatePaneTabStrip(DockManager manager, PaneHost host, EventHandler firstHandler, EventHandler secondHandler, EventHandler thirdHandler, DockOptions options) {return new StandardCaption(manager, host, firstHandler, secondHandler, thirdHandler, options);}
		public virtual Office2003Caption CreateAutoHideStrip(DockManager manager, PaneHost host, EventHandler firstHandler, EventHandler secondHandler, EventHandler thirdHandler, DockOptions options) {return new Office2003Caption(manager, host, firstHandler, secondHandler, thirdHandler, options);}
		public virtual OfficeCaption CreateVerticalStrip(DockManager manager, PaneHost host, EventHandler firstHandler, EventHandler secondHandler, EventHandler thirdHandler, DockOptions options) {return new OfficeCaption(manager, host, firstHandler, secondHandler, thirdHandler, options);}
		/// <summary>
		/// Each background factory wraps one specific caption type, so its argument must come from
		/// the matching caption factory above. For example, CreateStripContainer takes the
		/// OfficeCaption that CreateVerticalStrip returns.
		/// </summary>
		public virtual CaptionBackgroundPanel CreateStripContainer(OfficeCaption caption) { return new CaptionBackgroundPanel(caption);}
		public virtual ThemedCaptionBackground CreateAutoHidePanel(Office2003Caption caption) { return new ThemedCaptionBackground(caption);}
		public virtual PlainCaptionBackground CreateHorizontalStripAdapter(StandardCaption caption) { return new PlainCaptionBackground(caption);}
		public virtual DockGrid CreateDockGrid(DockManager manager, DockStyle dock) {return new DockGrid(manager, dock);}
		/// <summary>
		/// The splitter is a type nested in DockGrid and is given the grid it belongs to along with
		/// the manager.
		/// </summary>
		public virtual DockGrid.Splitter2 CreateSplitter(DockManager manager, DockGrid grid, Ui.Rendering.SplitterLayout layout) {return new DockGrid.Splitter2(manager, grid, layout);}
		public virtual TabIndicator CreateTabIndicator(Ui.Rendering.VisualStyle style, bool flag) {return new TabIndicator(style, flag);}
#endregion
	}
}
