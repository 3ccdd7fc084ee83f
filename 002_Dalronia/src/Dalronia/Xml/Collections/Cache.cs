namespace Dalronia.Collections
{
	/// <summary>
	/// Values kept under an integer key (a hash or a code). Set replaces a value already stored
	/// under the key.
	/// </summary>
	public class Cache<T> : ChainedDictionary<int, T>
	{
		public Cache()
		{
		}

		public Cache(int initialCapacity)
			: base(initialCapacity)
		{
		}

		public void Set(int key, T value)
		{
			this[key] = value;
		}
	}
}
