namespace Dalronia.Drawing.Fonts
{
	/// <summary>
	/// Plain holder of scale and offset values with no checks, so any double, including NaN, is
	/// stored as given.
	/// </summary>
	internal class GlyphMetrics
	{
		private double _widthScale;
		private double _heightScale;
		private double _leftOffset;
		private double _rightOffset;
		private double _topOffset;
		private double _bottomOffset;
		private double _horizontalOffset;
		private double _verticalOffset;
		public double WidthScale
		{
			get { return _widthScale; }
			set { _widthScale = value; }
		}
		public double HeightScale
		{
			get { return _heightScale; }
			set { _heightScale = value; }
		}
		public double LeftOffset
		{
			get { return _leftOffset; }
			set { _leftOffset = value; }
		}
		public double RightOffset
		{
			get { return _rightOffset; }
			set { _rightOffset = value; }
		}
		public double TopOffset
		{
			get { return _topOffset; }
			set { _topOffset = value; }
		}
		public double BottomOffset
		{
			get { return _bottomOffset; }
			set { _bottomOffset = value; }
		}
		public double HorizontalOffset
		{
			get { return _horizontalOffset; }
			set { _horizontalOffset = value; }
		}
		public double VerticalOffset
		{
			get { return _verticalOffset; }
			set { _verticalOffset = value; }
		}
	}
}
