#region Using directives

using System;
using Dalronia.Drawing;
using Dalronia.Publisher.Rendering;

#endregion

namespace Dalronia.Publisher.Graphics
{
	using PageBounds = Dalronia.BoundingBox;
	using Canvas = Dalronia.Publisher.Rendering.GraphicsContext;
	#region GrForm
	/// <summary>
	/// Represents information about custom form.
	/// </summary>
	public class FormGraphic : GraphicsElement
	{
		#region Fields

		private	GraphicsRecorder			form;		// XForm.
		private readonly PageBounds		position;		// Position.

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FormGraphic"/> class.
		/// </summary>
		/// <param name="form">XForm.</param>
		/// <param name="position">Position.</param>
		internal FormGraphic(GraphicsRecorder form, PageBounds position)
		{
			// The form is kept, but the reference to its parent canvas is released so this graphic
			// does not hold the canvas.
			this.form		= form;
			Utils.ReleaseReference<Canvas>(this.form.parent);
			this.position	= position;
		}

		#region Public properties
		/// <summary>
		/// XForm.
		/// </summary>
		public GraphicsRecorder Form
		{
			get
			{
				if (this.disposed)
					throw new ObjectDisposedException("GrForm");
				return this.form;
			}
		}

		/// <summary>
		/// Position.
		/// </summary>
		public PageBounds Position
		{
			get
			{
				if (this.disposed)
					throw new ObjectDisposedException("GrForm");
				return this.position;
			}
		}

		/// <summary>
		/// Gets the type of graphics.
		/// </summary>
		/// <value>The type of graphics.</value>
		public override GraphicsItemKind Kind
		{
			get { return GraphicsItemKind.Form; }
		}
		#endregion

		protected override void Dispose(Boolean disposing)
		{
			// Only drops the reference to the form; the form itself is not disposed here, and the
			// accessors throw once this object is disposed.
			if (disposing && !this.disposed)
				if (!ReferenceEquals(this.form, null))
					this.form = null;
			base.Dispose(disposing);
		}
	}
	#endregion
}
