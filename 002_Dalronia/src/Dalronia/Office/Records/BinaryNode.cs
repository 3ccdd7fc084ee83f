/*
 * Holds raw record bytes and passes itself to a visitor that must implement
 * IRecordVisitor<BinaryNode>.
 */
using Serialization.Writers;

namespace Dalronia.Office.Records
{
	public class BinaryNode : BinaryContent
	{
		public BinaryNode(byte[] data) : base(data)
		{
		}

		public override void Convert<T>(T visitor)
		{
			((IRecordVisitor<BinaryNode>)(object)visitor).Process(this);
		}
	}
}
