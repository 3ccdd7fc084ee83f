using System;
using Dalronia.Publisher;
using Dalronia.Text;
using Dalronia.Formatting.Layout;

namespace Dalronia.Formatting
{
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using ContentBuilder = Dalronia.Formatting.EdgeValues;
	class ContextState
	{
		public Solver document;
		public ContentBuilder previousElement;
		public ContentBuilder Reference;
		public ContentBuilder currentElement;
		public FormatOption mode;
		public Double Clear;
		public ContentBuilder nextElement;
		public TextLine text;
		public CellRange range;
		public Double offset;

		/// <summary>
		/// The fields under the names the table cell layout (LayoutBox.RepeatedParts) uses; its twin in
		/// CellLayout.SpannedCells sets LayoutState's leftRun, rightRun, currentRun and Kind in the same places
		/// (the copy constructors pair previousElement with leftRun and currentElement with currentRun).
		/// </summary>
		public ContentBuilder Available { get { return previousElement; } set { previousElement = value; } }
		public ContentBuilder ContentArea { get { return currentElement; } set { currentElement = value; } }
		public Solver Solver { get { return document; } set { document = value; } }

		public ContextState() { }
		
		/// <summary>
		/// The copy's previous element is the source's current one, and its current element is a
		/// clone so later edits stay local.
		/// </summary>
		protected ContextState(ContextState source)
		{
			this.mode = source.mode;
			this.previousElement = source.currentElement;
			this.document = source.document;
			this.currentElement = source.currentElement.Clone();
			// In Default mode the reference is cloned; in other modes it is shared with the
			// source.
			this.Reference = source.Reference == null ? null : source.mode == FormatOption.Format ? source.Reference.Clone() : source.Reference;
			this.nextElement = source.nextElement;
			this.text = source.text;
		}

		/// <summary>
		/// With asReference the copy points back at the source's current element as its reference.
		/// </summary>
		public ContextState Clone(Boolean asReference)
		{
			var state = new ContextState(this);
			if (asReference)
				state.Reference = this.currentElement;
			return state;
		}
	}
}
