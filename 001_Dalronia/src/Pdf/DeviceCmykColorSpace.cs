namespace Dalronia.Pdf { 
	using System;

	using Dalronia.Core;

	/// <summary>
	/// Pdf DeviceCMYK colorspace
	/// </summary>
	internal class DeviceCmykColorSpace : ColorSpace { 
		/// <summary>
		/// Get colorspace from resources
		/// </summary>
		public static DeviceCmykColorSpace Create(bool register) { 
			// The color space is the bare name DeviceCMYK with no parameters. The register flag
			// only decides whether its content is also registered with PdfFactory.
			DeviceCmykColorSpace result = Resources.Get(PDF.CreateName("DeviceCMYK"), typeof(DeviceCmykColorSpace)) as DeviceCmykColorSpace; 
			if(register) PdfFactory.Register(result.Content); 
			return result; } 
		public static DeviceCmykColorSpace Create() { return Create(false); }
		internal DeviceCmykColorSpace(PdfDirectObject obj) : base(obj) { }
		/// <summary>
		/// Number of components
		/// </summary>
		public override int ComponentCount  { get { return 4; } }
		/// <summary>
		/// Type name. Can be one of: DeviceGray, DeviceRGB, DeviceCMYK, CalGray, CalRGB, ICCBased, Lab, Separation, DeviceN, Indexed, Pattern
		/// </summary>
		public override string Name { get { return "DeviceCMYK"; } }
	}
}
