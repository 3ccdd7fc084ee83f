/*
 * Declares enumerations only, with no behaviour: the kinds of CSS pseudo-classes and
 * pseudo-elements, the operators an attribute selector can match with, and the commands and open
 * or closed state of a drawing path.
 */
namespace Dalronia.XML.Css
{
    internal enum PseudoKind2
    {
    Active,
    After,
    Before,
    Checked,
    Disabled,
    Empty,
    Enabled,
    FirstChild,
    FirstLetter,
    FirstLine,
    FirstOfType,
    Focus,
    Hover,
    Lang,
    LastChild,
    LastOfType,
    Link,
    Not,
    NthChild,
    NthLastChild,
    NthLastOfType,
    NthOfType,
    OnlyChild,
    OnlyOfType,
    ReadOnly,
    Root,
    Selection,
    Target,
    Visited,
    /// <summary>
    /// Indeterminate comes after Visited rather than in alphabetical order. Members take their
    /// codes by position, so inserting one earlier would shift the code of every member after it.
    /// </summary>
    Indeterminate
    }
    internal enum AttributeMatchType
    {
    Exact,
    Includes,
    DashMatch,
    StartsWith,
    EndsWith,
    Contains
    }

}
namespace Dalronia.XML.Shapes
{
    /// <summary>
    /// Codes are implicit and start at zero, so None is the value of an unset PathCommand field.
    /// </summary>
    internal enum PathCommand {
        None,
        MoveTo,
        LineTo,
        CurveControl,
        Close,
        End,
        Translate, 
        RelativeLineTo, 
        RelativeCurveTo, 
        NoFill, 
        NoStroke,
        ArcEllipse,
        Arc,
        ArcTo,
        ArcRelative,
        ClockwiseArc,
        ClockwiseArcRelative,
        QuadraticX, 
        QuadraticY, 
        QuadraticBezier, 
        HandleA, 
        HandleB,
        HandleC,
        HandleD,
        HandleE,
        HandleF,
        HandleG,
        HandleH,
        HandleI,
    }

    internal enum PathState
    {
    Initial,
    Open,
    Closed
    }
}
