/*
 * Pairs a StopColorAttribute, through the PrimaryValue alias, with an OpacityAttribute, through
 * LengthSetting, read as First and Second.
 */
namespace Dalronia.SVG
{
	using LengthSetting = Dalronia.SVG.OpacityAttribute;
	using PrimaryValue = Dalronia.SVG.StopColorAttribute;
	internal class ValuePair
	{
		#region member vars
		internal PrimaryValue first;
		internal LengthSetting second;
		#endregion		
		#region propertys
		public PrimaryValue First
		{
			get{return this.first;}
		}
		public LengthSetting Second
		{
			get{return this.second;}
		}
		#endregion
	}
}
