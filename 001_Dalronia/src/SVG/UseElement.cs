/*
 * Models an SVG use element. Initialize creates the attribute holders, list and defaults that
 * ReadAttributes dereferences, so it has to run first. ReadAttributes passes those holders to the
 * document's renderer and parses href, position, size and transform from the reader. It then
 * appends the element found for the href to Contents and finally registers this element under its
 * id.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;
	using System.Xml;
	using System.Collections;

	/// <summary>
	/// Элемент Svg use
	/// </summary>
	internal class UseElement :  SvgElementBase
	{
		#region поля
		private CoreAttributes conditionalElement;
		private ConditionalAttributes attributesConditionalAttributesElement;
		private StyleContainer attributesStyleElement;
		private CoordinateAttribute attributesXAttrib;
		private CoordinateAttribute attributesYAttrib;
		private CoordinateAttribute attributesWidthAttrib;
		private CoordinateAttribute attributesHeightAttrib;
		private StringAttribute linkHrefAttrib;
		private GradientTransform transformAttrib;
		private ElementListHolder testsExternalResourcesRequiredTestsElement;
		private RenderingSet testsSystemLanguageTestsElement;
		/// <summary>
		/// Elements resolved from the href; each ReadAttributes call appends at most one entry,
		/// whatever FindById returns.
		/// </summary>
		private ArrayList contents;
		#endregion
		#region свойства
		public ElementListHolder ElementList 
		{
			get {return testsExternalResourcesRequiredTestsElement;}
		}
		public RenderingSet RenderState 
		{
			get {return testsSystemLanguageTestsElement;}
		}
		public CoreAttributes Core
		{
			get {return conditionalElement;}
		}
		public ConditionalAttributes Conditional 
		{
			get {return attributesConditionalAttributesElement;}
		}
		public StyleContainer Style 
		{
			get {return attributesStyleElement;}			
		}
		public CoordinateAttribute X
		{
			get { return this.attributesXAttrib; }
		}
		public CoordinateAttribute Y
		{
			get { return this.attributesYAttrib; }
		}
		public CoordinateAttribute Width
		{
			get { return this.attributesWidthAttrib; }
		}
		public CoordinateAttribute Height
		{
			get { return this.attributesHeightAttrib; }
		}
		public StringAttribute Href
		{
			get { return this.linkHrefAttrib; }
		}
		public GradientTransform Transform
		{
			get { return this.transformAttrib; }
		}
		public ArrayList Contents
		{
			get { return contents; }
		}
		#endregion
		public UseElement(SvgElement parent):base(parent)
		{
		}
		public UseElement(SvgElement parent, XmlReader node):base(parent, node)
		{
		}
		/// <summary>
		/// A local name other than use records an error but does not stop parsing, so the
		/// attributes are still read.
		/// </summary>
		protected override void ReadAttributes(XmlReader node)
		{
			if(!node.LocalName.Equals("use"))
			{
				Document.AddError("svg:use is called incorrectly");
			}

			Document.renderer.LoadStyleOverrides(attributesStyleElement);
			Document.renderer.ReadCoreAttributes(conditionalElement);
			Document.renderer.ReadConditionalAttributes(attributesConditionalAttributesElement);
			Document.renderer.ReadMaskAttribute(testsExternalResourcesRequiredTestsElement);
			Document.renderer.ReadRenderingAttributes(testsSystemLanguageTestsElement);

			string temp = "";

			// XmlReader.GetAttribute returns null for a missing attribute. Href and transform are
			// wrapped even then, while x, y, width and height keep their values from Initialize.
			temp = node.GetAttribute("xlink:href");
			linkHrefAttrib = new StringAttribute((XmlLoader)Document, temp);

			temp = node.GetAttribute("x");
			if(temp != null)
				attributesXAttrib = new CoordinateAttribute((XmlLoader)Document, temp);

			temp = node.GetAttribute("y");
			if(temp != null)
				attributesYAttrib = new CoordinateAttribute((XmlLoader)Document, temp);

			// Width and height are stored as SizeAttribute in CoordinateAttribute fields. When
			// absent they stay null, so callers must check them.
			temp = node.GetAttribute("width");
			if(temp != null)
				attributesWidthAttrib = new SizeAttribute((XmlLoader)Document, temp);

			temp = node.GetAttribute("height");
			if(temp != null)
				attributesHeightAttrib = new SizeAttribute((XmlLoader)Document, temp);
			
			temp = node.GetAttribute("transform");
			transformAttrib = new GradientTransform((XmlLoader)Document, temp);

			// Only a non-empty href value is looked up, and it is passed to FindById as held by
			// the StringAttribute.
			if(linkHrefAttrib != null && linkHrefAttrib.Value.Length != 0)
				contents.Add(Document.FindById(linkHrefAttrib.Value));

			// Runs last, so the id is read from Core after the renderer calls above. The element
			// is registered even when the local-name check failed.
			Document.RegisterId(conditionalElement.Id.Value, this);
		}

		/// <summary>
		/// x and y default to "0", while width and height start as null and are set only when
		/// present.
		/// </summary>
		protected override void Initialize()
		{
			ElementTypeCode = 21;
			contents = new ArrayList();
			conditionalElement = new CoreAttributes();
			attributesStyleElement = new StyleContainer();
			testsExternalResourcesRequiredTestsElement = new ElementListHolder();
			attributesConditionalAttributesElement = new ConditionalAttributes();
			testsSystemLanguageTestsElement = new RenderingSet();
			attributesXAttrib = new CoordinateAttribute((XmlLoader)Document, "0");
			attributesYAttrib = new CoordinateAttribute((XmlLoader)Document, "0");
			attributesWidthAttrib = null;
			attributesHeightAttrib = null;
		}
	}
}
