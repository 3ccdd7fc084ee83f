/*
 * Parses one svg:animate element from an XmlReader into attribute objects and optional title, desc
 * and metadata children, and exposes them through getters and a text dump. Initialize creates a
 * default object for every attribute field. ReadAttributes then replaces the defaults whose names
 * appear on the element, and hands core, conditional, animationEvents and animationTiming to
 * Document.renderer to fill. ReadAttributes dereferences xlink, and ToString dereferences every
 * attribute field, so both rely on Initialize having set them. The Has* properties report which
 * children were found while reading.
 */
using System;
using System.Drawing.Drawing2D;

using Dalronia.Drawing;
using Dalronia.Drawing.Document;

namespace Dalronia.SVG
{
	using System;
	using System.Xml;
	
	using Dalronia.Xml;
	using animation = Dalronia.Xml;
	
	/// <summary>
	/// svg:animate
	/// </summary>
	internal class SvgAnimateElement : SvgElementBase
	{
		
		
		#region ELEMENT: svg:animate
		
		
		#region Depend Elements
		
		private CoreAttributes core;                            //Core
		
		private ConditionalAttributes conditional;                            //Conditional
		
		private PaintAttributes animationEvents;                            //AnimateEvents

		private RectangleAttributes animationTiming;        //AnimationTiming
		
		#endregion //Depend keyElements
		
		
		#region Child Elements
		
		/// <summary>
		/// svg:title
		/// </summary>
		protected SvgTitle Title = null;
		
		/// <summary>
		/// svg:desc
		/// </summary>
		protected DescElement Description = null;
		
		/// <summary>
		/// svg:metadata
		/// </summary>
		protected MetadataElement Metadata = null;
		
		
		#endregion //Child Elements
		
		#region Attributes
		
		#region External
		
		/// <summary>
		/// externalResourceRequired
		/// </summary>
		private Dalronia.Xml.BooleanAttribute externalResourcesRequired;
		#endregion //External
		
		#region Animation
		
		/// <summary>
		/// xlink
		/// </summary>
		private Dalronia.Xml.XlinkAttribute xlink;
		#endregion //Animation
		
		#region Animation
		
		/// <summary>
		/// attributeName
		/// </summary>
		private Dalronia.Xml.StringAttribute attributeName;
		
		/// <summary>
		/// attributeType
		/// </summary>
		private AttributeTypeAttribute attributeType;
		
		#endregion
		#region Animation
		
		/// <summary>
		/// additive
		/// </summary>
		private AdditiveAttribute additive;
		
		/// <summary>
		/// accumulate
		/// </summary>
		private AccumulateAttribute accumulate;

		#endregion
		#endregion //Attributes
		#region Constructors       
		
		public SvgAnimateElement(SvgElement owner) : base(owner) {}
		
		public SvgAnimateElement(SvgElement owner, XmlReader reader) : base(owner, reader) {}
		
		public SvgAnimateElement(SvgElement owner, XmlReader reader, string name) : base(owner, reader, name) {}
		
		#region Process
		
		/* 
		 * Reads the attributes and the child elements
		 * of svg:animate from the specified XmlReader.
		 */
		protected override void ReadAttributes(XmlReader reader) 
		{
			// A mismatched local name only records an error on the document. Parsing still
			// continues with the same reader.
			if (!reader.LocalName.Equals("animate"))
			{
				Document.AddError("svg:animateColor is called incorrectly");
			}
			
			// Without attributes the reader is still on the element node, so the code goes
			// straight to child handling.
			if(reader.HasAttributes)
			{

				Document.renderer.ReadCoreAttributes(core);  //read attributes
				
				Document.renderer.ReadConditionalAttributes(conditional);  //read attributes
				
				Document.renderer.ReadAnimationValues(animationEvents);  //read attributes

				Document.renderer.ReadAnimationEvents(animationTiming);   //read attributes
				
				string value ="";
				// Only the five names in the switch are kept and all others are skipped.
				// reader.Name is the qualified name, so a prefixed name such as "a:additive"
				// matches none of the cases.
				while(reader.MoveToNextAttribute())
				{
					string attrName = reader.Name;
					value = reader.Value;
					
					switch (attrName)
					{
						// Each match replaces the default object made in Initialize with one
						// parsed from the raw attribute text.
						case "externalResourcesRequired": externalResourcesRequired   = 
									 new Dalronia.Xml.BooleanAttribute(Document, value);
							break;
							
						case "additive": additive = 
									 new AdditiveAttribute(Document, value);
							break;
							
						case "accumulate": accumulate = 
									  new AccumulateAttribute(Document, value);
							break;
							
						case "attributeName": attributeName = 
									   new Dalronia.Xml.StringAttribute(Document, value);
							break;
							
						case "attributeType": attributeType = 
									   new AttributeTypeAttribute(Document, value);
							break;
					}
				}
				
				// xlink reads from the reader after the loop has moved through every attribute,
				// using the object Initialize created.
				xlink.ReadAttributes(reader);
				
				// Returns the reader from the attribute it stopped on to the element node.
				// IsEmptyElement and Read below need that position to act on the element itself.
				reader.MoveToElement();
			
			} 
			
			#region Child Elements
			
			// An empty element such as <animate/> has no end tag. Reading on would consume the
			// nodes that follow it.
			if (!reader.IsEmptyElement)
			{
				// Stops at an end tag named animate or at end of input. Each node whose local name
				// is desc, title or metadata is passed with the reader to a child constructor,
				// which may advance it. A later child of the same name replaces an earlier one.
				while( reader.Read() &&
					!(reader.NodeType == XmlNodeType.EndElement &&
					reader.LocalName.Equals("animate"))
					)
				{
					switch (reader.LocalName)
					{
						case "desc": Description = 
										  new DescElement(Document, reader);
							break;
							
						case "title":	Title = 
										   new SvgTitle(Document, reader);
							break;
							case "metadata":	Metadata = 
										   new MetadataElement(Document, reader);
							break;
							
					}
				}
			}
			
			#endregion //Child Elements
		}
		#endregion //Process
		
