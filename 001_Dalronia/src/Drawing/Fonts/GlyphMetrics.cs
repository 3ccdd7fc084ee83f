namespace Dalronia.Drawing.Fonts
{
	/// <summary>
	/// Plain holder of one offset per baseline, named after the MetricKey values (as FontFile2 and
	/// EmbeddedImage set them), with no checks, so any double, including NaN, is stored as given.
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
		public double None
		{
			get { return _widthScale; }
			set { _widthScale = value; }
		}
		public double Ascender
		{
			get { return _heightScale; }
			set { _heightScale = value; }
		}
		public double Descender
		{
			get { return _leftOffset; }
			set { _leftOffset = value; }
		}
		public double LineGap
		{
			get { return _rightOffset; }
			set { _rightOffset = value; }
		}
		public double CapHeight
		{
			get { return _topOffset; }
			set { _topOffset = value; }
		}
		public double XHeight
		{
			get { return _bottomOffset; }
			set { _bottomOffset = value; }
		}
		public double StemV
		{
			get { return _horizontalOffset; }
			set { _horizontalOffset = value; }
		}
		public double StemH
		{
			get { return _verticalOffset; }
			set { _verticalOffset = value; }
		}
	}
}
