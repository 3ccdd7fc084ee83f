using System;

namespace Dalronia.Core.Codes
{
    /// <summary>
    /// Marks a parameter or field whose value is kept as a field of the object; a marker with no
    /// data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal sealed class FieldMarkerAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a parameter or field that holds the children (or the parent whose children are
    /// taken); a marker with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    internal sealed class ChildrenAttribute : Attribute
    {
    }
}
