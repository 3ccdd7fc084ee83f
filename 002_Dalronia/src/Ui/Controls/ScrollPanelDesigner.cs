/*
 * Locks the designed control against moving or resizing and returns an empty designer action list.
 */
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace Ui.Controls {
	public class ScrollPanelDesigner : ScrollableControlDesigner	{

		public override SelectionRules SelectionRules {
			get {
				return SelectionRules.Locked;
			}
		}

		public override DesignerActionListCollection ActionLists {
			get {
				return new DesignerActionListCollection();
			}
		}
	}
}
