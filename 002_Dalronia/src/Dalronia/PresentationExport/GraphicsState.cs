/*
 * Defines two small types used while shapes are built. GraphicsState pairs a bounding box with an
 * affine transform, and ShapeElement's constructor peeks at a Stack of them to place each shape
 * inside its parent and to combine its transform with the parent's. ShapeKey reads two attributes
 * of a shape's key element as strings and is the lookup key of the maps where shapes register
 * themselves, so a slide shape can find the master-slide shape with a matching key. Neither type
 * changes the element or values it is given.
 */
using System;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Drawing;

namespace Dalronia.PresentationExport
{
    using XmlElement = Dalronia.Numbering.StyledElement;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    /// <summary>
    /// Has no setters, and its fields are assigned only in the constructor.
    /// </summary>
    class GraphicsState
    {
        private BoundingBox bounds;
        private AffineMatrix transform;
        public GraphicsState(BoundingBox bounds,AffineMatrix transform)
        {
            this.bounds = bounds;
            this.transform = transform;
        }
        public BoundingBox Bounds
        {
            get
            {
                return bounds;
            }
        }
        public AffineMatrix Transform
        {
            get
            {
                return transform;
            }
        }
    }
    /// <summary>
    /// Either property is null when the element lacks that attribute. The element reference is
    /// stored, but the shown members do not read it again.
    /// </summary>
    internal class ShapeKey
    {
        XmlElement element;
        private string category;
        private string type;

        public string Category
        {
            get
            {
                return category;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
        }

        public ShapeKey(XmlElement element)
        {
            this.element = element;

            category = element.Attributes[2627] == null ? null : ((object)element.Attributes[2627]).ToString();
            type = element.Attributes[5695] == null ? null : ((object)element.Attributes[5695]).ToString();
        }

        public bool Equals(ShapeKey other)
        {
            if (category == other.category || type == other.type)
                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ShapeKey))
                return false;
            ShapeKey other = obj as ShapeKey;
            return Equals(other);
        }
        /// <summary>
        /// The hash comes from category alone when it is non-null, and otherwise from type. When
        /// both are null the hash is 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            if (category != null)
            {
                hash = category.GetHashCode();
            }
            else if (type != null)
            {
                hash += type.GetHashCode();
            }
            return hash;
        }
    }
}
