using System;
using System.ComponentModel;

using Dalronia.Core;
using Dalronia.Drawing.Fonts;

namespace Dalronia.SVG
{
	/// <summary>
	/// SVG conversion options.
	/// </summary>
	internal class SvgOptions : Core.ConfigNode
	{
		#region - 属性管理 -
		/// <summary>
		/// Hidden from property grids; the font configuration is edited through its own node.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		/// <summary>
		/// Gets the font configuration.
		/// </summary>
		public Dalronia.Drawing.Fonts.FontConfig Document	{ get { return fontConfig; } }
		private bool ignoreStrokeWidths = false;

		/// <summary>
		/// The key "pdf.ignore" must match the group "pdf" and property "ignore" used in Load and
		/// Save.
		/// </summary>
		[System.ComponentModel.Description("Ignore stroke-width attribute")]
		[DynamicTypeDescriptor.DisplayName("Ignore Stroke Widths")]
		[System.ComponentModel.Category("SVG Options")]
		[DynamicTypeDescriptor.ConfigProperty(Key = "pdf.ignore", Group = "pdf", Type = DynamicTypeDescriptor.PropertyKind.Boolean)]
		public bool IgnoreStrokeWidths
		{
			get { return ignoreStrokeWidths; }
			set { ignoreStrokeWidths = value; }
		}

		private Dalronia.Drawing.Fonts.FontConfig fontConfig;

		/// <summary>
		/// This is a placeholder node that makes "pdf" an expandable group in the grid. It always
		/// reads as empty, and writes are discarded.
		/// </summary>
		[System.ComponentModel.Category("SVG Options")]
		[DynamicTypeDescriptor.ConfigProperty(Key = "pdf", Expandable = true)]
		[DynamicTypeDescriptor.DisplayName("PDF Output")]
		[System.ComponentModel.Description("SVG options for PDF output")]
		private string PDF
		{
			get {return String.Empty;}
			set {;}
		}

		/// <summary>
		/// Defaults to true, so a missing or unparsable "fit" value still fits the drawing to the
		/// page.
		/// </summary>
		private bool fitToPage = true;
		[DynamicTypeDescriptor.DisplayName("Fit To Maximum Allowed Size")]
		[System.ComponentModel.Description("Scale SVG to fit the maximal PDF page size supported by Adobe Acrobat")]
		[System.ComponentModel.Category("SVG Options")]
		[DynamicTypeDescriptor.ConfigProperty(Key = "pdf.fit", Group = "pdf", Type = DynamicTypeDescriptor.PropertyKind.Boolean)]
		public bool FitToPage
		{
			get { return fitToPage; }
			set { fitToPage = value; }
		}
		#endregion

		#region - Конструкторы -
		/// <summary>
		/// Property maintainer has been initialized.
		/// </summary>
		public SvgOptions(Dalronia.Drawing.Fonts.FontConfig fonts) 
		{
			fontConfig = fonts;
		}
		/// <summary>
		/// Links this node to a parent settings node.
		/// </summary>
		public SvgOptions(Dalronia.Drawing.Fonts.FontConfig fonts, SvgOptions parent) 
		{
			fontConfig = fonts;
			Parent2 = parent;
		}
		#endregion

		#region - Методы -
		/// <summary>
		/// If the name specified name is a section of the properties, it returned, or null.
		/// </summary>
		/// <param name="name"> Search Section Name</param>
		/// <returns> Property maintainer on the first node on the return. Null returns if not found</returns>
		public override Core.ConfigNode GetChild(string name)
		{
			// "svg" resolves to this node itself, so callers can ask for either section name. Any
			// other name gives null.
			switch(name)
			{
			case "svg":
				return this;
			case "font":
				return fontConfig;
			default:
				return null;
			}
		}

		/// <summary>
		/// When called the process of reading settings from  a XML file.
		/// </summary>
		protected override void Load(Core.ConfigNode.ConfigElement element)
		{
			// A missing "svg" section leaves every option at its current value.
			Core.ConfigNode.ConfigElement svgSection = element.GetSection("svg", false);

			if(svgSection != null)
			{

                // This lookup may add an empty "pdf" group to the loaded element.
                Core.ConfigNode.ConfigElement pdfGroup = svgSection.GetOrAddPropertyGroup("pdf");

                if(pdfGroup != null)
				{
					string text = pdfGroup["fit"];

					// Empty or missing text keeps the current value. A parse failure is swallowed
					// and also keeps it.
					if(text != null && text.Length > 0)
					{
						try
						{
							FitToPage = Dalronia.Core.UnitConverter.Parse2(pdfGroup["fit"]);
						}
						catch
						{
						}
					}

					text = pdfGroup["ignore"];

					if(text != null && text.Length > 0)
					{
						try
						{
							IgnoreStrokeWidths = Dalronia.Core.UnitConverter.Parse2(text);
						}
						catch
						{
						}
					} // if
				} // if pdf
				// <pdf fit="" ignore="" />
			} // if svg
		} // Load

		/// <summary>
		/// When called the process of the settings XML save.
		/// </summary>
		protected override void Save(Core.ConfigNode.ConfigElement element)
		{
            // Both values are always written. The GetOrAdd calls reuse existing nodes, so saving
            // again does not duplicate them.
            element.GetOrAddSection("svg").GetOrAddPropertyGroup("pdf").GetOrAddProperty("fit").Value = Dalronia.Core.UnitConverter.ToString(fitToPage);
            element.GetOrAddSection("svg").GetOrAddPropertyGroup("pdf").GetOrAddProperty("ignore").Value = Dalronia.Core.UnitConverter.ToString(ignoreStrokeWidths);		
		} // Save

		/// <summary>
		/// Reports whether the 'pdf' property can be converted from the given type.
		/// </summary>
		[DynamicTypeDescriptor.ConverterMethod(PropertyName = "pdf", ConverterRole = DynamicTypeDescriptor.ConverterMember.CanConvertFrom)]
		private bool CanConvertPdfFrom(System.ComponentModel.PropertyDescriptor property, ITypeDescriptorContext context, System.Type sourceType
			, out bool handled)
		{
			// Strings are accepted but left unhandled, so the default conversion applies. Every
			// other source type is refused and marked handled.
			if (sourceType == typeof(string))
			{
				handled = false;
				return true;
			}
			else
			{
				handled = true;
				return false;
			}
		} // CanConvertPdfFrom
		#endregion
	}
}
