/*
 * Declares marker attributes for constructors, methods, parameters, members and types; none holds
 * logic, and only three keep data (a comment string, a ParameterKind, or a Type array), each
 * exposed read-only. The AttributeUsage on each limits where it may be placed.
 * IncludedTypesAttribute alone may be applied several times to one class.
 */
using System;

namespace Dalronia.CodeMarkers
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
    internal class ReviewedCodeAttribute : Attribute
    {
        private readonly string comment;

        /// <summary>
        /// The comment is stored as given, with no check for null or empty text.
        /// </summary>
        public ReviewedCodeAttribute(string comment)
        {
            this.comment = comment;
        }

        public string Comment
        {
            get { return comment; }
        }
    }

    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    internal class DebugParameterAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal class NoDebugParametersAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    internal class ParameterKindAttribute : Attribute
    {
        private readonly ParameterKind kind;

        public ParameterKindAttribute(ParameterKind kind)
        {
            this.kind = kind;
        }

        public ParameterKind Kind
        {
            get { return kind; }
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal class SkipAnalysisAttribute : Attribute
    {
    }

    /// <summary>
    /// TrackedAttribute and UntrackedAttribute accept the same targets, and nothing here keeps both
    /// off one member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false)]
    internal class TrackedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false)]
    internal class UntrackedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false)]
    internal class ExcludedTypeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class IncludedTypesAttribute : Attribute
    {
        private readonly Type[] types;

        /// <summary>
        /// A single Type argument binds to this overload, which wraps it in a one-element array so
        /// that Types is an array either way.
        /// </summary>
        public IncludedTypesAttribute(Type type)
        {
            types = new[] { type };
        }


        public IncludedTypesAttribute(params Type[] types)
        {
            // The caller's array is kept by reference, so later changes to it show through Types.
            this.types = types;
        }

        public Type[] Types
        {
            get { return types; }
        }
    }
}
