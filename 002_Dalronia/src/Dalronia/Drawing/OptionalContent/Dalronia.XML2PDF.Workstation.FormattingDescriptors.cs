/*
 * Declares a read-only contract for an element that has a name and a flag.
 */
namespace Dalronia.Formatting.Descriptors
{
	internal interface FlaggedElement
	{
		string Name
		{
			get;
		}

		bool IsFlagged
		{
			get;
		}
	}
}
