namespace App.Docking {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Ui.Rendering;

	/// <summary>
	///  Represents an operation to dock a DockWindow within its parent.
	/// </summary>
	public class DockPlacement : IDropTarget {
		#region Members
		/// <summary>
		///  Specifies the position within the docking parent to insert the DockWindow.
		/// </summary>
		private enum Position {
			/// <summary>
			///  Inserts the DockWindow at the beginning of the docking parent.
			/// </summary>
			Before,
			/// <summary>
			///  Inserts the DockWindow at a specific index within the docking parent.
			/// </summary>
			Index,
			/// <summary>
			///  Appends the DockWindow at the end of the docking parent.
			/// </summary>
			After
		}

		private int index;

		private Position position;

		private State state;
		#endregion Members
		#region Constructors
		/// <summary>
		///  Initializes a new instance of the <see cref="DockPlacement"/> class, inserting at either the front or at the end.
		/// </summary>
		/// <param name="parentBounds">
		///  The client bounds of the parent.
		/// </param>
		/// <param name="windowBounds">
		///  The bounds of the DockWindow.
		/// </param>
		/// <param name="state">
		///  The <see cref="State"/> of the DockWindow.
		/// </param>
		/// <param name="insertAtFront">
		///  If <lang>true</lang> insert at the beginning; otherwise insert at the end.
		/// </param>
		public DockPlacement(Rectangle parentBounds, Rectangle windowBounds, State state, bool insertAtFront)
			: base(parentBounds, windowBounds) {
			// The index is unused for Before and After.
			Initialize(insertAtFront ? DockPlacement.Position.Before : DockPlacement.Position.After, state, -1);
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="DockPlacement"/> class for inserting
		///  at a specified index.
		/// </summary>
		/// <param name="parentBounds">
		///  The client bounds of the parent.
		/// </param>
		/// <param name="windowBounds">
		///  The bounds of the DockWindow.
		/// </param>
		/// <param name="state">
		///  The <see cref="State"/> of the DockWindow.
		/// </param>
		/// <param name="index">
		///  The index to dock the DockWindow.
		/// </param>
		public DockPlacement(Rectangle parentBounds, Rectangle windowBounds, State state, int index)
			: base(parentBounds, windowBounds) {
			Initialize(DockPlacement.Position.Index, state, index);
		}

		#endregion Constructors

		#region Methods
		/// <inheritdoc />
        public override bool PerformDrop(Point point, DragTracker tracker) {
			var dragData = tracker as DockContainer;
			var manager = dragData.Manager;
			// Layout stays suspended while the alignment is added, reordered and filled, and it
			// resumes only afterwards.
			manager.Container.SuspendLayout();
			DockAlignment alignment;

            // A dragged Pane keeps its own alignment after Detach; any other drag gets a new
            // alignment from the manager for the target state.
            if (dragData.SourceKind == DockContainer.DragSourceKind.Pane) {
                dragData.Pane.Detach();
                alignment = dragData.Pane.Group;
            } else {
                alignment = manager.n16E8(state);
            }

			// The alignment must be a child of the container before SetChildIndex can move it.
			manager.Container.Controls.Add(alignment);
			switch (position) {
				case DockPlacement.Position.Before :
					manager.n16F1(alignment);
					break;
				case DockPlacement.Position.Index :
					manager.n16D6();
					manager.Container.Controls.SetChildIndex(alignment, (index + 1));
					break;
				case DockPlacement.Position.After :
					manager.n16F7(alignment);
					break;
			}

			switch (dragData.SourceKind) {
				case DockContainer.DragSourceKind.Host:
					// The window leaves its current owner before it is added here, so it is never
					// listed twice; in state n159E, each of its contents first gets n163A.
					if (dragData.Host.n1629!= null) {
						if (dragData.Host.State == State.n159E) {
							foreach (Content content in dragData.Host.Contents) {
								content.n163A();
							}
						}

						dragData.Host.n1629.Windows.Remove(dragData.Host);
					}

					alignment.Windows.Add(dragData.Host);
					break;
				case DockContainer.DragSourceKind.Content:
					if (dragData.Content.Owner != null) {
						if (dragData.Content.Owner.State == State.n159E) {
							dragData.Content.n163A();
						}

						dragData.Content.Owner.Contents.Remove(dragData.Content);
					}

					// A dragged content is wrapped in a new window from the manager.
					Window window = manager.CreateWindow(dragData.Content);
					alignment.Windows.Add(window);
					break;
				// Only the moved alignment's dock style, direction and state change; no windows
				// are added.
				case DockContainer.DragSourceKind.Pane:
					DockStyle dockStyle;
					Orientation2 direction;
					manager.n16EB(state, out dockStyle, out direction);
					alignment.Dock = dockStyle;
					var floatWindow = alignment as FloatWindow;
					if (floatWindow != null) {
						floatWindow.Direction = direction;
					}

					alignment.State = state;
					break;
			}

			// Side states keep the width of n178A, top and bottom states keep its height, and all
			// other states keep their size.
			switch (state) {
				case State.n1598 :
				case State.n1599 :
					alignment.Width = n178A.Width;
					break;
				case State.n159A :
				case State.n159B :
					alignment.Height = n178A.Height;
					break;
			}

			manager.n15DC();
			manager.Container.ResumeLayout();
			// The event is raised only after layout has resumed.
			manager.n15E1(EventArgs.Empty);
			return true;
		}

		private void Initialize(DockPlacement.Position position, State state, int index) {
			this.position = position;
			this.index = index;
			this.state = state;
		}
		#endregion Methods
	}
}
