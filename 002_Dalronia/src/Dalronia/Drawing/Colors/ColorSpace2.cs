/*
 * Abstract base for color spaces: subclasses supply the component count, conversion to and from
 * RGB, typed equality and hashing, while the base holds the components and routes object equality.
 */
using System;
namespace Dalronia.Drawing.Colors {
    internal abstract class ColorSpace2 : IEquatable<ColorSpace2> {
        protected double[] Components;

        public abstract ColorSpace3 Type { get; }

        public abstract int ComponentCount { get; }

        public abstract bool IsDeviceDependent { get; }

        public abstract ColorValue ToRgb(ColorValue color);

        public abstract ColorValue FromRgb(ColorValue color);

        public abstract bool Equals(ColorSpace2 other);

        public abstract override int GetHashCode();

        protected ColorSpace2(params double[] components) {
            // An array passed directly is kept by reference, not copied.
            this.Components = components;
        }

        public virtual ColorSpace2 Alternate {
            get { return null; }
        }

        public virtual ColorSpace2 BaseSpace {
            get { return null; }
        }

        /// <summary>
        /// Any non-ColorSpace2 argument reaches the typed Equals as null; being sealed, subclasses
        /// implement only that overload.
        /// </summary>
        public sealed override bool Equals(object obj) {
            return Equals(obj as ColorSpace2);
        }
    }
}
