/*
 * Turns the border attributes of one XML node into a border for each physical side. Build walks
 * the node's attributes once. For each border attribute it resolves the value through the
 * attribute's key, then hands the width, style, colour or transparency to the BorderBuilder of the
 * side the attribute names, together with a priority number. Build keeps the node and the
 * CellLayout in fields while the loop runs, because every Set helper reads them, and clears them
 * before it creates the result. Shorthand attributes are split into parts and fed back through the
 * single-side helpers, and values no helper recognises go to the CellLayout's
 * HandleAttributeBegin.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Formatting
{
	using AttributeName = Dalronia.Xml.AttributeFactory;
	using Sides = Dalronia.SideHelper;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using ArrayAttribute = Dalronia.Xml.Attributes.ListValue;
	using CellLayout = Dalronia.Formatting.Layout.CellLayout;
	// Gen B (XHTML path) twin of Border.BorderParser (Border.Fo.cs): the same parse of the border attributes, over a
	// CellLayout owner (its Span maps the relative edges, and it resolves lengths as the IAttributeEvaluator).
	public partial class Border
	{
        /// <summary>
        /// Holds one BorderBuilder per side, supplied by the caller; the collection only writes
        /// values into these builders and creates Border values from them.
        /// </summary>
        internal class BorderCollection
        {
            /// <summary>
            /// The caller's map, kept by reference: Sides returns these same builders and every
            /// Build writes into them. Build does not reset them here, so a second Build call adds
            /// to what the first one left.
            /// </summary>
            private readonly SideMap<BorderBuilder> boders;

            /// <summary>
            /// Lengths the width keywords turn into in SetWidth (value types 1, 2 and 3). They are
            /// public and writable, so changing them before Build changes what thin, medium and
            /// thick produce.
            /// </summary>
            public double thinLength = 1d;
            public double mediumLength = 5d;
            public double thickLength = 10d;

            public BorderCollection(SideMap<BorderBuilder> borders)
            {
                this.boders = borders;
            }

            public SideMap<BorderBuilder> Sides
            {
                get { return this.boders; }
            }

		    /// <summary>
		    /// Set only while Build runs its loop. The Set helpers read the node to resolve values,
		    /// and they use the CellLayout to evaluate lengths, map relative edges and receive
		    /// values they cannot use; a helper called outside Build finds both null.
		    /// </summary>
		    private IXmlNode elementAttributes;
			private CellLayout numberStyle;

			/// <summary>
			/// Returns EmptyInsets when there is nothing to parse; otherwise it returns a new map
			/// built from the four physical builders after every border attribute of the node has
			/// been applied.
			/// </summary>
			public IMutableSideValues<Border> Build(IXmlNode elementAttributes, CellLayout numberStyle, bool visible)
			{
                // Parsing is skipped unless visible is true, or the node has attributes and bit 2
                // of its Depth set. For example, a node with Depth 1 and visible false returns
                // EmptyInsets at once. With visible true even a null node goes on: the loop is
                // skipped and the four builders are created as they stand.
                if ((elementAttributes == null || elementAttributes.Attributes == null || (elementAttributes.Depth & 2) == 0) && !visible)
                {
                    return ContentMargins.EmptyInsets;
                }
					
				// Kept in fields rather than passed down, since every helper needs both and the
				// shorthand helpers call the single-side ones.
				this.elementAttributes = elementAttributes;
                this.numberStyle = numberStyle;

                if (elementAttributes != null && elementAttributes.Attributes != null)
                {
                    foreach (KeyValuePair<AttributeName, ValueAttribute> attribute in elementAttributes.Attributes)
                    {
                        // Each attribute id picks a helper by kind and a side by its name, and the
                        // side always comes from the owner's Span, even for left or top. Ids not
                        // listed here fall out of the switch and are ignored. The last argument
                        // goes to the builder with the value: 5 for a physical side, 4 for before,
                        // after, start and end, 6 for the -length and -orientation forms, 2 for
                        // border-width, border-style and border-color, and 1 for border.
                        switch (attribute.Key.Id)
                        {
                            case AttributeId.border_left_width:
                                SetWidth(attribute, numberStyle.Span.Left, 5);
                                break;
                            case AttributeId.border_left_color:
                                SetColor(attribute, numberStyle.Span.Left, 5);
                                break;
                            case AttributeId.border_left_style:
                                SetStyle(attribute, numberStyle.Span.Left, 5);
                                break;
                            case AttributeId.border_left:
                                SetWidthStyleColor(attribute, numberStyle.Span.Left, 5);
                                break;

                            case AttributeId.border_bottom_width:
                                SetWidth(attribute, numberStyle.Span.Bottom, 5);
                                break;
                            case AttributeId.border_bottom_color:
                                SetColor(attribute, numberStyle.Span.Bottom, 5);
                                break;
                            case AttributeId.border_bottom_style:
                                SetStyle(attribute, numberStyle.Span.Bottom, 5);
                                break;
                            case AttributeId.border_bottom:
                                SetWidthStyleColor(attribute, numberStyle.Span.Bottom, 5);
                                break;

                            case AttributeId.border_right_width:
                                SetWidth(attribute, numberStyle.Span.Right, 5);
                                break;
                            case AttributeId.border_right_color:
                                SetColor(attribute, numberStyle.Span.Right, 5);
                                break;
                            case AttributeId.border_right_style:
                                SetStyle(attribute, numberStyle.Span.Right, 5);
                                break;
                            case AttributeId.border_right:
                                SetWidthStyleColor(attribute, numberStyle.Span.Right, 5);
                                break;

                            case AttributeId.border_top_width:
                                SetWidth(attribute, numberStyle.Span.Top, 5);
                                break;
                            case AttributeId.border_top_color:
                                SetColor(attribute, numberStyle.Span.Top, 5);
                                break;
                            case AttributeId.border_top_style:
                                SetStyle(attribute, numberStyle.Span.Top, 5);
                                break;
                            case AttributeId.border_top:
                                SetWidthStyleColor(attribute, numberStyle.Span.Top, 5);
                                break;

                            case AttributeId.border_before_width:
                                SetWidth(attribute, numberStyle.Span.Before, 4);
                                break;
                            // The -length form also goes through SetWidth, at priority 6, so it
                            // writes a length to the same edge as the -width form.
                            case AttributeId.border_before_length:
                                SetWidth(attribute, numberStyle.Span.Before, 6);
                                break;
                            // The -orientation form becomes the builder's transparency flag
                            // through SetTransparency.
                            case AttributeId.border_before_orientation:
                                SetTransparency(attribute, numberStyle.Span.Before, 6);
                                break;
                            case AttributeId.border_before_color:
                                SetColor(attribute, numberStyle.Span.Before, 4);
                                break;
                            case AttributeId.border_before_style:
                                SetStyle(attribute, numberStyle.Span.Before, 4);
                                break;
                            case AttributeId.border_before:
                                SetWidthStyleColor(attribute, numberStyle.Span.Before, 4);
                                break;

                            case AttributeId.border_after_width:
                                SetWidth(attribute, numberStyle.Span.After, 4);
                                break;
                            case AttributeId.border_after_length:
                                SetWidth(attribute, numberStyle.Span.After, 6);
                                break;
                            case AttributeId.border_after_orientation:
                                SetTransparency(attribute, numberStyle.Span.After, 6);
                                break;
                            case AttributeId.border_after_color:
                                SetColor(attribute, numberStyle.Span.After, 4);
                                break;
                            case AttributeId.border_after_style:
                                SetStyle(attribute, numberStyle.Span.After, 4);
                                break;
                            case AttributeId.border_after:
                                SetWidthStyleColor(attribute, numberStyle.Span.After, 4);
                                break;

                            case AttributeId.border_start_width:
                                SetWidth(attribute, numberStyle.Span.Start, 4);
                                break;
                            case AttributeId.border_start_length:
                                SetWidth(attribute, numberStyle.Span.Start, 6);
                                break;
                            case AttributeId.border_start_orientation:
                                SetTransparency(attribute, numberStyle.Span.Start, 6);
                                break;
                            case AttributeId.border_start_color:
                                SetColor(attribute, numberStyle.Span.Start, 4);
                                break;
                            case AttributeId.border_start_style:
                                SetStyle(attribute, numberStyle.Span.Start, 4);
                                break;
                            case AttributeId.border_start:
                                SetWidthStyleColor(attribute, numberStyle.Span.Start, 4);
                                break;

                            case AttributeId.border_end_width:
                                SetWidth(attribute, numberStyle.Span.End, 4);
                                break;
                            case AttributeId.border_end_length:
                                SetWidth(attribute, numberStyle.Span.End, 6);
                                break;
                            case AttributeId.border_end_orientation:
                                SetTransparency(attribute, numberStyle.Span.End, 6);
                                break;
                            case AttributeId.border_end_color:
                                SetColor(attribute, numberStyle.Span.End, 4);
                                break;
                            case AttributeId.border_end_style:
                                SetStyle(attribute, numberStyle.Span.End, 4);
                                break;
                            case AttributeId.border_end:
                                SetWidthStyleColor(attribute, numberStyle.Span.End, 4);
                                break;

                            // The all-side shorthands assign list items to sides by position, top,
                            // right, bottom, left; see SetWidthAll.
                            case AttributeId.border_width:
                                SetWidthAll(attribute, 2);
                                break;
                            case AttributeId.border_style:
                                SetStyleAll(attribute, 2);
                                break;
                            case AttributeId.border_color:
                                SetColorAll(attribute, 2);
                                break;
                            case AttributeId.border:
                                SetAll(attribute, 1);
                                break;
                        }
                    }     
                }
                
                // Cleared before Create, so the collection holds no reference to the node or the
                // layout once Build returns.
                this.elementAttributes = null;
                this.numberStyle = null;
                
                // Only the four physical sides are produced. The before, after, start and end
                // attributes reach them because the owner's Span maps each relative edge onto a physical
                // Side.
                return new SideMap<Border>(boders[Side.Left].Create(),
                                             boders[Side.Bottom].Create(),
                                             boders[Side.Right].Create(),
                                             boders[Side.Top].Create());
			}

			/// <summary>
			/// FormattedBlock's name for Build: the same parse of the four sides.
			/// </summary>
			public IMutableSideValues<Border> Resolve(IXmlNode elementAttributes, CellLayout numberStyle, bool visible)
			{
			    // Adds nothing to Build: callers of either name get the same result and the same
			    // writes to the builders.
			    return Build(elementAttributes, numberStyle, visible);
			}

		    /// <summary>
		    /// Turns the resolved value into a length for the side's builder. Keyword types map to
		    /// the three length fields. Type -1 is asked for its length, with the CellLayout as
		    /// evaluator and the side ORed into the flag argument. Any other type goes to
		    /// HandleAttributeBegin. Example: border-left-width as keyword type 2 sets
		    /// mediumLength, 5, on the builder Span maps left to, at priority 5.
		    /// </summary>
		    private void SetWidth(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        // The key resolves the raw value against the node. A null result drops the
		        // attribute without reaching HandleAttributeBegin, and the same holds in every
		        // helper below.
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            switch (attribute.Type)
		            {
		                case 3:
		                    boders[side].SetLength(thickLength, priority);
		                    return;
		                case 2:
		                    boders[side].SetLength(mediumLength, priority);
		                    return;
		                case 1:
		                    boders[side].SetLength(thinLength, priority);
		                    return;
		                case -1:
		                    double number = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, numberStyle, 768 | (int)side);
		                    // Zero counts as a usable length. Only a negative result falls through
		                    // to the NumberAttribute check.
		                    if (number >= 0)
		                    {
		                        boders[side].SetLength(number, priority);
		                        return;
		                    }
		                    // A negative evaluated length is still written when the value is a
		                    // NumberAttribute equal to 0, which sets width 0.
		                    if (attribute is NumberAttribute && ((NumberAttribute)attribute).Number == 0)
		                    {
		                        boders[side].SetLength(0, priority);
		                        return;
		                    }
		                    // The break leads to the HandleAttributeBegin call, the same path an
		                    // unknown type takes.
		                    break;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    /// <summary>
		    /// Value type 1 marks the side's border transparent and type 2 opaque; any other type
		    /// goes to HandleAttributeBegin.
		    /// </summary>
		    private void SetTransparency(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            switch (attribute.Type)
		            {
		                case 1:
		                    boders[side].SetTransparent(true, priority);
		                    return;
		                case 2:
		                    boders[side].SetTransparent(false, priority);
		                    return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    private void SetColor(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            // Only a type -4 value is read as a ColorAttribute; the cast depends on this
		            // check.
		            if (attribute.Type == -4)
		            {
		                boders[side].SetColor(((ColorAttribute)attribute).Color, priority);
		                return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

		    /// <summary>
		    /// Maps each style type number to one BorderStyle. The numbers do not follow the enum's
		    /// order, so each style has its own case.
		    /// </summary>
		    private void SetStyle(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
		    {
		        ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
		        if (attribute != null)
		        {
		            switch (attribute.Type)
		            {
		                // Types 4, 5 and 6 return without setting a style and without reaching
		                // HandleAttributeBegin, so the builder keeps whatever style it had.
		                case 4:
		                case 5:
		                case 6:
		                    return;
		                case 7:
		                    boders[side].SetStyle(BorderStyle.Dashed, priority);
		                    return;
		                case 3:
		                    boders[side].SetStyle(BorderStyle.Dotted, priority);
		                    return;
		                case 9:
		                    boders[side].SetStyle(BorderStyle.Double, priority);
		                    return;
		                case 10:
		                    boders[side].SetStyle(BorderStyle.Groove, priority);
		                    return;
		                case 2:
		                    boders[side].SetStyle(BorderStyle.Hidden, priority);
		                    return;
		                case 12:
		                    boders[side].SetStyle(BorderStyle.Inset, priority);
		                    return;
		                case 1:
		                    boders[side].SetStyle(BorderStyle.None, priority);
		                    return;
		                case 13:
		                    boders[side].SetStyle(BorderStyle.Outset, priority);
		                    return;
		                case 11:
		                    boders[side].SetStyle(BorderStyle.Ridge, priority);
		                    return;
		                case 8:
		                    boders[side].SetStyle(BorderStyle.Solid, priority);
		                    return;
		            }
		            numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
		        }
		    }

            /// <summary>
            /// A type -6 value is a list whose items 0, 1 and 2 are width, style and colour. Each
            /// item is wrapped with the same key and run through its single-value helper, so each
            /// part is resolved and checked on its own, and a part the helper rejects goes to
            /// HandleAttributeBegin without stopping the others. Indices 0 to 2 are read without a
            /// length check.
            /// </summary>
            private void SetWidthStyleColor(KeyValuePair<AttributeName, ValueAttribute> attr, Side side, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), side, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[1]), side, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[2]), side, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// Spreads one to four list items over the sides in top, right, bottom, left order,
            /// with each side mapped through Span. Missing items repeat earlier ones: with two
            /// items, a and b, top and bottom get a while right and left get b; with three items, a
            /// b c, left takes b.
            /// </summary>
            private void SetWidthAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        // Counts the leading non-null items, at most four. The loop reads
                        // Items[count] until it meets a null or reaches four, so a list with fewer
                        // than four slots needs a null after its last value.
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Span.Top, priority);
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Span.Right, priority);
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Span.Bottom, priority);
                        // Left falls back to item 1 before item 0: with a count of 2 or 3 it
                        // mirrors right, and with one item every side gets item 0.
                        SetWidth(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Span.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

			/// <summary>
			/// Same spreading of list items over top, right, bottom and left as SetWidthAll, with
			/// each item passed to SetColor.
			/// </summary>
			private void SetColorAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Span.Top, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Span.Right, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Span.Bottom, priority);
                        SetColor(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Span.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// Same spreading of list items over top, right, bottom and left as SetWidthAll, with
            /// each item passed to SetStyle.
            /// </summary>
            private void SetStyleAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        ArrayAttribute group = (ArrayAttribute)attribute;

                        int count = 0;
                        while (count < 4 && group.Items[count] != null)
                            count++;

                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[0]), numberStyle.Span.Top, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 1 ? 1 : 0]), numberStyle.Span.Right, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 2 ? 2 : 0]), numberStyle.Span.Bottom, priority);
                        SetStyle(new KeyValuePair<AttributeName, ValueAttribute>(attr.Key, group.Items[count > 3 ? 3 : (count > 1 ? 1 : 0)]), numberStyle.Span.Left, priority);

                        return;
                    }
                    numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                }
            }

            /// <summary>
            /// For a type -6 value, runs SetWidthStyleColor once for each side in SideHelper.All
            /// with the unchanged attribute. The value is therefore resolved again for every side,
            /// and every side gets the same width, style and colour. These sides are used as they
            /// stand, not through the owner's Span.
            /// </summary>
            private void SetAll(KeyValuePair<AttributeName, ValueAttribute> attr, int priority)
            {
                ValueAttribute attribute = attr.Key.GetValue(elementAttributes, attr.Value);
                if (attribute != null)
                {
                    if (attribute.Type == -6)
                    {
                        foreach (Side side in Dalronia.SideHelper.All)
                        {
                            SetWidthStyleColor(attr, side, priority);
                        }
                    }
                    else
                    {
                        numberStyle.HandleAttributeBegin(attribute, attr.Key, elementAttributes);
                    }
                }
            }
        }
	}
}
