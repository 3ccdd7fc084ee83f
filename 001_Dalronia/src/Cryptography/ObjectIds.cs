/*
 * Holds object identifier strings as named constants; the private constructor blocks instances.
 */
namespace Dalronia.Cryptography
{
	internal sealed class ObjectIds
	{
		public const string EnvelopedData = "1.2.840.113549.1.7.3";

		public const string EmailAddress = "1.2.840.113549.1.9.1";

		private ObjectIds()
		{
		}
	}
}
