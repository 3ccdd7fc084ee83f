/*
 * Declares an internal class with no fields, properties or behaviour.
 */
namespace Dalronia.SVG
{
	internal class EmptyContextOne
	{
		#region member vars
		#endregion
		#region propertys
		#endregion
	}
}
