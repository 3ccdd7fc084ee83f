/*
 * Wraps one MaskProperty, which UseElement hands to the renderer.
 */
namespace Dalronia.SVG
{
	internal class ElementListHolder
	{
		internal MaskProperty items;
		
		public MaskProperty Mask 
		{
			get{return this.items;}
		}
	}
}
