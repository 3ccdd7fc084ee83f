/*
 * An empty class whose instance UseElement hands to LoadStyleOverrides.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class StyleContainer
	{
		#region member vars
		#endregion
		#region propertys
		#endregion
	}
}
