namespace Dalronia.Text
{
	/// <summary>
	/// A range of a TextLine between two cursors (the rest of the struct, Segments, stands in
	/// Dalronia.Text.TextLayoutBuilder.cs).
	/// </summary>
	internal partial struct TextRange
	{
		internal TextCursor startCursor;
		internal TextCursor endCursor;


		public TextRange(TextCursor startCursor, TextCursor endCursor)
		{
			this.startCursor = startCursor;
			this.endCursor = endCursor;
		}


		public TextCursor StartCursor
		{
			get { return startCursor; }
			set { startCursor = value; }
		}
		
		public TextCursor EndCursor
		{
			get { return endCursor; }
			set { endCursor = value; }
		}
		
		
		
		public bool IsEmpty
		{
			// A range is empty when both cursors point at the same run, even if the runs in
			// between were removed.
			get { return startCursor.Index == endCursor.Index; }
		}

		public bool TryAdvance(ref int index)
		{
			if (IsEmpty) return false;
			// Stops at the end cursor's run; advancing uses the line's run order, not plain index
			// + 1.
			if (index == endCursor.Index) return false;
			index = startCursor.Line.Runs.NextIndex(index);
			return true;
		}


		public override string ToString()
		{
			return startCursor.Line.ToString(startCursor.Index, endCursor.Index);
		}
	}
}
