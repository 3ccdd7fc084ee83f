using Dalronia.Xml;

namespace Dalronia.Numbering
{
	/// <summary>
	/// An element of a WordprocessingML tree that carries its own style (the element's direct
	/// formatting; Style.Resolve chains it to the parent element's style). Children and
	/// attributes are found by the hash key of their qualified name (namespace ^ local name),
	/// the numbers the readers write (e.g. SelectSingleNode(486543543, 486543557)).
	/// </summary>
	internal class StyledElement : ElementNode
	{
		private Style style;

		public StyledElement(QualifiedName name, IXmlNode parent, XmlTree tree)
			: base(name, parent, tree)
		{
			style = new Style(this);
		}

		public Style Style
		{
			get { return style; }
			set { style = value; }
		}

		public Style ElementStyle
		{
			get { return style; }
			set { style = value; }
		}

		public Style MainStyle
		{
			get { return style; }
			set { style = value; }
		}

		public Style Properties
		{
			get { return style; }
			set { style = value; }
		}

		public XmlTree Tree
		{
			get { return Content; }
		}

		/// <summary>
		/// The length value of a length attribute; NaN when the element does not have it.
		/// </summary>
		public double GetLength(AttributeFactory key)
		{
			return GetLength(Attributes[key]);
		}

		public double GetLength(int key)
		{
			return GetLength(Attributes.Get(key));
		}

		private static double GetLength(IAttribute value)
		{
			Dalronia.Xml.Attributes.LengthAttribute length = value as Dalronia.Xml.Attributes.LengthAttribute;
			if (length == null)
			{
				return double.NaN;
			}
			return length.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, null);
		}

		/// <summary>
		/// The first child with the given name key, or null.
		/// </summary>
		public StyledElement FindChild(int nameKey)
		{
			foreach (IXmlNode child in Children)
			{
				if (child.Name.HashKey == nameKey)
				{
					return child as StyledElement;
				}
			}
			return null;
		}

		/// <summary>
		/// The first child whose local name has the given id (the element constants of the
		/// layout, e.g. 4636), or null.
		/// </summary>
		public StyledElement FindChildElement(int localNameId)
		{
			foreach (IXmlNode child in Children)
			{
				if (child.Name.LocalName.Id == localNameId)
				{
					return child as StyledElement;
				}
			}
			return null;
		}

		public StyledElement GetChild(int nameKey)
		{
			return FindChild(nameKey);
		}

		public StyledElement GetChildByKey(int nameKey)
		{
			return FindChild(nameKey);
		}

		public StyledElement FindChildByKey(int nameKey)
		{
			return FindChild(nameKey);
		}

		/// <summary>
		/// The package part the element was read from (twin Components.ElementNode.ResolveStylesheet, which the Word block
		/// calls at the same step): the tree's context when one is set, else the part named by the package part element
		/// above it. This tree's codes are the package reader's own (PackagePart.ResolveReference climbs to 3957 and reads
		/// the part name 0x8000DD1; the gen-B twin writes the gen-B codes 4575 and Names.MasterName).
		/// </summary>
		internal Dalronia.Packaging.PackagePart GetPackagePart(Dalronia.Packaging.OpcPackage package)
		{
			if (Content.Context != null)
				return (Dalronia.Packaging.PackagePart)Content.Context;

			IXmlNode node = this;
			while (node.Name.LocalName.Id != 3957)
			{
				node = node.Parent;
			}
			return package[node.Attributes[0x8000DD1].ToString()];
		}

		/// <summary>
		/// The first descendant (depth first, the element itself not counted) whose local name has the given code, or null
		/// (older twin FormatElement.FindDescendant, BorderResolver.cs:121 -- the run's text at the seam of two runs).
		/// </summary>
		public StyledElement FindDescendant(int localNameId)
		{
			foreach (IXmlNode child in Children)
			{
				if (child.Name.LocalName.Id == localNameId && child is StyledElement)
					return (StyledElement)child;
				StyledElement element = child as StyledElement;
				StyledElement found = element == null ? null : element.FindDescendant(localNameId);
				if (found != null)
					return found;
			}
			return null;
		}

		public StyledElement GetElement(int nameKey)
		{
			return FindChild(nameKey);
		}

		/// <summary>
		/// The id of the element's local name in the name table.
		/// </summary>
		public int TokenId
		{
			get { return Name.LocalName.Id; }
		}

		/// <summary>
		/// Follows the path of name keys down the tree, one child per step; null when a step
		/// has no such child.
		/// </summary>
		public StyledElement SelectSingleNode(params int[] path)
		{
			StyledElement node = this;
			for (int i = 0; i < path.Length && node != null; i++)
			{
				node = node.FindChild(path[i]);
			}
			return node;
		}
	}
}
