using System;
using System.Xml;
using System.Drawing;
using System.Collections;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Base class for gradient elements.
	/// </summary>
	internal class GradientElement : ContainerElement
	{
		/// <summary>
		/// Gets <see cref="CoreAttributes"/> object representing gradient element attributes.
		/// </summary>
		public CoreAttributes Identity { get { return identity; } }
		private CoreAttributes identity;

		private ValuePair values;
		/// <summary>
		/// Style container of the element.
		/// </summary>
		private StyleContainer style;
		/// <summary>
		/// Gets the value of 'color'.
		/// </summary>
		public FillAndStrokeStyle Color { get { return color; } }
		/// <summary>
		/// Color presentation attribute.
		/// </summary>
		/// <seealso cref="Dalronia.SVG.FillAndStrokeStyle"/>
		private FillAndStrokeStyle color;

		private bool spreadMethodDefaulted;
		/// <summary>
		/// Gets whether the 'spreadMethod' attribute was not given.
		/// </summary>
		public bool SpreadMethodDefaulted { get { return spreadMethodDefaulted; } }

		private bool unitsDefaulted;
		/// <summary>
		/// Gets whether the 'gradientUnits' attribute was not given.
		/// </summary>
		public bool UnitsDefaulted { get { return unitsDefaulted; } }

		private bool transformDefaulted;
		/// <summary>
		/// Gets whether the 'gradientTransform' attribute was not given.
		/// </summary>
		public bool TransformDefaulted { get { return transformDefaulted; } }

		#region - Nested objects -

		private System.Collections.ArrayList titles;

		private System.Collections.ArrayList descriptions;

		private System.Collections.ArrayList metadata;

		private System.Collections.ArrayList stops;

		private System.Collections.ArrayList animates;

		private System.Collections.ArrayList sets;

		private System.Collections.ArrayList animateTransforms;
		#endregion

		#region - XLink attribs -
		/// <summary>
		/// XLink attributes of the element.
		/// </summary>
		private XlinkAttribute xlink;
		/// <summary>
		/// Gets value of SVG 'externalResourcesRequired' attribute.
		/// </summary>
		private Dalronia.Xml.BooleanAttribute externalResources;
		#endregion

		#region - SVG animation properties -

		/// <summary>
		/// Gets value of SVG 'gradientUnits' attribute.
		/// </summary>
		private UnitsAttribute units;

		/// <summary>
		/// Gets value of SVG 'gradientTransform' attribute.
		/// </summary>
		private GradientTransform transform;

		/// <summary>
		/// Gets value of SVG 'spreadMethod' attribute.
		/// </summary>
		private Spread spread;
		#endregion

		public GradientElement(SvgElement document)
				: base(document) {}

		public GradientElement(SvgElement document, XmlReader reader)
				: base(document, reader) {}

		protected override void ReadAttributes(XmlReader reader)
		{
			// Renderer registration and attribute parsing happen only when the element has
			// attributes.
			if (reader.HasAttributes)
			{
				Document.renderer.LoadStyleOverrides(style);
				Document.renderer.ReadCoreAttributes(identity);
				Document.renderer.ReadStopAttributes(values);
				Document.renderer.ReadPaintAttributes(color);

				string value = "";
				while(reader.MoveToNextAttribute())
				{
					string name = reader.Name;
					value = reader.Value;
					switch (name)
					{
						case "externalResourcesRequired":
							externalResources = new Dalronia.Xml.BooleanAttribute(Document, value);
							break;
						case "gradientUnits":
							units = new UnitsAttribute(Document, value);
							// The *Defaulted flags start true in Initialize. They drop to false
							// only when the attribute is present, so callers can tell an inherited
							// value from an explicit one.
							unitsDefaulted = false;
							break;
						case "gradientTransform":
							transform = new GradientTransform(Document, value);
							transformDefaulted = false;
							break;
						case "spreadMethod":
							spread = new Spread(Document, value);
							spreadMethodDefaulted = false;
							break;
					}
				} // while
				// Read after the loop, while the reader is still on the attributes.
				xlink.ReadAttributes(reader);
				// The referenced gradient is looked up at parse time. Only elements registered
				// before this point can be found, and the result is added as a child.
				if(xlink.Href.Value != null && xlink.Href.Value.Length != 0)
					childElements.Add(Document.FindById(xlink.Href.Value));
				reader.MoveToElement();
			}

			if(!reader.IsEmptyElement)
			{
				// A context is opened only for elements with content, and it is closed after the
				// loop.
				Document.BeginContext(reader);

				// The loop ends at either gradient end tag, so this one base class serves both
				// linear and radial gradients.
				while(reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement 
					|| (!reader.LocalName.Equals("linearGradient") && !reader.LocalName.Equals("radialGradient")))) 
				{
					// 'continue' and 'break' behave the same here. Unknown children are skipped.
					switch (reader.LocalName)
					{
						case "desc":
							descriptions.Add(new DescElement(Document, reader));
							continue;
						case "title":
							titles.Add(new SvgTitle(Document, reader));
							continue;
						case "metadata":
							metadata.Add(new MetadataElement(Document, reader));
							continue;
						case "animate":
							animates.Add(new SvgAnimateElement(Document, reader));
							continue;
						case "set":
							sets.Add(new SetElement(Document, reader));
							continue;
						case "animateTransform":
							animateTransforms.Add(new AnimateTransformElement(Document, reader));
							continue;
						case "stop":
							stops.Add(new StopElement(Document, reader));
							continue;
					}
				}

				Document.EndContext();
			}			
			// The gradient registers itself by its id whether or not it had attributes or content.
			Document.RegisterId(Identity.Id.Value, this);
		} // ReadAttributes

		#region - Methods for availability of incapsulated objects -
		/// <summary>
		/// Checks if there are objects of the type <see cref="SvgTitle"/>.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public bool HasTitles() { return(titles != null && 0 != TitleCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="SvgTitle"/> objects.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public System.Collections.IEnumerator GetTitles() { return titles.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="SvgTitle"/> objects.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public int TitleCount() { return titles.Count; }

		/// <summary>
		/// Returns <see cref="SvgTitle"/> object by index.
		/// </summary>
		/// <seealso cref="SvgTitle"/>
		public SvgTitle GetTitle(int position)
		{
			return (SvgTitle) titles[position];
		}

		/// <summary>
		/// Checks if there are objects of the type <see cref="DescElement"/>.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public bool HasDescriptions() { return(descriptions != null && 0 != DescriptionCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="DescElement"/> objects.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public System.Collections.IEnumerator GetDescriptions() { return descriptions.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="DescElement"/> objects.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public int DescriptionCount() { return descriptions.Count; }

		/// <summary>
		/// Returns <see cref="DescElement"/> object by index.
		/// </summary>
		/// <seealso cref="DescElement"/>
		public DescElement GetDescription(int position)
		{
			return (DescElement) descriptions[position];
		}

		/// <summary>
		/// Checks if there are objects of the type <see cref="MetadataElement"/>.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public bool HasMetadata() { return(metadata != null && 0 != MetadataCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="MetadataElement"/> objects.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public System.Collections.IEnumerator GetMetadataEnumerator() { return metadata.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="MetadataElement"/> objects.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public int MetadataCount() { return metadata.Count; }

		/// <summary>
		/// Returns <see cref="MetadataElement"/> object by index.
		/// </summary>
		/// <seealso cref="MetadataElement"/>
		public MetadataElement GetMetadata(int position)
		{
			return (MetadataElement) metadata[position];
		}

		/// <summary>
		/// Checks if there are objects of the type <see cref="StopElement"/>.
		/// </summary>
		/// <seealso cref="StopElement"/>
		public bool HasStops() { return(stops != null && 0 != StopCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="StopElement"/> objects.
		/// </summary>
		/// <seealso cref="StopElement"/>
		public System.Collections.IEnumerator GetStopsEnumerator() { return stops.GetEnumerator(); }
		/// <summary>
		/// Returns number of the <see cref="StopElement"/> objects.
		/// </summary>
		/// <seealso cref="StopElement"/>
		public int StopCount() { return stops.Count; }

		/// <summary>
		/// Returns <see cref="StopElement"/> object by index.
		/// </summary>
		/// <seealso cref="StopElement"/>
		public StopElement GetStop(int position)
		{
			return (StopElement) stops[position];
		}

		/// <summary>
		/// Checks if there are 'animate' child objects.
		/// </summary>
		public bool HasAnimates() { return(animates != null && 0 != AnimateCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the 'animate' child objects.
		/// </summary>
		public System.Collections.IEnumerator GetAnimatesEnumerator() { return animates.GetEnumerator(); }
		/// <summary>
		/// Returns number of the 'animate' child objects.
		/// </summary>
		public int AnimateCount() { return animates.Count; }

		/// <summary>
		/// Returns <see cref="SvgAnimateElement"/> object by index.
		/// </summary>
		/// <seealso cref="SvgAnimateElement"/>
		public SvgAnimateElement GetAnimate(int position)
		{
			return (SvgAnimateElement) animates[position];
		}

		/// <summary>
		/// Checks if there are 'set' child objects.
		/// </summary>
		public bool HasSets() { return(sets != null && 0 != SetCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the 'set' child objects.
		/// </summary>
		public System.Collections.IEnumerator GetSetsEnumerator() { return sets.GetEnumerator(); }
		/// <summary>
		/// Returns number of the 'set' child objects.
		/// </summary>
		public int SetCount() { return sets.Count; }

		/// <summary>
		/// Returns <see cref="SetElement"/> object by index.
		/// </summary>
		/// <seealso cref="SetElement"/>
		public SetElement GetSet(int position)
		{
			return (SetElement) sets[position];
		}

		/// <summary>
		/// Checks if there are 'animateTransform' child objects.
		/// </summary>
		public bool HasAnimateTransforms() { return(animateTransforms != null && 0 != AnimateTransformCount()); }
		/// <summary>
		/// Returns an enumerator that can iterate through the 'animateTransform' child objects.
		/// </summary>
		public System.Collections.IEnumerator GetAnimateTransformsEnumerator() { return animateTransforms.GetEnumerator(); }
		/// <summary>
		/// Returns number of the 'animateTransform' child objects.
		/// </summary>
		public int AnimateTransformCount() { return animateTransforms.Count; }

		/// <summary>
		/// Returns <see cref="AnimateTransformElement"/> object by index.
		/// </summary>
		/// <seealso cref="AnimateTransformElement"/>
		public AnimateTransformElement GetAnimateTransform(int position)
		{
			return (AnimateTransformElement) animateTransforms[position];
		}
		#endregion

		#region - Methods for attributes acces -
		/// <summary>
		/// Returns <see cref="XlinkAttribute"/> object.
		/// </summary>
		/// <seealso cref="XlinkAttribute"/>
		public XlinkAttribute XLink { get { return xlink; } }
		/// <summary>
		/// Returns <see cref="Dalronia.Xml.BooleanAttribute"/> object.
		/// </summary>
		/// <seealso cref="Dalronia.Xml.BooleanAttribute"/>
		public Dalronia.Xml.BooleanAttribute GetExternalResourcesAttribute() { return externalResources; }
		/// <summary>
		/// Returns <see cref="UnitsAttribute"/> object.
		/// </summary>
		/// <seealso cref="UnitsAttribute"/>
		public UnitsAttribute GetUnitsAttribute() { return units; }
		/// <summary>
		/// Returns <see cref="GradientTransform"/> object.
		/// </summary>
		/// <seealso cref="GradientTransform"/>
		public GradientTransform Transform { get { return transform; } }
		/// <summary>
		/// Returns <see cref="Spread"/> object.
		/// </summary>
		/// <seealso cref="Spread"/>
		public Spread GetSpreadAttribute() { return spread; }
		#endregion

		protected override void Initialize()
		{
			#region - Nested objects -
			titles = new System.Collections.ArrayList();

			descriptions = new System.Collections.ArrayList();

			metadata = new System.Collections.ArrayList();

			color = new FillAndStrokeStyle();

			identity = new CoreAttributes();

			style = new StyleContainer();

			values = new ValuePair();

			childElements = new System.Collections.ArrayList();

			animates = new System.Collections.ArrayList();
			sets = new System.Collections.ArrayList();
			animateTransforms = new System.Collections.ArrayList();
			stops = new System.Collections.ArrayList();
			#endregion

			#region - XLink attribs -
			xlink = new XlinkAttribute(Document);
			#endregion

			#region - XLink attribs -
			externalResources = new Dalronia.Xml.BooleanAttribute(Document);

			// These flags stay true until ReadAttributes finds the matching attribute.
			spreadMethodDefaulted = true;
			unitsDefaulted = true;
			transformDefaulted = true;
			#endregion

			#region - SVG animation properties -

			units = new UnitsAttribute(Document);

			// Transform stays null when 'gradientTransform' is absent. Check TransformDefaulted
			// before using it.
			transform = null;

			spread = new Spread(Document);
			#endregion
		}
	}
}
