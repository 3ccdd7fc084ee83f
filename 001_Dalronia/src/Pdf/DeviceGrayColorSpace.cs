namespace Dalronia.Pdf { 
	using System;

	using Dalronia.Core;

	/// <summary>
	/// Pdf DeviceGray colorspace
	/// </summary>
	internal class DeviceGrayColorSpace : ColorSpace { 
		/// <summary>
		/// Get colorspace from resources
		/// </summary>
		public static DeviceGrayColorSpace Create(bool register) { 
			// The color space is the bare name DeviceGray with no parameters. The register flag
			// only decides whether its content is also registered with PdfFactory.
			DeviceGrayColorSpace result = Resources.Get(PDF.CreateName("DeviceGray"), typeof(DeviceGrayColorSpace)) as DeviceGrayColorSpace; 
			if(register) PdfFactory.Register(result.Content); 
			return result; } 
		public static DeviceGrayColorSpace Create() { return Create(false); }
		internal DeviceGrayColorSpace(PdfDirectObject obj) : base(obj) { }
		/// <summary>
		/// Number of components
		/// </summary>
		public override int ComponentCount  { get { return 1; } }
		/// <summary>
		/// Type name. Can be one of: DeviceGray, DeviceRGB, DeviceCMYK, CalGray, CalRGB, ICCBased, Lab, Separation, DeviceN, Indexed, Pattern
		/// </summary>
		public override string Name { get { return "DeviceGray"; } }
	}
}
