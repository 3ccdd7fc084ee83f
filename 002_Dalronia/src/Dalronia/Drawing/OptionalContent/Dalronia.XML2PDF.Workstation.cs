namespace Dalronia.Drawing.OptionalContent
{
	public interface IVisibilityFilter
	{
		bool Visible(VisibilityContext context);
	}

	[System.Flags]
	public enum ContentUsage
	{
		None = 0,

		/// <summary>
		/// View, Print, Export, Zoom, User and Language each take their own bit, so several usages
		/// combine in one value; None (0) means no usage applies.
		/// </summary>
		View = 1 << 0,

		Print = 1 << 1,

		Export = 1 << 2,

		Zoom = 1 << 3,

		User = 1 << 4,

		Language = 1 << 5,
	}

	internal struct ContentUsageSet
	{
		/// <summary>Views flag</summary>
		public ContentUsage View;

		/// <summary>Print flag</summary>
		public ContentUsage Print;

		/// <summary>Export flag</summary>
		public ContentUsage Export;
	}

	[System.Flags]
	public enum ViewMode
	{
		/// <summary>Opened in APEngine View Mode</summary>
		View = 1,

		/// <summary>Opened in APEngine Design Mode</summary>
		Design = 2,

		/// <summary>Opened in both View and Design mode</summary>
		All = ViewMode.View | ViewMode.Design,
	}

	public enum UsageKind
	{
		/// <summary>APEngine will apply OC configuration while rendering in View Mode</summary>
		View,

		/// <summary>APEngine will apply OC configuration while rendering in Print Mode</summary>
		Print,

		/// <summary>APEngine will apply OC configuration while rendering in Export Mode</summary>
		Export,
	}

	public enum NameKind
	{
		/// <summary>Independent</summary>
		/// <remarks>
		/// There are no controls on the visibility of this OCG other than the visibility state. If this OCG is marked visible by the user, it is visible. Another way to think of this is that no group affects this group's visibility.
		/// </remarks>
		Ind,

		/// <summary>Visibility policy is Any On</summary>
		/// <remarks>
		/// If any group of type Title is on (e.g. visible), this group is visible, otherwise it is not visible.
		/// </remarks>
		Ttl,

		/// <summary>Visibility policy is All On</summary>
		/// <remarks>
		/// This group can only be on if all groups of a type Org are on.
		/// </remarks>
		Org,
	}
}
