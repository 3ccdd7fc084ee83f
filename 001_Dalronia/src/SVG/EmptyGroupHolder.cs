/*
 * Defines an internal class that has no members or state.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class EmptyGroupHolder
	{
		#region member vars
		#endregion
		#region propertys
		#endregion
	}
}
