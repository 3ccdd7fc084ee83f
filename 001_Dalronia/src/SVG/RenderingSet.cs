namespace Dalronia.SVG
{
	using AnimationSetting = Dalronia.SVG.VisibilityValue;
	using CursorSetting = Dalronia.SVG.TextRenderingAttribute;
	using MarkerSetting = Dalronia.SVG.ShapeRenderingAttribute;
	using FilterSetting = Dalronia.SVG.PointerEventsAttribute;
	using MaskSetting = Dalronia.SVG.ImageRenderingAttribute;
	using ClipSetting = Dalronia.SVG.DisplayAttribute;
	using Dalronia.Xml;

	/// <summary>
	/// Rendering settings of an element. Only Display (the visibility value) and Visibility (the display value) have accessors; the others are
	/// reached through their internal fields.
	/// </summary>
	internal class RenderingSet
	{
		internal ClipSetting clip;
		internal MaskSetting mask;
		internal FilterSetting filter;
		internal MarkerSetting marker;
		internal CursorSetting cursor;
		internal AnimationSetting animation;
		
		public AnimationSetting Display 
		{
			get{return this.animation;}
		}
		public ClipSetting Visibility 
		{
			get{return this.clip;}
		}
	}
}
