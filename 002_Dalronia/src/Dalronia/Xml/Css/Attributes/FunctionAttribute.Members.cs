/*
 * Gives FunctionAttribute its text form and its equality. ToString writes the name followed by the
 * arguments in parentheses. Equals compares the names and then the argument lists item by item.
 * GetHashCode uses the name alone, so any two equal values hash alike.
 */
using System;

namespace Dalronia.Xml.Css.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
    /// <summary>
    /// The value members of FunctionAttribute: it is written back as name(a, b, ...), and two
    /// values are equal when the names and the argument lists are.
    /// </summary>
    internal partial class FunctionAttribute
    {
        public void ToString(TextBuilder builder)
        {
            name.ToString(builder);
            builder.Append('(');
            // With no argument list the output is the name followed by "()"; with arguments a and
            // b it is "name(a, b)".
            if (arguments != null)
            {
                for (int i = 0; i < arguments.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(arguments[i]);
                }
            }
            builder.Append(')');
        }

        public bool Equals(IAttributeValue other)
        {
            FunctionAttribute function = other as FunctionAttribute;
            if (ReferenceEquals(function, null) || !name.Equals(function.name))
            {
                return false;
            }
            // If either list is null, the two values are equal only when both lists are null, so a
            // null list and an empty list count as different.
            if (arguments == null || function.arguments == null)
            {
                return arguments == function.arguments;
            }
            if (arguments.Count != function.arguments.Count)
            {
                return false;
            }
            for (int i = 0; i < arguments.Count; i++)
            {
                if (!arguments[i].Equals(function.arguments[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as IAttributeValue);
        }

        public override int GetHashCode()
        {
            // Arguments are left out of the hash, so values that differ only in their arguments
            // share a hash code while Equals still tells them apart.
            return name.GetHashCode();
        }
    }
}