		#region Property
		
		/// <summary>
		/// hasTitle() 
		/// </summary>
		public bool HasTitle
		{
			// True only once a title child has been read, since Initialize sets Title to null.
			get{return !(null==Title);}
		}
		
		/// <summary>
		/// getTitle() 
		/// </summary>
		public SvgTitle GetTitle()
		{
			return Title;
		}
		
		/// <summary>
		/// hasDesc() 
		/// </summary>
		public bool HasDescription
		{
			get{return !(null==Description);}
		}
		
		/// <summary>
		/// getDesc() 
		/// </summary>
		public DescElement GetDescription()
		{
			return Description;
		}
		
		/// <summary>
		/// hasMetadata() 
		/// </summary>
		public bool HasMetadata
		{
			get{return !(null==Metadata);}
		}
		
		/// <summary>
		/// getMetadata() 
		/// </summary>
		public MetadataElement GetMetadata()
		{
			return Metadata;
		}

		
		#endregion //Property
		
		#region attributes Process
		
		/// <summary>
		/// Get "externalRequiredResources" Attribute
		/// @return externalRequiredResources attribute
		/// </summary>
		public Dalronia.Xml.BooleanAttribute GetExternalResourcesRequired()
		{
			return externalResourcesRequired;
		}
		
		/// <summary>
		/// Get "xlink" Attribute
		/// @return xlink attribute
		/// </summary>
		public Dalronia.Xml.XlinkAttribute GetXlink()
		{
			return xlink;
		}
		
		/// <summary>
		/// Get "attributeName" Attribute
		/// @return attributeName attribute
		/// </summary>
		public Dalronia.Xml.StringAttribute GetAttributeName()
		{
			return attributeName;
		}
		
		/// <summary>
		/// Get "attributeType" Attribute
		/// @return attributeType attribute
		/// </summary>
		public AttributeTypeAttribute GetAttributeType()
		{
			return attributeType;
		}
		
		/// <summary>
		/// Get "additive" Attribute
		/// @return additive attribute
		/// </summary>
		public AdditiveAttribute GetAdditive()
		{
			return additive;
		}
		
		/// <summary>
		/// Get "accumulate" Attribute
		/// @return accumulate attribute
		/// </summary>
		public AccumulateAttribute GetAccumulate()
		{
			return accumulate;
		}
		#endregion //attributes Process
		#endregion
		#region Initialization Methods
		
		//Initialize
		protected override void Initialize()
		{
			ElementTypeCode = 6;
			
			core = new CoreAttributes();
			
			conditional = new ConditionalAttributes();
			
			animationEvents = new PaintAttributes();

			animationTiming = new RectangleAttributes();
			
			// Starting the children at null keeps HasTitle, HasDescription and HasMetadata false
			// until ReadAttributes finds the matching child.
			Title = null;
			
			Description = null;
			
			Metadata = null;
			
			
			// Defaults built from Document alone give the getters and ToString an object even when
			// the element lacks that attribute.
			externalResourcesRequired = new Dalronia.Xml.BooleanAttribute(Document);
			
			xlink = new Dalronia.Xml.XlinkAttribute(Document);
			
			attributeName = new Dalronia.Xml.StringAttribute(Document);
			
			attributeType = new AttributeTypeAttribute(Document);
			
			additive = new AdditiveAttribute(Document);
			
			accumulate = new AccumulateAttribute(Document);
			
		}
		
		//ToString method
		public override string ToString()
		{
			// Builds the dump in order: a newline, a separator of 40 dashes, the object label,
			// then the names of the children present. The attribute values follow, and last the
			// full text of each present child.
			string toString = "";
			toString += "\n";
			for (int count =0; count< 40; count++)
			{
				toString +="-";
			}
			toString +="\n";
			toString +="\nObj: svg:animate.\nNest:";
			
			if(HasTitle)
			{
				toString +="\ntitle";
			}
			
			if(HasDescription)
			{
				toString +="\ndesc";
			}
			
			if(HasMetadata)
			{
				toString +="\nmetadata";
			}
			
			toString +="\n\nSVG.External.attrib: ";
			toString += "\n      externalResourcesRequired: "+ externalResourcesRequired.ToString();
			toString +="\n\nSVG.Animation.attrib: ";
			toString += "\n     xlink: "+ xlink.ToString();
			toString +="\n\nSVG.AnimationAttribute.attrib: ";
			toString += "\n     attributeName: "+ attributeName.ToString();
			toString += attributeType.ToString();
			toString +="\n\nSVG.AnimationAddtion.attrib: ";
			toString += additive.ToString();
			toString += accumulate.ToString();
			
			// Child text is appended only for children that exist, because Title, Description and
			// Metadata stay null when absent.
			if(HasTitle)
			{
				toString += Title.ToString();
			}
			
			if(HasDescription)
			{
				toString += Description.ToString();
			}
			
			if(HasMetadata)
			{
				toString += Metadata.ToString();
			}
			
			
			
			return toString;
		}
		#endregion
		
		#endregion //Element: svg:animate
	}
}
