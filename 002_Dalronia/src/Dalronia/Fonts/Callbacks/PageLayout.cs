/*
 * Holds six integer page measurements that the constructor presets from a kind value; after that,
 * each one can be read or overwritten on its own through its property.
 */
namespace Dalronia.Fonts.Callbacks
{
	public struct PageLayout
	{
		private int leftMargin;
		private int topMargin;
		private int rightMargin;
		private int bottomMargin;
		private int columnWidth;
		private int gutter;

		/// <summary>
		/// Every field is assigned before the switch, so a kind other than Portrait or Landscape
		/// gets the same values as Portrait.
		/// </summary>
		public PageLayout( FontSourceKind2 kind )
		{
			this.leftMargin	= 40;
			this.topMargin	= 80;
			this.rightMargin	= 80;
			this.bottomMargin	= 1400;
			this.columnWidth	= 1400;
			this.gutter	= 120;
			switch ( kind )
			{
				case FontSourceKind2.Portrait:
				{
					this.leftMargin	= 40;
					this.topMargin	= 80;
					this.rightMargin	= 80;
					this.bottomMargin	= 1400;
					this.columnWidth	= 1400;
					this.gutter	= 120;
					break;
				}
				// Landscape differs from Portrait only in two fields: top is 1400 instead of 80,
				// and bottom is 160 instead of 1400.
				case FontSourceKind2.Landscape:
				{
					this.leftMargin	= 40;
					this.topMargin	= 1400;
					this.rightMargin	= 80;
					this.bottomMargin	= 160;
					this.columnWidth	= 1400;
					this.gutter	= 120;
					break;
				}
			}
		}

		public int LeftMargin
		{
			get
			{
				return this.leftMargin;
			}
			set
			{
				this.leftMargin	= value;
			}
		}
		public int TopMargin
		{
			get
			{
				return this.topMargin;
			}
			set
			{
				this.topMargin	= value;
			}
		}
		public int RightMargin
		{
			get
			{
				return this.rightMargin;
			}
			set
			{
				this.rightMargin	= value;
			}
		}
		public int BottomMargin
		{
			get
			{
				return this.bottomMargin;
			}
			set
			{
				this.bottomMargin	= value;
			}
		}
		public int ColumnWidth
		{
			get
			{
				return this.columnWidth;
			}
			set
			{
				this.columnWidth	= value;
			}
		}
		public int Gutter
		{
			get
			{
				return this.gutter;
			}
			set
			{
				this.gutter	= value;
			}
		}
	}
}
