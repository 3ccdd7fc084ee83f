namespace Dalronia.Collections
{
	/// <summary>
	/// The operand stack of the charstring interpreter (CharStringDecoder): Push and Pop work at the
	/// top, PopBottom takes the oldest operand (the Type 2 operators consume their arguments from the
	/// bottom), and the indexer counts from the bottom (0 is the oldest operand).
	/// </summary>
	internal class OperandStack<T> : Deque<T>
	{
		public OperandStack()
		{
		}

		public OperandStack(int capacity)
			: base(capacity)
		{
		}

		public void Push(T value)
		{
			PushBack(value);
		}

		public T Pop()
		{
			return PopBack();
		}

		public T PopBottom()
		{
			return PopFront();
		}

		public T Top
		{
			get { return Last; }
		}
	}
}
