namespace Dalronia.Drawing.Destinations
{
	using BoundsSpace = Dalronia.IBoxGeometry;
	internal interface DrawingFactory
	{
		PlacementSet Payload
		{
			get;
		}
	}

	[System.Flags]
	public enum FontStyle2
	{
		Normal = 0,

		Italic = 1 << 0,

		Bold = 1 << 1,

		/// <summary>
		/// BoldItalic is 1 | 2 = 3; Normal is 0, so HasFlag(Normal) is always true and can't be
		/// used to test for plain text.
		/// </summary>
		BoldItalic = FontStyle2.Italic | FontStyle2.Bold,
	}

	internal interface IPlacedElement
	{
		/// <summary>Returns shape position and compex clipping/masking information.</summary>
		/// <remarks>
		/// Position is returned by value. 
		/// </remarks>
		BoundsSpace Position
		{
			get;
		}

		/// <summary>Returns interface to optional content visibility.</summary>
		/// <remarks>
		/// Can return <see langword="null"/>, if no optional content specified.
		/// </remarks>
		Dalronia.Drawing.OptionalContent.IVisibilityFilter OptionalContent
		{
			get;
		}

		/// <summary>Returns interface for shape owner.</summary>
		Dalronia.Publisher.Paging.IDestinationHolder Owner
		{
			get;
		}
	}
}
