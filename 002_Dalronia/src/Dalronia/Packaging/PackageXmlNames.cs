/*
 * Names the elements and attributes of a package's relationship and content type XML. These are
 * Relationships and Relationship with Id, Type, Target and TargetMode, whose values are Internal
 * or External, and Types with its Default and Override entries carrying Extension or PartName and
 * ContentType.
 */
using System;
using System.Runtime;

namespace Dalronia.Packaging
{
    /// <summary>XML constants used in this package implementation.</summary>
    internal static class PackageXmlNames
    {
        internal const string Relationships = "Relationships";
        internal const string Relationship = "Relationship";

        internal const string Types = "Types";
        internal const string Default = "Default";
        internal const string Override = "Override";

        internal const string Extension = "Extension";
        internal const string ContentType = "ContentType";
        internal const string PartName = "PartName";

        internal const string Id = "Id";
        internal const string Type = "Type";
        internal const string Target = "Target";
        internal const string TargetMode = "TargetMode";

        internal const string Internal = "Internal";
        internal const string External = "External";
    }
}
