namespace Dalronia.Fonts
{
    /// <summary>
    /// Kind of a PostScript object read from a Type 1 font program (PsName, PsString, PsArray,
    /// PsDictionary, ...).
    /// </summary>
    internal enum PdfObjectType
    {
        Null,
        Integer,
        Real,
        Boolean,
        Name,
        String,
        Dictionary,
        Array,
        Stream,
        Comment,
        EOF
    }

    /// <summary>
    /// A PostScript object of a font program: its kind and a copy of it.
    /// </summary>
    internal interface IFontObject
    {
        PdfObjectType Type { get; }

        IFontObject Clone();
    }

    /// <summary>
    /// A PostScript number (PdfInteger, PdfReal), readable as a real, an int or a long.
    /// </summary>
    internal interface INumericObject : IFontObject
    {
        double RealValue { get; }

        int IntValue { get; }

        long LongValue { get; }
    }
}
