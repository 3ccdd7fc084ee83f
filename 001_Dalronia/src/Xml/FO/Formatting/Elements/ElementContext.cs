/*
 * Serves as the root of a parsed formatting tree and holds the parser factory and progress tracker
 * passed in at construction. Explicit IXmlElement members forward to the base element's parent,
 * attributes, contents, name and Load. The root reports itself as Owner. Its font is resolved on
 * first use from the factory's default font table and cached in style state.
 */
using IAttributeCollection = Dalronia.Xml.IAttributeCollection;
using IElementSelf = Dalronia.Xml.IDocumentElement;
using ParserFactory = Dalronia.Xml.FO.Formatting.FoFactory;
using ElementType = Dalronia.Xml.PropertyName;
#pragma warning disable
using System.Xml;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.Parsing;
using System.Collections;

using Dalronia.Xml.FO.Attributes;
using Dalronia.Drawing.Fonts;

namespace Dalronia.Xml.FO.Formatting.Elements
{
    using IParserContext = Dalronia.Xml.Parsing.IParserContext;
    internal class ElementContext : FoElement, IElementSelf, IXmlElement  // Root
    {
        /// <summary>
        /// Set only by the constructor. Both Factory and the Font lookup read it, so Font needs a
        /// factory whose area tree builder is available.
        /// </summary>
        internal ParserFactory factory;
        protected Dalronia.Core.ProgressTracker resourceResolver;

        public int Index;

        /// <summary>
        /// Passes null as the base context; the element names itself as Owner instead.
        /// </summary>
        public ElementContext(ElementType name, IXmlElement parentElement, IXmlLineInfo lineInfo, Dalronia.Core.ProgressTracker tracker, ParserFactory parserFactory)
            : base(name, parentElement, null, lineInfo)
        {
            resourceResolver = tracker;
            factory = parserFactory;
        }

        public new IParserContext Factory
        {
            get
            {
                return factory;
            }
        }

        public new Dalronia.Core.ProgressTracker ResourceResolver
        {
            get
            {
                return resourceResolver;
            }
        }

        IXmlElement IXmlElement.Parent { get { return Parent; } } 

		IAttributeCollection IXmlElement.Attributes
		{ 
			get { return base.Attributes; } 
            set { base.Attributes = value; }
		}

		System.Collections.IList IXmlElement.Contents
		{ 
			get { return Contents; } 
		}
		ElementType IXmlElement.Name
		{ 
			get { return Name; } 
		}

		/// <summary>
		/// The root is its own owner.
		/// </summary>
		IElementSelf IXmlElement.Owner { get { return this; } }

        void IXmlElement.Load(IList list, Dalronia.Xml.ElementTree.Element container, object data, IParserContext documentFactory)
        {
			base.Load(list, container, data, documentFactory);
        }

        public override Dalronia.Drawing.Fonts.IFontQuery Font
        {
            get
            {
                // The first read looks up the default font table with the font attribute set and
                // stores the result; later reads return the cached font. The key is null when
                // there are no attributes or no font attribute.
                IFontQuery @out = styleState.Font;
                if( @out == null)
                {
                    FontAttributeSet font = null;
					if(attributeSet != null) 
					{
						font = attributeSet[XslFoSchema.Font] as FontAttributeSet;
					}
                    @out = styleState.Font = factory.AreaTreeBuilder.Default[font];
                }
                return @out;
            }
        }
    }
}
