namespace Dalronia.Layout.Formatting
{
    /// <summary>
    /// The value type of SectionFormatter.pageEntries (page entries by id). Nothing reads or writes an
    /// entry's members, and its older twin (the StyleInfo of BorderResolver.StyleMap) stands nowhere
    /// either, so it declares none.
    /// </summary>
    internal class n7B6A
    {
    }
}
