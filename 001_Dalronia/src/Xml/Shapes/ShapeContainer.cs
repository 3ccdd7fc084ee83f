/*
 * A VML group that reads its coordinate space (extent, offset) and default flag from attributes
 * and indexes its shapetype children by "#" plus their Id so other shapes can look them up. Init
 * registers those shapetypes before initialising the remaining children, so lookups during child
 * Init succeed. Render calls Init on every pass and then renders each child except shapetypes and
 * styles. Transform maps the Offset/Extent space onto Bounds, chaining the parent group's
 * transform when nested, and is cached after first use.
 */
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing;
using Dalronia.Drawing.Document;
using Dalronia.XML.Vml.Drawing;

namespace Dalronia.XML.Shapes

{
using Rectangle2 = Dalronia.Core.Rectangle2;
	internal class ShapeContainer : FormulaShape
	{
		#region Variables

		private Rectangle2 bounds = null;
		private AffineMatrix transform;
		private FontProvider resources;
		private bool isDefault = false;

		/// <summary>
		/// Default coordinate space is 1000 by 1000 from the origin, kept when Init finds no extent
		/// attribute (id 139).
		/// </summary>
		private CoordinatePair extent = new CoordinatePair(new NumberLength(1000), new NumberLength(1000));
		private CoordinatePair offset = new CoordinatePair(new NumberLength(0), new NumberLength(0));

		// Keys are "#" followed by the shape type id,
		// values are the shape type elements.
		private Hashtable shapeTypes = new Hashtable();

		#endregion Variables


		#region Constructors

