namespace Dalronia.Pdf { 
	using System;
	
	using Dalronia.Core;

	/// <summary>
	/// Pdf CIE-Based colorspace
	/// </summary>
	internal abstract class CalibratedColorSpace : CieColorSpace { 
		/// <summary>
		/// Source must be an array of the family name followed by a parameter dictionary, because
		/// Dictionary casts Source and reads element 1.
		/// </summary>
		internal CalibratedColorSpace(PdfDirectObject obj) : base(obj) { }
		/// <summary>
		/// Dictionary with CIE colorspace parameters
		/// </summary>
		public override PdfDictionary Dictionary { get { return ((PdfArray)Source)[1] as PdfDictionary; } }
		/// <summary>
		/// (Required) An array of three numbers [XW YW ZW] specifying the tristimulus value, in the CIE 1931 XYZ space 
		/// (see 7.3 Color Sand CMAPs), of the diffuse white point. The numbers XW  and ZW must be positive, and YW shall be equal to 1.0.
		/// </summary>
		public Dalronia.Core.DoubleVector WhitePoint { set { WhitePoint.CopyFrom(value); } get { return whitePoint != null ? whitePoint : whitePoint = new CalibrationParameter(Dictionary, "WhitePoint", false, new double[]{1, 1, 1}); } }
		/// <summary>
		/// (Optional) An array of three numbers [XB YB ZB] specifying the tristimulus value, in the CIE 1931 XYZ space, of the black point. 
		/// All three numbers must be non-negative. Default value: the CIE XYZ tristimulus values of black, which are normally all 0.0
		/// </summary>
		public Dalronia.Core.DoubleVector BlackPoint { set { BlackPoint.CopyFrom(value); } get { return blackPoint != null ? blackPoint : blackPoint = new CalibrationParameter(Dictionary, "BlackPoint", false, new double[]{0, 0, 0}); } }
		/// <summary>
		/// Return or sets exponent for CalGray colorspace
		/// </summary>
		public virtual Dalronia.Core.DoubleVector Gamma { set { Gamma.CopyFrom(value); } get { throw new NotSupportedException(); } }
		/// <summary>
		/// These are created on first read with defaults [1 1 1] and [0 0 0]. The setters copy
		/// values into them instead of replacing them.
		/// </summary>
		private CalibrationParameter whitePoint;
		private CalibrationParameter blackPoint;
		/// <summary>
		/// This is internal so CalGrayColorSpace can cache Gamma here. The base Gamma getter throws
		/// NotSupportedException, so setting Gamma on other subclasses throws too.
		/// </summary>
		internal CalibrationParameter gamma;
	}
}
