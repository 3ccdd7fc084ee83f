using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace App.Ui.Controls
{
    /// <summary>
    /// Designer class for the host control.
    /// </summary>
    /// <remarks>
    /// Disables all designer action lists.
    /// </remarks>
    internal class LockedScrollDesigner : ScrollableControlDesigner
    {
        #region Overriden Properties

        /// <summary>
        /// Gets the design-time action lists supported by the component
        /// associated with the designer.
        /// </summary>
        /// <value>Empty DesignerActionListCollection</value>
        /// <remarks>
        /// This member overrides
        /// <see cref="p:System.ComponentModel.Design.ComponentDesigner.ActionLists"/>.
        /// </remarks>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // A new empty collection on every get, so the designer offers no smart-tag actions
                // for the control.
                return new DesignerActionListCollection();
            }
        }

        /// <summary>
        /// Gets the selection rules that indicate the movement capabilities of 
        /// a component.
        /// </summary>
        /// <value>Locked selection rules.</value>
        /// <remarks>
        /// This member overrides <see cref="p:System.Windows.Forms.Design.ControlDesigner.SelectionRules"/>.
        /// </remarks>
        public override SelectionRules SelectionRules
        {
            get
            {
                // Locked stops the control from being moved or resized on the design surface.
                return SelectionRules.Locked;
            }
        }

        #endregion Overriden Properties
    }
}
