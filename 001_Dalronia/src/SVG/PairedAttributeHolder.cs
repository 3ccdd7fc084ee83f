/*
 * Pairs a ClipPathElement with a string attribute named tag, each read-only through PairedItem and
 * Tag.
 */
namespace Dalronia.SVG
{
	internal class PairedAttributeHolder
	{
		#region member vars
		internal ClipPathElement	pairedItem;
		internal Dalronia.Xml.StringAttribute	tag;

		#endregion
		#region propertys
		public ClipPathElement PairedItem 
		{
			get{return this.pairedItem;}
		}
		public Dalronia.Xml.StringAttribute Tag
		{
			get{return this.tag;}
		}
		#endregion
	}
}
