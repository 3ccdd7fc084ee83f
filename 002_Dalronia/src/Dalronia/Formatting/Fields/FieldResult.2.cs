/*
 * Mutable holder for one field's name, its resulting text and a handled flag, each exposed as a
 * plain get/set property with no validation.
 */
using System;

namespace Dalronia.Formatting.Fields
{
    internal class FieldResult
    {
        public FieldResult()
        {
        }

        public FieldResult(String name)
        {
            Name = name;
        }

        /// <summary>
        /// Stays null until assigned, including after either constructor.
        /// </summary>
        String value;
        public String Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// False until a caller sets it.
        /// </summary>
        Boolean isHandled;
        public Boolean IsHandled
        {
            get { return isHandled; }
            set { isHandled = value; }
        }

        String name;
        public String Name { get { return name; } set { name = value; } }
    }
}
