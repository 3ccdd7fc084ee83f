/*
 * Gathers an element's background attributes into one BackgroundAttributes object, held in the
 * attribute collection under name.Left, whose six slots are read and written through the typed
 * properties. Each single-property parser finds or creates that shared object with GetOrCreate,
 * overwrites one slot and returns null, so its result is delivered only through the shared object.
 * ParsePosition and ParseBackground build their results first and copy them only into slots that
 * are still empty, so values set earlier take precedence over these shorthands. Invalid text
 * raises a warning through the factory, and the single-property parsers then leave their slot
 * unchanged.
 */
using FoTextAttribute = Dalronia.Xml.IStringAttribute;
using IPropertyValue = Dalronia.Xml.FO.IAttributeValue;
namespace Dalronia.Xml.FO.Attributes
{
	using System.Collections;
	
	using Dalronia.Xml;
	using ErrorLocation = Dalronia.Xml.FO.ErrorLocation;
	using Dalronia.Xml.ElementTree;

	internal class BackgroundAttributes : CompoundAttribute
	{
		/// <summary>
		/// Codes stored as XmlEnum values: 1 and 2 for attachment, 3 to 6 for repeat, and 7 for an
		/// image of none.
		/// </summary>
		public const byte ScrollValue = 1;
		public const byte FixedValue = 2;
		public const byte RepeatValue = 3;
		public const byte RepeatXValue = 4;
		public const byte RepeatYValue = 5;
		public const byte NoRepeatValue = 6;
		public const byte NoneValue = 7;

		public BackgroundAttributes()
		{
			// Six slots, one per typed property below; each property indexes by its PropertyName
			// Id, so those Ids must fall in 0 to 5 or the base indexer throws.
			items = new IPropertyValue[6];
		}

		#region public IPropertyValue Attachment {get, set} - background-attachment {scroll | fixed | inherit}
		public IPropertyValue Attachment
		{
			get
			{
				return items[AttachmentName.Id];
			}
			set
			{
				items[AttachmentName.Id] = value;
			}
		}
		#endregion
		#region public IPropertyValue Color {get, set} - background-color <color> | inherit
		public IPropertyValue Color
		{
			get
			{
				return items[ColorName.Id];
			}
			set
			{
				items[ColorName.Id] = value;
			}
		}
		#endregion
		#region public IPropertyValue Image {get, set} - background-image <uri-specification> | none | inherit
		public IPropertyValue Image
		{
			get
			{
				return items[ImageName.Id];
			}
			set
			{
				items[ImageName.Id] = value;
			}
		}
		#endregion
		#region public IPropertyValue Repeat {get, set} - background-repeat {repeat | repeat-x | repeat-y | no-repeat | inherit}
		public IPropertyValue Repeat
		{
			get
			{
				return items[RepeatName.Id];
			}
			set
			{
				items[RepeatName.Id] = value;
			}
		}
		#endregion
		#region public IPropertyValue PositionHorizontal {get, set} - background-position-horizontal [<percentage> | <length> | left | center | right] | inherit
		public IPropertyValue PositionHorizontal
		{
			get
			{
				return items[PositionHorizontalName.Id];
			}
			set
			{
				items[PositionHorizontalName.Id] = value;
			}
		}
		#endregion
		#region public IPropertyValue PositionVertical {get, set} - background-position-vertical [<percentage> | <length> | top | center | bottom] | inherit
		public IPropertyValue PositionVertical
		{
			get
			{
				return items[PositionVerticalName.Id];
			}
			set
			{
				items[PositionVerticalName.Id] = value;
			}
		}
		#endregion

		#region public override NameTable PropertyNames
		/// <summary>
		/// Declared before the PropertyName fields because static initializers run in textual
		/// order; placed after them, the table would still be null when they index it.
		/// </summary>
		private static NameTable propertyNameTable = new NameTable();

		public static readonly PropertyName AttachmentName = propertyNameTable["attachment"];			// scroll | fixed | inherit
		public static readonly PropertyName ColorName = propertyNameTable["color"];				// <color> | inherit
		public static readonly PropertyName ImageName = propertyNameTable["image"];				// <uri-specification> | none | inherit
		public static readonly PropertyName RepeatName = propertyNameTable["repeat"];				// {repeat | repeat-x | repeat-y | no-repeat | inherit}
		public static readonly PropertyName PositionHorizontalName = propertyNameTable["position-horizontal"];	// [<percentage> | <length> | left | center | right] | inherit
		public static readonly PropertyName PositionVerticalName = propertyNameTable["position-vertical"];	// [<percentage> | <length> | top | center | bottom] | inherit
		public static readonly PropertyName PositionName = propertyNameTable["position"];
		
