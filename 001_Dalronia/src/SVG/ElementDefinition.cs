namespace Dalronia.SVG 
{
	using System.Drawing;


	/// <summary>
	/// Name, label, style, hint and tooltip values of an element, together with a size value; each
	/// is null until assigned.
	/// </summary>
	internal class ElementDefinition
	{
		#region member vars
		internal Dalronia.Css.NameValue	name;
		internal Dalronia.Css.LabelValue	label;
		internal Dalronia.Css.StyleValue	style;
		internal Dalronia.Css.HintValue	hint;
		internal Dalronia.Css.TooltipValue	tooltip;
		internal SizeValue	size;
		#endregion

		#region propertys
		public Dalronia.Css.NameValue Name 
		{
			get{return this.name;}
		}
		public Dalronia.Css.LabelValue Label 
		{
			get{return this.label;}
		}
		public Dalronia.Css.StyleValue Style 
		{
			get{return this.style;}
		}
		public Dalronia.Css.HintValue Hint
		{
			get{return this.hint;}
		}
		public Dalronia.Css.TooltipValue Tooltip 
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
