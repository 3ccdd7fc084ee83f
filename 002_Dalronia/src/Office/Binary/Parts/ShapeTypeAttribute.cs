/*
 * Class-only attribute carrying a numeric shape type id; the parameterless constructor leaves Id
 * at zero.
 */
using System;
namespace Office.Binary.Parts
{
    [AttributeUsage(AttributeTargets.Class)]
    class ShapeTypeAttribute : Attribute
    {
        /// <summary>
        /// A shape type identifier for the shape type of the shape.
        /// </summary>
        public uint Id;

        public ShapeTypeAttribute() {
        }


        public ShapeTypeAttribute(uint id) {
            Id = id;
        }
    }
}
