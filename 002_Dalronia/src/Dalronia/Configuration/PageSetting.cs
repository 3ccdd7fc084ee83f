namespace Dalronia.Configuration
{
	public enum PageSetting
	{
		PageSettings,
		Margins,
		Orientation,
		Paper,
		Header,
		Footer,
		Columns,
		Font,
		Spacing,
		Padding,
		Border,
		Background,
		Watermark,
		Scale,
		Zoom,
		Quality,
		Resolution,
		Duplex,
		// The section keys under the names PublisherSection and the engine use (one value per section).
		RenderSettingKey = Resolution,
		DocumentConfiguration = Spacing,
		Document = Spacing,
		FontSettings = Margins,
		FontSettingsKey = Margins,
		PdfSecurity = Orientation,
		PdfOutputOptions = Padding,
		FoInput = Paper,
		SvgInputOptions = Header,
		SvgInput = Header,
		HtmlInputSettings = Footer,
		WordInput = Columns,
		WordInputKey = Columns,
		AltOutput = Background
	}
}
