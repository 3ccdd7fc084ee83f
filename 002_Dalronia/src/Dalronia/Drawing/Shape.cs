/*
 * Holds one drawn item: its name, bounding box, affine transform, font settings, content string
 * and a ContentKind. The nested FontSpec keeps a font size and its colour as text, made of three
 * space-separated values, each followed by a space. The full constructor stores every argument as
 * given. The default constructor builds a zero box, a new matrix and a default font, and leaves
 * the kind at its default enum value.
 */
using System;
using System.Drawing;
using Bounds = Dalronia.BoundingBox;

namespace Dalronia.Drawing
{
    internal class Shape
    {
        #region Private Fields
        private string m_name;
        private Bounds m_position;
        private AffineMatrix m_transform;
        private Shape.FontSpec m_font;
        private ContentKind m_type;
        private string m_content;
        #endregion

        #region Constructors
        public Shape()
        {
            m_name = null;
            m_position = new Bounds(0, 0, 0, 0);
            m_transform = new AffineMatrix();
            m_font = new Shape.FontSpec();
            m_content = null;
        }

        /// <summary>
        /// No argument is checked, so a null name, font or content is stored as is.
        /// </summary>
        public Shape(string Name, Bounds position, AffineMatrix transform, Shape.FontSpec font, string content, ContentKind type)
        {
            this.m_name = Name;
            this.m_position = position;
            this.m_transform = transform;
            this.m_font = font;
            this.m_type = type;
            this.m_content = content;
        }
        #endregion

        #region Properites
        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                this.m_name = value;
            }
        }
        public string Content
        {
            get
            {
                return this.m_content;
            }
            set
            {
                this.m_content = value;
            }
        }
        public Bounds Bounds
        {
            get
            {
                return m_position;
            }
            set
            {
                m_position = value;
            }
        }
        /// <summary>
        /// Transform and Type have no setters, so only the constructors assign them.
        /// </summary>
        public AffineMatrix Transform
        {
            get
            {
                return m_transform;
            }
        }
        public Shape.FontSpec Font
        {
            get
            {
                return this.m_font;
            }
            set
            {
                this.m_font = value;
            }
        }
        public ContentKind Type
        {
            get
            {
                return m_type;
            }
        }
        #endregion

        public class FontSpec
        {
            public string ColorText;
            public double Size;

            public FontSpec()
            {
                this.ColorText = "";

                // Builds three zeros, each followed by a space, trailing space included.
                for (int i = 0; i < 3; i++)
                {
                    this.ColorText += "0 ";
                }

                this.Size = 0;
            }

            /// <summary>
            /// Only color[0] to color[2] are read: a shorter array throws IndexOutOfRangeException
            /// and extra entries are ignored. Each double becomes text through string
            /// concatenation, which follows the current culture, so 0.5 may be written as 0,5.
            /// </summary>
            public FontSpec(double FontSize, double[] color)
            {
                this.ColorText = "";

                for (int i = 0; i < 3; i++)
                {
                    this.ColorText += color[i] + " ";
                }

                this.Size = FontSize;
            }

            /// <summary>
            /// The colour text is kept exactly as given, with no check of its format.
            /// </summary>
            public FontSpec(double FontSize, string color)
            {
                this.ColorText = color;
                this.Size = FontSize;
            }
        }
    }
}
