using Dalronia.Xml;

namespace Dalronia.Formatting.Contents
{
	using LayoutContext = Dalronia.Formatting.Layout.Direction;

	/// <summary>
	/// A region of a page master (fo:region-body/-before/-after/-start/-end, the HTML body, a
	/// header or footer area): its name, the page edge it is docked to (Fill for the body), its
	/// offsets from the page's content area per side, and the element its box is made for.
	/// </summary>
	internal class ContentSource
	{
		private readonly Tag name;
		private readonly EdgeValues extents;
		private readonly Edges edge;
		private LayoutContext layoutContext = LayoutContext.Default;
		private IXmlNode element;

		/// <summary>
		/// For a docked region the extent is stored as a negative offset on the side opposite its
		/// edge (XslFoFormatter.AddRegion); the body keeps zero offsets.
		/// </summary>
		public ContentSource(Tag name, EdgeValues extents, Edges edge)
		{
			this.name = name;
			this.extents = extents;
			this.edge = edge;
		}

		public Tag Name
		{
			get { return name; }
		}

		/// <summary>
		/// The offsets themselves, not a copy: the corner adjustment of the regions writes into them.
		/// </summary>
		public EdgeValues Extents
		{
			get { return extents; }
		}

		public Edges Edge
		{
			get { return edge; }
		}

		public LayoutContext LayoutContext
		{
			get { return layoutContext; }
			set { layoutContext = value; }
		}

		/// <summary>
		/// LayoutContext under the name the HTML formatter gives it.
		/// </summary>
		public LayoutContext Layout
		{
			get { return layoutContext; }
			set { layoutContext = value; }
		}

		/// <summary>
		/// The element the region's box is made for (the fo:region-* element).
		/// </summary>
		public IXmlNode Element
		{
			get { return element; }
			set { element = value; }
		}

		/// <summary>
		/// Element under the name the HTML formatter gives it (the body element there).
		/// </summary>
		public IXmlNode Root
		{
			get { return element; }
			set { element = value; }
		}

		/// <summary>
		/// The region's edges within the available area, as a copy: the side opposite the docked
		/// edge is measured from the area's other side (extent 20 and opposite side 10 give -30),
		/// every other side just loses its offset.
		/// </summary>
		public EdgeValues GetEdges(EdgeValues available)
		{
			EdgeValues result = available.Clone();
			foreach (Side side in SideHelper.All)
			{
				if (((int)side ^ 15) == (int)edge)
				{
					result[side] = -extents[side] - available[SideHelper.Opposite(side)];
				}
				else
				{
					result[side] = result[side] - extents[side];
				}
			}
			return result;
		}

		public override string ToString()
		{
			return string.Format("Region:'{0}'; {1}", name, edge);
		}
	}
}
