/*
 * Parses a view angle attribute from 62 named tokens, codes 0 to 61, grouped by their prefixes:
 * isometric, legacy oblique, legacy perspective, oblique, orthographic and perspective. The codes
 * follow the alphabetical order of the tokens, which also keeps each group together. Parse passes
 * the table to the inherited ReadValues and reports the value as invalid if that returns false.
 */
using System;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using XmlValueAttribute = Dalronia.Xml.IAttribute;
public class ViewAngleAttribute : EnumAttributeBase {
  /// <summary>
  /// Isometric codes take 0 to 19; within them the "Bottom" names sort first and the "Top" names
  /// last, so IsometricTopUp = 19 ends the group.
  /// </summary>
  public const Int32 IsometricBottomDown = 0;
  public const Int32 IsometricBottomUp = 1;
  public const Int32 IsometricLeftDown = 2;
  public const Int32 IsometricLeftUp = 3;
  /// <summary>
  /// The OffAxis names carry a digit before the side and sort by that digit first, so all of
  /// OffAxis1 (4 to 6) precede OffAxis2 (7 to 9).
  /// </summary>
  public const Int32 IsometricOffAxis1Left = 4;
  public const Int32 IsometricOffAxis1Right = 5;
  public const Int32 IsometricOffAxis1Top = 6;
  public const Int32 IsometricOffAxis2Left = 7;
  public const Int32 IsometricOffAxis2Right = 8;
  public const Int32 IsometricOffAxis2Top = 9;
  public const Int32 IsometricOffAxis3Bottom = 10;
  public const Int32 IsometricOffAxis3Left = 11;
  public const Int32 IsometricOffAxis3Right = 12;
  public const Int32 IsometricOffAxis4Bottom = 13;
  public const Int32 IsometricOffAxis4Left = 14;
  public const Int32 IsometricOffAxis4Right = 15;
  public const Int32 IsometricRightDown = 16;
  public const Int32 IsometricRightUp = 17;
  public const Int32 IsometricTopDown = 18;
  public const Int32 IsometricTopUp = 19;
  /// <summary>
  /// Legacy names come next, oblique at 20 to 28 and then perspective at 29 to 37, because
  /// "legacyO" sorts before "legacyP".
  /// </summary>
  public const Int32 LegacyObliqueBottom = 20;
  public const Int32 LegacyObliqueBottomLeft = 21;
  public const Int32 LegacyObliqueBottomRight = 22;
  public const Int32 LegacyObliqueFront = 23;
  public const Int32 LegacyObliqueLeft = 24;
  public const Int32 LegacyObliqueRight = 25;
  public const Int32 LegacyObliqueTop = 26;
  public const Int32 LegacyObliqueTopLeft = 27;
  public const Int32 LegacyObliqueTopRight = 28;
  public const Int32 LegacyPerspectiveBottom = 29;
  public const Int32 LegacyPerspectiveBottomLeft = 30;
  public const Int32 LegacyPerspectiveBottomRight = 31;
  public const Int32 LegacyPerspectiveFront = 32;
  public const Int32 LegacyPerspectiveLeft = 33;
  public const Int32 LegacyPerspectiveRight = 34;
  public const Int32 LegacyPerspectiveTop = 35;
  public const Int32 LegacyPerspectiveTopLeft = 36;
  public const Int32 LegacyPerspectiveTopRight = 37;
  /// <summary>
  /// Plain oblique codes, 38 to 45, have no Front entry, unlike LegacyObliqueFront = 23.
  /// </summary>
  public const Int32 ObliqueBottom = 38;
  public const Int32 ObliqueBottomLeft = 39;
  public const Int32 ObliqueBottomRight = 40;
  public const Int32 ObliqueLeft = 41;
  public const Int32 ObliqueRight = 42;
  public const Int32 ObliqueTop = 43;
  public const Int32 ObliqueTopLeft = 44;
  public const Int32 ObliqueTopRight = 45;
  /// <summary>
  /// OrthographicFront = 46 is the only orthographic token and separates the oblique and
  /// perspective groups.
  /// </summary>
  public const Int32 OrthographicFront = 46;
  /// <summary>
  /// Perspective codes run from 47 to 61; a longer name follows its shorter stem, as
  /// PerspectiveRelaxed = 59 precedes PerspectiveRelaxedModerately = 60.
  /// </summary>
  public const Int32 PerspectiveAbove = 47;
  public const Int32 PerspectiveAboveLeftFacing = 48;
  public const Int32 PerspectiveAboveRightFacing = 49;
  public const Int32 PerspectiveBelow = 50;
  public const Int32 PerspectiveContrastingLeftFacing = 51;
  public const Int32 PerspectiveContrastingRightFacing = 52;
  public const Int32 PerspectiveFront = 53;
  /// <summary>
  /// The PerspectiveHeroicExtreme names (54, 55) come before the plain PerspectiveHeroic left and
  /// right names (56, 57) because "E" sorts before "L" and "R".
  /// </summary>
  public const Int32 PerspectiveHeroicExtremeLeftFacing = 54;
  public const Int32 PerspectiveHeroicExtremeRightFacing = 55;
  public const Int32 PerspectiveHeroicLeftFacing = 56;
  public const Int32 PerspectiveHeroicRightFacing = 57;
  public const Int32 PerspectiveLeft = 58;
  public const Int32 PerspectiveRelaxed = 59;
  public const Int32 PerspectiveRelaxedModerately = 60;
  /// <summary>
  /// PerspectiveRight = 61 is the highest code and matches the last pair in the table below.
  /// </summary>
  public const Int32 PerspectiveRight = 61;

