namespace Dalronia.Publishing.Content.Keys
{
    /// <summary>
    /// The automatic numbering of a list label (CustomKeys.Path): the kind of numbers (Type: 12
    /// decimal, 31/34 roman, 2/5 letters) and the number the sequence starts at (Start). A default
    /// value has no Type, so no label is generated from it.
    /// </summary>
    internal struct NumberingSpec
    {
        public Dalronia.Xml.IAttribute Type;
        public int Start;
    }
}
