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
	}
}
