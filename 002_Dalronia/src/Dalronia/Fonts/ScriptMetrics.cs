namespace Dalronia.Fonts
{
	/// <summary>
	/// The subscript, superscript and strikeout values of the OS/2 table, in font units and in the
	/// table's order (Os2Table2 reads them; a font keeps them as its CharMap). The fields carry the
	/// names Os2Table2 and the layout read them by.
	/// </summary>
	public struct ScriptMetrics
	{
		/// <summary>ySubscriptXSize</summary>
		public int ySubscriptXSize;
		/// <summary>ySubscriptYSize</summary>
		public int ySubscriptYSize;
		/// <summary>ySubscriptXOffset</summary>
		public int ySubscriptXOffset;
		/// <summary>ySubscriptYOffset</summary>
		public int ySubscriptYOffset;
		/// <summary>ySuperscriptXSize</summary>
		public int ySuperscriptXSize;
		/// <summary>ySuperscriptYSize</summary>
		public int ySuperscriptYSize;
		/// <summary>ySuperscriptXOffset</summary>
		public int ySuperscriptXOffset;
		/// <summary>ySuperscriptYOffset</summary>
		public int ySuperscriptYOffset;
		/// <summary>yStrikeoutSize</summary>
		public int yStrikeoutSize;
		/// <summary>yStrikeoutPosition</summary>
		public int yStrikeoutPosition;

		public int SubscriptXSize
		{
			get { return ySubscriptXSize; }
			set { ySubscriptXSize = value; }
		}

		public int SubscriptYSize
		{
			get { return ySubscriptYSize; }
			set { ySubscriptYSize = value; }
		}

		public int SuperscriptXSize
		{
			get { return ySuperscriptXSize; }
			set { ySuperscriptXSize = value; }
		}

		public int SuperscriptYSize
		{
			get { return ySuperscriptYSize; }
			set { ySuperscriptYSize = value; }
		}

		public int SubscriptSize
		{
			get { return ySubscriptYSize; }
			set { ySubscriptYSize = value; }
		}

		public int SuperscriptSize
		{
			get { return ySuperscriptYSize; }
			set { ySuperscriptYSize = value; }
		}

		public int SubscriptXOffset
		{
			get { return ySubscriptXOffset; }
			set { ySubscriptXOffset = value; }
		}

		public int SubscriptYOffset
		{
			get { return ySubscriptYOffset; }
			set { ySubscriptYOffset = value; }
		}

		public int SuperscriptXOffset
		{
			get { return ySuperscriptXOffset; }
			set { ySuperscriptXOffset = value; }
		}

		public int SuperscriptYOffset
		{
			get { return ySuperscriptYOffset; }
			set { ySuperscriptYOffset = value; }
		}
	}
}
