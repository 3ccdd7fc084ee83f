/*
 * Holds three OpacityAttribute values, through the LengthSetting alias, named start, middle and
 * end, each exposed through a read-only property of the same name.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	using LengthSetting = Dalronia.SVG.OpacityAttribute;
	internal class LengthTriple
	{
		#region member vars
		internal LengthSetting	start;
		internal LengthSetting	middle;
		internal LengthSetting	end;				
		#endregion		
		#region propertys
		public LengthSetting Start
		{
			get{return this.start;}
		}
		public LengthSetting Middle
		{
			get{return this.middle;}
		}
		public LengthSetting End
		{
			get{return this.end;}
		}
		#endregion

	}
}
