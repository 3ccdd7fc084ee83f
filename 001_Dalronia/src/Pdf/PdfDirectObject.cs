namespace Dalronia.Pdf
{
    using System;

    /// <summary>
    /// A PDF object that holds its value itself (array, dictionary, name, number, string,
    /// boolean, stream), as against an indirect object that refers to one.
    /// </summary>
    internal interface PdfDirectObject : PdfObject, ICloneable
    {
    }
}