		public ShapeContainer(QualifiedName name, IXmlNode node, ElementInfo info)
			: base(name, node, info)
		{

		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Pica values on a link-target container that are greater than 1 are truncated to whole
		/// numbers; other units are converted to Pica. Unitless values are scaled by 0.7443, so 100
		/// becomes 74.43. The area only grows: Right or Top move out only when the style size
		/// exceeds the current span.
		/// </summary>
		public override void Arrange(Rectangle2 area)
		{
			UnitLength cWidth = Style.GetValue(VmlSchema.Width) as UnitLength;
			UnitLength cHeight = Style.GetValue(VmlSchema.Height) as UnitLength;
			double width = double.NaN;
			double height = double.NaN;

			if (cWidth != null)
			{
				if (cWidth.Unit != LengthUnit.None)
				{
					if (cWidth.Unit == LengthUnit.Pica && DrawingElement.ContainsLinkTarget(this) && cWidth.Value > 1)
						width = (int)cWidth.Value;
					else
						width = cWidth.GetLength(LengthUnit.Pica,null);
				}
				else
					width = cWidth.Value * 0.7443;
			}

			if (cHeight != null)
			{
				if (cHeight.Unit != LengthUnit.None)
				{
					if (cHeight.Unit == LengthUnit.Pica && DrawingElement.ContainsLinkTarget(this) && cHeight.Value > 1)
						height = (int)cHeight.Value;
					else
						height = cHeight.GetLength(LengthUnit.Pica,null);
				}
				else
					height = cHeight.Value * 0.7443;
			}

			if (!double.IsNaN(width) && width > area.Width)
				area.Right = area.Left + width;

			if (!double.IsNaN(height) && height > area.Height)
				area.Top = area.Bottom + height;

			// Children are arranged here only when the width or the height is missing from the
			// style.
			if (double.IsNaN(height) || double.IsNaN(width))
			{
				foreach (XmlTreeElement child in Children)
					if (child is DrawingElement)
						((DrawingElement)child).Arrange(area);
			}
		}

		#endregion Methods


		#region Properties

		public override CoordinatePair Extent
		{
			get { return extent; }
			set { extent = value; }
		}


		public override CoordinatePair Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		/// <summary>
		/// Bounds is computed once from the raw style Values of left, top, width and height, with
		/// units ignored and missing entries taken as 0. For example, left 10, top 20, width 100
		/// and height 50 give (10,20,110,70). The setter replaces the cached rectangle.
		/// </summary>
		public Rectangle2 Bounds
		{
			get
			{

				if (bounds != null)
					return bounds;

				UnitLength cWidth = Style.GetValue(VmlSchema.Width) as UnitLength;
				UnitLength cHeight = Style.GetValue(VmlSchema.Height) as UnitLength;
				UnitLength top = Style.GetValue(VmlSchema.Top) as UnitLength;
				UnitLength left = Style.GetValue(VmlSchema.Left) as UnitLength;
				double width = 0;
				double height = 0;
				double x = 0;
				double y = 0;

				if (cWidth != null)
					width = cWidth.Value;
				if (top != null)
					y = top.Value;
				if (cHeight != null)
					height = cHeight.Value;
				if (left != null)
					x = left.Value;

				return bounds = new Rectangle2(x, y, x + width, y + height);
			}
			set
			{
				bounds = value;
			}
		}

		/// <summary>
		/// The result is cached and is not cleared when Offset, Extent or Bounds change; assigning
		/// null forces the next read to recompute it. A nested container casts its parent to
		/// ShapeContainer and chains that parent's transform after its own.
		/// </summary>
		public override AffineMatrix Transform
		{
			get
			{
				if (transform == null)
				{
					if (Parent == null || Parent.Name.Id != VmlSchema.Group.Id)
					{
						return transform = VmlHelper.CreateMatrix(Offset, Extent, Bounds);
					}
					else
					{
						ShapeContainer parent = (ShapeContainer)Parent;
						transform = AffineMatrix.FromRectangles(new Rectangle2(Offset.GetXLength(), Offset.GetYLength(), Offset.GetXLength() + Extent.GetXLength(), Offset.GetYLength() + Extent.GetYLength())
							, Bounds).Multiply(parent.Transform);
					}
				}
				return transform;
			}
			set { transform = value; }
		}

		internal FontProvider Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		public bool Default
		{
			get { return isDefault; }
			set { isDefault = value; }
		}

		#endregion Properties

		/// <summary>
		/// Attribute ids 139 and 137 set extent and offset, 701 sets Default to true only when its
		/// value Type is 2, and 138 is ignored.
		/// </summary>
		internal override void Init()
		{
			foreach (DictionaryEntry attr in Attributes)
			{
				switch (((QualifiedName)attr.Key).Id)
				{
					case 139:
						extent = (CoordinatePair)attr.Value;
						break;

					case 137:
						offset = (CoordinatePair)attr.Value;
						break;

					case 701:
						Default = ((IXmlValue)attr.Value).Type == 2;
						break;

					case 138:
						break;
				}
			}

			// Registration must finish before the next loop initialises other children, because
			// those may resolve shapetypes through FindChild.
			foreach (FormulaShape node in Children)
				if(node.Name.Id == VmlSchema.ShapeType.Id)
					RegisterChild(node);

			foreach (FormulaShape node in Children)
				if (node.Name.Id != VmlSchema.ShapeType.Id)
					node.Init();
		}

		/// <summary>
		/// A later shapetype with the same Id replaces the earlier one under its key.
		/// </summary>
		public void RegisterChild(FormulaShape shapeType)
		{
			shapeTypes["#" + shapeType.Attributes[VmlSchema.Id].ToString()] = shapeType;
		}

		/// <summary>
		/// The key must include the leading "#"; an unknown key returns null from the Hashtable.
		/// </summary>
		public FormulaShape FindChild(string type)
		{
			return (FormulaShape)shapeTypes[type];
		}

		/// <summary>
		/// Init runs on each call, so attributes are re-read and shapetypes re-registered before
		/// the children render.
		/// </summary>
		public override void Render(ContentWriter writer)
		{
			Init();
			foreach (FormulaShape child in Children)
			{
				if (child.Name.Id != VmlSchema.ShapeType.Id && child.Name.Id != VmlSchema.VmlStyle.Id)
					child.Render(writer);
			}
		}
	}
}