  /// <summary>
  /// Built per instance from alternating code and token entries; each number must match its
  /// constant above, e.g. 46, "orthographicFront" for OrthographicFront.
  /// </summary>
  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "isometricBottomDown",
    1, "isometricBottomUp",
    2, "isometricLeftDown",
    3, "isometricLeftUp",
    4, "isometricOffAxis1Left",
    5, "isometricOffAxis1Right",
    6, "isometricOffAxis1Top",
    7, "isometricOffAxis2Left",
    8, "isometricOffAxis2Right",
    9, "isometricOffAxis2Top",
    10, "isometricOffAxis3Bottom",
    11, "isometricOffAxis3Left",
    12, "isometricOffAxis3Right",
    13, "isometricOffAxis4Bottom",
    14, "isometricOffAxis4Left",
    15, "isometricOffAxis4Right",
    16, "isometricRightDown",
    17, "isometricRightUp",
    18, "isometricTopDown",
    19, "isometricTopUp",
    20, "legacyObliqueBottom",
    21, "legacyObliqueBottomLeft",
    22, "legacyObliqueBottomRight",
    23, "legacyObliqueFront",
    24, "legacyObliqueLeft",
    25, "legacyObliqueRight",
    26, "legacyObliqueTop",
    27, "legacyObliqueTopLeft",
    28, "legacyObliqueTopRight",
    29, "legacyPerspectiveBottom",
    30, "legacyPerspectiveBottomLeft",
    31, "legacyPerspectiveBottomRight",
    32, "legacyPerspectiveFront",
    33, "legacyPerspectiveLeft",
    34, "legacyPerspectiveRight",
    35, "legacyPerspectiveTop",
    36, "legacyPerspectiveTopLeft",
    37, "legacyPerspectiveTopRight",
    38, "obliqueBottom",
    39, "obliqueBottomLeft",
    40, "obliqueBottomRight",
    41, "obliqueLeft",
    42, "obliqueRight",
    43, "obliqueTop",
    44, "obliqueTopLeft",
    45, "obliqueTopRight",
    46, "orthographicFront",
    47, "perspectiveAbove",
    48, "perspectiveAboveLeftFacing",
    49, "perspectiveAboveRightFacing",
    50, "perspectiveBelow",
    51, "perspectiveContrastingLeftFacing",
    52, "perspectiveContrastingRightFacing",
    53, "perspectiveFront",
    54, "perspectiveHeroicExtremeLeftFacing",
    55, "perspectiveHeroicExtremeRightFacing",
    56, "perspectiveHeroicLeftFacing",
    57, "perspectiveHeroicRightFacing",
    58, "perspectiveLeft",
    59, "perspectiveRelaxed",
    60, "perspectiveRelaxedModerately",
    61, "perspectiveRight"});

  /// <summary>
  /// Internal constructor; the tag and default container go to the base unchanged.
  /// </summary>
  internal ViewAngleAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  /// <summary>
  /// Only a false result from ReadValues leads to ReportInvalidValue, which alone receives the line
  /// info and the tree.
  /// </summary>
  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}
