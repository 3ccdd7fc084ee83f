/*
 * Holds a named function value with its numeric arguments, exposing the argument list under two
 * property names with a fixed type code.
 */
using System;

namespace Dalronia.Xml.Css.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
    internal partial class FunctionAttribute : IAttributeValue, IEquatable<IAttributeValue>
    {
        #region Variables

        private Dalronia.Xml.Attributes.StringAttribute name;

        private System.Collections.Generic.List<double> arguments;

        internal FunctionAttribute(Dalronia.Xml.Attributes.StringAttribute name, System.Collections.Generic.List<double> arguments)
        {
            this.name = name;
            // The list is kept by reference, so later changes by the caller show through both
            // Arguments and Components.
            this.arguments = arguments;
        }

        #endregion

        public Dalronia.Xml.Attributes.StringAttribute Name
        {
            get { return name; }
        }

        public System.Collections.Generic.List<double> Arguments
        {
            get { return arguments; }
        }

        /// <summary>
        /// The arguments under the name the FO block reads a named colour's components by (rgb-icc).
        /// </summary>
        public System.Collections.Generic.List<double> Components
        {
            get { return arguments; }
        }

        /// <summary>
        /// Always -5, outside the non-negative keys the keyword tables use.
        /// </summary>
        public int Type
        {
            get { return -5; }
        }
    }
}
