using System;

namespace Dalronia.ColumnLayoutMarkers
{
    /// <summary>
    /// Marker attributes that ColumnLayoutElement puts on its cached-data properties (CachedData) and on
    /// its render steps and their context parameters (RenderStep). They carry no data; only their
    /// presence on a target matters, like the markers of Dalronia.CodeMarkers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    internal class CachedDataAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = false)]
    internal class RenderStepAttribute : Attribute
    {
    }
}
