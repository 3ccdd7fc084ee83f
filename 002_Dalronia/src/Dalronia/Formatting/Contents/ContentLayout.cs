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

		// The Word page layouts' coded name of the same part (PageFormatter.BuildTable `table.n7838(Alignment2.Body)`, SectionFormatter.5's
		// row offset by the header rows): the twin step in WorkbookLayout opens it as SetAlignment(Alignment2.Start), SectionFormatter.7 as
		// SetMode(Replace): the body.
		Body = Body,
	}
}
