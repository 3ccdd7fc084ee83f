using System.Collections;
using System.Windows.Forms.Design;

namespace Ui.Controls
{
	/// <summary>
	/// Design-time support of the TabControl: its pages belong to it, so they are copied and
	/// deleted together with the control.
	/// </summary>
	internal class TabControlDesigner : ParentControlDesigner
	{
		public override ICollection AssociatedComponents
		{
			get
			{
				TabControl control = Control as TabControl;
				if (control != null)
					return control.Pages;
				return base.AssociatedComponents;
			}
		}
	}
}
