namespace App.Docking {
	using System.Drawing;
	using Ui.Rendering;

	/// <summary>
	/// A drop target whose drag-over and drop do nothing; the same rectangle serves as both of its
	/// bounds.
	/// </summary>
	public class EmptyDockTarget : IDropTarget {
		#region Constructors
		/// <summary>
		///  Initializes a new instance of the <see cref="EmptyDockTarget"/> class.
		/// </summary>
		public EmptyDockTarget(Rectangle bounds)
			: base(bounds, bounds) {
		}
		#endregion Constructors

		#region Methods
		/// <inheritdoc />
        public override void OnDragOver(OverlayRenderer renderer, Point point) {
		}

		/// <inheritdoc />
        public override void OnDrop(OverlayRenderer renderer, Point point) {
		}

		#endregion Methods
	}
}
