namespace Dalronia.Publisher.Configuration
{
	/// <summary>
	/// Defines general options of publisher
	/// </summary>
	/// <remarks>Defines the configuration options of <seealso cref="ConfigSection">ConfigSection</seealso></remarks>
	public class FormattingContext : ConfigSection
	{
		/// <summary>
		/// Defaults to 96 and is limited to 36..600. For GDI+ raster output it is the image
		/// resolution. For vector output it is the ceiling that downsampled images are reduced to.
		/// </summary>
		static readonly ConfigSection.DoubleProperty dpiProperty = new ConfigSection.DoubleProperty("dpi", 0, 96)
		{
			DisplayName = "DPI",
			Description = "Output resolution. In GDI+ based raster formats defines output image resolution. In all vector formats indicates maximal resultion for document downsampled images.",
			Category = "General Options",
			Min = 36,
			Max = 600
		};

		/// <summary>
		/// On by default. Images above the DPI setting are downsampled unless this is turned off.
		/// </summary>
		static readonly ConfigSection.BooleanProperty downsamplingProperty = new ConfigSection.BooleanProperty("make-downsampling",
				1, true)
			{
				DisplayName = "Downsample Images",
				Description = "Downsample images with resolution above a certain value.",
				Category = "Image Downsampling"
			};
		
		/// <summary>
		/// An empty default leaves the creation time unfixed, so formatting the same input twice
		/// gives binary-different output. Setting a value makes repeated runs reproducible.
		/// </summary>
		static readonly ConfigSection.StringProperty creationTimeProperty = new ConfigSection.StringProperty("creation-time",
				2, "")
			{
				DisplayName = "Creation Time",
				Description = "If you use this option the document creation time will be fixed. Otherwise, a document formatted several times will give a result different at the binary level.",
				Category = "General Options"
			};
		
		/// <summary>
		/// Default configuration options
		/// </summary>
		static readonly ConfigSection.ConfigProperty[] properties = { dpiProperty, downsamplingProperty, creationTimeProperty, };

		/// <summary>
		/// Initializes new instance of <seealso cref="FormattingContext">FormattingContext</seealso> class
		/// </summary>
		public FormattingContext() : base("general-output")
		{
		}

		/// <summary>
		/// Initializes new instance of <seealso cref="FormattingContext">FormattingContext</seealso> class
		/// with specified <seealso cref="ConfigSection">parent</seealso> configuration
		/// </summary>
		/// <param name="parent">
		/// Configuration of parent
		/// </param>
		public FormattingContext(ConfigSection parent) : base("general-output", parent)
		{
		}
		
		/// <summary>
		/// The DPI of output documents
		/// </summary>
		/// <remarks>
		/// For raster formats defines resolution of output images. For vector formats 
		/// defines maximal resolution of downsampled images.
		/// </remarks>
		/// <seealso cref="Dpi"/>
		public double Dpi
		{
			get { return dpiProperty.GetValue(this); }
			set { dpiProperty.SetValue(this, value); }
		}

		/// <summary>
		/// If set to <b>true</b>, then downsampling is done.
		/// </summary>
		/// <seealso cref="DownsampleImages"/>
		public bool DownsampleImages
		{
			get { return downsamplingProperty.GetValue(this); }
			set { downsamplingProperty.SetValue(this, value); }
		}

		/// <summary>
		/// If you set a value in this string option, it will be used 
		/// as the creation time of all produced results. This will give 
		///  the same result for the same input data.
		/// </summary>
		/// <seealso cref="CreationTime"/>
		public string CreationTime
		{
			get { return creationTimeProperty.GetValue(this); }
			set { creationTimeProperty.SetValue(this, value); }
		}

		/// <summary>
		/// The same array serves both lists, so every option here is saved as well as listed.
		/// Adding an option means adding it to properties.
		/// </summary>
		protected override ConfigSection.ConfigProperty[] SerializedProperties { get { return properties; } }
		protected override ConfigSection.ConfigProperty[] AllProperties { get { return properties; } }
	}
}
