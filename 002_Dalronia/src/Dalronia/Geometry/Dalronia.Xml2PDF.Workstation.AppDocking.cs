namespace App.Docking
{
    using Ui.Rendering;

    /// <summary>
    /// Provides a window area. The window area can contain multiple windows. 
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class DockedControl : System.Windows.Forms.Control
    {
        private DockAlignment dockPane;
        private Window ownerWindow;
        private DockManager manager;

        // ********************************
        // C O N S T R U C T O R
        // ********************************
        /// <summary>
        /// Initializes a new instance of the <see cref="DockedControl"/> class.
        /// </summary>
        /// <param name="dockManager">The associated manager.</param>
        public DockedControl(DockManager dockManager)
            : base()
        {
            dockPane = null;
            ownerWindow = null;
            manager = dockManager;

            // Colours are copied once here. Later changes in the manager reach the control only
            // through ApplyProperty.
            this.BackColor = manager.BackColor;
            this.ForeColor = manager.TextColor;
        }


        // ********************************
        // P R O P E R T I E S
        // ********************************
        /// <summary>
        /// Gets the associated <see cref="DockManager"/>.
        /// </summary>
        /// <value>The associated manager.</value>
        public DockManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Gets or sets the state. The value is only for reference purpose since the <see cref="OwnerWindow"/> is the one that controls the actual visual state of the tab.
        /// </summary>
        public virtual DockAlignment DockPane
        {
            get { return dockPane; }
            set { dockPane = value; }
        }

        /// <summary>
        /// Gets or sets the parent <see cref="Window"/>.
        /// </summary>
        public Window OwnerWindow
        {
            get { return ownerWindow; }
            set
            {
                // Subclasses see the old window here before anything is moved.
                this.OnDetachingWindow(ownerWindow);

                // Setting null detaches the control from the old window's Controls without adding
                // it anywhere.
                if (value == null)
                {
                    if (ownerWindow != null)
                        ControlHelper.Remove(ownerWindow.Controls, this);
                }
                else
                {
                    if (ownerWindow != null && ownerWindow != value)
                    {
                        OnDetachingWindow(ownerWindow);
                        ControlHelper.Remove(ownerWindow.Controls, this);
                    }
                    value.Controls.Add(this);
                }

                // The field is assigned before ApplyState and OnAttachedWindow, so overrides read
                // the new window. OnAttachedWindow also runs when the new value is null.
                ownerWindow = value;

                // This brings the control to the window's current state as soon as it is attached.
                if (ownerWindow != null)
                    this.ApplyState(ownerWindow.State);

                this.OnAttachedWindow(ownerWindow);
            }
        }

        /// <summary>
        /// Called when the control is added to a <see cref="DockedControl"/> inside a <see cref="Window"/>.
        /// </summary>
        public virtual void Attach()
        {
            manager.RegisterControl(this);
        }

        /// <summary>
        /// Called when the control is about to be removed from its parent <see cref="Window"/>.
        /// </summary>
        public virtual void Detach()
        {
            manager.UnregisterControl(this);
        }

        /// <summary>
        /// Called when the control is about to activated or deactivated.
        /// </summary>
        /// <param name="active"><b>true</b> when control is being activated; <b>false</b> deactivating.</param>
        public virtual void SetActive(bool active)
        {
        }

        /// <summary>
        /// Called when location of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the location changed because the user started a drag out.</param>
        public virtual void SetVisible(bool dragging)
        {
        }

        /// <summary>
        /// Called when size of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the size changed because the user started a drag out.</param>
        public virtual void SetDocked(bool dragging)
        {
        }

        /// <summary>
        /// Called when window state of the window containing this control has been changed.
        /// </summary>
        /// <param name="dragging"><b>true</b> if the state changed because the user started a drag out.</param>
        public virtual void SetFloating(bool dragging)
        {
        }

        /// <summary>
        /// Called when title of the window has been changed.
        /// </summary>
        /// <param name="title">The new title.</param>
        public virtual void SetTitle(string title)
        {
        }

        /// <summary>
        /// Called when the state has changed.
        /// </summary>
        /// <param name="state">The new state.</param>
        public virtual void ApplyState(State state)
        {
        }

        /// <summary>
        /// Called before the parent <see cref="Window"/> will change to new parent <see cref="Window"/>.
        /// </summary>
        /// <param name="window">The new window.</param>
        public virtual void OnDetachingWindow(Window window)
        {
        }

        /// <summary>
        /// Called after the parent <see cref="Window"/> has changed to new parent <see cref="Window"/>.
        /// </summary>
        /// <param name="window">The new window.</param>
        public virtual void OnAttachedWindow(Window window)
        {
        }

        /// <summary>
        /// Only BackColor is handled, and other keys are ignored. The value must be a boxed Color,
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public virtual void ApplyProperty(AppearanceKey key, object value)
        {
            if (key == AppearanceKey.BackColor)
            {
                this.BackColor = (System.Drawing.Color)value;
                Invalidate();
            }
        }

        /// <summary>
        /// The window is told before base raises GotFocus, so handlers of that event already see
        /// the window's updated focus.
        /// </summary>
        protected override void OnGotFocus(System.EventArgs e)
        {
            if (ownerWindow != null)
                ownerWindow.NotifyControlFocused(this);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            if (ownerWindow != null)
                ownerWindow.NotifyControlUnfocused(this);
            base.OnLostFocus(e);
        }
    }
}
