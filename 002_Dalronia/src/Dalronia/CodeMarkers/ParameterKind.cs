namespace Dalronia.CodeMarkers
{
    /// <summary>
    /// The kind a ParameterKindAttribute records on a parameter. No value of it is named anywhere in
    /// the code, so it declares none.
    /// </summary>
    internal enum ParameterKind
    {
    }
}
