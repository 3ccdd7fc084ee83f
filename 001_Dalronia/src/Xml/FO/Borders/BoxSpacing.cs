/*
 * Builds and exposes the border specifications of a formatting box on eight named sides: four
 * relative ones (before, after, start, end) and four absolute ones (left, right, top, bottom). The
 * concrete subclass decides how the two sets alias each other. The static Create overloads read an
 * element's border shorthand and its per-side border attributes, spread composite values over the
 * absolute sides, merge the side-specific attributes on top, and hand the results to a box chosen
 * by writing mode and box kind. Rectangular boxes store only the four relative fields and route
 * absolute sides through the writing mode. RotatedBox2 remaps an existing rectangular box by
 * quarter turns without copying it. Initialize must run only after every stored side is assigned,
 * because it calls Init on each one.
 */
using ResolveContext = Dalronia.Xml.IContext;
using System;

using Dalronia.Core;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Borders {
  /// <summary>
  /// Abstract base for all the boxes. Subclasses supply storage for the eight sides, cloning,
  /// rotation and initialization, while the indexer, GetLengths and the factory methods are shared
  /// here.
  /// </summary>
  internal abstract class BoxSpacing {
    #region Properties
    /// <summary>
    /// Relative sides. In the rectangular boxes these four are the only stored fields, and the
    /// absolute properties below read and write those same fields.
    /// </summary>
    public abstract BorderSpecification Before { get; set; }

    public abstract BorderSpecification After { get; set; }

    public abstract BorderSpecification Start { get; set; }

    public abstract BorderSpecification End { get; set; }

    /// <summary>
    /// Absolute sides. Whether setting one of these replaces a relative side depends on the
    /// subclass and its writing mode; in a FixedBox, for example, setting Left replaces Start.
    /// </summary>
    public abstract BorderSpecification Left { get; set; }

    public abstract BorderSpecification Right { get; set; }

    public abstract BorderSpecification Top { get; set; }

    public abstract BorderSpecification Bottom { get; set; }
    #endregion


		/// <summary>
		/// Deep copy. Rectangular boxes clone each side into a fresh box of the same writing mode,
		/// SharedBox clones its single specification, and RotatedBox2 clones its inner box and
		/// keeps its angle.
		/// </summary>
		public abstract BoxSpacing Clone();

    /// <summary>
    /// Returns a view of the same sides under another writing mode. Rectangular boxes return
    /// themselves when the mode is unchanged; otherwise they wrap themselves in a zero-angle
    /// RotatedBox2, so no side is copied.
    /// </summary>
    public abstract BoxSpacing Clone(Orientation orientation);

    /// <summary>
    /// Angle in degrees. Rectangular boxes return themselves when angle % 360 is 0 and otherwise
    /// return a RotatedBox2 over themselves. RotatedBox2 adds the angle to its own rotation and
    /// normalizes it rather than nesting wrappers.
    /// </summary>
    public abstract BoxSpacing Rotate(int angle);

    /// <summary>
    /// Combines the two methods above: an angle that is nonzero modulo 360 gives a rotated view in
    /// the new mode, and any other angle behaves like Clone(orientation).
    /// </summary>
    public abstract BoxSpacing Clone(Orientation orientation, int angle);

    /// <summary>
    /// Calls Init with a zero first argument on each stored side, so every side must already be
    /// assigned.
    /// </summary>
    public abstract void Initialize(FoOptions config);

    /// <summary>
    /// Same as the other overload, but passes a resolve context to each side's Init. The
    /// default-border path of the four-argument Create calls this overload with the block
    /// properties as context.
    /// </summary>
    public abstract void Initialize(FoOptions config, ResolveContext resolveContext);

    #region Indexers
    /// <summary>
    /// Gets or sets value by dir value
    /// </summary>
    public BorderSpecification this[SideKind side] {
      // Maps only the four relative side kinds: Backward selects Before and AfterEdge selects
      // After. Any other kind yields null, so callers must handle a null result.
      get {
        SideKind kind = side;
        switch (kind) {
          case SideKind.Backward : {
            return Before;
          }
          
          case SideKind.AfterEdge : {
            return After;
          }
          
          case SideKind.Start : {
            return Start;
          }
          
          case SideKind.End : {
            return End;
          }
          
          default : {
            return null;
          }
        }
      }
      
      // Mirrors the getter. A side kind outside the four relative ones is ignored, and nothing is
      // stored.
      set {
        SideKind kind = side;
        switch (kind) {
          case SideKind.Backward : {
            Before = value;
            break;
          }
          
          case SideKind.AfterEdge : {
            After = value;
            break;
          }
          
          case SideKind.Start : {
            Start = value;
            break;
          }
          
          case SideKind.End : {
            End = value;
            break;
          }
        }
      }
    }
    #endregion
    
    /// <summary>
    /// Packs the lengths of the relative sides, in before, after, start, end order, together with
    /// the orientation passed in, which need not be the box's own writing mode. All four relative
    /// sides must be non-null here.
    /// </summary>
    public virtual FlowBox GetLengths(Orientation orientation) {
      return FlowBox.Create(orientation, Before.Length, After.Length, Start.Length, End.Length);
    }

    /// <summary>
    /// Shared uniform instance. SharedBox discards every setter, so callers cannot change its sides
    /// through the side properties.
    /// </summary>
    public static BoxSpacing None {
      get {
        return none;
      }
    }

    /// <summary>
    /// Built once during static initialization; every None result from the Create overloads is this
    /// same object.
    /// </summary>
    private static readonly BoxSpacing none = CreateUniform(BorderSpecification.None);

    /// <summary>
    /// RightUp gets a FixedBox, whose absolute sides map straight to start, end, before and after.
    /// Every other orientation gets a DirectedBox, which keeps the orientation and works out the
    /// mapping on each access.
    /// </summary>
    public static BoxSpacing Create(Orientation orientation) {
      if (orientation == Orientation.RightUp) {
        return new RectangularBox.FixedBox();
      }
      
      return new RectangularBox.DirectedBox(orientation);
    }

    /// <summary>
    /// Only box kind 3 produces an extended box with two extra segments. Every other value,
    /// including the 1 used by the three-argument Create, falls back to a plain rectangular box
    /// chosen by orientation.
    /// </summary>
    public static BoxSpacing Create(Orientation orientation, int boxKind) {
      if (boxKind != 3) {
        return Create(orientation);
      }
      
      if (orientation == Orientation.RightUp) {
        return new ExtendedBox.FixedExtendedBox();
      }
      
      return new ExtendedBox.DirectedExtendedBox(orientation);
    }

    /// <summary>
    /// Every side of the returned box is the given specification itself, not a copy.
    /// </summary>
    public static BoxSpacing CreateUniform(BorderSpecification border) {
      return new SharedBox(border);
    }

    /// <summary>
    /// Builds the box from the element's attributes, using BorderSpecification for each side. This
    /// overload takes no border model or box kind and does not call Initialize on its result.
    /// </summary>
    public static BoxSpacing Create(AlignmentContext context, FoElement element, bool alwaysCreate) {
      // With alwaysCreate set and either no element, no attribute collection or no border marker
      // attribute, each absolute side gets a specification built from an empty BorderAttribute.
      // The caller therefore gets four distinct sides instead of the shared None.
      if (alwaysCreate) {
        if (element == null || element.Attributes == null || element.Attributes[XslFoSchema.HasBordersAttribute] == null) {
          // The box type follows the block-progression orientation, and each absolute assignment
          // below lands in whichever relative field that orientation maps it to.
          BoxSpacing result = Create(context.BlockProgression);
          result.Left = BorderSpecification.Create(new Attributes.BorderAttribute(), element, context.Properties.Context.Resources);
          result.Right = BorderSpecification.Create(new Attributes.BorderAttribute(), element, context.Properties.Context.Resources);
          result.Top = BorderSpecification.Create(new Attributes.BorderAttribute(), element, context.Properties.Context.Resources);
          result.Bottom = BorderSpecification.Create(new Attributes.BorderAttribute(), element, context.Properties.Context.Resources);
          return result;
        }
      }

      // When alwaysCreate is true, the branch above has already returned unless the marker
      // attribute exists. This test therefore passes only when the element carries that marker;
      // otherwise the shared None is returned.
      if (element != null && element.Attributes != null && element.Attributes[XslFoSchema.HasBordersAttribute] != null || alwaysCreate) {
        Attributes.BorderAttribute left = new Attributes.BorderAttribute();
        Attributes.BorderAttribute right = new Attributes.BorderAttribute();
        Attributes.BorderAttribute top = new Attributes.BorderAttribute();
        Attributes.BorderAttribute bottom = new Attributes.BorderAttribute();

        // The border shorthand is spread over the four absolute side attributes first, and the
        // side-specific attributes merged further down are applied over what it sets.
        Attributes.BorderAttribute attribute = element[XslFoSchema.BorderAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {

          // When the shorthand has no color, the element's color property is written onto the
          // shorthand attribute object itself before it is spread.
          if (attribute.Color == null) {
              attribute.Color = element[XslFoSchema.Color];
          }
          if (attribute.Color != null) {
            // A color whose Type is -7 is copied unchanged to all four sides. A color of any other
            // type is used only if it is a CompositeExpression; a non-composite color of another
            // type sets no side.
            int type = attribute.Color.Type ;
						if (type == -7) {

              left.Color = right.Color = top.Color = bottom.Color = attribute.Color;

            } else {
              CompositeExpression list = attribute.Color as CompositeExpression;
              if (list != null) {

                // Items follow top, right, bottom, left order, with missing entries filled from
                // the opposite side. Two items [a, b] give top and bottom a, and left and right b.
                // Three items [a, b, c] give top a, left and right b, and bottom c. Other counts
                // set no color, and items that are not a ColorAttribute become null through the as
                // cast.
                switch(list.Items.Length) {
                  case 1 : {
                    left.Color = right.Color = top.Color = bottom.Color = list.Items[0] as ColorAttribute ;
                    break;
                  }
                  
                  case 2 : {
                    left.Color = right.Color = list.Items[1] as ColorAttribute ;
                    top.Color = bottom.Color = list.Items[0] as ColorAttribute ;
                    break;
                  }

                  case 3 : {
                    left.Color = right.Color = list.Items[1] as ColorAttribute;
                    top.Color = list.Items[0] as ColorAttribute;
                    bottom.Color = list.Items[2] as ColorAttribute;
                    break;
                  }

                  case 4 : {
                    left.Color = list.Items[3] as ColorAttribute;
                    right.Color = list.Items[1] as ColorAttribute;
                    top.Color = list.Items[0] as ColorAttribute;
                    bottom.Color = list.Items[2] as ColorAttribute;
                    break;
                  }
                }
              }
            }
          }

          // A style with a positive Type is a single value applied to all four sides. Otherwise it
          // must be a CompositeExpression of XmlEnum items, spread by the same one-to-four item
          // rules as color.
          if (attribute.Style != null) {
            if (attribute.Style.Type > 0) {
              left.Style = right.Style = top.Style = bottom.Style = attribute.Style;
            } else {
              CompositeExpression list = attribute.Style as CompositeExpression;
              if (list != null) {

                switch(list.Items.Length) {
                  case 1 : {
                    left.Style = right.Style = top.Style = bottom.Style = list.Items[0] as XmlEnum ;
                    break;
                  }
                  
                  case 2 : {
                    left.Style = right.Style = list.Items[1] as XmlEnum ;
                    top.Style = bottom.Style = list.Items[0] as XmlEnum ;
                    break;
                  }

                  case 3 : {
                    left.Style = right.Style = list.Items[1] as XmlEnum;
                    top.Style = list.Items[0] as XmlEnum;
                    bottom.Style = list.Items[2] as XmlEnum;
                    break;
                  }

                  case 4 : {
                    left.Style = list.Items[3] as XmlEnum;
                    right.Style = list.Items[1] as XmlEnum;
                    top.Style = list.Items[0] as XmlEnum;
                    bottom.Style = list.Items[2] as XmlEnum;
                    break;
                  }
                }
              }
            }
          }

          // Width is tested by runtime type instead of by Type: a CompositeExpression is spread by
          // item count, and any other value goes unchanged to all four sides. Items are assigned
          // without a cast, so any expression kind is kept.
          if (attribute.Width != null) {
            if (attribute.Width is CompositeExpression) {
              CompositeExpression widths = attribute.Width as CompositeExpression;
              if (widths != null) {

                switch(widths.Items.Length) {
                  case 1 : {
                    left.Width = right.Width = top.Width = bottom.Width = widths.Items[0] ;
                    break;
                  }
                  
                  case 2 : {
                    left.Width = right.Width = widths.Items[1] ;
                    top.Width = bottom.Width = widths.Items[0] ;
                    break;
                  }

                  case 3 : {
                    left.Width = right.Width = widths.Items[1];
                    top.Width = widths.Items[0];
                    bottom.Width = widths.Items[2];
                    break;
                  }

                  case 4 : {
                    left.Width = widths.Items[3];
                    right.Width = widths.Items[1];
                    top.Width = widths.Items[0];
                    bottom.Width = widths.Items[2];
                    break;
                  }
                }
              }
            } else {
              left.Width = right.Width = top.Width = bottom.Width = attribute.Width;
            }
          }
        }

        // The area takes the four side attributes in left, right, bottom, top order plus the
        // block-progression orientation. The relative attributes below are merged into the objects
        // that its Width, Height, Start and End members return.
        BoxArea area = new BoxArea(left, right, bottom, top, context.BlockProgression);

        // The relative attributes are merged before the absolute ones, so the left, right, top and
        // bottom attributes are always applied last. The element and its attribute collection must
        // be non-null here.
        attribute = element.Attributes[XslFoSchema.BorderBeforeAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Width as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderAfterAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Height as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderStartAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Start as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderEndAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.End as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        // Absolute side attributes merge straight into the per-side objects that
        // BorderSpecification.Create receives below.
        attribute = element.Attributes[XslFoSchema.BorderLeftAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          left.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderRightAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          right.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderTopAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          top.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderBottomAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          bottom.MergeFrom(attribute);
        }
        
        // The box is created only after all merging, so each specification is built from its
        // side's final attributes.
        BoxSpacing result = Create(context.BlockProgression);
        result.Left = BorderSpecification.Create(
          left,
          element, 
          context.Properties.Context.Resources
        );
        
        result.Right = BorderSpecification.Create(
          right,
          element, 
          context.Properties.Context.Resources
        );
        
        result.Top = BorderSpecification.Create(
          top,
          element, 
          context.Properties.Context.Resources
        );
        
        result.Bottom = BorderSpecification.Create(
          bottom,
          element, 
          context.Properties.Context.Resources
        );
        
        return result;
      } else {
        return None;
      }
    }

    /// <summary>
    /// Forwards with box kind 1, which is not 3, so the result is never an extended box.
    /// </summary>
    public static BoxSpacing Create(AlignmentContext context, bool alwaysCreate, byte borderModel) {
      return Create(context, alwaysCreate, borderModel, 1) ;
    }

    /// <summary>
    /// Resolves attributes like the element overload, with these differences: the element comes
    /// from the context, sides are BorderSegment instances built with box kind, border model and a
    /// per-side precedence, missing widths get a default, and box kind 3 also fills the two extra
    /// segments.
    /// </summary>
    public static BoxSpacing Create(AlignmentContext context, bool alwaysCreate, byte borderModel, int boxKind) {
      FoElement element = context.Element;
      
      // Default path: four sides come from empty attributes with precedence -1. For box kind 3 the
      // cast to ExtendedBox holds, because Create(orientation, 3) only returns extended boxes.
      if (alwaysCreate) {
        if (element == null || element.Attributes == null || element.Attributes[XslFoSchema.HasBordersAttribute] == null) {
          BoxSpacing result = Create(context.BlockProgression, boxKind);
          result.Left = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
          result.Right = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
          result.Top = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
          result.Bottom = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
          
          if (boxKind == 3) {
            ExtendedBox extended = (ExtendedBox)result;
            extended.ExtraBefore = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
            extended.ExtraAfter = BorderSegment.Create(new Attributes.BorderAttribute(), context, boxKind, borderModel, -1);
          }
          
          // Runs only after every side, including the extra ones, is assigned, because Initialize
          // calls Init on each stored field. The block properties serve as the resolve context.
          result.Initialize(context.Properties.Configuration, (ResolveContext)context.Properties);
          return result;
        }
      }

      // Reached with a result only when the context's element carries the border marker attribute;
      // otherwise the shared None is returned.
      if (element != null && element.Attributes != null && element.Attributes[XslFoSchema.HasBordersAttribute] != null || alwaysCreate) {
        Attributes.BorderAttribute left = new Attributes.BorderAttribute();
        Attributes.BorderAttribute right = new Attributes.BorderAttribute();
        Attributes.BorderAttribute top = new Attributes.BorderAttribute();
        Attributes.BorderAttribute bottom = new Attributes.BorderAttribute();
        
        // Unlike the element overload, a missing shorthand color is not taken from the element's
        // color property here.
        Attributes.BorderAttribute attribute = element[XslFoSchema.BorderAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {

          if (attribute.Color != null) {
            int type = attribute.Color.Type ;
						if (type == -7) {

              left.Color = right.Color = top.Color = bottom.Color = attribute.Color;

            } else {
              CompositeExpression list = attribute.Color as CompositeExpression;
              if (list != null) {

                switch(list.Items.Length) {
                  case 1 : {
                    left.Color = right.Color = top.Color = bottom.Color = list.Items[0] as ColorAttribute ;
                    break;
                  }
                  
                  case 2 : {
                    left.Color = right.Color = list.Items[1] as ColorAttribute ;
                    top.Color = bottom.Color = list.Items[0] as ColorAttribute ;
                    break;
                  }

                  case 3 : {
                    left.Color = right.Color = list.Items[1] as ColorAttribute;
                    top.Color = list.Items[0] as ColorAttribute;
                    bottom.Color = list.Items[2] as ColorAttribute;
                    break;
                  }

                  case 4 : {
                    left.Color = list.Items[3] as ColorAttribute;
                    right.Color = list.Items[1] as ColorAttribute;
                    top.Color = list.Items[0] as ColorAttribute;
                    bottom.Color = list.Items[2] as ColorAttribute;
                    break;
                  }
                }
              }
            }
          }

          // Style and width are spread by the same rules as in the element overload: a positive
          // style Type or a non-composite width applies to all sides, and composite lists of one
          // to four items are spread in top, right, bottom, left order.
          if (attribute.Style != null) {
            if (attribute.Style.Type > 0) {
              left.Style = right.Style = top.Style = bottom.Style = attribute.Style;
            } else {
              CompositeExpression list = attribute.Style as CompositeExpression;
              if (list != null) {

                switch(list.Items.Length) {
                  case 1 : {
                    left.Style = right.Style = top.Style = bottom.Style = list.Items[0] as XmlEnum ;
                    break;
                  }
                  
                  case 2 : {
                    left.Style = right.Style = list.Items[1] as XmlEnum ;
                    top.Style = bottom.Style = list.Items[0] as XmlEnum ;
                    break;
                  }

                  case 3 : {
                    left.Style = right.Style = list.Items[1] as XmlEnum;
                    top.Style = list.Items[0] as XmlEnum;
                    bottom.Style = list.Items[2] as XmlEnum;
                    break;
                  }

                  case 4 : {
                    left.Style = list.Items[3] as XmlEnum;
                    right.Style = list.Items[1] as XmlEnum;
                    top.Style = list.Items[0] as XmlEnum;
                    bottom.Style = list.Items[2] as XmlEnum;
                    break;
                  }
                }
              }
            }
          }

          if (attribute.Width != null) {
            if (attribute.Width is CompositeExpression) {
              CompositeExpression widths = attribute.Width as CompositeExpression;
              if (widths != null) {

                switch(widths.Items.Length) {
                  case 1 : {
                    left.Width = right.Width = top.Width = bottom.Width = widths.Items[0] ;
                    break;
                  }
                  
                  case 2 : {
                    left.Width = right.Width = widths.Items[1] ;
                    top.Width = bottom.Width = widths.Items[0] ;
                    break;
                  }

                  case 3 : {
                    left.Width = right.Width = widths.Items[1];
                    top.Width = widths.Items[0];
                    bottom.Width = widths.Items[2];
                    break;
                  }

                  case 4 : {
                    left.Width = widths.Items[3];
                    right.Width = widths.Items[1];
                    top.Width = widths.Items[0];
                    bottom.Width = widths.Items[2];
                    break;
                  }
                }
              }
            } else {
              left.Width = right.Width = top.Width = bottom.Width = attribute.Width;
            }
          }
        }

        // Relative attributes are merged through this area first and absolute ones directly
        // afterwards, in the same order as the element overload.
        BoxArea area = new BoxArea(left, right, bottom, top, context.BlockProgression);

        attribute = element.Attributes[XslFoSchema.BorderBeforeAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Width as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderAfterAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Height as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderStartAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.Start as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderEndAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          (area.End as Attributes.BorderAttribute).MergeFrom(attribute);
        }
        
        // The left, right, top and bottom attributes are merged last into the per-side objects
        // that become the four segments.
        attribute = element.Attributes[XslFoSchema.BorderLeftAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          left.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderRightAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          right.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderTopAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          top.MergeFrom(attribute);
        }
        
        attribute = element.Attributes[XslFoSchema.BorderBottomAttribute] as Attributes.BorderAttribute;
        if (attribute != null) {
          bottom.MergeFrom(attribute);
        }
        
        // Any side whose width is still null after the shorthand and all merges gets new
        // XmlEnum(11), so every segment is created with a width value.
        if (left.Width == null) {
          left.Width = new XmlEnum(11);
        }
        
        if (right.Width == null) {
          right.Width = new XmlEnum(11);
        }
        
        if (top.Width == null) {
          top.Width = new XmlEnum(11);
        }
        
        if (bottom.Width == null) {
          bottom.Width = new XmlEnum(11);
        }


        // Box kind 3 yields an extended box here, which the ExtendedBox cast further down relies
        // on.
        BoxSpacing result = Create(context.BlockProgression, boxKind); 

        // Every precedence starts at int.MinValue and keeps that value unless border model 2
        // resolves it. Each resolve call passes the current int.MinValue as its third argument.
        int startPrecedence = int.MinValue;
        int endPrecedence = int.MinValue;
        int beforePrecedence = int.MinValue;
        int afterPrecedence = int.MinValue;

        // Only border model 2 reads the four precedence properties from the element; every other
        // model leaves all four at int.MinValue.
        if (borderModel == 2) {
          BlockProperties properties = context.Properties;

          startPrecedence = properties.ResolveIntegerProperty(XslFoSchema.BorderStartPrecedenceAttribute, element, startPrecedence, true);

          endPrecedence = properties.ResolveIntegerProperty(XslFoSchema.BorderEndPrecedenceAttribute, element, endPrecedence, true);

          beforePrecedence = properties.ResolveIntegerProperty(XslFoSchema.BorderBeforePrecedenceAttribute, element, beforePrecedence, true);

          afterPrecedence = properties.ResolveIntegerProperty(XslFoSchema.BorderAfterPrecedenceAttribute, element, afterPrecedence, true);
        }

        // Precedences go in before, after, start, end order with the block-progression orientation
        // and are read back per absolute side as Left, Right, Top and Bottom. Each is cast to int
        // for its segment.
        BoxArea precedence = new BoxArea(
          context.BlockProgression,
            beforePrecedence,
            afterPrecedence,
            startPrecedence,
            endPrecedence
          );

        // Each segment gets its side's merged attribute, the context, the box kind, the border
        // model and the precedence the area gives that absolute side.
        result.Left = BorderSegment.Create(
          left,
          context, 
          boxKind,
          borderModel, 
          (int)precedence.Left
        );
        
        result.Right = BorderSegment.Create(
          right,
          context, 
          boxKind,
          borderModel, 
          (int)precedence.Right
        );
        
        result.Top = BorderSegment.Create(
          top,
          context, 
          boxKind,
          borderModel, 
          (int)precedence.Top
        );
        
        result.Bottom = BorderSegment.Create(
          bottom,
          context, 
          boxKind,
          borderModel, 
          (int)precedence.Bottom
        );

        // Box kind 3 also reads the BorderInsideH and BorderInsideV attributes. Each starts from
        // an empty attribute, so a missing attribute still yields a segment, and both are created
        // with precedence -1.
        if (boxKind == 3) {
          Attributes.BorderAttribute insideH = new Attributes.BorderAttribute();
          Attributes.BorderAttribute insideV = new Attributes.BorderAttribute();
          
          attribute = element.Attributes[XslFoSchema.BorderInsideHAttribute] as Attributes.BorderAttribute;
          if (attribute != null) {
            insideH.MergeFrom(attribute);
          }
          
          attribute = element.Attributes[XslFoSchema.BorderInsideVAttribute] as Attributes.BorderAttribute;
          if (attribute != null) {
            insideV.MergeFrom(attribute);
          }
          
          // Assigning through ExtraBefore and ExtraAfter rather than the fields lets a
          // DirectedExtendedBox swap them when its end direction is neither Up nor Down.
          BoxSpacing.ExtendedBox extended = (BoxSpacing.ExtendedBox)result;
          
          extended.ExtraBefore = BorderSegment.Create(
            insideH, 
            context, 
            boxKind,
            borderModel, 
            -1
          );
          
          extended.ExtraAfter = BorderSegment.Create(
            insideV, 
            context, 
            boxKind,
            borderModel, 
            -1
          );
        }

        // Unlike the default path, this result is returned without calling Initialize.
        return result;
      } else {
        return None;
      }
    }
    
    #region Inner classes


    /// <summary>
    /// Uniform box: one specification answers all eight sides, and every setter discards its value,
    /// so a SharedBox stays uniform after construction.
    /// </summary>
    internal class SharedBox : BoxSpacing {
      private BorderSpecification specification;
      internal SharedBox(BorderSpecification border) {
        specification = border;
      }

      /// <summary>
      /// Initializing the single specification initializes every side at once.
      /// </summary>
      public override void Initialize(FoOptions config) {
        specification.Init(0d, config);
      }

      public override void Initialize(FoOptions config, ResolveContext resolveContext) {
        specification.Init(0d, config, resolveContext);
      }

      public override BorderSpecification Before {
        get {
          return specification;
        }
        
        // Writes are discarded here and in every other side setter of this class.
        set {
        }
      }

      public override BorderSpecification After {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification Start {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification End {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification Left {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification Right {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification Top {
        get {
          return specification;
        }
        
        set {
        }
      }

      public override BorderSpecification Bottom {
        get {
          return specification;
        }
        
        set {
        }
      }
      
			/// <summary>
			/// Only this overload copies: it returns a new SharedBox over a clone of the
			/// specification.
			/// </summary>
			public override BoxSpacing Clone() {
				return new SharedBox(specification.Clone());
			}

      /// <summary>
      /// A uniform box looks the same under any writing mode or rotation, so these overloads return
      /// the instance itself.
      /// </summary>
      public override BoxSpacing Clone(Orientation orientation) {
        return this;
      }

      public override BoxSpacing Clone(Orientation orientation, int angle) {
        return this;
      }

      public override BoxSpacing Rotate(int angle) {
        return this;
      }
    }

    
    /// <summary>
    /// Holds the four relative sides as public fields. Subclasses add the writing mode and the
    /// absolute-side mapping, and every absolute property aliases one of these four fields.
    /// </summary>
    internal abstract class RectangularBox : BoxSpacing {
			public BorderSpecification BeforeSide;
      public BorderSpecification AfterSide;
      public BorderSpecification StartSide;
      public BorderSpecification EndSide;
      
      #region Properties
      /// <summary>
      /// Lets Clone rebuild a box of the same concrete kind through Create, and lets the rotation
      /// methods decide when no wrapper is needed.
      /// </summary>
      public abstract Orientation WritingMode { get; }
      #endregion

      /// <summary>
      /// All four fields must be non-null before either overload runs.
      /// </summary>
      public override void Initialize(FoOptions config) {
        BeforeSide.Init(0d, config);
        AfterSide.Init(0d, config);
        StartSide.Init(0d, config);
        EndSide.Init(0d, config);
      }

      public override void Initialize(FoOptions config, ResolveContext resolveContext) {
        BeforeSide.Init(0d, config, resolveContext);
        AfterSide.Init(0d, config, resolveContext);
        StartSide.Init(0d, config, resolveContext);
        EndSide.Init(0d, config, resolveContext);
      }
      
      /// <summary>
      /// Create(WritingMode) yields a FixedBox for RightUp and a DirectedBox otherwise, so the copy
      /// keeps the same side mapping. Sides are cloned, not shared.
      /// </summary>
      public override BoxSpacing Clone() {
        BoxSpacing copy = BoxSpacing.Create(WritingMode);
        copy.Before = BeforeSide.Clone();
        copy.After = AfterSide.Clone();
        copy.Start = StartSide.Clone();
        copy.End = EndSide.Clone();
        return copy;
            }

      /// <summary>
      /// A different orientation gets a zero-angle RotatedBox2 over this box, which shares the same
      /// side fields.
      /// </summary>
      public override BoxSpacing Clone(Orientation orientation) {
        if (orientation != WritingMode) {
          return new RotatedBox2(orientation, 0, this);
        }
        
        return this;
      }

      /// <summary>
      /// In C#, % keeps the sign of its left operand, so -90 % 360 is -90; that angle still wraps,
      /// and RotatedBox2 then normalizes it to 270. Multiples of 360, such as 720, return this box.
      /// </summary>
      public override BoxSpacing Rotate(int angle) {
        if (angle % 360 != 0) {
          return new RotatedBox2(WritingMode, angle, this);
        }
        
        return this;
      }


      /// <summary>
      /// A nonzero angle wraps directly with the requested orientation; a zero angle defers to
      /// Clone(orientation).
      /// </summary>
      public override BoxSpacing Clone(Orientation orientation, int angle) {
        if (angle % 360 != 0) {
          return new RotatedBox2(orientation, angle, this);
        }
        
        return Clone(orientation);
      }
      
      #region Properties
      /// <summary>
      /// Relative properties read and write the fields directly, whatever the writing mode.
      /// </summary>
      public override BorderSpecification Before {
        get {
          return BeforeSide;
        }
        
        set {
          BeforeSide = value;
        }
      }

      public override BorderSpecification After {
        get {
          return AfterSide;
        }
        
        set {
          AfterSide = value;
        }
      }

      public override BorderSpecification Start {
        get {
          return StartSide;
        }
        
        set {
          StartSide = value;
        }
      }

      public override BorderSpecification End {
        get {
          return EndSide;
        }
        
        set {
          EndSide = value;
        }
      }
      #endregion


      /// <summary>
      /// Mapping for RightUp: Left is Start, Right is End, Top is Before and Bottom is After.
      /// </summary>
      internal class FixedBox : RectangularBox {
        public override Orientation WritingMode {
          get {
            return Orientation.RightUp;
          }
        }

        public override BorderSpecification Left {
            get {
                return StartSide;
            }
            
            set {
                StartSide = value;
            }
        }

        public override BorderSpecification Right {
            get {
                return EndSide;
            }
            
            set {
                EndSide = value;
            }
        }

        public override BorderSpecification Top {
            get {
                return BeforeSide;
            }
            
            set {
                BeforeSide = value;
            }
        }

        public override BorderSpecification Bottom {
            get {
                return AfterSide;
            }
            
            set {
                AfterSide = value;
            }
        }
      }
      
      /// <summary>
      /// The writing mode is fixed at construction, and each absolute side picks its field on every
      /// access from the mode's end and start directions.
      /// </summary>
      internal class DirectedBox : RectangularBox {
        private Orientation writingMode;
        internal DirectedBox(Orientation orientation) {
          writingMode = orientation;
        }

        public override Orientation WritingMode {
          get {
            return writingMode;
          }
        }

        /// <summary>
        /// If the end direction is Right2, Left is the before side; if it is Left2, Left is the
        /// after side. Otherwise the start direction decides between Start and End. For example,
        /// end direction Up with start direction Right2 makes Left read Start.
        /// </summary>
        public override BorderSpecification Left {
          get {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              return BeforeSide;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              return AfterSide;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              return StartSide;
            } else {
              return EndSide;
            }
          }
          
          // Follows the same branches as the getter, so a value set through Left reads back
          // through Left and through the relative property it maps to.
          set {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              BeforeSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              AfterSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              StartSide = value;
            } else {
              EndSide = value;
            }
          }
        }

        /// <summary>
        /// Right takes the field opposite to Left's pick in every branch, so Left and Right never
        /// alias the same field.
        /// </summary>
        public override BorderSpecification Right {
          get {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              return AfterSide;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              return BeforeSide;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              return EndSide;
            } else {
              return StartSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              AfterSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              BeforeSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              EndSide = value;
            } else {
              StartSide = value;
            }
          }
        }

        /// <summary>
        /// Same pattern with Up and Down. An end direction of Up puts Before on top, and Down puts
        /// After on top. Otherwise a start direction of Up puts Start on top, and any other
        /// direction puts End there.
        /// </summary>
        public override BorderSpecification Top {
          get {
            if (writingMode.EndDirection == FlowDirection.Up) {
              return BeforeSide;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              return AfterSide;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              return StartSide;
            } else {
              return EndSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up) {
              BeforeSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              AfterSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              StartSide = value;
            } else {
              EndSide = value;
            }
          }
        }

        /// <summary>
        /// Bottom takes the field opposite to Top's pick in every branch.
        /// </summary>
        public override BorderSpecification Bottom {
          get {
            if (writingMode.EndDirection == FlowDirection.Up) {
              return AfterSide;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              return BeforeSide;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              return EndSide;
            } else {
              return StartSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up) {
              AfterSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              BeforeSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              EndSide = value;
            } else {
              StartSide = value;
            }
          }
        }
      }
    }


    /// <summary>
    /// Rectangular box with two extra segments. The four-argument Create fills them from the inside
    /// border attributes when the box kind is 3.
    /// </summary>
    internal abstract class ExtendedBox : RectangularBox {
      public BorderSpecification ExtraBeforeSide;
      public BorderSpecification ExtraAfterSide;
      /// <summary>
      /// Both extra fields must also be set, in addition to the four relative ones.
      /// </summary>
      public override void Initialize(FoOptions config) {
        base.Initialize(config);
        ExtraBeforeSide.Init(0d, config);
        ExtraAfterSide.Init(0d, config);
      }

      public override void Initialize(FoOptions config, ResolveContext resolveContext) {
        base.Initialize(config, resolveContext);
        ExtraBeforeSide.Init(0d, config, resolveContext);
        ExtraAfterSide.Init(0d, config, resolveContext);
      }

			/// <summary>
			/// Create(WritingMode, 3) returns an extended box of the matching fixed or directed
			/// kind, so the cast holds. All six sides are cloned.
			/// </summary>
			public override BoxSpacing Clone() {
				BoxSpacing copy = BoxSpacing.Create(WritingMode, 3);
				copy.Before = BeforeSide.Clone();
				copy.After = AfterSide.Clone();
				copy.Start = StartSide.Clone();
				copy.End = EndSide.Clone();
				ExtendedBox extended = (ExtendedBox)copy;
				extended.ExtraBeforeSide = ExtraBeforeSide.Clone();
				extended.ExtraAfterSide = ExtraAfterSide.Clone();
				return copy;
			}

      #region Properties
      /// <summary>
      /// Virtual so that DirectedExtendedBox can swap the two extra fields by writing mode; the
      /// base class and FixedExtendedBox map them straight through.
      /// </summary>
      public virtual BorderSpecification ExtraBefore {
        get {
          return ExtraBeforeSide;
        }
        
        set {
          ExtraBeforeSide = value;
        }
      }

      public virtual BorderSpecification ExtraAfter {
        get {
          return ExtraAfterSide;
        }
        
        set {
          ExtraAfterSide = value;
        }
      }
      #endregion


      /// <summary>
      /// Same straight mapping as FixedBox, used for RightUp.
      /// </summary>
      internal class FixedExtendedBox : ExtendedBox {
        public override Orientation WritingMode {
          get {
            return Orientation.RightUp;
          }
        }

        public override BorderSpecification Left {
            get {
                return StartSide;
            }
            
            set {
                StartSide = value;
            }
        }

        public override BorderSpecification Right {
            get {
                return EndSide;
            }
            
            set {
                EndSide = value;
            }
        }

        public override BorderSpecification Top {
            get {
                return BeforeSide;
            }
            
            set {
                BeforeSide = value;
            }
        }

        public override BorderSpecification Bottom {
            get {
                return AfterSide;
            }
            
            set {
                AfterSide = value;
            }
        }
      }
      
      /// <summary>
      /// Same absolute-side mapping as DirectedBox, plus a mapping of the extra segments that
      /// depends on the writing mode.
      /// </summary>
      internal class DirectedExtendedBox : ExtendedBox {
        private Orientation writingMode;
        internal DirectedExtendedBox(Orientation orientation) {
          writingMode = orientation;
        }

        public override Orientation WritingMode {
          get {
            return writingMode;
          }
        }

        public override BorderSpecification Left {
          get {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              return BeforeSide;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              return AfterSide;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              return StartSide;
            } else {
              return EndSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              BeforeSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              AfterSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              StartSide = value;
            } else {
              EndSide = value;
            }
          }
        }

        public override BorderSpecification Right {
          get {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              return AfterSide;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              return BeforeSide;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              return EndSide;
            } else {
              return StartSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Right2) {
              AfterSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Left2) {
              BeforeSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Right2) {
              EndSide = value;
            } else {
              StartSide = value;
            }
          }
        }

        public override BorderSpecification Top {
          get {
            if (writingMode.EndDirection == FlowDirection.Up) {
              return BeforeSide;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              return AfterSide;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              return StartSide;
            } else {
              return EndSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up) {
              BeforeSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              AfterSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              StartSide = value;
            } else {
              EndSide = value;
            }
          }
        }

        public override BorderSpecification Bottom {
          get {
            if (writingMode.EndDirection == FlowDirection.Up) {
              return AfterSide;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              return BeforeSide;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              return EndSide;
            } else {
              return StartSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up) {
              AfterSide = value;
            } else if (writingMode.EndDirection == FlowDirection.Down) {
              BeforeSide = value;
            } else if (writingMode.StartDirection == FlowDirection.Up) {
              EndSide = value;
            } else {
              StartSide = value;
            }
          }
        }

        /// <summary>
        /// When the end direction is Up or Down, ExtraBefore is the ExtraBeforeSide field; for any
        /// other end direction the two fields swap roles. ExtraAfter below mirrors this, so the
        /// pair always covers both fields.
        /// </summary>
        public override BorderSpecification ExtraBefore {
          get {
            if (writingMode.EndDirection == FlowDirection.Up || writingMode.EndDirection == FlowDirection.Down) {
              return ExtraBeforeSide;
            } else {
              return ExtraAfterSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up || writingMode.EndDirection == FlowDirection.Down) {
              ExtraBeforeSide = value;
            } else {
              ExtraAfterSide = value;
            }
          }
        }

        public override BorderSpecification ExtraAfter {
          get {
            if (writingMode.EndDirection == FlowDirection.Up || writingMode.EndDirection == FlowDirection.Down) {
              return ExtraAfterSide;
            } else {
              return ExtraBeforeSide;
            }
          }
          
          set {
            if (writingMode.EndDirection == FlowDirection.Up || writingMode.EndDirection == FlowDirection.Down) {
              ExtraAfterSide = value;
            } else {
              ExtraBeforeSide = value;
            }
          }
        }
      }
    }
    

    /// <summary>
    /// Rotated view of a rectangular box. It holds no sides of its own: it remaps each absolute
    /// side through the rotation and derives the relative sides from those under its own writing
    /// mode, which may differ from the inner box's.
    /// </summary>
    private class RotatedBox2 : BoxSpacing {
      private Orientation writingMode;
      private int rotation;
      private RectangularBox inner;
      /// <summary>
      /// Normalizes the angle into 0 to 359, so -90 becomes 270 and 450 becomes 90. An angle that
      /// is not 90, 180 or 270 after this, such as 45, falls to the default cases and reads like 0.
      /// </summary>
      public RotatedBox2(Orientation orientation, int angle, RectangularBox box) {
        while (angle < 0) {
            angle += 360;
        }
        
        angle = angle % 360;
        writingMode = orientation;
        rotation = angle;
        inner = box;
      }
      
      #region Indexers
      /// <summary>
      /// Left reads inner Top at 90 degrees, inner Right at 180 and inner Bottom at 270. The other
      /// absolute sides follow the same quarter-turn cycle of Left, Top, Right, Bottom.
      /// </summary>
      public override BorderSpecification Left {
        get {
          switch (rotation) {
            case 90 : {
              return inner.Top;
            }
          
            case 180 : {
              return inner.Right;
            }
          
            case 270 : {
              return inner.Bottom;
            }
          
            default : {
              return inner.Left;
            }
          }
        }
        
        // Setters use the same switch as the getters, so writes land on the inner side that reads
        // come from.
        set {
          switch (rotation) {
            case 90 : {
              inner.Top = value;
              break;
            }
          
            case 180 : {
              inner.Right = value;
              break;
            }
          
            case 270 : {
              inner.Bottom = value;
              break;
            }
          
            default : {
              inner.Left = value;
              break;
            }
          }
        }
      }

      /// <summary>
      /// Top reads inner Right at 90 degrees, inner Bottom at 180 and inner Left at 270.
      /// </summary>
      public override BorderSpecification Top {
        get {
          switch (rotation) {
            case 90 : {
              return inner.Right;
            }
          
            case 180 : {
              return inner.Bottom;
            }
          
            case 270 : {
              return inner.Left;
            }
          
            default : {
              return inner.Top;
            }
          }
        }
        
        set {
          switch (rotation) {
            case 90 : {
              inner.Right = value;
              break;
            }
          
            case 180 : {
              inner.Bottom = value;
              break;
            }
          
            case 270 : {
              inner.Left = value;
              break;
            }
          
            default : {
              inner.Top = value;
              break;
            }
          }
        }
      }

      /// <summary>
      /// Right reads inner Bottom at 90 degrees, inner Left at 180 and inner Top at 270.
      /// </summary>
      public override BorderSpecification Right {
        get {
          switch (rotation) {
            case 90 : {
              return inner.Bottom;
            }
          
            case 180 : {
              return inner.Left;
            }
          
            case 270 : {
              return inner.Top;
            }
          
            default : {
              return inner.Right;
            }
          }
        }

        set {
          switch (rotation) {
            case 90 : {
              inner.Bottom = value;
              break;
            }
          
            case 180 : {
              inner.Left = value;
              break;
            }
          
            case 270 : {
              inner.Top = value;
              break;
            }
          
            default : {
              inner.Right = value;
              break;
            }
          }
        }
      }

      /// <summary>
      /// Bottom reads inner Left at 90 degrees, inner Top at 180 and inner Right at 270.
      /// </summary>
      public override BorderSpecification Bottom {
        get {
          switch (rotation) {
            case 90 : {
              return inner.Left;
            }
          
            case 180 : {
              return inner.Top;
            }
          
            case 270 : {
              return inner.Right;
            }
          
            default : {
              return inner.Bottom;
            }
          }
        }

        set {
          switch (rotation) {
            case 90 : {
              inner.Left = value;
              break;
            }
          
            case 180 : {
              inner.Top = value;
              break;
            }
          
            case 270 : {
              inner.Right = value;
              break;
            }
          
            default : {
              inner.Bottom = value;
              break;
            }
          }
        }
      }
      
      /// <summary>
      /// Relative sides apply this wrapper's writing mode on top of the rotated absolute sides: end
      /// direction Up gives Top, Down gives Bottom, Right2 gives Left, and any other direction
      /// gives Right. With rotation 90 and end direction Up, Before is the rotated Top, which is
      /// inner Right.
      /// </summary>
      public override BorderSpecification Before {
        get {
          switch (writingMode.EndDirection) {
            case FlowDirection.Up : {
              return Top;
            }
            
            case FlowDirection.Down : {
              return Bottom;
            }
            
            case FlowDirection.Right2 : {
              return Left;
            }
            
            default : {
              return Right;
            }
          }
        }

        set {
          switch (writingMode.EndDirection) {
            case FlowDirection.Up : {
              Top = value;
              break;
            }
            
            case FlowDirection.Down : {
              Bottom = value;
              break;
            }
            
            case FlowDirection.Right2 : {
              Left = value;
              break;
            }
            
            default : {
              Right = value;
              break;
            }
          }
        }
      }

      /// <summary>
      /// After always takes the side opposite to Before for the same end direction.
      /// </summary>
      public override BorderSpecification After {
        get {
          switch (writingMode.EndDirection) {
            case FlowDirection.Up : {
              return Bottom;
            }
            
            case FlowDirection.Down : {
              return Top;
            }
            
            case FlowDirection.Right2 : {
              return Right;
            }
            
            default : {
              return Left;
            }
          }
        }

        set {
          switch (writingMode.EndDirection) {
            case FlowDirection.Up : {
              Bottom = value;
              break;
            }
            
            case FlowDirection.Down : {
              Top = value;
              break;
            }
            
            case FlowDirection.Right2 : {
              Right = value;
              break;
            }
            
            default : {
              Left = value;
              break;
            }
          }
        }
      }

      /// <summary>
      /// Start and End use the start direction in the same way, with End always opposite to Start.
      /// </summary>
      public override BorderSpecification Start {
        get {
          switch (writingMode.StartDirection) {
            case FlowDirection.Up : {
              return Top;
            }
            
            case FlowDirection.Down : {
              return Bottom;
            }
            
            case FlowDirection.Right2 : {
              return Left;
            }
            
            default : {
              return Right;
            }
          }
        }

        set {
          switch (writingMode.StartDirection) {
            case FlowDirection.Up : {
              Top = value;
              break;
            }
            
            case FlowDirection.Down : {
              Bottom = value;
              break;
            }
            
            case FlowDirection.Right2 : {
              Left = value;
              break;
            }
            
            default : {
              Right = value;
              break;
            }
          }
        }
      }

      public override BorderSpecification End {
        get {
          switch (writingMode.StartDirection) {
            case FlowDirection.Up : {
              return Bottom;
            }
            
            case FlowDirection.Down : {
              return Top;
            }
            
            case FlowDirection.Right2 : {
              return Right;
            }
            
            default : {
              return Left;
            }
          }
        }

        set {
          switch (writingMode.StartDirection) {
            case FlowDirection.Up : {
              Bottom = value;
              break;
            }
            
            case FlowDirection.Down : {
              Top = value;
              break;
            }
            
            case FlowDirection.Right2 : {
              Right = value;
              break;
            }
            
            default : {
              Left = value;
              break;
            }
          }
        }
      }
      #endregion

      /// <summary>
      /// Adds to the existing rotation instead of nesting another wrapper. For example, rotation
      /// 270 plus 90 gives 360, which normalizes to 0; if the writing mode also equals the inner
      /// box's, the inner box itself is returned.
      /// </summary>
      public override BoxSpacing Rotate(int angle) {
        angle += rotation;
        while (angle < 0) {
            angle += 360;
        }
        
        angle = angle % 360;
        
        if (angle == 0 && writingMode == inner.WritingMode) {
          return inner;
        }
        
        return new RotatedBox2(writingMode, angle, inner);
      }

      /// <summary>
      /// Keeps the rotation and swaps the writing mode. It unwraps to the inner box only when the
      /// rotation is 0 and the mode matches the inner box's.
      /// </summary>
      public override BoxSpacing Clone(Orientation orientation) {
        if (orientation == inner.WritingMode && rotation == 0) {
          return inner;
        }
        
        return new RotatedBox2(orientation, rotation, inner);
      }

      /// <summary>
      /// Same accumulation and unwrapping as Rotate, but with the requested orientation in place of
      /// the current one.
      /// </summary>
      public override BoxSpacing Clone(Orientation orientation, int angle) {
        angle += rotation;
        while (angle < 0) {
            angle += 360;
        }
        
        angle = angle % 360;
        
        if (angle == 0 && orientation == inner.WritingMode) {
          return inner;
        }
        
        return new RotatedBox2(orientation, angle, inner);
      }

      /// <summary>
      /// The wrapper has no sides of its own, so initialization goes to the inner box.
      /// </summary>
      public override void Initialize(FoOptions config) {
        inner.Initialize(config);
      }

      public override void Initialize(FoOptions config, ResolveContext resolveContext) {
        inner.Initialize(config, resolveContext);
      }

      /// <summary>
      /// Lengths are taken from the inner box's relative sides, not from this wrapper's remapped
      /// ones.
      /// </summary>
      public override FlowBox GetLengths(Orientation orientation) {
        return inner.GetLengths(orientation);
      }


      /// <summary>
      /// Clones the inner box and keeps the mode and angle. The cast holds because rectangular and
      /// extended clones are built through Create, which only returns rectangular boxes.
      /// </summary>
      public override BoxSpacing Clone() {
        return new RotatedBox2(writingMode, rotation, (RectangularBox)inner.Clone());
      }
    }
    
    #endregion
  }
}
