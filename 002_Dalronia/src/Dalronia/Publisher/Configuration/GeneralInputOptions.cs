/*
 * Holds two input settings under the "general-input" name, optionally beneath a parent
 * configurable. Each property reads and writes through a static option object that all instances
 * share, passing this instance so that each object keeps its own values.
 */
namespace Dalronia.Publisher.Configuration
{
	using System;
	using Dalronia.Configuration;
	
	internal class GeneralInputOptions : ConfigurableBase 
	{
		#region Constructors
		
		public GeneralInputOptions()
			: base("general-input")
		{ }
		
		public GeneralInputOptions(ConfigurableBase parent)
			: base("general-input", parent)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Defaults to 96 and is bounded to the range 36 to 600.
		/// </summary>
		private static readonly DoubleOption PixelsPerInchOption = new DoubleOption("px-per-inch", 0, 96.0)
		{
			DisplayName = "Pixels Per Inch",
			Description = "Input resolution. Defines physical length of 1px.",
			Category = "General Options",
			Min = 36.0,
			Max = 600.0
		};
		
		public Double PixelsPerInch
		{
			get { return PixelsPerInchOption.GetValue(this); }
			set { PixelsPerInchOption.SetValue(this, value); }
		}


		private static readonly BooleanOption RasterizeWmfOption = new BooleanOption("raster-wmf", 1, true)
		{
			DisplayName = "Raster WMF",
			Description = "Supports WMF image format through rasterization.",
			Category = "General Options",
		};
		
		public Boolean RasterizeWmf
		{
			get { return RasterizeWmfOption.GetValue(this); }
			set { RasterizeWmfOption.SetValue(this, value); }
		}
		

		/// <summary>
		/// Both PropertyList and Properties return this one array, so it has to list every option
		/// defined above.
		/// </summary>
		private static readonly ConfigurableProperty[] Options = new ConfigurableProperty[] { PixelsPerInchOption, RasterizeWmfOption };
		
		protected override ConfigurableProperty[] PropertyList
		{
			get { return Options; }
		}
		
		protected override ConfigurableProperty[] Properties
		{
			get { return Options; }
		}

		#endregion
	}
}
