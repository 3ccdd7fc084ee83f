namespace Dalronia.Drawing.Layout
{
	/// <summary>
	/// An element placed at a position, with its anchor, visibility rule and owner.
	/// </summary>
	public class PlacedElement : IPositioned
	{
		/// <summary>
		/// All fields are set once in the constructor and are never changed afterwards.
		/// </summary>
		readonly IStyled anchor;
		readonly PagePosition position;
		readonly Dalronia.Drawing.OptionalContent.IVisibilityFilter visibility;
		readonly Dalronia.Publisher.Layout.IOwnable owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlacedElement"/> class.
		/// </summary>
		public PlacedElement(PagePosition position, Dalronia.Publisher.Layout.IOwnable owner, IStyled anchor, Dalronia.Drawing.OptionalContent.IVisibilityFilter visibility)
		{
			this.position = position;
			this.owner = owner;
			this.anchor = anchor;
			this.visibility = visibility;
		}
		/// <summary>
		/// Gets the anchor.
		/// </summary>
		public IStyled Anchor
		{
			get
			{
				return anchor;
			}
		}
		/// <summary>
		/// Gets the position.
		/// </summary>
		public PagePosition Position
		{
			get
			{
				return position;
			}
		}
		/// <summary>
		/// Gets the visibility rule.
		/// </summary>
		public Dalronia.Drawing.OptionalContent.IVisibilityFilter Visibility
		{
			get
			{
				return visibility;
			}
		}
		/// <summary>
		/// Gets the owner.
		/// </summary>
		public Dalronia.Publisher.Layout.IOwnable Owner
		{
			get
			{
				return owner;
			}
		}
	}
}
