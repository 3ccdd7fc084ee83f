/*
 * Designer for page controls that forwards left mouse clicks on the selected page to its tab
 * strip, so the strip's buttons respond at design time. Message coordinates are mapped from page
 * client space to screen and then to strip client space. A double-click that hits a strip button
 * is swallowed; every other message still reaches the base designer.
 */
namespace Ui.Controls {
	using System.Collections;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	internal class PageHostDesigner : ParentControlDesigner {
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONDBLCLK = 0x0203;

		public override ICollection AssociatedComponents {
			get {
				if (Control is DesignPageControl) {
					// For a DesignPageControl, its n14CC collection is reported as the associated
					// components.
					return ((DesignPageControl)Control).n14CC;
				}
				return base.AssociatedComponents;
			}
		}

		private ISelectionService selectionService;
		public ISelectionService SelectionService {
			get {
				if (selectionService == null) {
					// Fetched lazily and cached; remains null if the host provides no selection
					// service.
					selectionService = (ISelectionService)GetService(typeof(ISelectionService));
				}
				return selectionService;
			}
		}

		protected override bool DrawGrid {
			get {
				return false;
			}
		}

		protected override void WndProc(ref Message m) {
			if (m.Msg == WM_LBUTTONDOWN) {
				DesignPageControl page = SelectionService.PrimarySelection as DesignPageControl;
				if (page != null) {
					TabStripPanel strip = page.TabStrip;
					if (strip != null) {
						// x is the low 16 bits and y the high 16 bits, both sign-extended; LParam
						// 0x0014000A gives x=10, y=20.
						int x = unchecked((int)(short)((int)m.LParam & 0xFFFF));
						int y = unchecked((int)(short)(((uint)((int)m.LParam & -65536))>>16));
						Point screenPoint = page.PointToScreen(new Point(x, y));
						Point stripPoint = strip.PointToClient(screenPoint);
						// The mouse-down is still passed to the base designer afterwards.
						strip.HandleButtonMouseDown(m.HWnd, stripPoint);
					}
				}
			}
			else if (m.Msg == WM_LBUTTONDBLCLK) {
				DesignPageControl page = SelectionService.PrimarySelection as DesignPageControl;
				if (page != null) {
					TabStripPanel strip = page.TabStrip;
					if (strip != null) {
						int x = unchecked((int)(short)((int)m.LParam & 0xFFFF));
						int y = unchecked((int)(short)(((uint)((int)m.LParam & -65536))>>16));
						Point screenPoint = page.PointToScreen(new Point(x, y));
						Point stripPoint = strip.PointToClient(screenPoint);
						if (strip.HitTestButtons(m.HWnd, stripPoint)) {
							return;
						}
					}
				}
			}
			base.WndProc(ref m);
		}
	}
}
