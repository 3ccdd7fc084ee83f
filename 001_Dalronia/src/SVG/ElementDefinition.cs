/*
 * Holds a set of font attributes from the Css namespace plus a size value. Each is exposed
 * read-only under a property named after its field, not after its type.
 */
namespace Dalronia.SVG 
{
	using SizeValue = Dalronia.SVG.FontSizeAttribute;
	using System.Drawing;


	internal class ElementDefinition
	{
		#region member vars
		internal Dalronia.Css.FontFamilyAttribute	name;
		/// <summary>
		/// Going by the types, label carries the font-stretch value, hint the font-variant value
		/// and tooltip the font-weight value.
		/// </summary>
		internal Dalronia.Css.FontStretchAttribute	label;
		internal Dalronia.Css.FontStyleAttribute	style;
		internal Dalronia.Css.FontVariantAttribute	hint;
		internal Dalronia.Css.FontWeightAttribute	tooltip;
		internal SizeValue	size;
		#endregion

		#region propertys
		public Dalronia.Css.FontFamilyAttribute Name 
		{
			get{return this.name;}
		}
		public Dalronia.Css.FontStretchAttribute Label 
		{
			get{return this.label;}
		}
		public Dalronia.Css.FontStyleAttribute Style 
		{
			get{return this.style;}
		}
		public Dalronia.Css.FontVariantAttribute Hint
		{
			get{return this.hint;}
		}
		public Dalronia.Css.FontWeightAttribute Tooltip 
		{
			get{return this.tooltip;}
		}
		public SizeValue Size
		{
			get{return this.size;}
		}
		#endregion
	}
}