		public override NameTable PropertyNames
		{
			get
			{
				return propertyNameTable;
			}
		}
		#endregion
		#region position and inherit values
		/// <summary>
		/// Position keywords become shared percentage lengths: left and top are 0%, center 50%,
		/// right and bottom 100%. TopValue is the same instance as LeftValue, and BottomValue the
		/// same as RightValue.
		/// </summary>
		public static readonly IPropertyValue LeftValue = new LengthValue(0d, LengthValue.LengthUnit.Percent);
		public static readonly IPropertyValue CenterValue = new LengthValue(50d, LengthValue.LengthUnit.Percent);
		public static readonly IPropertyValue RightValue = new LengthValue(100d, LengthValue.LengthUnit.Percent);
		public static readonly IPropertyValue TopValue = LeftValue;
		public static readonly IPropertyValue BottomValue = RightValue;
		public static readonly IPropertyValue InheritValue = Values.Inherit;
		#endregion
		#region private static BackgroundAttributes GetOrCreate (IAttributeCollection attributes, PropertyName name)
		/// <summary>
		/// Returns the object already stored under name.Left, or stores a new empty one there; an
		/// entry that is not a BackgroundAttributes is replaced. Every parser writes through this,
		/// so all background attributes of one element accumulate in a single object.
		/// </summary>
		private static BackgroundAttributes GetOrCreate(IAttributeCollection attributes, PropertyName name)
		{
			BackgroundAttributes background = attributes[name.Left] as BackgroundAttributes;
			if (background == null)
			{
				background = new BackgroundAttributes();
				attributes[name.Left] = background;
			}
			return background;
		}
		#endregion

