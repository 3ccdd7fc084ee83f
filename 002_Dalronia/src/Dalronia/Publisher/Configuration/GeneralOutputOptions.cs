/*
 * Holds five output settings under the "general-output" name, built like the input options: static
 * option descriptors carrying a key and a default, and instance properties that get and set their
 * values through them with this object.
 */
namespace Dalronia.Publisher.Configuration
{
	using System;
	using Dalronia.Configuration;
	
	internal class GeneralOutputOptions : ConfigurableBase 
	{
		#region Constructors
		
		public GeneralOutputOptions()
			: base("general-output")
		{ }
		
		public GeneralOutputOptions(ConfigurableBase parent)
			: base("general-output", parent)
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Defaults to 300, which lies inside the allowed range of 36 to 600.
		/// </summary>
		private static readonly DoubleOption DpiOption = new DoubleOption("dpi", 0, 300.0)
		{
			DisplayName = "DPI",
			Description = "Output resolution. In GDI+ based raster formats defines output image resolution. In all vector formats indicates maximal resultion for document downsampled images.",
			Category = "General Options",
			Min = 36.0,
			Max = 600.0
		};
		
		public Double Dpi
		{
			get { return DpiOption.GetValue(this); }
			set { DpiOption.SetValue(this, value); }
		}


		private static readonly BooleanOption DownsampleImagesOption = new BooleanOption("make-downsampling", 1, true)
		{
			DisplayName = "Downsample Images",
			Description = "Downsample images with resolution above a certain value.",
			Category = "Image Downsampling",
		};
		
		public Boolean DownsampleImages
		{
			get { return DownsampleImagesOption.GetValue(this); }
			set { DownsampleImagesOption.SetValue(this, value); }
		}
		

		/// <summary>
		/// Unlike page numbering, this choice sets neither PossibleValues nor IsStrict.
		/// </summary>
		private static readonly ChoiceOption CreationTimeOption = new ChoiceOption("creation-time", 2, "")
		{
			DisplayName = "Creation Time",
			Description = "If you use this option the document creation time will be fixed. Otherwise, a document formatted several times will give a result different at the binary level.",
			Category = "General Options",
		};
		
		public String CreationTime
		{
			get { return CreationTimeOption.GetValue(this); }
			set { CreationTimeOption.SetValue(this, value); }
		}


		/// <summary>
		/// Lists "restart" and "continue" as PossibleValues and sets IsStrict; the default
		/// "restart" is one of the listed values.
		/// </summary>
		private static readonly ChoiceOption PageNumberingOption = new ChoiceOption("page-numbering", 3, "restart")
		{
			DisplayName = "Page numbering",
			Description = "Wheather to restart page numbering for every document in \"Merge document\" mode",
			Category = "General Options",
			PossibleValues = new String[] { "restart", "continue" },
			IsStrict = true
		};
		
		public String PageNumbering
		{
			get { return PageNumberingOption.GetValue(this); }
			set { PageNumberingOption.SetValue(this, value); }
		}


		/// <summary>
		/// Off by default, unlike the downsampling switch, which defaults to true.
		/// </summary>
		private static readonly BooleanOption AntiAliasingOption = new BooleanOption("anti-aliasing", 4, false)
		{
			DisplayName = "Anti-Aliasing",
			Description = "Use anti-aliased GDI+ drawing mode.",
			Category = "General Options",
		};
		
		public Boolean AntiAliasing
		{
			get { return AntiAliasingOption.GetValue(this); }
			set { AntiAliasingOption.SetValue(this, value); }
		}
		

		/// <summary>
		/// Lists all five options in the order of the numbers passed as their second argument, 0 to
		/// 4; PropertyList and Properties both return this array.
		/// </summary>
		private static readonly ConfigurableProperty[] Options = new ConfigurableProperty[] { DpiOption, DownsampleImagesOption, CreationTimeOption, PageNumberingOption, AntiAliasingOption };
		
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
