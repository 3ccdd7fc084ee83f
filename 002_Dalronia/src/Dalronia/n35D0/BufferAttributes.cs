using System;

namespace Dalronia.n35D0
{
    /// <summary>
    /// Marks a parameter or field whose value the member keeps or reads from; a marker with no
    /// data, like the other attributes here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    internal class BufferAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a parameter whose position is included in the range the member works on; a marker
    /// with no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    internal class IncludeAttribute : Attribute
    {
    }
}
