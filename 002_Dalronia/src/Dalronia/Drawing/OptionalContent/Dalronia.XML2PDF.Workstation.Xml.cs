/*
 * Declares an equatable attribute value that reports an integer type and writes itself into a
 * TextBuilder.
 */
namespace Dalronia.Xml
{
	public interface IAttribute : System.IEquatable<IAttribute>
	{
		int Type
		{
			get;
		}

		void ToString(TextBuilder builder);
	}

}
