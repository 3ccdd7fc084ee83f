/*
 * Holds three marker properties: MarkerStart reads primary, MarkerEnd reads secondary and
 * MarkerMid reads tertiary, so end comes before mid in field order.
 */
namespace Dalronia.SVG 
{
	internal class TripleHolder
	{
		#region member vars
		internal MarkerProperty primary;
		internal MarkerProperty secondary;
		internal MarkerProperty tertiary;
		#endregion

		#region propertys
		public MarkerProperty MarkerStart 
		{
			get { return this.primary; }
		}
		public MarkerProperty MarkerEnd
		{
			get { return this.secondary; }
		}
		public MarkerProperty MarkerMid
		{
			get { return this.tertiary; }
		}
		#endregion
	}
}
