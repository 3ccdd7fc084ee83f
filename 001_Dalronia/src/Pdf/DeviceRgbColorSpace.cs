namespace Dalronia.Pdf { 
	using System;
	
	using Dalronia.Core;

	/// <summary>
	/// Pdf DeviceRGB colorspace
	/// </summary>
	internal class DeviceRgbColorSpace : ColorSpace { 
		/// <summary>
		/// Get colorspace from resources
		/// </summary>
		public static DeviceRgbColorSpace Create(bool register) { 			
			// The color space is the bare name DeviceRGB with no parameters. The register flag
			// only decides whether its content is also registered with PdfFactory.
			DeviceRgbColorSpace result = Resources.Get(PDF.CreateName("DeviceRGB"), typeof(DeviceRgbColorSpace)) as DeviceRgbColorSpace; 
			if(register) PdfFactory.Register(result.Content);
			return result; } 
		public static DeviceRgbColorSpace Create() { return Create(false); }
		internal DeviceRgbColorSpace(PdfDirectObject obj) : base(obj) { }
		/// <summary>
		/// Number of components
		/// </summary>
		public override int ComponentCount  { get { return 3; } }
		/// <summary>
		/// Type name. Can be one of: DeviceGray, DeviceRGB, DeviceCMYK, CalGray, CalRGB, ICCBased, Lab, Separation, DeviceN, Indexed, Pattern
		/// </summary>
		public override string Name { get { return "DeviceRGB"; } }
	}
}
