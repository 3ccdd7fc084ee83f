namespace Dalronia.Pdf { 
	using System;

	using Dalronia.Core;

	/// <summary>
	/// Pdf CalGray colorspace
	/// </summary>
	internal class CalGrayColorSpace : CalibratedColorSpace { 
		/// <summary>
		/// Create a new calgray colorspace with default WhitePoint = [1.0 1.0 1.0]
		/// </summary>
		public static CalGrayColorSpace Create() { return Create(false); }
		/// <summary>
		/// Create a new calgray colorspace with default WhitePoint = [1.0 1.0 1.0]
		/// </summary>
		/// <param name="register">Register object</param>
		public static CalGrayColorSpace Create(bool register) { return Create(register, new double[]{1, 1, 1}); } 
		/// <summary>
		/// Create a new calgray colorspace
		/// </summary>
		/// <param name="register">Register object</param>
		/// <param name="whitePoint">Array of X, Y, and Z values that specify the WhitePoint tristimulus value for the diffuse white point.</param>
		public static CalGrayColorSpace Create(bool register, double[] whitePoint) { PdfArray array = PdfFactory.CreateArray(2); array[0] = (PdfObject)PDF.CreateName("CalGray");
			// This builds the array [/CalGray dict] and writes only WhitePoint. BlackPoint and
			// Gamma stay absent until set, and their getters fall back to [0 0 0] and 1.
			PdfDictionary dict; array[1] = (PdfObject)(dict = PdfFactory.CreateDictionary()); dict["WhitePoint"] = PDF.CreateNumberArray(whitePoint); CalGrayColorSpace result = Resources.Get(array, typeof(CalGrayColorSpace)) as CalGrayColorSpace; 
			// The array is registered only after the wrapper is obtained. With register false, the
			// color space is only wrapped.
			if(register) PdfFactory.Register(array); return result; } 
		/// <summary>
		/// Create a new calgray colorspace
		/// </summary>
		/// <param name="register">Register object</param>
		/// <param name="whitePoint">Array of X, Y, and Z values that specify the colorspace's tristimulus value for the diffuse white point.</param>
		/// <param name="blackPoint">Array of X, Y, and Z values that specify the colorspace's tristimulus value for the black point</param>
		/// <returns>A new cie colorspace</returns>
		public static CalGrayColorSpace Create(bool register, double[] whitePoint, double[] blackPoint) { 
			// BlackPoint is applied after creation through its setter, which copies the values
			// into the parameter vector. The gamma overload sets Gamma first, converting the
			// single number to a one-element vector.
			CalGrayColorSpace result = Create(register, whitePoint);	result.BlackPoint = (DoubleVector)blackPoint; return result; }
		/// <summary>
		/// Create a new calgray colorspace
		/// </summary>
		/// <param name="register">Register object</param>
		/// <param name="whitePoint">Array of X, Y, and Z values that specify the colorspace's tristimulus value for the diffuse white point.</param>
		/// <param name="blackPoint">Array of X, Y, and Z values that specify the colorspace's tristimulus value for the black point</param>
		/// <param name="gamma">Gamma value of colorspace. Default value:1.</param>
		/// <returns>A new cie based calgray colorspace</returns>
		public static CalGrayColorSpace Create(bool register, double[] whitePoint, double[] blackPoint, double gamma) { CalGrayColorSpace result = Create(register, whitePoint);	result.Gamma = (DoubleVector)(double)gamma; result.BlackPoint = (DoubleVector)blackPoint; return result; }
		/// <summary>
		/// Wraps an existing [/CalGray dict] array. WhitePoint, BlackPoint and Gamma are read from
		/// the dictionary only on first access.
		/// </summary>
		internal CalGrayColorSpace(PdfDirectObject obj) : base(obj) { }

		/// <summary>
		/// (Optional) A number defining the exponent for the CalGray gamma function
		/// </summary>
		public override DoubleVector Gamma { set { Gamma.CopyFrom(value); } get { return gamma != null ? gamma : gamma = new CalibrationParameter(Dictionary, "Gamma", true, new double[]{1}); } }
		/// <summary>
		/// Number of components
		/// </summary>
		public override int ComponentCount  { get { return 1; } }
		/// <summary>
		/// Type name. Can be one of: DeviceGray, DeviceRGB, DeviceCMYK, CalGray, CalRGB, ICCBased, Lab, Separation, DeviceN, Indexed, Pattern
		/// </summary>
		public override string Name { get { return "CalGray"; } }
	}
}
