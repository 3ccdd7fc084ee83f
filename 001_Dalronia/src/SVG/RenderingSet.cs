namespace Dalronia.SVG
{
	using Dalronia.Xml;

	/// <summary>
	/// Rendering settings of an element. Only Animation and Clip have accessors; the others are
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
		
		public AnimationSetting Animation 
		{
			get{return this.animation;}
		}
		public ClipSetting Clip 
		{
			get{return this.clip;}
		}
	}
}