		#region public static IPropertyValue ParseAttachment (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseAttachment(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			// Unknown text warns and leaves Attachment as it was; like every parser in this class,
			// the method returns null.
			switch (value)
			{
				case "scroll":
					GetOrCreate(attributes, name).Attachment = new XmlEnum(1);
					return null;

				case "fixed":
					GetOrCreate(attributes, name).Attachment = new XmlEnum(2);
					return null;

				case "inherit":
					GetOrCreate(attributes, name).Attachment = InheritValue;
					return null;
			}
			factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseColor (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseColor(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			if (value == "inherit")
			{
				GetOrCreate(attributes, name).Color = InheritValue;
			}
			else
			{
				// Other text goes through the shared color resolver; if it fails, the slot is left
				// unchanged after the warning.
				IPropertyValue result = AttributeParser.ResolveColor(name, element, factory, attributes, value);
				if (result != null)
				{
					GetOrCreate(attributes, name).Color = result;
				}
				else
				{
					factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				}
			}
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseImage (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseImage(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					GetOrCreate(attributes, name).Image = InheritValue;
					return null;

				// none is stored as code 7 (NoneValue); any other text is tried as a URL
				// specification.
				case "none":
					GetOrCreate(attributes, name).Image = new XmlEnum(7);
					return null;
			}
			IPropertyValue result = UrlSourceAttribute.ParseUrl(name, element, factory, attributes, value);
			if (result != null)
			{
				GetOrCreate(attributes, name).Image = result;
			}
			else
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseRepeat (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseRepeat(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "repeat":
					GetOrCreate(attributes, name).Repeat = new XmlEnum(3);
					return null;

				case "repeat-x":
					GetOrCreate(attributes, name).Repeat = new XmlEnum(4);
					return null;

				case "repeat-y":
					GetOrCreate(attributes, name).Repeat = new XmlEnum(5);
					return null;

				case "no-repeat":
					GetOrCreate(attributes, name).Repeat = new XmlEnum(6);
					return null;

				case "inherit":
					GetOrCreate(attributes, name).Repeat = InheritValue;
					return null;
			}
			factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseHorizontalPosition (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseHorizontalPosition(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "left":
					GetOrCreate(attributes, name).PositionHorizontal = LeftValue;
					return null;

				case "center":
					GetOrCreate(attributes, name).PositionHorizontal = CenterValue;
					return null;

				case "right":
					GetOrCreate(attributes, name).PositionHorizontal = RightValue;
					return null;

				case "inherit":
					GetOrCreate(attributes, name).PositionHorizontal = InheritValue;
					return null;
			}
			// Non-keyword text is parsed as a general value and stored as it comes back.
			IPropertyValue result = AttributeParser.ParseValue(factory, value);
			if (result != null)
			{
				GetOrCreate(attributes, name).PositionHorizontal = result;
			}
			else
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseVerticalPosition (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseVerticalPosition(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			// Same scheme as ParseHorizontalPosition, with top, center and bottom in place of
			// left, center and right.
			switch (value)
			{
				case "top":
					GetOrCreate(attributes, name).PositionVertical = TopValue;
					return null;

				case "center":
					GetOrCreate(attributes, name).PositionVertical = CenterValue;
					return null;

				case "bottom":
					GetOrCreate(attributes, name).PositionVertical = BottomValue;
					return null;

				case "inherit":
					GetOrCreate(attributes, name).PositionVertical = InheritValue;
					return null;
			}
			IPropertyValue result = AttributeParser.ParseValue(factory, value);
			if (result != null)
			{
				GetOrCreate(attributes, name).PositionVertical = result;
			}
			else
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return null;
		}
		#endregion
		#region public static IPropertyValue ParsePosition (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParsePosition(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			IPropertyValue[] values = AttributeParser.ParseList(factory, value);
			// Accepts one or two list items; an empty list, three or more items or unparsable text
			// only warns.
			if (values != null && (values.Length == 1 || values.Length == 2))
			{
				// Both axes default to center, so a single item leaves the other axis at 50%.
				IPropertyValue horizontal = CenterValue;
				IPropertyValue vertical = CenterValue;

				for (int i = 0; i < values.Length; i++)
				{
					// A keyword sets its own axis whatever its place in the list, so bottom left
					// gives horizontal 0% and vertical 100%; center changes nothing.
					if (values[i].Type == ObjectKind.Name)
					{
						switch (values[i].ToString())
						{
							case "center":
								break;

							case "right":
								horizontal = RightValue;
								break;

							case "left":
								horizontal = LeftValue;
								break;

							case "top":
								vertical = TopValue;
								break;

							case "bottom":
								vertical = BottomValue;
								break;

							// An unrecognised keyword returns before GetOrCreate, so no slot is
							// written and no object is created.
							default:
								factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
								return null;
						}
					}
					else
					{
						// A non-keyword item is placed by position: the first goes to horizontal,
						// the second to vertical.
						if (i == 0)
						{
							horizontal = values[i];
						}
						else
						{
							vertical = values[i];
						}
					}
				}
				
				BackgroundAttributes background = GetOrCreate(attributes, name);
				// Only empty slots are filled, so a horizontal or vertical position set earlier
				// keeps its value.
				if (background.PositionHorizontal == null)
				{
					background.PositionHorizontal = horizontal;
				}
				if (background.PositionVertical == null)
				{
					background.PositionVertical = vertical;
				}
			}
			else
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			}
			return null;
		}
		#endregion
		#region public static IPropertyValue ParseBackground (PropertyName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		public static IPropertyValue ParseBackground(PropertyName name, IXmlElement element, Dalronia.Xml.ElementTree.Factory factory, IAttributeCollection attributes, string value)
		{
			// The shared object is created before any check, so even invalid text leaves an empty
			// BackgroundAttributes in the collection.
			BackgroundAttributes background = GetOrCreate(attributes, name);
			if (value == "inherit")
			{
				// inherit overwrites all six slots, including ones already set, unlike the merge
				// at the end, which fills only empty slots.
				background.Attachment = InheritValue;
				background.Color = InheritValue;
				background.Image = InheritValue;
				background.Repeat = InheritValue;
				background.PositionHorizontal = InheritValue;
				background.PositionVertical = InheritValue;
				return null;
			}
			System.Collections.ArrayList positions = new System.Collections.ArrayList();
			IPropertyValue[] values = AttributeParser.ParseList(factory, value);
			if (values == null)
			{
				factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}
			// Items are collected into a scratch object and merged at the end, so within one value
			// the first color, image, attachment or repeat found wins and later ones are ignored
			// or warned about.
			BackgroundAttributes parsed = new BackgroundAttributes();

			foreach (IPropertyValue item in values)
			{
				switch (item.Type)
				{
					case ObjectKind.Name:	// token
						{
							string token;

							token = item.ToString();

							// A name is tried as a color while none has been found, then as an
							// image URL while none has been found, and only then against the
							// keywords. Any token the color resolver accepts is therefore taken as
							// the color before keywords are checked.
							if (parsed.Color == null)
							{
								parsed.Color = AttributeParser.ResolveColor(name, element, factory, attributes, token);
								if (parsed.Color != null)
								{
									continue;
								}
							}

							if (parsed.Image == null)
							{
								parsed.Image = AttributeParser.ParseUrl(token, factory);
								if (parsed.Image != null)
								{
									continue;
								}
							}

							switch (token)
							{
								#region scroll, fixed

								case "scroll":
									if (parsed.Attachment == null)
									{
										parsed.Attachment = new XmlEnum(1);
									}
									continue;

								case "fixed":
									if (parsed.Attachment == null)
									{
										parsed.Attachment = new XmlEnum(2);
									}
									continue;
								#endregion
								#region repeat, repeat-x, repeat-y, no-repeat

								case "repeat":
									if (parsed.Repeat == null)
									{
										parsed.Repeat = new XmlEnum(3);
									}
									continue;

								case "repeat-x":
									if (parsed.Repeat == null)
									{
										parsed.Repeat = new XmlEnum(4);
									}
									continue;

								case "repeat-y":
									if (parsed.Repeat == null)
									{
										parsed.Repeat = new XmlEnum(5);
									}
									continue;

								case "no-repeat":
									if (parsed.Repeat == null)
									{
										parsed.Repeat = new XmlEnum(6);
									}
									continue;
								#endregion
								#region center, right, left, top, bottom
								// Position keywords are only collected here and resolved after the
								// loop, together with non-name items.
								case "center":
								case "right":
								case "left":
								case "top":
								case "bottom":
									positions.Add(item);
									continue;
								#endregion
							}
							// An unmatched name warns, but parsing continues with the next item,
							// so the rest of the value is still applied.
							factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
							continue;
						}
					// Only the first color literal is used; a second one warns.
					case ObjectKind.Color:	// literal
						if (parsed.Color == null)
						{
							parsed.Color = item;
							continue;
						}
						factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
						continue;

					case ObjectKind.String:	// keyword
						{
							string token;

							token = ((item as FoTextAttribute).Value);

							if (parsed.Color == null)
							{
								parsed.Color = AttributeParser.ResolveColor(name, element, factory, attributes, token);
								if (parsed.Color != null)
								{
									continue;
								}
							}

							if (parsed.Image == null)
							{
								parsed.Image = AttributeParser.ParseUrl(token, factory);
								if (parsed.Image != null)
								{
									// When the URL parser returns a plain String, its text is
									// parsed again by UrlSourceAttribute.ParseUrl, the routine
									// ParseImage uses.
									if (parsed.Image is Dalronia.Xml.ElementTree.String)
									{
										parsed.Image = UrlSourceAttribute.ParseUrl(name, element, factory, attributes, (parsed.Image as Dalronia.Xml.ElementTree.String).Value);
									}
									continue;
								}
							}

							factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
							continue;
						}
				}
				// Items of any other kind reach this line, since every case above ends in
				// continue, and are treated as position values.
				positions.Add(item);
			}

			// With one or two position items, both axes default to center and are set as in
			// ParsePosition, a non-keyword item's axis following its place in this list. Any other
			// count leaves both scratch position slots null, so no position is merged. Example:
			// for top right, once neither name resolves as a color or URL, horizontal is 100% and
			// vertical 0%.
			if (positions.Count == 1 || positions.Count == 2)
			{
				parsed.PositionHorizontal = CenterValue;
				parsed.PositionVertical = CenterValue;
				for (int i = 0; i < positions.Count; i++)
				{
					if ((positions[i] as IPropertyValue).Type == ObjectKind.Name)
					{
						switch (positions[i].ToString())
						{
							case "center":
								continue;
							case "right":
								parsed.PositionHorizontal = RightValue;
								continue;										
							case "left":
								parsed.PositionHorizontal = LeftValue;
								continue;
							case "top":
								parsed.PositionVertical = TopValue;
								continue;
							case "bottom":
								parsed.PositionVertical = BottomValue;
								continue;
						}
						factory.OnWarning(ErrorLocation.Create(element, name, factory.LineInfo), "Unknown value : " + value);
						return null;
					}
					else
					{
						if (i == 0)
						{
							parsed.PositionHorizontal = positions[i] as IPropertyValue;
						}
						else
						{
							parsed.PositionVertical = positions[i] as IPropertyValue;
						}
					}
				}
			}

			// Each slot of the stored object is filled only while empty, so values set earlier
			// survive; scratch slots that are still null copy as null and leave those slots empty.
			if (background.Attachment == null)
			{
				background.Attachment = parsed.Attachment;
			}
			if (background.Color == null)
			{
				background.Color = parsed.Color;
			}
			if (background.Image == null)
			{
				background.Image = parsed.Image;
			}
			if (background.Repeat == null)
			{
				background.Repeat = parsed.Repeat;
			}
			if (background.PositionHorizontal == null)
			{
				background.PositionHorizontal = parsed.PositionHorizontal;
			}
			if (background.PositionVertical == null)
			{
				background.PositionVertical = parsed.PositionVertical;
			}
			return null;
		}
		#endregion
	}

}
