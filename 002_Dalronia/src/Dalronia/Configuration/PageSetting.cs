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
		Duplex
	}
}
