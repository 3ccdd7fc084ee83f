namespace Dalronia.Formatting.Contents
{
	/// <summary>
	/// Part of a table that rows are added to (see TableContent.SwitchPart).
	/// </summary>
	public enum ContentLayout
	{
		Head,

		Body,

		Foot,

		// The gen A (XSL-FO) names of the head and foot parts.
		Header = Head,

		Footer = Foot,

		// The Word table driver's part for a whole table (ReportFormatter.LayoutTable opens it once):
		// its rows go to the body, as the gen A Word driver puts every row that is no header row
		// (SectionFormatter.7 SetMode(Replace)).
		Table = Body,

		// The gen A Word driver's modes (SectionFormatter.7): a header row (w:tblHeader) goes to the head, every other row to the body.
		Merged = Head,

		Replace = Body,
	}
}
