/*
 * Declares two internal contracts: an index-addressed collection that reports its count, capacity
 * and per-index offsets and spans, and a parameterless factory.
 */
namespace Dalronia.Collections
{
	internal interface IIndexedCollection
	{
		int GetCount();
		int GetCapacity();
		int GetOffset(int index);
		int GetStart(int index);
		int GetEnd(int index);
		int GetSpan(int index);
		object this[int index] { get; set; }
	}

	internal interface IFactory<T>
	{
		T Create();
	}
}
